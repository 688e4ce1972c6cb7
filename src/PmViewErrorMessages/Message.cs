/*
 * Shows one event log message in a detail form. ShowMessage fills in a number line, an icon chosen
 * by message type, a zero-padded timestamp, a title, and a body built from sections parsed out of
 * the message's XML body text. The constructor stores the resource manager, which supplies every
 * caption, heading and image, and then creates the controls before localizing them. ShowMessage
 * should therefore be called only after construction. Pressing OK disposes the form, and Dispose
 * releases the command bar and text boxes only once.
 */
using System;
using System.Drawing;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Controllers.EventLogDomain;
using System.Xml;
using System.IO;

namespace ABB.Robotics.Processes.PickMaster
{
	public class Message : TpsForm
	{
		/// <summary>
		/// Source of the window caption, the OK label, the section headings and the icons; it must
		/// be assigned before ABBInitialize runs.
		/// </summary>
		TpsResourceManager _ResMan;
		private PmProject _pmProject;
		private CommandBar _commandBar;
		private TextBox textBody;
		private MenuItem menuOK;
		private TextBox textDate;
		private TextBox textMsg;
		private System.Windows.Forms.PictureBox pictureIcon;
		private TextBox textTitle;
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ResMan"></param>
		public Message(PmProject pmProj , TpsResourceManager ResMan)
		{
			_ResMan = ResMan;
			_pmProject = pmProj;
			// InitializeComponent must run first, because ABBInitialize sets the text and click
			// handler of menuOK, which is created there.
			InitializeComponent();
			ABBInitialize();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Makes a second dispose, such as one reached through menuOK_Click, do nothing.
			if (!IsDisposed)
			{
				try
				{
					// Call Dispose() for the TpsForm. The disposing flag is passed on.
					if( disposing )
					{
						if(_commandBar != null)
						{
							_commandBar.Dispose();
							_commandBar = null;
						}
						if(textTitle != null)
						{
							textTitle.Dispose();
							textTitle = null;
						}
						if(textBody != null)
						{
							textBody.Dispose();
							textBody = null;
						}
						if(textDate != null)
						{
							textDate.Dispose();
							textDate = null;
						}
						if(textMsg != null)
						{
							textMsg.Dispose();
							textMsg = null;
						}
					}
				}
				finally
				{
					// Placed in finally so the base form is still disposed if releasing a child
					// control throws.
					base.Dispose( disposing );
				}
			}
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this._commandBar = new ABB.Robotics.Tps.Windows.Forms.CommandBar();
			this.menuOK = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.textBody = new ABB.Robotics.Tps.Windows.Forms.TextBox();
			this.textDate = new ABB.Robotics.Tps.Windows.Forms.TextBox();
			this.textMsg = new ABB.Robotics.Tps.Windows.Forms.TextBox();
			this.pictureIcon = new System.Windows.Forms.PictureBox();
			this.textTitle = new ABB.Robotics.Tps.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// _commandBar
			// 
			this._commandBar.BackColor = System.Drawing.Color.Silver;
			this._commandBar.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font12b").Font;
			this._commandBar.Location = new System.Drawing.Point(1, 347);
			this._commandBar.MenuItems.Add(this.menuOK);
			this._commandBar.Size = new System.Drawing.Size(640, 43);
			this._commandBar.TabIndex = 2;
			// 
			// menuOK
			// 
			this.menuOK.Checked = false;
			this.menuOK.DockToRight = true;
			this.menuOK.Enabled = true;
			this.menuOK.Image = null;
			this.menuOK.ImageSelected = null;
			this.menuOK.Index = 0;
			this.menuOK.Pressed = false;
			this.menuOK.Width = 128;
			// 
			// textBody
			// 
			this.textBody.BackColor = System.Drawing.Color.White;
			this.textBody.CaretVisible = false;
			this.textBody.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font12").Font;
			this.textBody.Location = new System.Drawing.Point(18, 152);
			this.textBody.Multiline = true;
			this.textBody.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBody.SelectionLength = 0;
			this.textBody.SelectionStart = 0;
			this.textBody.SelectionVisible = false;
			this.textBody.Size = new System.Drawing.Size(593, 189);
			this.textBody.TabIndex = 4;
			this.textBody.Text = "";
			this.textBody.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textBody.WordWrap = true;
			// 
			// textDate
			// 
			this.textDate.BackColor = System.Drawing.Color.White;
			this.textDate.CaretVisible = false;
			this.textDate.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font14").Font;
			this.textDate.Location = new System.Drawing.Point(439, 31);
			this.textDate.Multiline = true;
			this.textDate.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textDate.SelectionLength = 0;
			this.textDate.SelectionStart = 0;
			this.textDate.SelectionVisible = false;
			this.textDate.Size = new System.Drawing.Size(194, 26);
			this.textDate.TabIndex = 6;
			this.textDate.Text = "";
			this.textDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textDate.WordWrap = true;
			// 
			// textMsg
			// 
			this.textMsg.BackColor = System.Drawing.Color.White;
			this.textMsg.CaretVisible = false;
			this.textMsg.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font14").Font;
			this.textMsg.Location = new System.Drawing.Point(18, 31);
			this.textMsg.Multiline = true;
			this.textMsg.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textMsg.SelectionLength = 0;
			this.textMsg.SelectionStart = 0;
			this.textMsg.SelectionVisible = false;
			this.textMsg.Size = new System.Drawing.Size(400, 26);
			this.textMsg.TabIndex = 7;
			this.textMsg.Text = "";
			this.textMsg.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textMsg.WordWrap = true;
			// 
			// pictureIcon
			// 
			this.pictureIcon.Location = new System.Drawing.Point(18, 63);
			this.pictureIcon.Name = "pictureIcon";
			this.pictureIcon.Size = new System.Drawing.Size(59, 63);
			// 
			// textTitle
			// 
			this.textTitle.BackColor = System.Drawing.Color.White;
			this.textTitle.CaretVisible = false;
			this.textTitle.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font14").Font;
			this.textTitle.Location = new System.Drawing.Point(18, 114);
			this.textTitle.Multiline = true;
			this.textTitle.ScrollBars = System.Windows.Forms.ScrollBars.None;
			this.textTitle.SelectionLength = 0;
			this.textTitle.SelectionStart = 0;
			this.textTitle.SelectionVisible = false;
			this.textTitle.Size = new System.Drawing.Size(593, 30);
			this.textTitle.TabIndex = 8;
			this.textTitle.Text = "";
			this.textTitle.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.textTitle.WordWrap = true;
			// 
			// Message
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.textTitle);
			this.Controls.Add(this.pictureIcon);
			this.Controls.Add(this.textMsg);
			this.Controls.Add(this.textDate);
			this.Controls.Add(this.textBody);
			this.Controls.Add(this._commandBar);
			this.Size = new System.Drawing.Size(640, 390);
			this.Controls.SetChildIndex(this._commandBar, 0);
			this.Controls.SetChildIndex(this.textBody, 0);
			this.Controls.SetChildIndex(this.textDate, 0);
			this.Controls.SetChildIndex(this.textMsg, 0);
			this.Controls.SetChildIndex(this.pictureIcon, 0);
			this.Controls.SetChildIndex(this.textTitle, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#region Initialize
		/// <summary>
		/// Initialize Designer components
		/// </summary>
		private void ABBInitialize()
		{
			this.Text = _ResMan.GetString("OPTPM_VIEWEVENT_MSG");
			menuOK.Text = _ResMan.GetString("OPTPM_COMMON_OK");
			// OK disposes the form instead of hiding it, so a Message instance cannot be shown
			// again after it closes.
			menuOK.Click += new EventHandler(menuOK_Click);
		}
		#endregion
		
		//menuOK handling
		protected void menuOK_Click(object sender, System.EventArgs e)
		{
			Dispose();
		}

		/// <summary>
		/// Read the body of the Eventlog signification and write it
		/// </summary>
		/// <param name="msg">EventLog signification</param>
		public void ShowMessage(EventLogMessage msg)
		{
			//the message number
			this.textMsg.Text = _ResMan.GetString("OPTPM_VIEWEVENT_EVENTMSG")+" "+msg.Number;

			//the icon
			if (msg.Type == EventLogEntryType.Error)
				this.pictureIcon.Image = _ResMan.GetImage("PmError32.gif");
			else if (msg.Type == EventLogEntryType.Warning)
				this.pictureIcon.Image = _ResMan.GetImage("PmWarning32.gif");
			else
				this.pictureIcon.Image = _ResMan.GetImage("PmInformation32.gif");

			//the date
			string tMonth ="";
			string tDay = "";
			string tHour ="";
			string tMin = "";
			string tSec = "";
			
			// Pads month, day, hour, minute and second to two digits; the year is left as is. For
			// example, month 3 becomes "03" and month 11 stays "11", and hour 7, minute 5, second
			// 9 give "07:05:09".
			if(msg.TimeStamp.Month.ToString().Length == 1)
				tMonth = "0"+msg.TimeStamp.Month.ToString();
			else
				tMonth = msg.TimeStamp.Month.ToString();

			if(msg.TimeStamp.Day.ToString().Length == 1)
				tDay = "0"+msg.TimeStamp.Day.ToString();
			else
				tDay = msg.TimeStamp.Day.ToString();
			
			if(msg.TimeStamp.Hour.ToString().Length == 1)
				tHour = "0"+msg.TimeStamp.Hour.ToString();
			else
				tHour = msg.TimeStamp.Hour.ToString();
			
			if(msg.TimeStamp.Minute.ToString().Length == 1)
				tMin = "0"+msg.TimeStamp.Minute.ToString();
			else
				tMin = msg.TimeStamp.Minute.ToString();
			
			if(msg.TimeStamp.Second.ToString().Length == 1)
				tSec = "0"+msg.TimeStamp.Second.ToString();
			else
				tSec = msg.TimeStamp.Second.ToString();

			string message = string.Format("{0}-{1}-{2} {3}:{4}:{5}"
				,msg.TimeStamp.Year
				,tMonth
				,tDay
				,tHour
				,tMin
				,tSec);

			this.textDate.Text = message;

			//the body
			XmlTextReader reader = null;
			StringReader str = new StringReader(msg.Body);
			reader = new XmlTextReader(str);

			string sTitle = "";
			string sDescription = "";
			string sConsequences = "";
			string sCause = "";
			string sAction = "";

			// Skipping whitespace nodes keeps Name checks on elements and text, and a null
			// XmlResolver stops external references in the body from being resolved.
			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.XmlResolver = null;
			try
			{
				while(reader.Read())
				{
					// ReadString returns the text content of the matched element. If an element
					// name occurs more than once, the last occurrence wins. Names that are not
					// listed are ignored.
					switch(reader.Name)
					{
						case "Title":
							sTitle = reader.ReadString();
							break;
						case "Description":
							sDescription = reader.ReadString();
							break;
						case "Consequences":
							sConsequences = reader.ReadString();
							break;
						case "Causes":
							sCause = reader.ReadString();
							break;
						case "Actions":
							sAction = reader.ReadString();
							break;
					}
				}

				reader.Close();
				str.Close();

			}
			catch
			{
				// On malformed XML, the sections read before the error are kept and the rest stay
				// empty, so the form still shows partial content.
				reader.Close();
				str.Close();
			}
		
			this.textTitle.Text = sTitle;

			// Empty sections are left out. Each section is its localized heading followed by its
			// text on the next line, and sections after the first are preceded by a blank line. If
			// Description is empty, the body therefore starts with "\n\n".
			string sbody = "";
			if(sDescription.Length>0)
				sbody += string.Format("{0}\n{1}",_ResMan.GetString("OPTPM_VIEWEVENT_DESCRIPTION"),sDescription);
			if(sConsequences.Length>0)
				sbody += string.Format("\n\n{0}\n{1}",_ResMan.GetString("OPTPM_VIEWEVENT_CONSEQUENCES"),sConsequences);
			if(sCause.Length>0)
				sbody += string.Format("\n\n{0}\n{1}",_ResMan.GetString("OPTPM_VIEWEVENT_CAUSES"),sCause);
			if(sAction.Length>0)
				sbody += string.Format("\n\n{0}\n{1}",_ResMan.GetString("OPTPM_VIEWEVENT_ACTIONS"),sAction);

			this.textBody.Text = sbody;
		}
	}
}
