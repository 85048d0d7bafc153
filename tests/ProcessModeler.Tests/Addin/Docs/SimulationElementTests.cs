// The shape menu's Element › Simulation entry as a user chooses it in Visio on a task: the
// simulation dialog of the element opens and what the user enters there is kept on the element.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using Xunit;
using Application = Microsoft.Office.Interop.Visio.Application;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Docs
{
	public class SimulationElementTests
	{
		[Fact]
		public void TheSimulationEntryOfATaskOpensItsFormAndKeepsTheEnteredCost()
		{
			// The add-in keeps the shape menu bars of the first Visio it met for the life of the process.
			foreach (string bar in new[] { "drawObjSelContextMenuCommandBar", "fullscreenContextMenuCommandBar" })
				typeof(VisioApplication).GetField(bar, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			Application application = new Application();
			IDTExtensibility2 addin = ConnectAtStart(application);
			try
			{
				Document document = Answering(null, () => application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Idle();
				VisibleVisioDocument process = VisibleVisioDocument.GetInstance(document, false);
				Document stencil = VisioDocumentHelper.GetStencil(application.Documents);
				Shape task = application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.task, stencil), 3, 3);
				task.Text = "Check order";
				application.ActiveWindow.Select(task, (short)VisSelectArgs.visDeselectAll | (short)VisSelectArgs.visSelect);

				// The user right-clicks the task, chooses Element › Simulation, types a cost of 250 and presses OK.
				string opened = null;
				application.CommandBars.PopupHandler = (bar, x, y) =>
					Answering(dialog =>
					{
						// Any other dialog (an error message) is left to the OK of the next tick.
						opened = dialog.GetType().Name;
						if (opened != "SimulationElementForm")
							return;
						TextBox cost = (TextBox)dialog.Controls.Find("textBoxKPICost", true).Single();
						cost.Focus();
						cost.Text = "250";
					}, () => { ((CommandBarButton)bar.FindControl(Tag: "46", Recursive: true)).Execute(); return 0; });
				application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, 3, 3);

				Assert.Equal("SimulationElementForm", opened);
				BPMNElement element = process.ElementModel.GetElementByShapeId(task.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
				Assert.Equal(250.0, Convert.ToDouble(element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPICost).Value));
			}
			finally
			{
				ShutDown(addin, application);
			}
		}

		/// <summary>
		/// Runs the action while a user answers the modal dialogs it opens: the answer sees each new
		/// dialog first; dialogs left open get OK (the evaluation screen gets "evaluate").
		/// </summary>
		private static T Answering<T>(Action<Form> answer, Func<T> action)
		{
			HashSet<Form> seen = new HashSet<Form>();
			HashSet<Form> clicked = new HashSet<Form>();
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				if (seen.Add(dialog) && answer != null)
				{
					answer(dialog);
					return;
				}
				if (dialog.GetType().Name == "StartupForm")
				{
					Call(dialog, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
					Call(dialog, "OnClick", EventArgs.Empty);
				}
				else if (dialog.AcceptButton != null)
				{
					if (clicked.Add(dialog))
						dialog.BeginInvoke((Action)(() => AcceptInFront(dialog, clicked)));
				}
				else
					dialog.DialogResult = DialogResult.OK;
			};
			timer.Start();
			try
			{
				return action();
			}
			finally
			{
				timer.Stop();
			}
		}

	}
}
