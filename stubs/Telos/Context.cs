// Stand-in for the Telos framework's request context (thread, session, application) and its
// exception recorder. The real ones are filled by the Telos application server; here the host
// and the tests fill them.
using System;
using System.Collections;

namespace Telos.Context
{
	public enum ExceptionTypes { Sistema = 1 }

	public class TelosApplicationContext
	{
		public string FullOnlineRptExpPath { get; set; }
	}

	public class TelosSessionContext
	{
		public Hashtable CustomValue { get; } = new Hashtable();
		public string UserId { get; set; }
		public string UserName { get; set; }
		public TelosApplicationContext Application { get; set; } = new TelosApplicationContext();
	}

	/// <summary>Records the last error raised by a control: package, code and text.</summary>
	public class TelosExceptionContext
	{
		public string Package { get; private set; }
		public int Code { get; private set; }
		public string Text { get; private set; }

		public void Raise(string package, int code) { Raise(package, code, ""); }
		public void Raise(string package, ExceptionTypes type) { Raise(package, (int)type, type.ToString()); }
		public void Raise(string package, int code, string text)
		{
			Package = package;
			Code = code;
			Text = text;
		}

		public string FullDescription
		{
			get { return Package + " " + Code + (string.IsNullOrEmpty(Text) ? "" : ": " + Text); }
		}
	}

	public class TelosThreadContext
	{
		[ThreadStatic] private static TelosThreadContext current;
		public static TelosThreadContext Current { get { return current; } set { current = value; } }

		public TelosSessionContext Session { get; set; } = new TelosSessionContext();
		public Hashtable CustomValue { get; } = new Hashtable();
		public TelosExceptionContext Exception { get; } = new TelosExceptionContext();
	}
}
