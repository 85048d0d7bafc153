/*
 * Exercises the licensing core against the stored License settings. The constructor records the
 * manager's licence and every value below the License key, then deletes that key so each test
 * begins as a first run. Dispose puts the licence back, deletes the key again and rewrites the
 * recorded values. EvaluationStartedDaysAgo moves the stored evaluation start to simulate days
 * that have passed or lie ahead. The tests cover the evaluation, its per-function grace uses, the
 * fall-back to the free edition, an unsigned key, a refused activation and the version comparison.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Microsoft.Win32;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using Xunit;
using CoreLicense = PelvoLin.ProcessModeler.Core.License.License;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace ProcessModeler.Tests.Core.License
{
	/// <summary>
	/// Runs on an empty License settings key (a new user) and puts back the user's own settings
	/// and licence afterwards.
	/// </summary>
	public class LicenseTests : IDisposable
	{
		private readonly CoreLicense previousLicense;
		/// <summary>
		/// Keys are full value paths built by Save, for example "License\EvaluationStart", so
		/// Dispose can hand each one straight to RegistryHelper.SetValue.
		/// </summary>
		private readonly Dictionary<string, object> savedValues = new Dictionary<string, object>();

		public LicenseTests()
		{
			previousLicense = LicenseManager.GetInstance().GetLicense();
			// Saving has to come before the delete, otherwise there is nothing left to restore.
			Save("License", savedValues);
			DeleteLicenseKey();
		}

		public void Dispose()
		{
			LicenseManager.GetInstance().SetLicense(previousLicense);
			// Deleting first drops values the test created; the loop then writes back only what
			// existed before the test.
			DeleteLicenseKey();
			foreach (KeyValuePair<string, object> value in savedValues)
			{
				RegistryHelper.SetValue(value.Key, value.Value);
			}
		}

		/// <summary>
		/// Walks the key tree depth first; a missing key returns without adding anything, as for a
		/// user who never ran the evaluation.
		/// </summary>
		private static void Save(string path, Dictionary<string, object> values)
		{
			using (RegistryKey key = RegistryHelper.GetSubKey(path, false))
			{
				if (key == null)
				{
					return;
				}
				foreach (string name in key.GetValueNames())
				{
					values[path + "\\" + name] = key.GetValue(name);
				}
				foreach (string sub in key.GetSubKeyNames())
				{
					// The sub key name is appended to the path, so a value one level down is
					// stored as "License\Sub\Name".
					Save(path + "\\" + sub, values);
				}
			}
		}

		private static void DeleteLicenseKey()
		{
			using (RegistryKey key = RegistryHelper.GetSubKey(string.Empty, true))
			{
				// With false as the second argument DeleteSubKeyTree does not throw when License
				// is absent, so the constructor and Dispose both work when no such key exists.
				key.DeleteSubKeyTree("License", false);
			}
		}

		private static void EvaluationStartedDaysAgo(int days)
		{
			// The start is stored as UTC ticks in text: 31 puts it 31 days back, a negative count
			// puts it in the future.
			RegistryHelper.SetValue(@"License\EvaluationStart", DateTime.UtcNow.AddDays(-days).Ticks.ToString());
			RegistryHelper.ResetValue(@"License\EvaluationLastCheck");
		}

		[Fact]
		public void NewUserGetsTheEvaluationWithItsFeatures()
		{
			// what the add-in does at its start (AddinLicenseHelper.UpdateEvaluationLicense)
			LicenseManager manager = LicenseManager.GetInstance();
			// On the empty key nothing has started yet, so the grace period cannot have passed.
			Assert.False(new EvalGraceCounter().IsGracePeriodPassed());
			manager.InitEvaluationLicense();

			CoreLicense license = manager.GetLicense();
			Assert.True(license.IsValid());
			Assert.True(license.IsEvaluationPeriod());
			Assert.True(license.GetNatures().Contains(Nature.Evaluation));
			Assert.InRange((license.ExpiresAt() - DateTime.Now).TotalDays, 29, 30.01);
			Assert.True(manager.IsExecutable(Feature.Validator));
			Assert.True(manager.IsExecutable(Feature.XPDLExport));
			Assert.True(LicenseHelper.Instance.IsExportExecutable(true));
			// the evaluation holds the Professional edition: no repository, no add-ons
			Assert.False(manager.IsExecutable(Feature.Repository));
			Assert.False(manager.IsExecutable(Feature.RiskControl));
			Assert.False(manager.IsActivated());
		}

		[Fact]
		public void AfterTheGracePeriodOnlyTheFreeEditionRuns()
		{
			LicenseManager manager = LicenseManager.GetInstance();
			manager.InitEvaluationLicense();
			// 31 days back lies beyond the roughly 30-day evaluation checked in the previous test.
			EvaluationStartedDaysAgo(31);

			// each function may still be used a few times after the evaluation period
			EvalGraceCounter counter = new EvalGraceCounter();
			// Counted uses of Import: three are still allowed, and the fourth reports the grace as
			// passed.
			Assert.False(counter.IsGracePeriodPassed(true, FunctionGraceCounters.Function.Import));
			Assert.False(counter.IsGracePeriodPassed(true, FunctionGraceCounters.Function.Import));
			Assert.False(counter.IsGracePeriodPassed(true, FunctionGraceCounters.Function.Import));
			Assert.True(counter.IsGracePeriodPassed(true, FunctionGraceCounters.Function.Import));
			// With false this call only asks and is not counted; the loop below still gets the
			// full maximum of counted OpenDocument uses.
			Assert.False(counter.IsGracePeriodPassed(false, FunctionGraceCounters.Function.OpenDocument));
			// Running out of Import alone does not end the grace, so licensed features still run.
			Assert.True(manager.IsExecutable(Feature.Validator));

			for (int i = 0; i < FunctionGraceCounters.GetMaximum(FunctionGraceCounters.Function.OpenDocument); i++)
			{
				Assert.False(counter.IsGracePeriodPassed(true, FunctionGraceCounters.Function.OpenDocument));
			}
			// Only after OpenDocument has reached its maximum does the overall check report the
			// grace as passed.
			Assert.True(counter.IsGracePeriodPassed());

			CoreLicense license = manager.GetLicense();
			Assert.False(license.IsValid());
			Assert.True(license.IsUnlicensed());
			Assert.False(manager.IsExecutable(Feature.Validator));

			// what AddinLicenseHelper.CheckLicense does then
			license.EnableFREEProcessModeler();
			Assert.True(license.IsFREEProcessModeler());
			Assert.Equal(Edition.FREE, license.GetHigherEdition());
			Assert.True(manager.IsExecutable(Feature.PE));
			Assert.True(manager.IsExecutable(Feature.AttributeExplorer));
			Assert.False(manager.IsExecutable(Feature.Validator));
			Assert.False(manager.IsExecutable(Feature.Simulation));
			Assert.False(LicenseHelper.Instance.IsImportExportExecutable());
		}

		[Fact]
		public void TurningTheClockBackEndsTheEvaluation()
		{
			// an evaluation start in the future means the clock was set back
			EvaluationStartedDaysAgo(-2);
			Assert.True(new EvalGraceCounter().IsEvaluationPeriodPassed());
		}

		[Fact]
		public void AKeyTheVendorDidNotSignGrantsNothing()
		{
			// The terms are base64url encoded (no padding, '-' and '_' in place of '+' and '/')
			// and joined to a signature by a dot; the signature is not made from these terms.
			string terms = Convert.ToBase64String(Encoding.UTF8.GetBytes("version=pm4;editions=Enterprise,SOX;natures=Site;rdbms=MYSQL;repository=Enterprise"))
				.TrimEnd('=').Replace('+', '-').Replace('/', '_');
			string signature = Convert.ToBase64String(new byte[256]).TrimEnd('=');
			CoreLicense forged = new CoreLicense("Someone", terms + "." + signature);

			Assert.False(forged.IsValid());
			Assert.False(forged.IsValidForRepository());
			Assert.True(forged.IsUnlicensed());
			// Editions named in the terms are not reported when the signature does not hold.
			Assert.Empty(forged.GetEditions());

			LicenseManager.GetInstance().SetLicense(forged);
			Assert.False(LicenseManager.GetInstance().IsExecutable(Feature.Repository));
			// Unlike the free edition enabled in the grace test, this licence grants not even the
			// attribute explorer.
			Assert.False(LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer));
		}

		[Fact]
		public void ActivationIsRefusedByTheService()
		{
			LicenseManager manager = LicenseManager.GetInstance();
			// The key text does not have the terms.signature form.
			manager.SetLicense(new CoreLicense("Someone", "not-a-key"));

			LicenseException refused = Assert.Throws<LicenseException>(() => manager.Activate(string.Empty));
			Assert.False(string.IsNullOrEmpty(refused.Message));
			Assert.False(manager.IsActivated());
			// A refused activation stores no activation key.
			Assert.Null(RegistryHelper.GetValueData(@"License\ActivationKey"));
		}

		[Fact]
		public void TheBuildIsComparedWithTheLicenceVersion()
		{
			PelvoLin.ProcessModeler.Core.License.Version build = BuildInfo.SWVersion;
			// The build is the pm4 version, and CompareTo gives opposite signs in the two
			// directions against pm2_2.
			Assert.Equal(0, build.CompareTo(PelvoLin.ProcessModeler.Core.License.Version.pm4));
			Assert.True(build.CompareTo(PelvoLin.ProcessModeler.Core.License.Version.pm2_2) > 0);
			Assert.True(PelvoLin.ProcessModeler.Core.License.Version.pm2_2.CompareTo(build) < 0);
		}
	}
}
