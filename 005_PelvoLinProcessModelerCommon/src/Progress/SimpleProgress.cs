using System;
using System.Windows.Forms;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Common.Progress
{
	/// <summary>
	/// Simple progress dialog controller.
	/// </summary>
	public class SimpleProgress: IProgress, IWin32Window
	{
		/// <summary>
		/// This stays zero until something assigns Handle. The Handle getter waits for that.
		/// </summary>
		private IntPtr handle = IntPtr.Zero;
		private bool started   = false;
		private bool closed    = false;
		/// <summary>
		/// hold, close, reset and toFront are only stored here. Apart from close being set in
		/// CloseProgressForm, this class never acts on them.
		/// </summary>
		private bool hold      = false; // capability to hold the operation once the dialog is created
		private bool close     = false; // capability to make the dialog self-destruct
		private bool reset     = false; // caption and progressbar should be reset
		private bool toFront   = false; // form should be brought to front
		private string caption = null; // title of the form
		private string label   = null; // info message
		private SimpleProgressForm simpleProgressForm = null;
		
		/// <summary>
		/// Default constructor
		/// </summary>
		/// <param name="callingControl">Control</param>
		/// <param name="title">string</param>
		/// <param name="info">string</param>
		/// <param name="button1Text">string</param>
		private SimpleProgress(Control callingControl, string title, string info, string button1Text, Icon icon)
		{
			caption = title;
			label   = info;

			// The form is shown at construction time, so creating a SimpleProgress always puts the
			// dialog on screen.
			simpleProgressForm = new SimpleProgressForm(this, icon);
			simpleProgressForm.Show(callingControl, button1Text);
		}

		#region IProgress Members

		/// <summary>
		/// Sets the current activity's info
		/// </summary>
		/// <param name="info">New info message</param>
		/// <param name="resetProgress">Whether to reset progress</param>
		public void SetInfo(string info, bool resetProgress)
		{
			label = info;
			reset = resetProgress;
			// Any new info clears hold, so an operation on hold resumes once the info is updated.
			hold  = false;
		}

		/// <summary>
		/// Sets the current caption and activity's info
		/// </summary>
		/// <param name="title">New caption</param>
		/// <param name="info">New info message</param>
		/// <param name="resetProgress">Whether to reset progress</param>
		public void SetInfo(string title, string info, bool resetProgress)
		{
			// The caption is set before the shared overload updates label, reset and hold.
			caption = title;
			SetInfo(info, resetProgress);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Sets the current caption and activity's info
		/// </summary>
		/// <param name="title">New title of the form</param>
		/// <param name="info">New info message</param>
		/// <param name="resetProgress">Whether to reset progress</param>
		/// <param name="bringToFront">Whether to bring the form to the front</param>
		public void SetInfo(string title, string info, bool resetProgress, bool bringToFront)
		{
			// toFront is set first, and the call then falls through the shorter overloads.
			toFront = bringToFront;
			SetInfo(title, info, resetProgress);
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Determines if operation needs to be on hold
		/// </summary>
		public bool Hold
		{
			get { return hold;  }
			set { hold = value; }
		}

		/// <summary>
		/// Determines if dialog needs to be closed
		/// </summary>
		public bool Close
		{
			get { return close;  }
			set { close = value; }
		}

	
		/// <summary>
		/// Determines if progress & title caption need to be reset
		/// </summary>
		public bool Reset
		{
			get { return reset;  }
			set { reset = value; }
		}

		/// <summary>
		/// Determines if dialog needs to be brought to front
		/// </summary>
		public bool ToFront
		{
			get { return toFront;  }
			set { toFront = value; }
		}

		/// <summary>
		/// Caption
		/// </summary>
		public string Caption
		{
			get { return caption;	}
			set { caption = value;	}
		}

		/// <summary>
		/// Label
		/// </summary>
		public string Label
		{
			get { return label;	 }
			set { label = value; }
		}
		
		/// <summary>
		/// Handle
		/// </summary>
		public IntPtr Handle
		{
			get
			{
				// This pumps the calling thread's message queue until a handle is set or the
				// dialog is closed. If the dialog closes first, it returns IntPtr.Zero. If neither
				// happens, it never returns.
				while (handle == IntPtr.Zero && !closed)
					Application.DoEvents();

				return handle;
			}
			set
			{
				handle = value;
			}
		}

		/// <summary>
		/// Is progress bar started
		/// </summary>
		public bool Started
		{
			get { return started;	}
			set { started = value;	}
		}

		/// <summary>
		/// Is progress bar closed
		/// </summary>
		public bool Closed
		{
			get { return closed;	}
			set { closed = value;	}
		}

		#endregion

		#region Public Static Methods

	   /// <summary>
	   /// Close simple progress form
	   /// </summary>
	   public void CloseProgressForm()
	   {
		   // make sure progress form has started before closing it
		   while (!started)
			   Application.DoEvents();
	
		   // set close flag to true
		   close = true;

		   // make sure form has closed
		   while (!closed)
			   Application.DoEvents();
	   }

	   /// <summary>
	   /// Show progress form
	   /// </summary>
	   /// <param name="title">string</param>
	   /// <param name="info">string</param>
	   public static SimpleProgress ShowProgressForm(string title, string info, Icon icon)
	   {
		   // No calling control is passed.
		   return ShowProgressForm(null, title, info, icon);
	   }

	   /// <summary>
	   /// Show progress form
	   /// </summary>
	   /// <param name="callingControl">Control</param>
	   /// <param name="title">string</param>
	   /// <param name="info">string</param>
	   public static SimpleProgress ShowProgressForm(Control callingControl, string title, string info, Icon icon)
	   {
		   // No button text is passed.
		   return ShowProgressForm(callingControl, title, info, null, icon);
	   }

	   /// <summary>
	   /// Show progress form
	   /// Use it, when need to display button1
	   /// </summary>
	   /// <param name="callingControl">Control</param>
	   /// <param name="title">string</param>
	   /// <param name="info">string</param>
	   /// <param name="button1Text">string</param>
	   /// <returns></returns>
	   public static SimpleProgress ShowProgressForm(Control callingControl, string title, string info, string button1Text, Icon icon)
	   {
		   // The constructor is private, so these static methods are the only way to create an
		   // instance.
		   return new SimpleProgress(callingControl, title, info, button1Text, icon);
	   }
		#endregion
	}
}
