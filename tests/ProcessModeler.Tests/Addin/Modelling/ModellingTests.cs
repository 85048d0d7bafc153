// The modelling jobs of the add-in as a user does them in Visio: shapes dropped from the BPMN stencil
// and glued together, then the menu and shape-menu entries clicked; the dialogs that open are
// answered as a user answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using Xunit;
using Application = Microsoft.Office.Interop.Visio.Application;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		/// <summary>Visio with the add-in and a new BPMN document.</summary>
		private sealed class Session : IDisposable
		{
			public readonly Application Application = new Application();
			private readonly IDTExtensibility2 addin;
			public readonly Document Document;
			public readonly VisibleVisioDocument Process;
			private readonly Document stencil;

			public Session()
			{
				// The add-in keeps the shape menu bars of the first Visio it met for the life of the
				// process (Visio runs once a process); each test is a Visio of its own.
				foreach (string bar in new[] { "drawObjSelContextMenuCommandBar", "fullscreenContextMenuCommandBar" })
					typeof(VisioApplication).GetField(bar, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				addin = CreateByProgId("ProcessModelerVisioConnect.Connect");
				Array custom = new object[0];
				// The splash screen (a form on a thread of its own) is left out: Visio is shown once the add-in is in.
				Application.Visible = false;
				addin.OnConnection(Application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
				addin.OnStartupComplete(ref custom);
				Application.Visible = true;
				Document = Answering(null, () => Application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Process = VisibleVisioDocument.GetInstance(Document, false);
				stencil = VisioDocumentHelper.GetStencil(Application.Documents);
			}

			public Shape Drop(SHAPE_TYPES type, double x, double y, string text = null)
			{
				Shape shape = Application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)type, stencil), x, y);
				if (text != null)
					shape.Text = text;
				return shape;
			}

			/// <summary>
			/// Sequence flows dropped and glued from shape to shape: first every flow's begin, then every
			/// flow's end (the add-in treats two moves of one connector with the same pin as one move, and the
			/// stand-in's connector keeps its pin while its ends are glued).
			/// </summary>
			public void Connect(params Shape[][] pairs)
			{
				List<Shape> flows = pairs.Select(p => Drop(SHAPE_TYPES.sequence_flow, (X(p[0]) + X(p[1])) / 2, 1)).ToList();
				for (int i = 0; i < pairs.Length; i++)
					flows[i].get_CellsU("BeginX").GlueTo(pairs[i][0].get_CellsU("PinX"));
				for (int i = 0; i < pairs.Length; i++)
					flows[i].get_CellsU("EndX").GlueTo(pairs[i][1].get_CellsU("PinX"));
			}

			public BPMNElement Element(Shape shape)
			{
				return Process.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
			}

			public void Select(Shape shape)
			{
				Application.ActiveWindow.Select(shape, (short)VisSelectArgs.visDeselectAll | (short)VisSelectArgs.visSelect);
			}

			/// <summary>Clicks the menu entry or toolbar button with the tag.</summary>
			public void Click(int tag, Action<Form> answer = null)
			{
				CommandBarButton button = (CommandBarButton)Application.CommandBars.ActiveMenuBar.FindControl(Tag: tag.ToString(), Recursive: true);
				Assert.NotNull(button);
				Answering(answer, () => { button.Execute(); return 0; });
			}

			public void Dispose()
			{
				Array custom = new object[0];
				addin.OnBeginShutdown(ref custom);
				addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
				Application.Quit();
			}
		}

		private static double X(Shape shape)
		{
			return shape.get_CellsU("PinX").ResultIU;
		}

		/// <summary>
		/// Runs the action while a user answers the modal dialogs it opens: the answer sees each new
		/// dialog first (it may close it); dialogs it leaves open get OK (the evaluation screen gets
		/// "evaluate").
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
					// Clicked once, after this tick: a dialog that the click opens is answered by the next ticks.
					IButtonControl accept = dialog.AcceptButton;
					if (clicked.Add(dialog))
						dialog.BeginInvoke((Action)accept.PerformClick);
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

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		[Fact]
		public void AnAttributeChangedInTheAttributeExplorerReachesTheShapeAndTheModel()
		{
			using (Session session = new Session())
			{
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				session.Select(task);
				session.Click(2005);

				object gridForm = Field<object>(session.Process.AttributeExplorer, "attributeGridForm");
				SourceGrid.Grid grid = Field<SourceGrid.Grid>(gridForm, "attributeGridElement");
				int row = Enumerable.Range(0, grid.Rows.Count).First(r => grid[r, 1] != null && "Name".Equals(((SourceGrid.Cells.Cell)grid[r, 1]).Value));
				((SourceGrid.Cells.Cell)grid[row, 2]).Value = "Check invoice";

				Assert.Equal("Check invoice", session.Element(task).DisplayText);
				Assert.Equal("Check invoice", task.Text);
			}
		}

		[Fact]
		public void TheProcessExplorerListsThePagesAndTheSubprocesses()
		{
			using (Session session = new Session())
			{
				session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				Shape sub = session.Drop(SHAPE_TYPES.sub_process_collapsed, 5, 3, "Ship goods");
				session.Click(2006);

				TreeView tree = Field<TreeView>(Field<object>(session.Process.ProcessExplorer, "processExplorerForm"), "treeViewMain");
				List<string> texts = new List<string>();
				Action<TreeNodeCollection> walk = null;
				// The user opens every node of the tree.
				walk = nodes => { foreach (TreeNode node in nodes.Cast<TreeNode>().ToList()) { node.Expand(); texts.Add(node.Text); walk(node.Nodes); } };
				walk(tree.Nodes);
				Assert.Contains(session.Application.ActivePage.Name, texts);
				Assert.Contains("Ship goods", texts);
			}
		}

		[Fact]
		public void ValidationMarksATaskThatIsNotConnected()
		{
			using (Session session = new Session())
			{
				Shape start = session.Drop(SHAPE_TYPES.start_event, 1, 3);
				Shape check = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				Shape end = session.Drop(SHAPE_TYPES.end_event, 5, 3);
				Shape loose = session.Drop(SHAPE_TYPES.task, 3, 6, "Loose task");
				session.Connect(new[] { start, check }, new[] { check, end });
				session.Click(2007);

				Assert.Empty(VisioViolationList.GetViolations(session.Element(check)));
				Assert.True(session.Process.Validator.ViolationList.IsVisible());
				Assert.NotEmpty(VisioViolationList.GetViolations(session.Element(loose)));
			}
		}

		[Fact]
		public void NumberingNumbersTheActivitiesInFlowOrder()
		{
			using (Session session = new Session())
			{
				// The flow runs from right to left: flow order and left-to-right order differ.
				Shape start = session.Drop(SHAPE_TYPES.start_event, 8, 3);
				Shape first = session.Drop(SHAPE_TYPES.task, 6, 3, "Check order");
				Shape second = session.Drop(SHAPE_TYPES.task, 4, 3, "Ship goods");
				Shape end = session.Drop(SHAPE_TYPES.end_event, 2, 3);
				session.Connect(new[] { start, first }, new[] { first, second }, new[] { second, end });
				session.Click(2018);

				// By default activities and sequence flows are numbered: flow 1, task 2, flow 3, task 4.
				Assert.Equal("2", Number(session.Element(first)));
				Assert.Equal("4", Number(session.Element(second)));
			}
		}

		[Fact]
		public void ATaskConvertedThroughTheShapeMenuBecomesACollapsedSubprocess()
		{
			using (Session session = new Session())
			{
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				session.Select(task);
				// The user right-clicks the task and chooses "convert to collapsed subprocess".
				session.Application.CommandBars.PopupHandler = (bar, x, y) =>
					((CommandBarButton)bar.FindControl(Tag: "502", Recursive: true)).Execute();
				session.Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, 3, 3);

				BPMNSubProcess sub = Assert.IsType<BPMNSubProcess>(session.Element(task));
				Assert.True(sub.IsCollapsed);
				Assert.Equal("Check order", sub.DisplayText);
			}
		}

		[Fact]
		public void AnXpdlExportFromTheMenuWritesAFileThatListsTheTasks()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xpdl");
			using (Session session = new Session())
			{
				Shape start = session.Drop(SHAPE_TYPES.start_event, 1, 3);
				Shape check = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				Shape ship = session.Drop(SHAPE_TYPES.task, 5, 3, "Ship goods");
				Shape end = session.Drop(SHAPE_TYPES.end_event, 7, 3);
				session.Connect(new[] { start, check }, new[] { check, ship }, new[] { ship, end });
				// Process menu, "Export": the user picks XPDL 2.0, then names the file.
				session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", "XPDL 2.0", file));
			}
			try
			{
				XNamespace xpdl = "http://www.wfmc.org/2004/XPDL2.0alpha";
				List<string> tasks = XDocument.Load(file).Descendants(xpdl + "Activity")
					.Where(activity => activity.Descendants(xpdl + "Task").Any())
					.Select(activity => (string)activity.Attribute("Name")).ToList();
				Assert.Equal(new[] { "Check order", "Ship goods" }, tasks);
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AnXpdlFileIsImportedIntoANewPage()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			string file = Path.Combine(folder, "Orders.xpdl");
			File.WriteAllText(file,
				"<Package xmlns='http://www.wfmc.org/2004/XPDL2.0alpha' Id='orders' Name='Orders'>" +
				"<PackageHeader><XPDLVersion>2.0</XPDLVersion></PackageHeader>" +
				"<Pools><Pool Id='pool' Process='process' BoundaryVisible='false' /></Pools>" +
				"<WorkflowProcesses><WorkflowProcess Id='process' Name='Orders'><Activities>" +
				"<Activity Id='start'><Event><StartEvent Trigger='None' /></Event></Activity>" +
				"<Activity Id='check' Name='Check order'><Implementation><Task /></Implementation></Activity>" +
				"<Activity Id='ship' Name='Ship goods'><Implementation><Task /></Implementation></Activity>" +
				"<Activity Id='end'><Event><EndEvent Result='None' /></Event></Activity>" +
				"</Activities><Transitions>" +
				"<Transition Id='t1' From='start' To='check' /><Transition Id='t2' From='check' To='ship' /><Transition Id='t3' From='ship' To='end' />" +
				"</Transitions></WorkflowProcess></WorkflowProcesses></Package>");
			try
			{
				using (Session session = new Session())
				{
					// BPMN menu, "Import": the user picks XPDL 2.0, then the file; the drawing opens.
					session.Click(4002, dialog => ChooseFormatOrFile(dialog, "importComboBox", "XPDL 2.0", file));

					Document imported = session.Application.ActiveDocument;
					Assert.NotSame(session.Document, imported);
					List<string> texts = imported.Pages[1].Shapes.Cast<Shape>().Select(shape => shape.Text).ToList();
					Assert.Contains("Check order", texts);
					Assert.Contains("Ship goods", texts);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		/// <summary>
		/// The user answers an export or import dialog by choosing the format in its list, and a
		/// file dialog by typing the file's path into the name box (both are then confirmed).
		/// </summary>
		private static void ChooseFormatOrFile(Form dialog, string formatList, string format, string path)
		{
			List<Control> controls = AllControls(dialog).ToList();
			ComboBox formats = (ComboBox)controls.FirstOrDefault(c => c.Name == formatList);
			Control name = controls.FirstOrDefault(c => c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
			if (formats != null)
				formats.SelectedItem = formats.Items.Cast<object>().First(item => Convert.ToString(item) == format);
			else if (name != null)
				name.Text = path;
		}

		private static IEnumerable<Control> AllControls(Control parent)
		{
			foreach (Control control in parent.Controls)
			{
				yield return control;
				foreach (Control child in AllControls(control))
					yield return child;
			}
		}

		private static string Number(BPMNElement element)
		{
			SystemDefinedAttribute number = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
			return number == null ? null : Convert.ToString(number.Value);
		}
	}
}
