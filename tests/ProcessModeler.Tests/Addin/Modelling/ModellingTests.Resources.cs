// Diagram > Resources as a user does it in Visio: the dialog of the simulation scenarios, its
// resources and groups.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		[Fact]
		public void TheResourcesDialogRefusesAGroupWithoutMembersAndStaysOpen()
		{
			using (Session session = new Session())
			{
				List<string> boxes = new List<string>();
				string group = null;
				bool open = false;
				// The user adds a group to the scenario and clicks OK; after the message, Cancel.
				session.Click(2032, dialog => Note(dialog, boxes, form =>
				{
					TreeView tree = AllControls(form).OfType<TreeView>().Single();
					tree.SelectedNode = tree.Nodes[0];
					((Button)AllControls(form).First(c => c.Name == "buttonScenarioAddGroup")).PerformClick();
					group = tree.SelectedNode.Text;
					bool closed = false;
					form.FormClosed += delegate { closed = true; };
					form.BeginInvoke((Action)delegate
					{
						((Button)AllControls(form).First(c => c.Name == "buttonOK")).PerformClick();
						open = !closed;
						form.DialogResult = DialogResult.Cancel;
					});
				}));

				Assert.True(open, "The dialog closed");
				Assert.Contains(group, Assert.Single(boxes));
				Assert.Empty(session.Process.PMDrawing.SimulationScenarios);
			}
		}
	}
}
