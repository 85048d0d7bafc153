// The simulation scenarios of Diagram > Resources as a user keeps them with the document.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using Xunit;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		[Fact]
		public void ScenariosResetToTheFactoryDefaultDoNotComeBackWithTheSavedDocument()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsd");
			using (Session session = new Session())
			{
				// The user adds a resource to the scenario and saves the document ...
				session.Click(2032, dialog =>
				{
					TreeView tree = AllControls(dialog).OfType<TreeView>().Single();
					tree.SelectedNode = tree.Nodes[0];
					((Button)AllControls(dialog).First(c => c.Name == "buttonScenarioAddResource")).PerformClick();
				});
				session.Document.SaveAs(file);
				// ... then resets the scenarios to the factory default ("Yes" to the question), saves the
				// document again and opens it anew.
				session.Click(2032, dialog =>
				{
					if (dialog.GetType().Name == "MessageBoxForm")
						AllControls(dialog).OfType<Button>().First(b => b.Text.Replace("&", "") == "Yes").PerformClick();
					else
						dialog.BeginInvoke((Action)(() => ((Button)AllControls(dialog).First(c => c.Name == "buttonReset")).PerformClick()));
				});
				session.Document.Save();
				session.Document.Close();

				Document document = Answering(null, () => session.Application.Documents.Open(file));
				Idle();
				Assert.Empty(VisibleVisioDocument.GetInstance(document, false).PMDrawing.SimulationScenarios);
			}
			File.Delete(file);
		}
	}
}
