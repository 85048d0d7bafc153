using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using Xunit;

namespace ProcessModeler.Tests.Core.Util
{
	public class CoreResourceHelperTests
	{
		[Fact]
		public void LicenceDialogCaptionsAreReadByKeyAndDiffer()
		{
			// the licence dialog picks the action of a button by comparing its caption with these texts
			ResourceHelper strings = CoreResourceHelper.Instance;
			string activate = strings.GetStringValue("pm.license.form.button.activate");
			string activateLater = strings.GetStringValue("pm.license.form.button.activatelater");
			string getEvaluation = strings.GetStringValue("pm.license.form.button.geteval");

			Assert.Equal("Activate", activate);
			Assert.NotEqual(activate, activateLater);
			Assert.NotEqual(activate, getEvaluation);
		}
	}
}
