// Stand-in for the robot controller the pendant sits on (a device, not rebuilt here) and its event log.
// The event log is the XML file named by the environment variable CONTROLLER_EVENTLOG, read when the Controller is created:
// <EventLog><Message Category="11" Number="2394" Type="Error" TimeStamp="2026-12-11T09:15:02"><Title>..</Title>..</Message></EventLog>
// in the order written. Messages added to the file later are written to the log then: MessageWritten is raised for each
// on the thread that created the Controller.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace ABB.Robotics.Controllers
{
	using ABB.Robotics.Controllers.EventLogDomain;

	public class Controller : IDisposable
	{
		public Controller()
		{
			// The log is read from the file named by CONTROLLER_EVENTLOG, unlike the pendant's
			// Controller(), which connects to the controller it runs on.
			EventLog = new EventLog(Environment.GetEnvironmentVariable("CONTROLLER_EVENTLOG"));
		}

		public EventLog EventLog { get; private set; }

		public void Dispose()
		{
			EventLog.Dispose();
		}
	}
}

namespace ABB.Robotics.Controllers.EventLogDomain
{
	/// <summary>
	/// The type of a category is its id
	/// </summary>
	public enum CategoryType
	{
		Process = 11
	}

	public enum EventLogEntryType
	{
		Information,
		Warning,
		Error
	}

	public class EventLog : IDisposable
	{
		string _file;
		List<EventLogMessage> _messages;
		SynchronizationContext _context;
		Timer _timer;

		public EventLog(string file)
		{
			_file = file;
			_messages = Read();
			_context = SynchronizationContext.Current ?? new SynchronizationContext();
			_timer = new Timer(delegate { _context.Post(ReadWritten, null); }, null, 500, 500);
		}

		public event MessageWrittenEventHandler MessageWritten;

		List<EventLogMessage> Read()
		{
			return XDocument.Load(_file).Root.Elements("Message").Select(m => new EventLogMessage(m)).ToList();
		}

		/// <summary>
		/// Writes the messages added to the file since it was last read
		/// </summary>
		void ReadWritten(object state)
		{
			if (_timer == null)
				return;
			List<EventLogMessage> messages;
			try
			{
				messages = Read();
			}
			catch (XmlException)
			{
				// the file is being written: read it next time
				return;
			}
			for (int i = _messages.Count; i < messages.Count; i++)
			{
				_messages.Add(messages[i]);
				if (MessageWritten != null)
					MessageWritten(this, new MessageWrittenEventArgs(messages[i]));
			}
		}

		/// <summary>
		/// The categories of the messages, the process category always among them
		/// </summary>
		public EventLogCategory[] GetCategories()
		{
			ILookup<int, EventLogMessage> categories = _messages.ToLookup(m => m.CategoryId);
			return categories.Select(c => c.Key).Union(new[] { (int)CategoryType.Process })
				.Select(id => new EventLogCategory((CategoryType)id, categories[id])).ToArray();
		}

		public void Dispose()
		{
			if (_timer != null)
			{
				_timer.Dispose();
				_timer = null;
			}
		}
	}

	public class EventLogCategory : IDisposable
	{
		public EventLogCategory(CategoryType type, IEnumerable<EventLogMessage> messages)
		{
			Type = type;
			Messages = new EventLogMessageCollection(messages);
		}

		public CategoryType Type { get; private set; }
		public EventLogMessageCollection Messages { get; private set; }

		public void Dispose()
		{
		}
	}

	public class EventLogMessageCollection : List<EventLogMessage>
	{
		public EventLogMessageCollection(IEnumerable<EventLogMessage> messages) : base(messages)
		{
		}
	}

	public class EventLogMessage : IDisposable
	{
		public EventLogMessage(XElement message)
		{
			CategoryId = (int)message.Attribute("Category");
			Number = (int)message.Attribute("Number");
			Type = (EventLogEntryType)Enum.Parse(typeof(EventLogEntryType), (string)message.Attribute("Type"));
			TimeStamp = (DateTime)message.Attribute("TimeStamp");
			Title = (string)message.Element("Title");
			Body = message.ToString();
		}

		public int CategoryId { get; private set; }
		public int Number { get; private set; }
		public EventLogEntryType Type { get; private set; }
		public DateTime TimeStamp { get; private set; }
		public string Title { get; private set; }
		/// <summary>
		/// The message as XML: Title, Description, Consequences, Causes and Actions
		/// </summary>
		public string Body { get; private set; }

		/// <summary>
		/// Releases nothing: the message holds only what was read from the file
		/// </summary>
		public void Dispose()
		{
		}
	}

	public delegate void MessageWrittenEventHandler(object sender, MessageWrittenEventArgs e);

	public class MessageWrittenEventArgs : EventArgs
	{
		public MessageWrittenEventArgs(EventLogMessage message)
		{
			Message = message;
		}

		public EventLogMessage Message { get; private set; }
	}
}
