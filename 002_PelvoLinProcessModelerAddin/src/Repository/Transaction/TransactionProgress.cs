/*
 * Shows one shared progress window for repository transactions and forwards transaction events
 * from TransactionManager to it. SetVisible(true) runs only when the license allows the Repository
 * feature: it creates and shows the form, then subscribes four handlers to the manager.
 * SetVisible(false), Close and WindowClose unsubscribe those handlers and close the form, and
 * WindowClose also drops the form reference. Each handler passes its event on to the form only
 * while the form is visible, and it logs and displays any exception. A flag keeps the
 * subscriptions from being added twice or removed twice.
 */
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using PelvoLin.ProcessModeler.Core.Util;
using Microsoft.Office.Interop.Visio;
using System;
using System.ComponentModel;

namespace PelvoLin.ProcessModeler.Addin.Repository.Transaction
{
    public class TransactionProgress
    {
        private TransactionProgressStyleForm transactionProgressStyleForm;
        /// <summary>
        /// Holds the single shared instance; the Instance getter creates it on first access and
        /// returns the same object afterwards.
        /// </summary>
        private static TransactionProgress instance;

        /// <summary>
        /// The handler delegates are stored in fields so that RemoveEvents can unsubscribe the same
        /// delegates that AddEvents subscribed.
        /// </summary>
        private DoWorkEventHandler onTransactionStart;
        private ProgressChangedEventHandler onTransactionProgress;
        private RunWorkerCompletedEventHandler onTransactionComplete;

        private EventHandler onTransactionAdded;
        /// <summary>
        /// Records whether the four handlers are currently attached to a TransactionManager, so
        /// that AddEvents and RemoveEvents each act at most once in a row.
        /// </summary>
        private bool eventHandlersAdded = false;

        public static TransactionProgress Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TransactionProgress();
                }
                return instance;
            }
        }

        #region Methods

        /// <summary>
        /// Inits the form.
        /// </summary>
        private void InitForm()
        {
            // The form is built only when no form object is held, so repeated calls reuse the
            // existing form.
            if (transactionProgressStyleForm == null)
            {
                transactionProgressStyleForm = new TransactionProgressStyleForm();
                // Wraps the Visio application in an OfficeHWND so the form can be shown with Visio
                // as its owner.
                OfficeHWND visio = new OfficeHWND();
                visio.VisioApplication = VisioApplication.Instance.Application;
                try
                {
                    transactionProgressStyleForm.Show(visio);
                }
                catch (Exception e)
                {
                    // If Show fails, the error is only logged and setup continues, so the handler
                    // delegates below are still assigned.
                    PMLogger.Instance.Log(GetType(), e);
                }
                // AddEvents subscribes these fields, so InitForm must run before it; SetVisible
                // keeps that order.
                onTransactionStart = OnTransactionStart;
                onTransactionProgress = OnTransactionProgress;
                onTransactionComplete = OnTransactionComplete;

                onTransactionAdded = OnTransactionAdded;
            }
        }

        public void WindowClose(Window window)
        {
            // Windows are matched by caption, so only a window whose caption equals the form's
            // text triggers cleanup; with no form held, nothing happens.
            if (transactionProgressStyleForm != null && window.Caption == transactionProgressStyleForm.Text)
            {
                RemoveEvents(TransactionManager.Instance);

                transactionProgressStyleForm.Close();
                // Clearing the reference makes the next InitForm build a fresh form.
                transactionProgressStyleForm = null;
            }
        }
        /// <summary>
        /// Sets visibility to false.
        /// </summary>
        public void Close()
        {
            // Goes through SetVisible, so closing is also subject to the license check and does
            // nothing when the feature is not executable.
            SetVisible(false);
        }

        /// <summary>
        /// Determines whether this instance is visible.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </returns>
        public Boolean IsVisible()
        {
            try
            {

                // A form that was never created or was released by WindowClose counts as not
                // visible.
                if (transactionProgressStyleForm == null)
                {
                    return false;
                }
                return transactionProgressStyleForm.Visible;
            }
            catch (Exception e)
            {
                // Any exception while reading Visible is logged and treated as not visible, so
                // callers get false instead of an error.
                PMLogger.Instance.Log(GetType(), e);
            }
            return false;
        }

        /// <summary>
        /// Sets the visible.
        /// </summary>
        /// <param name="visibility">if set to <c>true</c> [visibility].</param>
        public void SetVisible(Boolean visibility)
        {
            // When the Repository feature is not executable, the call changes nothing and the menu
            // buttons are not refreshed.
            if (LicenseManager.GetInstance().IsExecutable(GetFeature()))
            {
                try
                {
                    if (visibility)
                    {
                        // An already visible form is left as it is, so the handlers are not
                        // subscribed a second time.
                        if (!IsVisible())
                        {
                            this.InitForm();
                            int left = Preferences.Instance.GetInt(Preferences.EntryId.TransactionProgressWidth);
                            int top = Preferences.Instance.GetInt(Preferences.EntryId.TransactionProgressHeight);

                            // The form is made visible before the handlers are attached, because
                            // each handler checks IsVisible and drops events otherwise.
                            transactionProgressStyleForm.Visible = true;

                            AddEvents(TransactionManager.Instance);
                        }
                    }
                    else
                    {
                        // Unsubscribing has its own try so that a failure here is logged and the
                        // form is still closed below.
                        try
                        {
                            RemoveEvents(TransactionManager.Instance);
                        }
                        catch (Exception e)
                        {
                            PMLogger.Instance.Log(GetType(), e);
                        }

                        try
                        {
                            if (transactionProgressStyleForm != null)
                            {
                                transactionProgressStyleForm.Close();
                            }
                        }
                        catch
                        {
                            // ignore
                        }

                    }
                    // Runs after either branch, so the menu's pressed-button state follows the new
                    // visibility.
                    VisioMenu.Instance.UpdatePressButtons();
                }
                catch (Exception e)
                {
                    // Failures are logged and also shown to the user.
                    PMLogger.Instance.Log(GetType(), e);
                    ExceptionUtil.Instance.ShowException(e);
                }
            }
        }


        /// <summary>
        /// Gets the feature.
        /// </summary>
        /// <returns></returns>
        public Feature GetFeature()
        {
            // This feature is what the license check in SetVisible tests.
            return Feature.Repository;
        }

        /// <summary>
        /// Adds the events.
        /// </summary>
        /// <param name="transactionManager">The transaction manager.</param>
        public void AddEvents(TransactionManager transactionManager)
        {
            // The guard prevents double subscription, which would make the form receive each event
            // twice.
            if (!eventHandlersAdded)
            {
                transactionManager.TransactionAdded += onTransactionAdded;

                transactionManager.TransactionCompleted += onTransactionComplete;
                transactionManager.TransactionProgressChanged += onTransactionProgress;
                transactionManager.TransactionStarted += onTransactionStart;

                eventHandlersAdded = true;
            }
        }
        /// <summary>
        /// Removes the events.
        /// </summary>
        /// <param name="transactionManager">The transaction manager.</param>
        public void RemoveEvents(TransactionManager transactionManager)
        {
            // Without the guard, calling this while nothing is attached would only clear the flag;
            // with it, the call does nothing.
            if (eventHandlersAdded)
            {
                transactionManager.TransactionAdded -= onTransactionAdded;

                transactionManager.TransactionCompleted -= onTransactionComplete;
                transactionManager.TransactionProgressChanged -= onTransactionProgress;
                transactionManager.TransactionStarted -= onTransactionStart;

                eventHandlersAdded = false;
            }
        }

        /// <summary>
        /// Called when [transaction added].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void OnTransactionAdded(Object sender, EventArgs e)
        {
            try
            {
                // Events that arrive while the form is hidden or missing are discarded rather than
                // queued, and form errors are logged and displayed instead of being passed back to
                // the manager.
                if (IsVisible())
                {
                    transactionProgressStyleForm.OnTransactionAdded(sender, e);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(GetType(), ex);
                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when [active transaction progress].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="ProgressChangedEventArgs"/> instance containing the event data.</param>
        private void OnTransactionProgress(Object sender, ProgressChangedEventArgs e)
        {
            try
            {
                // Progress updates are forwarded with their ProgressChangedEventArgs unchanged;
                // the form decides how to render them.
                if (IsVisible())
                {
                    transactionProgressStyleForm.OnTransactionProgress(sender, e);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(GetType(), ex);
                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when [transaction completed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void OnTransactionComplete(System.Object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                if (IsVisible())
                {
                    // The completion arguments, including any error or cancellation state they
                    // carry, are passed on to the form as is.
                    transactionProgressStyleForm.OnTransactionComplete(sender, e);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(GetType(), ex);
                ExceptionUtil.Instance.ShowException(ex);
            }
        }

        /// <summary>
        /// Called when [transaction started].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DoWorkEventArgs"/> instance containing the event data.</param>
        private void OnTransactionStart(Object sender, DoWorkEventArgs e)
        {
            try
            {
                if (IsVisible())
                {
                    // Like the other handlers, this one forwards only while the form is visible,
                    // so starting a transaction does not open the window.
                    transactionProgressStyleForm.OnTransactionStart(sender, e);
                }
            }
            catch (Exception ex)
            {
                PMLogger.Instance.Log(GetType(), ex);
                ExceptionUtil.Instance.ShowException(ex);
            }
        }




        #endregion Methods



    }
}
