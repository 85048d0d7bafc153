/*
 * Decides which license dialogs the add-in shows and moves the license to free mode when the
 * evaluation grace period or version checks fail. One lazily created instance keeps a flag across
 * calls, so the extra checks for a valid, non-evaluation license run only on the first
 * CheckLicense. UpdateEvaluationLicense initialises an evaluation license without any dialog while
 * the grace counter allows it. CheckLicense tests the startup form, grace, expiry, version and
 * activation in that order, then warns if free mode is on.
 */
using System;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.License {
    public class AddinLicenseHelper {
        /// <summary>
        /// Created on first read of Instance and reused for every later call.
        /// </summary>
        private static AddinLicenseHelper instance;

        /// <summary>
        /// Cleared after the first check of a valid, non-evaluation license, so the expiry, version
        /// and activation dialogs appear at most once per instance.
        /// </summary>
        private bool showLicenseDialog = true;

        private AddinLicenseHelper() { }

        public static AddinLicenseHelper Instance {
            get {
                if (instance == null) {
                    instance = new AddinLicenseHelper();
                }
                return instance;
            }
        }

        public void UpdateEvaluationLicense() {
            // Same entry test as CheckLicense: no valid license, or still in evaluation.
            if (!LicenseManager.GetInstance().GetLicense().IsValid() || LicenseManager.GetInstance().GetLicense().IsEvaluationPeriod()) {
                EvalGraceCounter counter = new EvalGraceCounter();
                if (!counter.IsGracePeriodPassed()) {
                    LicenseManager.GetInstance().InitEvaluationLicense();
                }
            }
        }

        public void CheckLicense(ILicenseChangedHandler licenseChangedHandler, FunctionGraceCounters.Function function) {
            if (!LicenseManager.GetInstance().GetLicense().IsValid() || LicenseManager.GetInstance().GetLicense().IsEvaluationPeriod()) {
                StartupForm startupForm = new StartupForm();
                // Any result other than Cancel returns at once and skips the free-mode warning at
                // the end.
                if (startupForm.ShowDialog() == DialogResult.Cancel) {
                    EvalGraceCounter evalGraceCounter = new EvalGraceCounter();
                    // When grace has passed for this function, the license drops to free mode and
                    // the form opens with false; otherwise evaluation restarts.
                    if (evalGraceCounter.IsGracePeriodPassed(true, function)) {
                        LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();
                        LicenseForm noLicenseForm = new LicenseForm(false, licenseChangedHandler);
                        noLicenseForm.ShowDialog();
                    } else {
                        LicenseManager.GetInstance().InitEvaluationLicense();
                        EvalInfoForm evalInfoForm = new EvalInfoForm(licenseChangedHandler, function);
                        evalInfoForm.ShowDialog();
                    }
                } else {
                    return;
                }
            } else {
                if (showLicenseDialog) {
                    // An expired license is reset, the user is warned, then offered the license
                    // form.
                    if (LicenseManager.GetInstance().GetLicense().HasExpired()) {
                        LicenseManager.GetInstance().GetLicense().ResetLicense();
                        MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired") + " " + LicenseManager.GetInstance().GetLicense().ExpiresAt().ToShortDateString(),
                            CoreResourceHelper.Instance.GetStringValue("pm.license.exception.expired.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        LicenseForm noLicenseForm = new LicenseForm(false, licenseChangedHandler);
                        noLicenseForm.ShowDialog();
                    } else if (BuildInfo.SWVersion.CompareTo(LicenseManager.GetInstance().GetLicense().GetVersion()) > 0
                            || BuildInfo.SWVersion.CompareTo(LicenseManager.GetInstance().GetLicense().GetVersion()) < 0) {
                        // Reached when the build version is newer or older than the license
                        // version; any mismatch means free mode.
                        LicenseManager.GetInstance().GetLicense().EnableFREEProcessModeler();
                        LicenseForm noLicenseForm = new LicenseForm(false, licenseChangedHandler);
                        noLicenseForm.ShowDialog();
                    } else if (!LicenseManager.GetInstance().IsActivated()) {
                        // Passes true only if the license is valid but not activated.
                        LicenseForm licenseForm = new LicenseForm(LicenseManager.GetInstance().GetLicense().IsValid(), licenseChangedHandler);
                        licenseForm.ShowDialog();
                    }
                }
                // Set even when no dialog opened, so later calls skip this whole branch.
                showLicenseDialog = false;
            }

            // Runs on every path except the early return, whether free mode was set in this call
            // or before.
            if (LicenseManager.GetInstance().GetLicense().IsFREEProcessModeler()) {
                MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.license.exception.license.invalid"),
                    CoreResourceHelper.Instance.GetStringValue("pm.license.exception.license.invalid.title"), MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
    }
}
