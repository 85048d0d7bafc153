// The public API as another program uses it: the add-in started in the Visio stand-in on a small
// diagram (a start event glued to a task by a sequence flow), then read and changed through the
// Pm* classes of 003.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using Microsoft.Win32;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Api;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using Xunit;
using Application = Microsoft.Office.Interop.Visio.Application;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Api
{
	/// <summary>
	/// xUnit makes a new instance for every test, so each test gets its own application, add-in
	/// connection and three-shape diagram, built here and taken down in Dispose.
	/// </summary>
	public class ApiTests : IDisposable
	{
		/// <summary>
		/// The field initializer runs before the constructor body, so the application already
		/// exists when ConnectAtStart is called.
		/// </summary>
		private readonly Application application = new Application();
		private readonly IDTExtensibility2 addin;
		private readonly VisibleVisioDocument process;
		private readonly Shape start;
		private readonly Shape task;
		private readonly Shape flow;

		public ApiTests()
		{
			// each test is a Visio process of its own: the add-in finds the shortcut menu bars of this one
			foreach (string bar in new[] { "drawObjSelContextMenuCommandBar", "fullscreenContextMenuCommandBar" })
				typeof(VisioApplication).GetField(bar, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			addin = ConnectAtStart(application);
			// Making a document from the BPMN template can bring up modal dialogs, such as the
			// evaluation's start screen. AnsweringDialogs clicks through them so that
			// Documents.Add returns instead of waiting on the user.
			Document document = AnsweringDialogs(() => application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
			// Idle is raised before the process is looked up and before any shape is dropped, so
			// the add-in has hooked the new document's events when the drops below happen.
			Idle();
			process = VisibleVisioDocument.GetInstance(document, false);

			Document stencil = VisioDocumentHelper.GetStencil(application.Documents);
			// The coordinates are in inches: the start event goes to (1, 3), the task to (4, 3)
			// and the flow between them at 2.5.
			start = application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.start_event, stencil), 1, 3);
			task = application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.task, stencil), 4, 3);
			task.Text = "Check order";
			flow = application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.sequence_flow, stencil), 2.5, 3);
			// Gluing the flow's BeginX and EndX to the pin cells attaches its two ends to the
			// start event and the task. The first test reads these end cells back.
			flow.get_CellsU("BeginX").GlueTo(start.get_CellsU("PinX"));
			flow.get_CellsU("EndX").GlueTo(task.get_CellsU("PinX"));
		}

		public void Dispose()
		{
			// ShutDown tells the add-in of the shutdown and disconnects it before Visio quits;
			// that order is kept here.
			ShutDown(addin, application);
		}

		/// <summary>
		/// visGetOrMakeGUID returns the shape's unique ID and creates one if the shape has none.
		/// The same string is the key for both the internal element model and
		/// PmElementModel.GetElement.
		/// </summary>
		private static string Guid(Shape shape)
		{
			return shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID);
		}

		/// <summary>
		/// Gives the add-in's own element for a shape, so that the tests can compare what the API
		/// reports with the internal model.
		/// </summary>
		private BPMNElement Element(Shape shape)
		{
			return process.ElementModel.GetElementByShapeId(Guid(shape));
		}

		[Fact]
		public void TheElementsAreListedWithTheirShapes()
		{
			IPmElementCollection elements = new PmElementModel().GetElements();

			IPmElement taskElement = elements.GetElementByName("Check order");
			Assert.Equal("Task", taskElement.Type);
			Assert.Equal(Element(task).GetId(), taskElement.Id);
			// The shape collection is indexed from 0 to Count-1. Assert.Single proves the task has
			// exactly one shape, and IsAssignableFrom proves it is two-dimensional.
			IPmShape2D taskShape = Assert.IsAssignableFrom<IPmShape2D>(Assert.Single(Enumerable.Range(0, taskElement.GetShapes().Count).Select(i => taskElement.GetShapes().GetShape(i))));
			// the model keeps millimetres: the task was dropped at 4 in, 3 in
			Assert.Equal(101.6, taskShape.X, 3);
			Assert.Equal(76.2, taskShape.Y, 3);

			IPmElement flowElement = elements.GetElementsByType("SequenceFlow").GetElement(0);
			IPmShape1D flowShape = Assert.IsAssignableFrom<IPmShape1D>(flowElement.GetShapes().GetShape(0));
			// The end cells are read in inches and multiplied by 25.4, then compared with the
			// API's millimetres to three decimal places.
			Assert.Equal(flow.get_CellsU("BeginX").ResultIU * 25.4, flowShape.StartX, 3);
			Assert.Equal(flow.get_CellsU("EndX").ResultIU * 25.4, flowShape.EndX, 3);

			Assert.Equal(Element(start).GetId(), new PmElementModel().GetElement(Guid(start)).Id);
			Assert.Equal("Diagram", new PmElementModel().GetDiagram().Type);
		}

		[Fact]
		public void AUserDefinedAttributeAddedIsReadBack()
		{
			// The attribute is added on the internal element and read through the API. It was
			// given a single value, and index 1 reads back as null.
			Element(task).AddUserDefinedAttribute(new UserDefinedAttribute("Cost centre", "4711", "String", null, null));

			IPmAttribute attribute = new PmElementModel().GetElement(Guid(task)).GetUserDefinedAttributes().GetAttributeByType("Cost centre");
			Assert.Equal("Cost centre", attribute.Name);
			Assert.Equal("4711", attribute.Value);
			Assert.Null(attribute.GetValue(1));
		}

		[Fact]
		public void ABpmnAttributeChangedIsSeenOnTheModel()
		{
			// This goes the opposite way to the test above: the change is made through the API and
			// checked on the internal element, on the shape's text and on the API's BPMN
			// attributes.
			IPmElement element = new PmElementModel().GetElement(Guid(task));
			element.Name = "Check invoice";
			element.Documentation = "Compare with the order";

			Assert.Equal("Check invoice", Element(task).GetName());
			Assert.Equal("Check invoice", task.Text);
			Assert.Equal("Compare with the order", Element(task).GetAttributeByName("Documentation").GetStringAttributeValue());
			Assert.Equal("Check invoice", element.GetBPMNAttributes().GetAttributeByType("Name").Value);
		}

		[Fact]
		public void ACustomMenuRegisteredIsShownOnItsElementsOnly()
		{
			PmCustomMenu menus = new PmCustomMenu();
			// The last argument names the element types the menu applies to. The task is among
			// them and the start event is not, which the ShapeMenu checks confirm; the returned id
			// is then used to unregister the menu.
			string id = menus.RegisterShapeMenu("Send to ERP", 0, "SendToErp", "Task, Gateway");
			Assert.NotNull(id);

			Assert.Contains("Send to ERP", ShapeMenu(task));
			Assert.DoesNotContain("Send to ERP", ShapeMenu(start));

			Assert.True(menus.UnregisterMenu(id));
			Assert.DoesNotContain("Send to ERP", ShapeMenu(task));
		}

		/// <summary>
		/// The captions of the shortcut menu that a right-click on the shape shows: the shape
		/// selected, the right button released over it, the popup that comes up read.
		/// </summary>
		private List<string> ShapeMenu(Shape shape)
		{
			// Deselect-all combined with select leaves this shape as the only selection, so the
			// right-click acts on it alone.
			application.ActiveWindow.Select(shape, (short)VisSelectArgs.visDeselectAll | (short)VisSelectArgs.visSelect);
			List<string> captions = new List<string>();
			// The handler runs when the popup comes up and copies each control's caption into the
			// list that is returned.
			application.CommandBars.PopupHandler = (bar, x, y) =>
			{
				foreach (CommandBarControl control in bar.Controls)
					captions.Add(control.Caption);
			};
			// The release is placed at the shape's pin, in inches, so it lands on the shape. The
			// assert requires that the event was handled.
			Assert.True(application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, shape.get_CellsU("PinX").ResultIU, shape.get_CellsU("PinY").ResultIU));
			return captions;
		}

		[Fact]
		public void WhenTheEvaluationHasRunOutTheApiRefuses()
		{
			// The menu is registered while the license is still valid, so the refused unregister
			// calls have something to leave in place.
			string id = new PmCustomMenu().RegisterPageMenu("Send to ERP", 0, "SendToErp");
			Dictionary<string, object> saved = new Dictionary<string, object>();
			// The whole License tree is copied before the test changes it. The finally block
			// deletes that tree and writes the saved values back, so the expired state does not
			// reach later tests.
			Save("License", saved);
			try
			{
				// the evaluation period is over and the grace uses of every function are spent
				RegistryHelper.SetValue(@"License\EvaluationStart", DateTime.UtcNow.AddDays(-31).Ticks.ToString());
				RegistryHelper.ResetValue(@"License\EvaluationLastCheck");
				// Each function's counter is asked with counting on until it reports its grace
				// period passed, which uses up every remaining grace use.
				EvalGraceCounter counter = new EvalGraceCounter();
				foreach (FunctionGraceCounters.Function function in Enum.GetValues(typeof(FunctionGraceCounters.Function)))
					while (!counter.IsGracePeriodPassed(true, function)) { }

				// Once expired, the queries return null and the menu calls report failure rather
				// than throwing.
				Assert.Null(new PmElementModel().GetElements());
				Assert.Null(new PmElementModel().GetDiagram());
				Assert.Null(new PmElementModel().GetElement(Guid(task)));
				Assert.Null(new PmCustomMenu().RegisterPageMenu("Send to ERP", 0, "SendToErp"));
				Assert.False(new PmCustomMenu().UnregisterMenu(id));
				Assert.Equal(0, new PmCustomMenu().UnregisterAllMenus());
			}
			finally
			{
				// Passing false to DeleteSubKeyTree avoids an exception when the key is missing.
				// Deleting the tree first also drops values that the test added and that were not
				// there before.
				using (RegistryKey key = RegistryHelper.GetSubKey(string.Empty, true))
					key.DeleteSubKeyTree("License", false);
				foreach (KeyValuePair<string, object> value in saved)
					RegistryHelper.SetValue(value.Key, value.Value);
			}
			// the refused calls left the menu registered
			Assert.Equal(1, new PmCustomMenu().UnregisterAllMenus());
		}

		/// <summary>
		/// Recurses depth first and keys each value by its full path joined with backslashes. A
		/// missing key adds nothing, so an absent License key is restored as absent.
		/// </summary>
		private static void Save(string path, Dictionary<string, object> values)
		{
			using (RegistryKey key = RegistryHelper.GetSubKey(path, false))
			{
				if (key == null)
					return;
				foreach (string name in key.GetValueNames())
					values[path + "\\" + name] = key.GetValue(name);
				foreach (string sub in key.GetSubKeyNames())
					Save(path + "\\" + sub, values);
			}
		}

		/// <summary>
		/// Runs the action while a user answers the modal dialogs it opens: "evaluate" on the
		/// evaluation's start screen, OK on the others.
		/// </summary>
		private static T AnsweringDialogs<T>(Func<T> action)
		{
			// A Windows Forms timer ticks on the UI thread's message loop, so it keeps firing
			// inside the modal loop of a dialog that the action opens.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// LastOrDefault takes the most recently opened visible modal form, which is the
				// innermost dialog.
				Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				// The start screen is answered by moving the mouse to a point on the form and
				// raising a click through its protected handlers. Other dialogs get their accept
				// button clicked, or a DialogResult of OK, which closes a modal form.
				if (dialog.GetType().Name == "StartupForm")
				{
					Call(dialog, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
					Call(dialog, "OnClick", EventArgs.Empty);
				}
				else if (dialog.AcceptButton != null)
					dialog.AcceptButton.PerformClick();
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
				// The timer is stopped in finally even when the action throws, so it does not
				// answer dialogs opened by later steps.
				timer.Stop();
			}
		}

	}
}
