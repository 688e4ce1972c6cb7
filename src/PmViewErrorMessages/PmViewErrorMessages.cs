/*
 * Lists selected controller event log messages in a three-column list and opens a Message detail
 * form for the activated row. ABBInitialize builds the columns and icon list, creates a
 * Controller, and subscribes to new-message notifications. It then loads the existing messages of
 * the Process category, keeping those numbered 2393 through 2399 and disposing the others. Each
 * accepted message passes through writeElogMessage, which inserts a row at the top of the list and
 * records the message with its row index in messageList so that activation can find it. Dispose
 * unsubscribes and releases the event log, controller, categories and command bar.
 */
using System;
using System.Drawing;
using System.Collections;
using ABB.Robotics.Tps.Windows.Forms;
using ABB.Robotics.Tps.Resources;
using ABB.Robotics.Controllers;
using ABB.Robotics.Controllers.EventLogDomain;
using ABB.Robotics.Processes.PickMaster;

namespace ABB.Robotics.Processes.PickMaster
{	
	public class PmViewErrorMessages : TpsForm
	{
		#region Variables and property
		TpsResourceManager _ResMan;
		private PmProject _pmProject;
		Controller _ctrl;
		EventLog _evtLog;
		/// <summary>
		/// All categories returned by GetCategories, kept so that Dispose can release each one.
		/// </summary>
		EventLogCategory[] _cat;
		/// <summary>
		/// Messages of the first category whose type is Process, assigned in ABBInitialize.
		/// </summary>
		EventLogMessageCollection _processColl;
		/// <summary>
		/// Holds eventMessage entries that pair a list row index with its message; writeElogMessage
		/// keeps the indices in step with the rows.
		/// </summary>
		ArrayList messageList;
		Message _msg;
		#endregion
		#region Controls variable
		private ColumnHeader columnCode;
		private ColumnHeader columnTitle;
		private ColumnHeader columnDate;
		private ListView listViewErrorMsg;
		private CommandBar commandBarErrorMsg;
		private MenuItem menuOK;
		private System.Windows.Forms.ImageList _imgList;
		private MenuItem menuClear;
		#endregion
		#region Constructor & Dispose
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="ResMan"></param>
		public PmViewErrorMessages(PmProject pmProj , TpsResourceManager ResMan)
		{
			_ResMan = ResMan;
			_pmProject = pmProj;
			InitializeComponent();
			ABBInitialize();
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (!IsDisposed)
			{
				try
				{
					// Call Dispose() for the TpsForm. The disposing flag is passed on.
					if( disposing )
					{
						_evtLog.MessageWritten -= new MessageWrittenEventHandler(_evtLog_MessageWritten); 
						if (_evtLog != null)
						{
							_evtLog.Dispose();
							_evtLog = null;
						}
						if (_ctrl != null)
						{
							_ctrl.Dispose();
							_ctrl = null;
						}
						if(_cat !=null)
						{
							foreach(EventLogCategory cat in _cat)
								cat.Dispose();
							_cat =null;
						}
						if(_msg !=null)
						{
							_msg.Dispose();
							_msg = null;
						}
						if(commandBarErrorMsg != null)
						{
							commandBarErrorMsg.Dispose();
							commandBarErrorMsg = null;
						}
					}
				}
				finally
				{
					base.Dispose( disposing );
				}
			}
		}
		#endregion
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewErrorMsg = new ABB.Robotics.Tps.Windows.Forms.ListView();
			this.commandBarErrorMsg = new ABB.Robotics.Tps.Windows.Forms.CommandBar();
			this.menuOK = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.menuClear = new ABB.Robotics.Tps.Windows.Forms.MenuItem();
			this.SuspendLayout();
			// 
			// listViewErrorMsg
			// 
			this.listViewErrorMsg.BackColor = System.Drawing.Color.White;
			this.listViewErrorMsg.BorderSize = 1;
			this.listViewErrorMsg.CheckBoxes = false;
			this.listViewErrorMsg.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font12b").Font;
			this.listViewErrorMsg.ForeColor = System.Drawing.Color.Black;
			this.listViewErrorMsg.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Clickable;
			this.listViewErrorMsg.ItemHeigth = -1;
			this.listViewErrorMsg.LargeImageList = null;
			this.listViewErrorMsg.ListViewItemSorter = null;
			this.listViewErrorMsg.Location = new System.Drawing.Point(3, 31);
			this.listViewErrorMsg.MultiSelect = false;
			this.listViewErrorMsg.Scrollable = true;
			this.listViewErrorMsg.SelectedIndex = -1;
			this.listViewErrorMsg.SelectionEnabledOverScrollbuttons = false;
			this.listViewErrorMsg.ShowNumberOfItems = false;
			this.listViewErrorMsg.ShowSelection = false;
			this.listViewErrorMsg.Size = new System.Drawing.Size(633, 308);
			this.listViewErrorMsg.SmallImageList = null;
			this.listViewErrorMsg.Sorting = ABB.Robotics.Tps.Windows.Forms.SortOrder.None;
			this.listViewErrorMsg.SubItemsImageList = null;
			this.listViewErrorMsg.TabIndex = 2;
			this.listViewErrorMsg.View = System.Windows.Forms.View.LargeIcon;
			this.listViewErrorMsg.Zoomable = false;
			// 
			// commandBarErrorMsg
			// 
			this.commandBarErrorMsg.BackColor = System.Drawing.Color.Silver;
			this.commandBarErrorMsg.Font = new ABB.Robotics.Tps.Windows.Forms.DesignerFont("Font12b").Font;
			this.commandBarErrorMsg.Location = new System.Drawing.Point(0, 344);
			this.commandBarErrorMsg.MenuItems.Add(this.menuClear);
			this.commandBarErrorMsg.MenuItems.Add(this.menuOK);
			this.commandBarErrorMsg.Size = new System.Drawing.Size(640, 43);
			this.commandBarErrorMsg.TabIndex = 3;
			// 
			// menuOK
			// 
			this.menuOK.Checked = false;
			this.menuOK.DockToRight = false;
			this.menuOK.Enabled = true;
			this.menuOK.Image = null;
			this.menuOK.ImageSelected = null;
			this.menuOK.Index = 1;
			this.menuOK.Pressed = false;
			this.menuOK.Width = 128;
			// 
			// menuClear
			// 
			this.menuClear.Checked = false;
			this.menuClear.DockToRight = true;
			this.menuClear.Enabled = true;
			this.menuClear.Image = null;
			this.menuClear.ImageSelected = null;
			this.menuClear.Index = 0;
			this.menuClear.Pressed = false;
			this.menuClear.Width = 128;
			// 
			// PmViewErrorMessages
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.listViewErrorMsg);
			this.Controls.Add(this.commandBarErrorMsg);
			this.Controls.SetChildIndex(this.commandBarErrorMsg, 0);
			this.Controls.SetChildIndex(this.listViewErrorMsg, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#region public Initialize
		/// <summary>
		/// Initialize Designer components
		/// </summary>
		private void ABBInitialize()
		{
			menuClear.Text = _ResMan.GetString("OPTPM_VIEWEVENT_CLEAR");
			menuOK.Text = _ResMan.GetString("OPTPM_COMMON_OK");
			Text = _ResMan.GetString("OPTPM_VIEWEVENT_LOGS");	

			menuOK.Click += new EventHandler(menuOK_Click);
			menuClear.Click += new EventHandler(menuClear_Click);
			
			//Create the listView items
			this.columnCode = new  ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			this.columnTitle = new  ABB.Robotics.Tps.Windows.Forms.ColumnHeader();
			this.columnDate = new  ABB.Robotics.Tps.Windows.Forms.ColumnHeader();

			listViewErrorMsg.Columns.Add(this.columnCode);
			listViewErrorMsg.Columns.Add(this.columnTitle);
			listViewErrorMsg.Columns.Add(this.columnDate);
			
			this.columnCode.HeaderSorter = null;
			this.columnCode.Text = _ResMan.GetString("OPTPM_VIEWEVENT_CODE");
			this.columnCode.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.columnCode.Width = 100;

			this.columnTitle.HeaderSorter = null;
			this.columnTitle.Text =  _ResMan.GetString("OPTPM_VIEWEVENT_TITLE");
			this.columnTitle.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			this.columnTitle.Width = 330;
			
			this.columnDate.HeaderSorter = null;
			this.columnDate.Text = _ResMan.GetString("OPTPM_VIEWEVENT_DATE");
			this.columnDate.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
			// The date column takes the remaining width: 633 − 100 − 330 gives 203.
			this.columnDate.Width = listViewErrorMsg.Width - this.columnCode.Width - this.columnTitle.Width;

			// Set the view to show. Set it to DetailSubItem.
			listViewErrorMsg.View = System.Windows.Forms.View.Details;

			listViewErrorMsg.ItemActivate += new System.EventHandler(this.listViewErrorActivate);

			//Create the images
			_imgList = new System.Windows.Forms.ImageList();
			// The order of these images defines the ImageIndex values used in writeElogMessage: 0
			// is warning, 1 is information and 2 is error. Reordering them requires changing both
			// places.
			_imgList.Images.Add(_ResMan.GetImage("Pmwarning16.gif"));
			_imgList.Images.Add(_ResMan.GetImage("PmInformation16.gif"));
			_imgList.Images.Add(_ResMan.GetImage("PmError16.gif"));
			listViewErrorMsg.SmallImageList = _imgList;

			//instance of the controller
			_ctrl = new Controller();

			//instance of the EventLog
			_evtLog = _ctrl.EventLog;
			// Subscribed before the existing messages are loaded, so live notifications also go
			// through writeElogMessage.
			_evtLog.MessageWritten += new MessageWrittenEventHandler(_evtLog_MessageWritten); 

			messageList = new ArrayList();
			const int startIndex = 0;

			//First look for PickMaster events in the process events
			_cat = _evtLog.GetCategories();
			// Only the first category of type Process is used, because the loop breaks on the
			// first match.
			foreach(EventLogCategory elc in _cat)
			{
				if(elc.Type == CategoryType.Process)
				{
					_processColl = elc.Messages;
					break;
				}
			}

			//go through the eventlog messages
			int collCount = _processColl.Count;
			// The collection is copied into an array and the copy is iterated.
			EventLogMessage[] eMsgArray = new EventLogMessage[collCount];
			if(collCount != 0)
			{
				_processColl.CopyTo(eMsgArray, startIndex);
				// Messages outside 2393–2399 are disposed here because nothing else keeps them;
				// accepted ones stay referenced through messageList.
				foreach (EventLogMessage elem in eMsgArray)
				{
					//if it is a PickMaster message (number starts with 23)
					// - and it does not belong to MotSup, then write it
					if(elem.Number == 2393 || elem.Number == 2394||
					   elem.Number == 2395 || elem.Number == 2396 ||
					   elem.Number == 2397 || elem.Number == 2398 ||
					   elem.Number == 2399)
						writeElogMessage(elem);
					else
						elem.Dispose();
				}
			}
		}
		#endregion
		
		#region writeElogMessage
		private void writeElogMessage(EventLogMessage e)
		{
			try
			{
				//Add the EventLog messages in the listView

				///The Code
				string message = "";
				// The item text is the message number, which fills the Code column; the sub-items
				// that follow are added in column order, Title and then Date.
				ABB.Robotics.Tps.Windows.Forms.ListViewItem item = new ABB.Robotics.Tps.Windows.Forms.ListViewItem(e.Number.ToString());

				//Associate the image
				if(e.Type.Equals(EventLogEntryType.Warning))
					item.ImageIndex=0;
				else if(e.Type.Equals(EventLogEntryType.Information))
					item.ImageIndex=1;
				else if(e.Type.Equals(EventLogEntryType.Error))
					item.ImageIndex=2;

				///The Title
				if(e.Title.Length > columnTitle.Width)
				{
					message = e.Title.Substring(0,columnTitle.Width-3);
					message += "...";
					item.SubItems.Add(message);
				}
				else
					item.SubItems.Add(e.Title);
			
				///The Date
				message = e.TimeStamp.Year+"-"+e.TimeStamp.Month+"-"+e.TimeStamp.Day+" "+
					e.TimeStamp.Hour + ":" + e.TimeStamp.Minute + ":" + e.TimeStamp.Second;
				item.SubItems.Add(message);

				// Insert the list item at the beginning of the ListView.
				lock (listViewErrorMsg)
				{
					listViewErrorMsg.Items.Insert(0,item);
				}


				// The new row always sits at index 0, so every earlier entry shifts down one row.
				// For example, after three inserts the first message has listIndex 2.
				eventMessage tmpEM = new eventMessage();
				tmpEM.listIndex = 0;
				tmpEM.e = e;

				foreach (eventMessage em in messageList)
					em.listIndex++;

				messageList.Add(tmpEM);
			}
			catch
			{
				GTPUMessageBox.Show(this,null,string.Format("{0}: \n{1}",
					"PmViewErrorMessages.writeElogMessage",
					_ResMan.GetString("OPTPM_COMMON_UNEXPERROR")),
					_ResMan.GetString("OPTPM_COMMON_APPERROR"),
					System.Windows.Forms.MessageBoxIcon.Error,
					System.Windows.Forms.MessageBoxButtons.OK);
			}
		}
		#endregion
		#region Eventlog event write
		private void _evtLog_MessageWritten(object sender, MessageWrittenEventArgs e)
		{
			// Only messages with category id 11 are considered, and they then get the same
			// 2393–2399 number filter used at startup.
			if(e.Message.CategoryId == 11)
			{
				//if it is a PickMaster message (number starts with 23)
				// - and it does not belong to MotSup, then write it
				if(e.Message.Number == 2393 
					|| e.Message.Number == 2394
					|| e.Message.Number == 2395
					|| e.Message.Number == 2396
					|| e.Message.Number == 2397
					|| e.Message.Number == 2398
					|| e.Message.Number == 2399)
					writeElogMessage(e.Message);		
			}
		}
		#endregion
		#region Button events
		private void menuOK_Click(object sender, System.EventArgs e)
		{
			CloseMe();
		}

		private void menuClear_Click(object sender, System.EventArgs e)
		{
			// Removes the rows only; messageList is left as it is.
			listViewErrorMsg.Items.Clear();
		}
		#endregion
		//listview Error Message activated
		private void listViewErrorActivate(object sender, System.EventArgs e)
		{
			// Looks up entries whose listIndex equals the selected row and opens a new Message
			// form for each match, with this form as owner.
			foreach (eventMessage em in messageList)
			{
				if(em.listIndex == listViewErrorMsg.SelectedIndex)
				{
					Message msg = new Message(_pmProject,_ResMan);
					msg.ShowMessage(em.e);
					msg.ShowMe(this);
				}
			}
		}

	}

	//eventMessage structure, l'index de la listview et le message
	public class eventMessage
	{
		/// <summary>
		/// Row position in listViewErrorMsg, where 0 is the top row.
		/// </summary>
		public int listIndex;
		public EventLogMessage e;
	}
}
