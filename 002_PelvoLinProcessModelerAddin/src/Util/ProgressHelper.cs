using System;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Progress;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// This class is used to show appropriate progress dialogs.
    /// </summary>
    public class ProgressHelper
    {
        /// <summary>
        /// Initialize a new <see cref="ProgressHelper" /> object.
        /// </summary>
        private ProgressHelper()
        {
        }

        /// <summary>
        /// Shows (time based) simple progress dialog to the user. Provided title will be
        /// used as caption of the dialog and progress operation message.
        /// </summary>
        /// <param name="title">Dialog caption and operation message.</param>
        /// <returns>Newly created <see cref="SimpleProgress" /> instance which
        /// controls progress dialog.</returns>
        /// <remarks>This method does not block while waiting for progress dialog
        /// to close, so it can be used for showing progress in non-blocking mode.
        /// To close progress dialog use returned <see cref="SimpleProgress" />instance.
        /// </remarks>
        public static SimpleProgress ShowSimpleProgress(string title)
        {
            // No calling control is disabled and no separate info text is passed, so the title is
            // the only text handed to the dialog.
            return ShowSimpleProgress(null, title, null);
        }

        /// <summary>
        /// Shows (time based) simple progress dialog to the user. Provided title will be
        /// used as caption of the dialog and provided info as progress operation message.
        /// </summary>
        /// <param name="title">Dialog caption.</param>
        /// <param name="info">Operation message.</param>
        /// <returns>Newly created <see cref="SimpleProgress" /> instance which
        /// controls progress dialog.</returns>
        /// <remarks>This method does not block while waiting for progress dialog
        /// to close, so it can be used for showing progress in non-blocking mode.
        /// To close progress dialog use returned <see cref="SimpleProgress" />instance.
        /// </remarks>
        public static SimpleProgress ShowSimpleProgress(string title, string info)
        {
            // Same as the three-argument overload with a null calling control, so no control is
            // disabled while this dialog is open.
            return ShowSimpleProgress(null, title, info);
        }

        /// <summary>
        /// Shows (time based) simple progress dialog to the user. Provided title will be
        /// used as caption of the dialog and provided info as progress operation message.
        /// </summary>
        /// <param name="callingControl">Control that calls this operation.
        /// This control will be disabled during operation execution to make sure that
        /// no other operation can be executed.</param>
        /// <param name="title">Dialog caption.</param>
        /// <param name="info">Operation message.</param>
        /// <returns>Newly created <see cref="SimpleProgress" /> instance which
        /// controls progress dialog.</returns>
        /// <remarks>This method does not block while waiting for progress dialog
        /// to close, so it can be used for showing progress in non-blocking mode.
        /// To close progress dialog use returned <see cref="SimpleProgress" />instance.
        /// </remarks>
        public static SimpleProgress ShowSimpleProgress(Control callingControl, string title, string info)
        {
            // Every simple overload ends here, so all simple dialogs share the same null fourth
            // argument and the icon from the shared IconHelper.Instance.
            return SimpleProgress.ShowProgressForm(callingControl, title, info, null, IconHelper.Instance.GetIcon());
        }

        /// <summary>
        /// Shows progress for a given <see cref="IJobExecutor" /> instance.
        /// </summary>
        /// <param name="jobExecutor">Job executor whose progress must be shown.</param>
        /// <param name="closeOnCompletion"><b>true</b> to close progress dialog when job completes;
        /// otherwise leave it open.</param>
        /// <param name="useExecuteThread"><b>true</b> to call job operation from the thread that 
        /// runs progress dialog; otherwise call it in the calling thread.</param>
        /// <param name="caption">Progress dialog caption and operation message.</param>
        /// <returns>Newly created <see cref="ProgressForm" /> instance which
        /// controls progress dialog.</returns>
        /// <remarks>This method does not block while waiting for progress dialog
        /// to close, so it can be used for showing progress in non-blocking mode.
        /// To close progress dialog use returned <see cref="ProgressForm" />instance.
        /// </remarks>
        public static ProgressForm ShowProgress(IJobExecutor jobExecutor, bool closeOnCompletion, 
            bool useExecuteThread, string caption)
        {
            // The flags are passed to the ProgressForm constructor unchanged, and the icon comes
            // from the same IconHelper as the simple dialogs, so both kinds look alike.
            return new ProgressForm(jobExecutor, closeOnCompletion, useExecuteThread, caption,
                IconHelper.Instance.GetIcon());
        }
    }
}
