// The start as Visio drives it: the add-in created by its ProgId and connected to the Visio stand-in.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using Application = Microsoft.Office.Interop.Visio.Application;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using Xunit;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Start
{
	public class StartTests
	{
		/// <summary>
		/// The add-in is created from its registered COM ProgId, the same way the host would create
		/// it, rather than by constructing its class directly.
		/// </summary>
		private const string ProgId = "ProcessModelerVisioConnect.Connect";

		private static CommandBarPopup ToolsMenu(Application application)
		{
			// FindControl searches the active menu bar for a popup with this id; if it finds
			// nothing, the cast yields null and the next member access throws.
			return (CommandBarPopup)application.CommandBars.ActiveMenuBar.FindControl(MsoControlType.msoControlPopup, 30002);
		}

		/// <summary>
		/// Answers the dialogs that the evaluation licence opens on a new document as a user does:
		/// on the start screen the user clicks "evaluate" (the right-hand button), then continues the
		/// evaluation with OK.
		/// </summary>
		private static System.Windows.Forms.Timer AnswerEvaluationDialogs()
		{
			// This is a Windows Forms timer, so Tick only runs while a message loop pumps on this
			// thread, for example inside a modal dialog's own loop. It fires every 100 ms.
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// Non-modal forms are skipped, and the return ends the tick after one modal form,
				// so a dialog opened by the previous answer is handled on a later tick.
				foreach (Form form in System.Windows.Forms.Application.OpenForms)
				{
					if (!form.Modal)
						continue;
					if (form.GetType().Name == "StartupForm")
					{
						// Call invokes the form's protected handlers by name. The move comes first
						// because OnClick carries no position, so the pointer must already be
						// placed when the click arrives.
						Call(form, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
						Call(form, "OnClick", EventArgs.Empty);
					}
					else if (form.AcceptButton != null)
					{
						form.AcceptButton.PerformClick();
					}
					else
					{
						// Setting DialogResult on a modal form closes it with that result.
						form.DialogResult = DialogResult.OK;
					}
					return;
				}
			};
			timer.Start();
			// The timer is returned so the caller can Stop it once the dialogs are past; it keeps
			// ticking until then.
			return timer;
		}

		[Fact]
		public void ConnectingMakesTheMenusAndDisconnectingRemovesThem()
		{
			Application application = new Application();
			// This count is taken before connecting and is the baseline that disconnection must
			// restore exactly.
			int builtIn = ToolsMenu(application).Controls.Count;
			IDTExtensibility2 addin = CreateByProgId(ProgId);
			Array custom = new object[0];

			// The calls follow the host's lifecycle order: OnConnection, then OnStartupComplete,
			// and at shutdown OnBeginShutdown, then OnDisconnection.
			addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);
			Assert.True(ToolsMenu(application).Controls.Count > builtIn);

			addin.OnBeginShutdown(ref custom);
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			Assert.Equal(builtIn, ToolsMenu(application).Controls.Count);
			application.Quit();
		}

		[Fact]
		public void ATaskDroppedOnANewBpmnDocumentIsATaskOfItsDiagram()
		{
			Application application = new Application();
			IDTExtensibility2 addin = CreateByProgId(ProgId);
			Array custom = new object[0];
			addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);

			// The timer must start before Documents.Add, because Add does not return while the
			// licence dialogs are open.
			System.Windows.Forms.Timer answer = AnswerEvaluationDialogs();
			Document document = application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName());
			answer.Stop();
			Idle();
			VisibleVisioDocument processDocument = VisibleVisioDocument.GetInstance(document, false);
			Assert.NotNull(processDocument);
			Assert.Equal(1, processDocument.PMDrawing.PMPages.Count);

			Master task = VisioDocumentHelper.GetMaster((int)PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.SHAPE_TYPES.task, VisioDocumentHelper.GetStencil(application.Documents));
			Shape shape = application.ActivePage.Drop(task, 2, 2);

			// visGetOrMakeGUID assigns the shape a unique id if it has none, and the element model
			// is looked up by that id.
			BPMNTask element = Assert.IsType<BPMNTask>(processDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID)));
			// Same checks reference identity, so the task must belong to this document's diagram
			// object, not an equal copy.
			Assert.Same(processDocument.Diagram, element.ElementModel.Diagram);
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			application.Quit();
		}

		[Fact]
		public void ASavedProcessDocumentOpenedAgainHasItsTask()
		{
			Application application = new Application();
			IDTExtensibility2 addin = CreateByProgId(ProgId);
			Array custom = new object[0];
			addin.OnConnection(application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
			addin.OnStartupComplete(ref custom);
			// The timer stays running through the save, close and reopen, so dialogs raised by
			// either document are answered.
			System.Windows.Forms.Timer answer = AnswerEvaluationDialogs();
			Document document = application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName());
			Idle();
			Master task = VisioDocumentHelper.GetMaster((int)PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.SHAPE_TYPES.task, VisioDocumentHelper.GetStencil(application.Documents));
			string shapeId = application.ActivePage.Drop(task, 2, 2).get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID);
			// A fresh GUID in the name keeps runs from colliding in the temp folder.
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "start-" + Guid.NewGuid() + ".vsd");
			document.SaveAs(file);
			document.Close();

			document = application.Documents.Open(file);
			answer.Stop();
			VisibleVisioDocument processDocument = VisibleVisioDocument.GetInstance(document, false);
			Assert.NotNull(processDocument);
			// The unique id is stored with the shape in the saved file, so the id taken before
			// saving finds the task again.
			Assert.IsType<BPMNTask>(processDocument.ElementModel.GetElementByShapeId(shapeId));
			addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			application.Quit();
			// The file is deleted only after Quit has closed the reopened document.
			System.IO.File.Delete(file);
		}
	}
}
