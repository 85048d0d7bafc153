using System;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Exception;

namespace PelvoLin.ProcessModeler.Core.Util
{
	/// <summary>
	/// Shows an exception to the user in a message box (a warning box for a PmException of level
	/// Warning, titled by its own title where it has one) and logs it.
	/// </summary>
	public class ExceptionUtil
	{
		private static ExceptionUtil instance;

		private ExceptionUtil()
		{
		}

		public static ExceptionUtil Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ExceptionUtil();
				}
				return instance;
			}
		}

		public void ShowException(System.Exception exception)
		{
			ShowException(null, exception);
		}

		/// <summary>
		/// Shows the exception under the given message, which tells what the user's action failed at.
		/// </summary>
		public void ShowException(System.Exception exception, string message)
		{
			ShowException(null, exception, message);
		}

		public void ShowException(IWin32Window owner, System.Exception exception)
		{
			ShowException(owner, exception, null);
		}

		/// <summary>
		/// Shows the exception modal to the given owner window (or to the active window when
		/// owner is null).
		/// </summary>
		private void ShowException(IWin32Window owner, System.Exception exception, string leadMessage)
		{
			if (exception == null)
			{
				return;
			}

			PMLogger.Instance.ErrorLog(typeof(ExceptionUtil), exception.Message);
			PMLogger.Instance.DebugLog(exception);

			string title = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.error", false);
			string message = exception.Message;
			MessageBoxIcon icon = MessageBoxIcon.Error;

			PmException pmException = exception as PmException;
			if (pmException != null)
			{
				if (pmException.Level == PmException.ExceptionLevel.Warning)
				{
					title = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.warning", false);
					icon = MessageBoxIcon.Warning;
				}
				if (!String.IsNullOrEmpty(pmException.Title))
				{
					title = pmException.Title;
				}
			}
			else if (exception.InnerException != null)
			{
				// Wrapped exceptions (from reflection or worker threads) carry the cause inside;
				// its message tells the user what went wrong.
				message += Environment.NewLine + exception.InnerException.Message;
			}
			if (!String.IsNullOrEmpty(leadMessage))
			{
				message = leadMessage + Environment.NewLine + message;
			}

			if (owner != null)
			{
				MessageBox.Show(owner, message, title, MessageBoxButtons.OK, icon);
			}
			else
			{
				MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
			}
		}
	}
}
