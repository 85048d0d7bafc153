using System;

namespace PelvoLin.ProcessModeler.Core.Exception
{
	/// <summary>
	/// An error of the process modeler whose message is meant for the user. It may carry the
	/// title of the box that shows it and a level (an error or only a warning).
	/// </summary>
	[Serializable]
	public class PmException : System.Exception
	{
		public enum ExceptionLevel
		{
			Error,
			Warning
		}

		private readonly string title;
		private readonly ExceptionLevel level = ExceptionLevel.Error;

		public PmException(string message)
			: base(message)
		{
		}

		public PmException(string message, string title)
			: base(message)
		{
			this.title = title;
		}

		public PmException(string message, ExceptionLevel level)
			: base(message)
		{
			this.level = level;
		}

		/// <summary>
		/// The title of the box that shows the error; null for the default title.
		/// </summary>
		public string Title
		{
			get { return title; }
		}

		public ExceptionLevel Level
		{
			get { return level; }
		}
	}
}
