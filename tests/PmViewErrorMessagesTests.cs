/*
 * Runs the PickMaster event log view in-process on an event log file written by each test, then
 * checks the list and the message views it opens. Open sets a forms synchronization context before
 * building the view, so the event log posts its 500 ms polls to the test thread, where DoEvents
 * runs them. Write rewrites the whole file each time, and WaitForTheList pumps messages until a
 * poll changes the list. Press and Activate drive the view through its command bar and its list
 * rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Tps.Windows.Forms;
using Xunit;
using Forms = System.Windows.Forms;

namespace ABB.Robotics.Processes.PickMaster
{
	/// <summary>
	/// The event log view as the example opens it, on an event log file of the test's own
	/// </summary>
	public class PmViewErrorMessagesTests : IDisposable
	{
		/// <summary>
		/// GetTempFileName creates the empty file; xUnit builds a new instance per test, so each
		/// test has its own log, which Dispose deletes.
		/// </summary>
		string _file = Path.GetTempFileName();
		/// <summary>
		/// Holds every message written so far, so each rewrite keeps the earlier messages in order
		/// and the log reports only those past its count as new.
		/// </summary>
		string _messages = "";
		PmViewErrorMessages _view;

		#region Helpers
		static string Msg(int category, int number, string type, string time, string title, string body = "")
		{
			return string.Format("<Message Category=\"{0}\" Number=\"{1}\" Type=\"{2}\" TimeStamp=\"2026-12-11T{3}\"><Title>{4}</Title>{5}</Message>",
				category, number, type, time, title, body);
		}

		/// <summary>
		/// Adds the messages to the event log file, as the controller writes them
		/// </summary>
		void Write(params string[] messages)
		{
			_messages += string.Concat(messages);
			// A poll that catches the file half written gets an XmlException and retries on the
			// next tick.
			File.WriteAllText(_file, "<EventLog>" + _messages + "</EventLog>");
		}

		void Open(params string[] messages)
		{
			// the thread the view runs on is a forms thread, as in the application
			SynchronizationContext.SetSynchronizationContext(new Forms.WindowsFormsSynchronizationContext());
			// The file and the environment variable must be in place before the view is built,
			// because the controller reads the log once on creation.
			Write(messages);
			Environment.SetEnvironmentVariable("CONTROLLER_EVENTLOG", _file);
			_view = new PmViewErrorMessages(new PmProject(),
				new TpsResourceManager("ABB.Robotics.Processes.PickMaster.Strings", typeof(PmProject).Assembly));
			_view.Show();
			Forms.Application.DoEvents();
		}

		ListView List
		{
			get { return _view.Controls.OfType<ListView>().Single(); }
		}

		string[] Row(int index)
		{
			return List.Items[index].SubItems.Cast<Forms.ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray();
		}

		/// <summary>
		/// Runs the view until its list changes, five seconds at the most
		/// </summary>
		void WaitForTheList()
		{
			int count = List.Items.Count;
			// 100 rounds of 50 ms give the five seconds; the loop stops early once the count
			// changes, and the asserts that follow report a timeout.
			for (int i = 0; i < 100 && List.Items.Count == count; i++)
			{
				Thread.Sleep(50);
				Forms.Application.DoEvents();
			}
		}

		void Press(Forms.Control view, string text)
		{
			// Single throws unless exactly one command bar and exactly one button with that text
			// exist.
			view.Controls.OfType<CommandBar>().Single().MenuItems.OfType<MenuItem>().Single(m => m.Text == text).PerformClick();
		}

		/// <summary>
		/// Activates a row as a double-click or Enter on it does, giving the message view it opens
		/// </summary>
		Message Activate(int row)
		{
			List.Items[row].Selected = true;
			// OnItemActivate is protected on the forms ListView, so reflection raises ItemActivate
			// without a real click or key press.
			typeof(Forms.ListView).GetMethod("OnItemActivate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(List, new object[] { EventArgs.Empty });
			Forms.Application.DoEvents();
			// ShowMe shows the message view with the list view as owner; Last takes the one just
			// opened.
			return _view.OwnedForms.OfType<Message>().Last();
		}

		static string[] Texts(Message message)
		{
			// Control order is not fixed by the view, so tests sort these texts or use Contains.
			return message.Controls.OfType<TextBox>().Select(t => t.Text).ToArray();
		}

		public void Dispose()
		{
			_view.Dispose();
			File.Delete(_file);
		}
		#endregion

		[Fact]
		public void Opens_listing_the_pickmaster_messages_newest_on_top()
		{
			// Only three of the five should be listed: number 2400 and category 1 are both left
			// out.
			Open(Msg(11, 2394, "Error", "09:15:02", "Conveyor stopped"),
				Msg(11, 2400, "Error", "09:16:00", "Not PickMaster's number"),
				Msg(1, 2395, "Error", "09:17:00", "Not the process category"),
				Msg(11, 2396, "Warning", "10:20:30", "Item queue nearly full"),
				Msg(11, 2393, "Information", "11:00:00", new string('x', 340)));

			Assert.Equal("PickMaster event log", _view.Text);
			Assert.Equal(new[] { "Code", "Title", "Date" }, List.Columns.Cast<Forms.ColumnHeader>().Select(c => c.Text));
			Assert.Equal(3, List.Items.Count);
			// The newest message is on top; a 340-character title becomes its first 327 characters
			// plus "...", and list times are not zero-padded (11:0:0).
			Assert.Equal(new[] { "2393", new string('x', 327) + "...", "2026-12-11 11:0:0" }, Row(0));
			Assert.Equal(new[] { "2396", "Item queue nearly full", "2026-12-11 10:20:30" }, Row(1));
			Assert.Equal(new[] { "2394", "Conveyor stopped", "2026-12-11 9:15:2" }, Row(2));
			// Expected images: Information 1, Warning 0, Error 2.
			Assert.Equal(new[] { 1, 0, 2 }, List.Items.Cast<Forms.ListViewItem>().Select(i => i.ImageIndex));
		}

		[Fact]
		public void Clear_empties_the_list()
		{
			Open(Msg(11, 2394, "Error", "09:15:02", "Conveyor stopped"));

			Press(_view, "Clear");

			Assert.Empty(List.Items);
		}

		[Fact]
		public void Messages_written_while_open_appear_on_top()
		{
			Open(Msg(11, 2394, "Error", "09:15:02", "Conveyor stopped"));

			// Of these three, only 2396 should be added, taking the count from 1 to 2.
			Write(Msg(11, 2396, "Warning", "10:20:30", "Item queue nearly full"), Msg(11, 2400, "Error", "10:20:31", "Not PickMaster's number"),
				Msg(4, 2397, "Error", "10:20:32", "Not the process category"));
			WaitForTheList();

			Assert.Equal(2, List.Items.Count);
			Assert.Equal(new[] { "2396", "Item queue nearly full", "2026-12-11 10:20:30" }, Row(0));
			Assert.Equal(0, List.Items[0].ImageIndex);

			Press(_view, "Clear");
			// Clear left the list at 0, so WaitForTheList waits for the count to leave 0.
			Write(Msg(11, 2393, "Information", "10:21:00", "Runtime started"));
			WaitForTheList();

			Assert.Equal("2393", Assert.Single(List.Items.Cast<Forms.ListViewItem>()).Text);
		}

		[Fact]
		public void OK_closes_the_view_and_disposes_the_controller()
		{
			Open(Msg(11, 2394, "Error", "09:15:02", "Conveyor stopped"));

			Press(_view, "OK");

			Assert.True(_view.IsDisposed);
			// _ctrl is private, so reflection reads it; OK should leave it null.
			Assert.Null(typeof(PmViewErrorMessages).GetField("_ctrl", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_view));
		}

		[Fact]
		public void Activating_a_row_opens_its_message()
		{
			Open(Msg(11, 2394, "Error", "09:05:02", "Conveyor stopped", "<Description>The conveyor stopped.</Description>"
				+ "<Consequences>Picking stops.</Consequences><Causes>Encoder lost.</Causes><Actions>Check the encoder.</Actions>"),
				Msg(11, 2396, "Warning", "10:20:30", "Item queue nearly full"));

			Message message = Activate(1);

			Assert.Equal("Event message", message.Text);
			// The message view pads times (09:05:02), unlike the list, and renames Causes and
			// Actions, separating sections with a blank line.
			Assert.Equal(new[] { "2026-12-11 09:05:02", "Conveyor stopped",
				"Description\nThe conveyor stopped.\n\nConsequences\nPicking stops.\n\nProbable causes\nEncoder lost.\n\nRecommended actions\nCheck the encoder.",
				"Event message 2394" }, Texts(message).OrderBy(t => t, StringComparer.Ordinal));
			Assert.Equal(32, message.Controls.OfType<Forms.PictureBox>().Single().Image.Width);
		}

		[Fact]
		public void Message_OK_closes_it_and_leaves_the_list_open()
		{
			Open(Msg(11, 2394, "Error", "09:05:02", "Conveyor stopped"));
			Message message = Activate(0);

			Press(message, "OK");

			Assert.True(message.IsDisposed);
			Assert.True(_view.Visible);
			Assert.Single(List.Items);
		}

		[Fact]
		public void A_message_written_after_Clear_opens_from_its_row()
		{
			// After Clear, row 0 must still open the newly written message, not one of the cleared
			// ones.
			Open(Msg(11, 2394, "Error", "09:05:02", "Conveyor stopped"), Msg(11, 2395, "Error", "09:06:00", "Robot stopped"));
			Press(_view, "Clear");
			Write(Msg(11, 2396, "Warning", "10:20:30", "Item queue nearly full"));
			WaitForTheList();

			Assert.Contains("Event message 2396", Texts(Activate(0)));
		}

		[Fact]
		public void Empty_and_missing_body_sections_are_left_out()
		{
			Open(Msg(11, 2394, "Error", "09:05:02", "Conveyor stopped",
				"<Description>The conveyor stopped.</Description><Consequences></Consequences><Actions>Check the encoder.</Actions>"));

			// The empty Consequences and the missing Causes both drop out, leaving only two
			// sections.
			Assert.Contains("Description\nThe conveyor stopped.\n\nRecommended actions\nCheck the encoder.", Texts(Activate(0)));
		}
	}
}
