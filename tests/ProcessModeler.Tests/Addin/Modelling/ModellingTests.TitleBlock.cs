// The title block of the Diagram menu as a user edits and deletes it in Visio.
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Shape = Microsoft.Office.Interop.Visio.Shape;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		[Fact]
		public void AnEditAndDeleteAfterTheLogoIsRefreshedReachTheTitleBlock()
		{
			using (Session session = new Session())
			{
				// Diagram menu, "Titleblock", "Edit": the user types a status, "Refresh logo" ticked by default
				// (the logo's block is grouped anew), then another status without it.
				session.Click(2023, dialog => AllControls(dialog).First(c => c.Name == "textBoxStatus").Text = "Checked");
				session.Click(2023, dialog =>
				{
					AllControls(dialog).First(c => c.Name == "textBoxStatus").Text = "Approved";
					AllControls(dialog).OfType<CheckBox>().First(c => c.Name == "checkBoxRefreshLogo").Checked = false;
				});
				Shape block = Assert.Single(session.Application.ActivePage.Shapes.Cast<Shape>());
				Assert.Equal("Approved", block.Shapes["Status"].Text);

				// "Delete" takes the block off the page.
				session.Click(2023, dialog => AllControls(dialog).OfType<RadioButton>().First(c => c.Name == "radioButtonDelete").Checked = true);
				Assert.Empty(session.Application.ActivePage.Shapes.Cast<Shape>());
			}
		}
	}
}
