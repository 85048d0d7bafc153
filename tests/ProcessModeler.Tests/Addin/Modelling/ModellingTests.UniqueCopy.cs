// "Create unique copy" of the Diagram menu on a diagram that was never saved, as a user does it in Visio.
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using Xunit;
using Shape = Microsoft.Office.Interop.Visio.Shape;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		[Fact]
		public void AUniqueCopyOfANeverSavedDiagramSavesItUnderTheNameGivenAndOpensTheCopy()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "Orders.vsd");
			try
			{
				using (Session session = new Session())
				{
					session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// The diagram is to be saved first: the user answers Yes, then names the file in the Save As dialog.
					session.Click(2031, dialog =>
					{
						if (dialog.GetType().Name == "MessageBoxForm")
							dialog.DialogResult = DialogResult.Yes;
						else
							ChooseFormatOrFile(dialog, null, null, file);
					});

					Assert.Equal(file, session.Document.FullName);
					Document copy = session.Application.ActiveDocument;
					Assert.NotSame(session.Document, copy);
					Assert.Contains(copy.Pages[1].Shapes.Cast<Shape>(), shape => shape.Text == "Check order");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
