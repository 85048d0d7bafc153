// The modelling jobs of the add-in as a user does them in Visio: shapes dropped from the BPMN stencil
// and glued together, then the menu and shape-menu entries clicked; the dialogs that open are
// answered as a user answers them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml.Linq;
using Extensibility;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util.BPMNMarker;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Transport;
using ProcessModeler.Tests.Database;
using Xunit;
using Application = Microsoft.Office.Interop.Visio.Application;
using Hyperlink = PelvoLin.ProcessModeler.Core.Util.Hyperlink;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using ProcessModeler.Tests.OfficeImport;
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
				// The add-in keeps the shape menu bars of the first Visio it met, and the title block
				// dialog with its last choices, for the life of the process (Visio runs once a process);
				// each test is a Visio of its own.
				foreach (string bar in new[] { "drawObjSelContextMenuCommandBar", "fullscreenContextMenuCommandBar" })
					typeof(VisioApplication).GetField(bar, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				typeof(PelvoLin.ProcessModeler.Addin.SheetHandling.TitleBlockForm).GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				addin = ConnectAtStart(Application);
				Document = Answering(null, () => Application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Idle();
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

			/// <summary>Drops the stencil's master of that name (a shape that is no BPMN element).</summary>
			public Shape Drop(string master, double x, double y)
			{
				return Application.ActivePage.Drop(stencil.Masters[master], x, y);
			}

			/// <summary>
			/// Sequence flows dropped and glued from shape to shape: first every flow's begin, then every
			/// flow's end (the add-in treats two moves of one connector with the same pin as one move, and the
			/// stand-in's connector keeps its pin while its ends are glued).
			/// </summary>
			public List<Shape> Connect(params Shape[][] pairs)
			{
				List<Shape> flows = pairs.Select(p => Drop(SHAPE_TYPES.sequence_flow, (X(p[0]) + X(p[1])) / 2, 1)).ToList();
				for (int i = 0; i < pairs.Length; i++)
					flows[i].get_CellsU("BeginX").GlueTo(pairs[i][0].get_CellsU("PinX"));
				for (int i = 0; i < pairs.Length; i++)
					flows[i].get_CellsU("EndX").GlueTo(pairs[i][1].get_CellsU("PinX"));
				return flows;
			}

			public BPMNElement Element(Shape shape)
			{
				return Process.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
			}

			public void Select(Shape shape)
			{
				Application.ActiveWindow.Select(shape, (short)VisSelectArgs.visDeselectAll | (short)VisSelectArgs.visSelect);
			}

			/// <summary>
			/// The user right-clicks the shape and chooses the shape menu's entry with the tag; gives the
			/// texts of the message boxes that show (the answer sees the other dialogs first).
			/// </summary>
			public List<string> ShapeMenu(Shape shape, int tag, Action<Form> answer = null)
			{
				List<string> boxes = new List<string>();
				CommandBarButton entry = null;
				Select(shape);
				Application.CommandBars.PopupHandler = (bar, x, y) =>
				{
					entry = (CommandBarButton)bar.FindControl(Tag: tag.ToString(), Recursive: true);
					if (entry != null)
						entry.Execute();
				};
				Answering(dialog => Note(dialog, boxes, answer), () => Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, X(shape), shape.get_CellsU("PinY").ResultIU));
				Assert.True(entry != null, "The shape menu offers no entry " + tag);
				return boxes;
			}

			/// <summary>Clicks the menu entry or toolbar button with the tag.</summary>
			public void Click(int tag, Action<Form> answer = null)
			{
				CommandBarButton button = (CommandBarButton)Application.CommandBars.ActiveMenuBar.FindControl(Tag: tag.ToString(), Recursive: true);
				Assert.NotNull(button);
				Answering(answer, () => { button.Execute(); return 0; });
			}

			/// <summary>
			/// Right-clicks the shape and chooses the shape-menu entry with the tag while a user answers
			/// the dialogs it opens; false when the menu lacks the entry.
			/// </summary>
			public bool RightClick(Shape shape, int tag, Action<Form> answer = null)
			{
				Select(shape);
				bool found = false;
				Application.CommandBars.PopupHandler = (bar, x, y) =>
				{
					CommandBarControl control = bar.FindControl(Tag: tag.ToString(), Recursive: true);
					found = control != null && control.Visible;
					if (found)
						Answering(answer, () => { control.Execute(); return 0; });
				};
				Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, X(shape), shape.get_CellsU("PinY").ResultIU);
				return found;
			}

			public Shape Selected()
			{
				Selection selection = Application.ActiveWindow.Selection;
				return selection.Count == 1 ? selection[1] : null;
			}

			/// <summary>
			/// Right-clicks the shape, or the empty page when there is none; the menu that opens goes to
			/// onMenu. Gives the texts of the message boxes shown meanwhile.
			/// </summary>
			public List<string> RightClick(Shape shape, Action<CommandBar> onMenu)
			{
				if (shape != null)
					Select(shape);
				else
					Application.ActiveWindow.DeselectAll();
				List<string> messages = new List<string>();
				Application.CommandBars.PopupHandler = (bar, x, y) => onMenu(bar);
				Answering(dialog => { if (dialog.GetType().Name == "MessageBoxForm") messages.Add(Field<string>(dialog, "msgbox_text")); }, () =>
				{
					Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, shape == null ? 10 : X(shape), shape == null ? 7.5 : shape.get_CellsU("PinY").ResultIU);
					return 0;
				});
				return messages;
			}

			public void Dispose()
			{
				ShutDown(addin, Application);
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

		/// <summary>Notes the text of a message box; hands any other dialog to the answer.</summary>
		private static void Note(Form dialog, List<string> boxes, Action<Form> answer)
		{
			// Mono's message box keeps its text in a private field.
			if (dialog.GetType().Name == "MessageBoxForm")
				boxes.Add(dialog.Text + ": " + Field<string>(dialog, "msgbox_text"));
			else if (answer != null)
				answer(dialog);
		}

		/// <summary>The private field of that name, declared by the owner's type or one of its bases.</summary>
		private static T Field<T>(object owner, string name)
		{
			Type type = owner.GetType();
			while (type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic) == null)
				type = type.BaseType;
			return (T)type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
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
		public void TwoLinesTypedWithEnterBetweenInTheDocumentationEditorReachTheModel()
		{
			using (Session session = new Session())
			{
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Send invoice");
				// Documentation from the shape menu: the user types a line, Enter, a second line, as the message
				// loop delivers keys (key down first offered as a dialog key, then to the box), and clicks OK.
				Assert.True(session.RightClick(task, CommandMenuConstants.CMDID_DOCUMENTATION, dialog =>
				{
					TextBox box = Field<TextBox>(dialog, "textBox");
					MethodInfo wndProc = typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic);
					foreach (char key in "Write the invoice\rSend it by mail")
					{
						if (dialog.DialogResult != DialogResult.None)
							break;
						Message down = Message.Create(box.Handle, 0x0100, (IntPtr)(key == '\r' ? 0x0D : char.ToUpper(key)), IntPtr.Zero);
						if (box.PreProcessMessage(ref down))
							continue;
						wndProc.Invoke(box, new object[] { down });
						wndProc.Invoke(box, new object[] { Message.Create(box.Handle, 0x0102, (IntPtr)key, IntPtr.Zero) });
					}
					if (dialog.DialogResult == DialogResult.None)
						Field<Button>(dialog, "buttonOK").PerformClick();
				}));

				Assert.Equal("Write the invoice\nSend it by mail", session.Element(task).GetAttributeByName("Documentation").GetStringAttributeValue().Replace("\r\n", "\n"));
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
				// A flow's number stands at the middle of the flow (on its third connection point).
				foreach (Shape flow in session.Application.ActivePage.Shapes.Cast<Shape>().Where(s => VisioDocumentHelper.GetShapeTypeId(s) == (int)SHAPE_TYPES.sequence_flow))
					Assert.Equal(flow.get_CellsU("Width").ResultIU / 2, flow.Shapes.Cast<Shape>().Single(s => s.NameU == "ElementNumber").get_CellsU("PinX").ResultIU, 6);
			}
		}

		[Fact]
		public void NumberingWithConfirmationGivesTheNumberTheUserConfirms()
		{
			// The option "confirm each number" is set; the user types another number in the confirm dialog.
			Preferences.Instance.SetBool(Preferences.EntryId.NumberingConfirm, true);
			try
			{
				using (Session session = new Session())
				{
					Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					session.Click(2018, dialog =>
					{
						if (dialog.GetType().Name == "ManuallyConfirmForm")
							AllControls(dialog).First(c => c.Name == "textBoxNewNumber").Text = "A-1";
					});

					Assert.Equal("A-1", Number(session.Element(task)));
				}
			}
			finally
			{
				Preferences.Instance.SetBool(Preferences.EntryId.NumberingConfirm, false);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.NumberingConfirm);
			}
		}

		[Fact]
		public void NumberingConfirmedForAllGivesEachTaskANumberOfItsOwn()
		{
			// The options "confirm each number" and "left to right" are set; the user confirms the first
			// number "for all".
			Preferences.Instance.SetBool(Preferences.EntryId.NumberingConfirm, true);
			Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterOrder, 3);
			try
			{
				using (Session session = new Session())
				{
					Shape first = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					Shape second = session.Drop(SHAPE_TYPES.task, 5, 3, "Ship goods");
					session.Click(2018, dialog =>
					{
						if (dialog.GetType().Name == "ManuallyConfirmForm")
							AllControls(dialog).OfType<Button>().First(c => c.Name == "buttonNumberAll").PerformClick();
					});

					Assert.Equal("1", Number(session.Element(first)));
					Assert.Equal("2", Number(session.Element(second)));
				}
			}
			finally
			{
				Preferences.Instance.SetBool(Preferences.EntryId.NumberingConfirm, false);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.NumberingConfirm);
				Preferences.Instance.SetInt(Preferences.EntryId.NumberingCounterOrder, 1);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.NumberingCounterOrder);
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
		public void ATaskConvertedThroughTheShapeMenuKeepsItsSequenceFlows()
		{
			using (Session session = new Session())
			{
				Shape check = session.Drop(SHAPE_TYPES.task, 2, 3, "Check order");
				Shape ship = session.Drop(SHAPE_TYPES.task, 5, 3, "Ship goods");
				Shape bill = session.Drop(SHAPE_TYPES.task, 8, 3, "Send invoice");
				List<Shape> flows = session.Connect(new[] { check, ship }, new[] { ship, bill });
				Assert.True(session.RightClick(ship, CommandMenuConstants.CMDID_CONVERT_TO_COLLAPSEDSUBPROCESS));

				// The flows stay in the model, joined to the sub-process that the task became.
				BPMNSubProcess sub = Assert.IsType<BPMNSubProcess>(session.Element(ship));
				Assert.Same(sub, Assert.IsType<BPMNSequenceFlow>(session.Element(flows[0])).GetTarget());
				Assert.Same(sub, Assert.IsType<BPMNSequenceFlow>(session.Element(flows[1])).GetSource());
			}
		}

		[Fact]
		public void AnExpressionOnAFlowOutOfAGatewayDrawsNoMarkerWhereTheDefaultDrawsOne()
		{
			using (Session session = new Session())
			{
				Shape gateway = session.Drop(SHAPE_TYPES.gateway, 2, 3);
				Shape yes = session.Drop(SHAPE_TYPES.task, 5, 2, "Ship goods");
				Shape no = session.Drop(SHAPE_TYPES.task, 5, 5, "Cancel order");
				Shape flow = session.Connect(new[] { gateway, yes }, new[] { gateway, no })[0];

				Assert.True(session.RightClick(flow, CommandMenuConstants.CMDID_SEQFLOW_COND_EXPRESSION));
				Assert.Equal(0, flow.get_CellsU("BeginArrow").ResultIU);
				Assert.True(session.RightClick(flow, CommandMenuConstants.CMDID_SEQFLOW_COND_DEFAULT));
				Assert.Equal(23, flow.get_CellsU("BeginArrow").ResultIU);
			}
		}

		[Fact]
		public void TheMultipleTriggerOrResultMakesAnEventAMultipleEvent()
		{
			using (Session session = new Session())
			{
				Shape start = session.Drop(SHAPE_TYPES.start_event, 1, 3);
				Shape end = session.Drop(SHAPE_TYPES.end_event, 5, 3);
				// Trigger > Multiple and Result > Multiple: the last entries of the start and end event's lists.
				Assert.True(session.RightClick(start, 606));
				Assert.True(session.RightClick(end, 608));

				Assert.True(((BPMNEvent)session.Element(start)).IsEventTypeMultiple);
				Assert.True(((BPMNEvent)session.Element(end)).IsEventTypeMultiple);
			}
		}

		[Fact]
		public void ALaneConvertedThroughTheShapeMenuBecomesAPool()
		{
			using (Session session = new Session())
			{
				Shape lane = session.Drop(SHAPE_TYPES.lane, 5, 5, "Sales");
				// The user right-clicks the lane and chooses "convert to pool".
				Assert.Empty(session.ShapeMenu(lane, 504));

				Assert.IsType<PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane.BPMNPool>(session.Element(lane));
				PMShapeSwimlane pool = Assert.IsType<PMShapeSwimlane>(session.Element(lane).PMShapes[0]);
				Assert.Equal(lane.get_CellsU("Geometry2.X1").get_Result(VisUnitCodes.visMillimeters), pool.HeightOfDescription, 3);
			}
		}

		[Fact]
		public void ReferringATaskOrASubprocessMakesItAReferenceThatTheNextEntriesFollow()
		{
			using (Session session = new Session())
			{
				Shape check = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				Shape recheck = session.Drop(SHAPE_TYPES.task, 5, 3, "Check again");
				Shape ship = session.Drop(SHAPE_TYPES.sub_process_collapsed, 3, 5, "Ship goods");
				Shape reship = session.Drop(SHAPE_TYPES.sub_process_collapsed, 5, 5, "Ship again");
				// Task refer and subprocess refer: the user picks the activity in the refer form.
				Assert.True(session.RightClick(recheck, 20, dialog => Pick(dialog, "Check order")));
				Assert.True(session.RightClick(reship, 18, dialog => Pick(dialog, "Ship goods")));

				Assert.Same(session.Element(check), ((BPMNTask)session.Element(recheck)).GetTaskRef());
				// Go to refered selects the activity referred to, show referencing elements the one that
				// refers to it; subprocess unrefer drops the reference.
				Assert.True(session.RightClick(recheck, 32));
				Assert.Same(check, session.Selected());
				Assert.True(session.RightClick(check, 38, dialog => Pick(dialog, "Check again")));
				Assert.Same(recheck, session.Selected());
				Assert.True(session.RightClick(reship, 31));
				Assert.Same(ship, session.Selected());
				Assert.True(session.RightClick(reship, 19));
				Assert.Null(((BPMNSubProcess)session.Element(reship)).GetSubProcessRef());
			}
		}

		[Fact]
		public void RemoveReferenceGivesTheTaskTheTypeNoneAndTheSubprocessTheEmbeddedType()
		{
			using (Session session = new Session())
			{
				session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				Shape recheck = session.Drop(SHAPE_TYPES.task, 5, 3, "Check again");
				session.Drop(SHAPE_TYPES.sub_process_collapsed, 3, 5, "Ship goods");
				Shape reship = session.Drop(SHAPE_TYPES.sub_process_collapsed, 5, 5, "Ship again");
				// Refer to task and to subprocess (the user picks the activity in the refer form), then Remove reference.
				Assert.True(session.RightClick(recheck, CommandMenuConstants.CMDID_REFER_TASK, dialog => Pick(dialog, "Check order")));
				Assert.True(session.RightClick(reship, CommandMenuConstants.CMDID_REFER_SUBPROCESS, dialog => Pick(dialog, "Ship goods")));
				Assert.True(session.RightClick(recheck, CommandMenuConstants.CMDID_UNREFER_TASK));
				Assert.True(session.RightClick(reship, CommandMenuConstants.CMDID_UNREFER_SUBPROCESS));

				BPMNTask task = (BPMNTask)session.Element(recheck);
				Assert.Equal(BPMNTask.TaskTypeNone, task.GetTaskType());
				Assert.Null(task.GetTaskRef());
				Assert.True(((BPMNSubProcess)session.Element(reship)).IsEmbedded());
				// The Task type menu ticks None, the last of the task types; the subprocess's menu offers Ad hoc.
				bool noneTicked = false, adHoc = false;
				session.RightClick(recheck, bar => noneTicked = ((CommandBarButton)bar.FindControl(Tag: (CommandMenuConstants.CMDID_OPEN_ATTRIBUTEWINDOW + CommandMenuConstants.CMDIDSHIFT_TT + 8).ToString(), Recursive: true)).State == MsoButtonState.msoButtonDown);
				session.RightClick(reship, bar => adHoc = bar.FindControl(Tag: CommandMenuConstants.CMDID_SUBPROCESS_ISADHOC.ToString(), Recursive: true) != null);
				Assert.True(noneTicked);
				Assert.True(adHoc);
			}
		}

		[Fact]
		public void AGroupDroppedFromTheStencilIsInTheModelWithItsName()
		{
			using (Session session = new Session())
			{
				List<string> boxes = new List<string>();
				Shape group = Answering(dialog => Note(dialog, boxes, null), () => session.Drop(SHAPE_TYPES.group, 5, 5, "Order team"));

				Assert.Empty(boxes);
				Assert.Equal("Order team", Assert.IsType<PelvoLin.ProcessModeler.Core.ObjectModel.Artifact.BPMNGroup>(session.Element(group)).DisplayText);
			}
		}

		[Fact]
		public void ExpandReferedOpensTheSheetOfTheSubprocessReferredTo()
		{
			using (Session session = new Session())
			{
				Page main = session.Application.ActivePage;
				Shape ship = session.Drop(SHAPE_TYPES.sub_process_collapsed, 3, 3, "Ship goods");
				Shape reship = session.Drop(SHAPE_TYPES.sub_process_collapsed, 5, 3, "Ship again");
				// "Go to new sheet" gives Ship goods a sheet of its own; back on the main page, Ship again refers to it.
				Assert.True(session.RightClick(ship, CommandMenuConstants.CMDID_GO_TO_SHEET + 2));
				Page sheet = session.Application.ActivePage;
				Assert.NotSame(main, sheet);
				session.Application.ActiveWindow.Page = main;
				Assert.True(session.RightClick(reship, 18, dialog => Pick(dialog, "Ship goods")));

				Assert.True(session.RightClick(reship, CommandMenuConstants.CMDID_OPEN_REFERENCED_SUBPROCESS));
				Assert.Same(sheet, session.Application.ActivePage);
			}
		}

		[Fact]
		public void AFileRelatedToATasksDocumentationOpensAgainOnTheRelatedDocumentTab()
		{
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".txt");
			File.WriteAllText(file, "Order specification");
			try
			{
				using (Session session = new Session())
				{
					Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// the shape menu's Documentation: on the related-document tab, an existing document from a
					// file, Relate; the file chosen in the file dialog; OK
					List<string> boxes = session.ShapeMenu(task, 679, dialog =>
					{
						if (dialog.GetType().Name == "DialogForm")
						{
							Field<ComboBox>(Field<object>(dialog, "owner"), "fileNameComboBox").Text = file;
							dialog.BeginInvoke((Action)Field<Button>(Field<object>(dialog, "owner"), "openSaveButton").PerformClick);
							return;
						}
						Field<TabControl>(dialog, "tabControlDoc").SelectedTab = Field<TabPage>(dialog, "tabPageRelatedDoc");
						Field<RadioButton>(Field<object>(dialog, "relDocNewControl"), "radioButtonRelateExisting").Checked = true;
						Field<RadioButton>(Field<object>(dialog, "relDocNewControl"), "radioButtonFileImport").Checked = true;
						dialog.BeginInvoke((Action)delegate
						{
							Field<Button>(dialog, "buttonRelate").PerformClick();
							Field<Button>(dialog, "buttonOK").PerformClick();
						});
					});
					string tab = null;
					boxes.AddRange(session.ShapeMenu(task, 679, dialog =>
					{
						tab = Field<TabControl>(dialog, "tabControlDoc").SelectedTab.Name;
						dialog.DialogResult = DialogResult.Cancel;
					}));

					Assert.Empty(boxes);
					Assert.StartsWith("<RelatedDoc;", session.Element(task).GetAttributeByName("Documentation").GetStringAttributeValue());
					Assert.Equal("tabPageRelatedDoc", tab);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AnIconChosenInTheIconDialogIsShownOnTheTask()
		{
			string image = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".png");
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(16, 16))
				bitmap.Save(image, System.Drawing.Imaging.ImageFormat.Png);
			try
			{
				using (Session session = new Session())
				{
					Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// Element > Icon: the user types the image's path, leaves the box, and confirms.
					List<string> boxes = session.ShapeMenu(task, 44, dialog =>
					{
						Control path = AllControls(dialog).First(c => c.Name == "textBoxFileReference");
						path.Text = image;
						dialog.BeginInvoke((Action)delegate
						{
							Call(path, "OnLeave", EventArgs.Empty);
							if (!AllControls(dialog).First(c => c.Name == "buttonOK").Enabled)
								dialog.DialogResult = DialogResult.Cancel;
						});
					});

					Assert.Empty(boxes);
					Assert.Single(task.Shapes.Cast<Shape>(), s => s.NameU == "UserDefinedIcon");
				}
			}
			finally
			{
				File.Delete(image);
			}
		}

		[Fact]
		public void DetachIdentityGivesTheShapeACopyOfTheElementItShared()
		{
			using (Session session = new Session())
			{
				Shape order = session.Drop(SHAPE_TYPES.data_object, 3, 3, "Order");
				Shape invoice = session.Drop(SHAPE_TYPES.data_object, 5, 3, "Invoice");
				// "Is identical with": the second data object becomes the first one's element.
				Assert.True(session.RightClick(invoice, 17, dialog => Pick(dialog, "Order")));
				BPMNElement shared = session.Element(order);
				Assert.Same(shared, session.Element(invoice));
				// The element has a category (a complex attribute) when it is detached.
				BPMNSupportingType category = BPMNElementFactory.GetInstance().CreateSupporingType("Category");
				category.GetAttributeByName("Name").SetStringAttributeValue("Sales");
				shared.GetAttributeByName("Categories").AddAttributeValue(category);

				Assert.True(session.RightClick(invoice, 29));
				BPMNElement copy = session.Element(invoice);
				Assert.NotSame(shared, copy);
				Assert.Same(shared, session.Element(order));
				Assert.Equal("Order", copy.DisplayText);
				BPMNSupportingType copied = Assert.IsType<BPMNSupportingType>(copy.GetAttributeByName("Categories").GetAttributeValue());
				Assert.NotSame(category, copied);
				Assert.Equal("Sales", copied.GetAttributeByName("Name").GetStringAttributeValue());
			}
		}

		[Fact]
		public void PartnerAttachLinksALinkEventWithThePartnerChosenThenGoToAndDetachWork()
		{
			using (Session session = new Session())
			{
				Shape away = session.Drop(SHAPE_TYPES.intermediate_event, 3, 3, "To shipping");
				Shape back = session.Drop(SHAPE_TYPES.intermediate_event, 6, 3, "From ordering");
				// Trigger > Link (the eighth entry of the intermediate event's list) for the two.
				Assert.True(session.RightClick(away, 607));
				Assert.True(session.RightClick(back, 607));
				// Partner attach: the user picks the other link event.
				Assert.True(session.RightClick(away, CommandMenuConstants.CMDID_ATTACH_LINK_PARTNER, dialog => Pick(dialog, "From ordering")));
				BPMNEvent awayEvent = (BPMNEvent)session.Element(away);
				Assert.False(string.IsNullOrEmpty(awayEvent.GetLinkID()));
				Assert.Equal(awayEvent.GetLinkID(), ((BPMNEvent)session.Element(back)).GetLinkID());

				Assert.True(session.RightClick(away, CommandMenuConstants.CMDID_GO_TO_LINK_PARTNER, dialog => Pick(dialog, "From ordering")));
				Assert.Same(back, session.Selected());
				Assert.True(session.RightClick(away, CommandMenuConstants.CMDID_DETACH_LINK_PARTNER));
				Assert.True(string.IsNullOrEmpty(awayEvent.GetLinkID()));
			}
		}

		[Fact]
		public void ARiskDroppedFromTheStencilGetsItsRiskFromTheRepositoryBehindTheLicenceGate()
		{
			// The repository (the MariaDB of scripts/database.sh) holds a risk.
			new RepositoryFixture();
			string riskId = "Risk " + Guid.NewGuid().ToString("N");
			new PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Risk).InsertRiskControl(new TRisk(riskId));
			using (Session session = new Session())
			{
				// Without the risk and control licence a dropped risk shape is taken away again.
				session.Drop("Risk", 3, 3);
				Assert.DoesNotContain(session.Application.ActivePage.Shapes.Cast<Shape>(), s => VisioDocumentHelper.GetShapeTypeId(s) == (int)BPMNShapeType.Risk);

				// Just behind that gate the dropped shape stays: the add-in leaves this drop alone (for a risk
				// shape on the page its handling past the gate changes nothing: empty text, no activity).
				session.Process.DisableShapeAddedEventHandlerForOneTime();
				Shape risk = session.Drop("Risk", 3, 3);
				session.Select(risk);
				// The shape menu takes it for a risk shape, which gets the entry "Risk edit" behind the gate ...
				Assert.Equal(new[] { risk }, session.Process.VisioDocumentHelper.GetSelectedShapes(true).Cast<Shape>());
				Assert.Equal((int)BPMNShapeType.Risk, VisioDocumentHelper.GetShapeTypeId(risk));
				// ... whose dialog the entry opens behind the gate: the user picks the repository's risk.
				Answering(dialog => AllControls(dialog).OfType<ListBox>().Single().SelectedItem = riskId,
					() => { session.Process.RiskControlHelper.ShowEditRiskDialog(risk); return 0; });

				Assert.Equal(riskId, session.Process.RiskControlHelper.GetRiskId(risk));
				Assert.Equal(riskId, risk.Text);
			}
		}

		[Fact]
		public void TheRiskControlMatrixExportListsTheRiskOfATaskWithItsControlsBehindTheLicenceGate()
		{
			new RepositoryFixture();
			string mark = Guid.NewGuid().ToString("N");
			string riskId = "Risk " + mark, first = "Control A " + mark, second = "Control B " + mark;
			new PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Risk).InsertRiskControl(new TRisk(riskId));
			foreach (string id in new[] { first, second })
				new PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Control).InsertRiskControl(new TControl(id));
			using (Session session = new Session())
			{
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Ship goods");
				// Behind the gate (as in the test above): a risk shape placed in the task gets the risk,
				// a control shape placed in that risk the two controls, through their edit dialogs.
				session.Process.DisableShapeAddedEventHandlerForOneTime();
				Document stencil = VisioDocumentHelper.GetStencil(session.Application.Documents);
				Shape risk = task.Drop(stencil.Masters["Risk"], 0.5, 0.5);
				Answering(dialog => AllControls(dialog).OfType<ListBox>().Single().SelectedItem = riskId,
					() => { session.Process.RiskControlHelper.ShowEditRiskDialog(risk); return 0; });
				session.Process.DisableShapeAddedEventHandlerForOneTime();
				Shape control = risk.Drop(stencil.Masters["Control"], 0.2, 0.2);
				Answering(dialog => { ListBox list = AllControls(dialog).OfType<ListBox>().Single(); list.SetSelected(list.Items.IndexOf(first), true); list.SetSelected(list.Items.IndexOf(second), true); },
					() => { session.Process.RiskControlHelper.ShowEditControlDialog(control); return 0; });

				// The risk control matrix export (Export > SOX RCM) writes the task's rows just behind its gate.
				Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)new Interop.Excel.ApplicationClass().Workbooks.Add(Interop.Excel.XlWBATemplate.xlWBATWorksheet).Worksheets[1];
				int next = 2;
				foreach (BPMNElement element in session.Process.Diagram.ElementModel.GetElements())
					next = (int)typeof(PelvoLin.ProcessModeler.Addin.RiskControl.RCMExport).GetMethod("WriteMatrix", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { sheet, next, element });
				Func<int, string> row = r => string.Join(" | ", Enumerable.Range(2, 3).Select(c => Convert.ToString(((Interop.Excel.Range)sheet.Cells[r, c]).Value2)));
				Assert.Equal(new[] { "Ship goods | " + riskId + " | " + first, "Ship goods | " + riskId + " | " + second }, new[] { row(2), row(3) });
			}
		}

		[Fact]
		public void TheTitleBlockFromTheDiagramMenuIsOneGroupWithItsLogo()
		{
			using (Session session = new Session())
			{
				// Diagram menu, "Titleblock", answered with its defaults ("Refresh logo" ticked).
				session.Click(2023);

				Shape block = Assert.Single(session.Application.ActivePage.Shapes.Cast<Shape>());
				List<string> parts = block.Shapes.Cast<Shape>().Select(shape => shape.NameU).ToList();
				Assert.Contains("Logo", parts);
				Assert.Contains("Status", parts);
			}
		}

		[Fact]
		public void TheHyperlinksEntriesOpenTheLinksAddedToTheUserDefinedAttributes()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			try
			{
				using (Session session = new Session())
				{
					Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// The user gave an attribute of the task two links and one of the diagram one
					// (Hyperlinks > Manipulate); each link is a program that notes its opening.
					AddLinks(session.Element(task), folder, "order-form", "stock-list");
					AddLinks(session.Process.Diagram, folder, "handbook");
					session.Select(task);

					// Element > Hyperlinks on the task lists its links; the user picks the second.
					List<string> listed = null;
					session.Application.CommandBars.PopupHandler = (bar, x, y) => Answering(dialog =>
					{
						ListBox links = dialog.Controls.OfType<ListBox>().Single();
						listed = links.Items.Cast<string>().ToList();
						links.SelectedIndex = 1;
					}, () => { ((CommandBarButton)bar.FindControl(Tag: "34", Recursive: true)).Execute(); return 0; });
					session.Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, 3, 3);
					// Processmodeler > Diagram > Hyperlinks opens the diagram's only link at once.
					session.Click(2024);

					Assert.Equal(2, listed.Count);
					Assert.Contains("order-form", listed[0]);
					Func<string, bool> opened = name => File.Exists(Path.Combine(folder, name + ".opened"));
					DateTime until = DateTime.Now.AddSeconds(10);
					while (!(opened("stock-list") && opened("handbook")) && DateTime.Now < until)
						System.Threading.Thread.Sleep(50);
					Assert.True(opened("stock-list"));
					Assert.True(opened("handbook"));
					Assert.False(opened("order-form"));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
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

		[Fact]
		public void APowerPointFlowchartImportedFromTheBpmnMenuOpensAsAProcess()
		{
			string pptx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".pptx");
			OfficeImportTests.WritePresentation(pptx, "Orders", OfficeImportTests.Box(2, "Start", 20, 40, "Order received", "p", "ellipse")
				+ OfficeImportTests.Box(3, "Check", 150, 40, "Check order", "p") + OfficeImportTests.Box(4, "Decide", 280, 40, "Complete?", "p", "diamond")
				+ OfficeImportTests.Box(5, "End", 410, 40, "Done", "p", "flowChartTerminator")
				+ OfficeImportTests.Connector(6, 2, 3, "p") + OfficeImportTests.Connector(7, 3, 4, "p") + OfficeImportTests.Connector(8, 4, 5, "p", "bentConnector3"));
			string converted = null;
			try
			{
				using (Session session = new Session())
				{
					// BPMN menu, "Import": the user picks PowerPoint, then the file; the mapping dialog
					// is confirmed as the default mapping fills it, after each shape has been looked at.
					session.Click(4002, dialog =>
					{
						if (dialog.GetType().Name == "MappingForm")
						{
							TreeView drawing = AllControls(dialog).OfType<TreeView>().Single();
							foreach (TreeNode node in drawing.Nodes.Cast<TreeNode>().ToList())
								drawing.SelectedNode = node;
						}
						else
							ChooseFormatOrFile(dialog, "importComboBox", "PowerPoint", pptx);
					});

					converted = session.Application.ActiveDocument.FullName;
					BPMNElementModel model = VisibleVisioDocument.ActiveDocumentInstance.ElementModel;
					Assert.NotSame(session.Process.ElementModel, model);
					List<string> elements = model.Elements.Cast<BPMNElement>().Where(e => e is BPMNFlowObject)
						.Select(e => e.GetType().Name + ":" + e.DisplayText).ToList();
					Assert.Equal(new[] { "BPMNStartEvent:Order received", "BPMNTask:Check order", "BPMNGateway:Complete?", "BPMNEndEvent:Done" }, elements);
					Assert.Equal(3, model.Elements.OfType<BPMNSequenceFlow>().Count());
				}
			}
			finally
			{
				File.Delete(pptx);
				File.Delete(Path.ChangeExtension(pptx, ".vsd"));
				if (converted != null)
					File.Delete(converted);
			}
		}

		[Fact]
		public void AnExcelSheetImportedWithLanesFromTheBpmnMenuKeepsItsShapesWhereTheSheetHadThem()
		{
			string xlsx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
			OfficeImportTests.WriteWorkbook(xlsx, "<row r=\"1\">" + OfficeImportTests.TextCell("A1", "Sales") + OfficeImportTests.TextCell("B1", "Service") + "</row>",
				OfficeImportTests.Box(2, "Start", 15, 120, "Order received", "xdr", "ellipse") + OfficeImportTests.Box(3, "Ship", 135, 40, "Ship goods")
				+ OfficeImportTests.Connector(4, 2, 3), "<col min=\"1\" max=\"2\" width=\"22\" customWidth=\"1\"/>");
			string converted = null;
			try
			{
				using (Session session = new Session())
				{
					// BPMN menu, "Import": Excel with Convert and Lanes (row 1) ticked, then the file.
					session.Click(4002, dialog =>
					{
						ChooseFormatOrFile(dialog, "importComboBox", "Excel", xlsx);
						foreach (TreeNode option in AllControls(dialog).OfType<TreeView>().SelectMany(tree => tree.Nodes.Cast<TreeNode>()))
							option.Checked = true;
					});

					converted = session.Application.ActiveDocument.FullName;
					Page drawing = new InvisibleAppClass().Documents.Open(Path.ChangeExtension(xlsx, ".vsd")).Pages[1];
					foreach (Shape shape in drawing.Shapes.Cast<Shape>().Where(s => s.OneD == 0 && s.Text != ""))
					{
						Shape bpmn = session.Application.ActivePage.Shapes.Cast<Shape>().Single(s => s.Text == shape.Text);
						Assert.Equal(X(shape), X(bpmn), 2);
						Assert.Equal(shape.get_CellsU("PinY").ResultIU, bpmn.get_CellsU("PinY").ResultIU, 2);
					}
					Assert.Equal(new[] { "Order received in Sales", "Ship goods in Service" }, VisibleVisioDocument.ActiveDocumentInstance.ElementModel.Elements
						.OfType<BPMNFlowObject>().Select(e => e.DisplayText + " in " + string.Join(",", e.GetLanes().Select(l => l.DisplayText))));
				}
			}
			finally
			{
				File.Delete(xlsx);
				File.Delete(Path.ChangeExtension(xlsx, ".vsd"));
				if (converted != null)
					File.Delete(converted);
			}
		}

		[Fact]
		public void AnExcelImportFromTheBpmnMenuShowsItsWindowsOnVisiosThread()
		{
			string xlsx = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xlsx");
			File.WriteAllText(xlsx, "Order received;Check order");
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			try
			{
				using (Session session = new Session())
				{
					// The user's culture; the import runs Excel under en-US.
					System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
					// BPMN menu, "Import": Excel, then a file that is no workbook; the import reports it in a box.
					List<string> dialogs = new List<string>();
					session.Click(4002, dialog =>
					{
						dialogs.Add(dialog.GetType().Name + (dialog.InvokeRequired ? " on another thread" : ""));
						ChooseFormatOrFile(dialog, "importComboBox", "Excel", xlsx);
					});

					Assert.Contains("MessageBoxForm", dialogs);
					Assert.DoesNotContain(dialogs, d => d.EndsWith(" on another thread"));
					Assert.Equal("de-DE", System.Threading.Thread.CurrentThread.CurrentCulture.Name);
				}
			}
			finally
			{
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
				File.Delete(xlsx);
			}
		}

		/// <summary>
		/// The user answers an export or import dialog by choosing the format in its list, and a
		/// file dialog by typing the file's path into the name box (both are then confirmed).
		/// </summary>
		private static void ChooseFormatOrFile(Form dialog, string formatList, string format, string path)
		{
			FolderListed(dialog);
			List<Control> controls = AllControls(dialog).ToList();
			ComboBox formats = (ComboBox)controls.FirstOrDefault(c => c.Name == formatList);
			Control name = controls.FirstOrDefault(c => c.GetType() == typeof(ComboBox) && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown);
			if (formats != null)
				formats.SelectedItem = formats.Items.Cast<object>().First(item => Convert.ToString(item) == format);
			else if (name != null)
				name.Text = path;
		}

		/// <summary>The user selects the entry that begins with the text in the dialog's list and clicks OK.</summary>
		private static void Pick(Form dialog, string text)
		{
			List<Control> controls = AllControls(dialog).ToList();
			foreach (ListView list in controls.OfType<ListView>())
				foreach (ListViewItem item in list.Items)
					item.Selected = item.SubItems.Cast<ListViewItem.ListViewSubItem>().Any(sub => sub.Text.StartsWith(text));
			foreach (ListBox list in controls.OfType<ListBox>())
				list.SelectedIndex = list.Items.Cast<object>().ToList().FindIndex(item => Convert.ToString(item).StartsWith(text));
			controls.OfType<Button>().First(button => button.DialogResult == DialogResult.OK || button.Name == "buttonOK").PerformClick();
		}

		/// <summary>
		/// A user-defined attribute of the owner with a link to each named program in the folder (a
		/// script that leaves a file named after it with ".opened").
		/// </summary>
		private static void AddLinks(BPMNObject owner, string folder, params string[] names)
		{
			UserDefinedAttribute sources = new UserDefinedAttribute("Sources", null, "String", null, null);
			owner.AddUserDefinedAttribute(sources);
			List<Hyperlink> links = new List<Hyperlink>();
			foreach (string name in names)
			{
				string program = Path.Combine(folder, name);
				File.WriteAllText(program, "#!/bin/sh\ntouch \"$0.opened\"\n");
				System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
				links.Add(new Hyperlink(program, name));
			}
			sources.SetHyperlinks(links);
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

		[Fact]
		public void TheShapeMenuNamesTheMessageTriggerLikeTheOtherTriggers()
		{
			using (Session session = new Session())
			{
				Shape start = session.Drop(SHAPE_TYPES.start_event, 1, 3);
				List<string> captions = new List<string>();
				session.RightClick(start, bar => captions.AddRange(Captions(bar.Controls)));

				Assert.Contains(captions, c => c.Equals("Message", StringComparison.OrdinalIgnoreCase));
			}
		}

		[Fact]
		public void ThePageMenuOpensWithoutAMissingKeyAndItsAddSheetEntryAddsAPage()
		{
			using (Session session = new Session())
			{
				int pages = session.Document.Pages.Count;
				string caption = null;
				// The user right-clicks the empty page and chooses "add sheet".
				List<string> messages = session.RightClick(null, bar =>
				{
					CommandBarButton add = (CommandBarButton)bar.FindControl(Tag: "1001", Recursive: true);
					caption = add.Caption;
					add.Execute();
				});

				Assert.Empty(messages);
				Assert.False(string.IsNullOrEmpty(caption));
				Assert.Equal(pages + 1, session.Document.Pages.Count);
			}
		}

		[Fact]
		public void ACollapsedSubprocessGetsItsMarker()
		{
			using (Session session = new Session())
			{
				Shape sub = session.Drop(SHAPE_TYPES.sub_process_collapsed, 5, 3, "Ship goods");

				Assert.Contains(sub.Shapes.Cast<Shape>(), inner => inner.NameU == BPMNMarkerHelper.SHAPE_NAME_COLLAPSEDMARKER);
			}
		}

		/// <summary>
		/// The question of "create unique copy", the Options dialog and the element finder: no text
		/// is only its key or its control's name spelled out, nor a bare number.
		/// </summary>
		[Fact]
		public void TheQuestionsAndLabelsSayWhatTheyAsk()
		{
			using (Session session = new Session())
			{
				session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				string question = null;
				// The changed diagram is not saved: the user is asked to save it, and declines.
				session.Click(2031, dialog =>
				{
					if (dialog.GetType().Name == "MessageBoxForm")
					{
						// Mono's message box keeps its text in a private field
						question = Field<string>(dialog, "msgbox_text");
						dialog.Close();
					}
				});
				List<Control> controls = new List<Control>();
				session.Click(2011, dialog =>
				{
					if (dialog is PreferencesForm)
					{
						controls.AddRange(AllControls(dialog));
						dialog.DialogResult = DialogResult.Cancel;
					}
				});
				session.Click(2022);
				controls.AddRange(AllControls(Field<Form>(session.Process.ElementFinder, "findElementForm")));

				Assert.EndsWith("?", question);
				Assert.False(SpelledOut(question, "pm.interaction.savediagram"), question);
				// (the texts of text boxes and number boxes are values, not labels)
				Assert.Empty(controls.Where(c => !(c is TextBoxBase) && !(c is UpDownBase) && (Regex.IsMatch(c.Text, @"^\d+:?$")
					|| (SpelledOut(c.Text, c.Name) && Regex.IsMatch(c.Text, @"\b(box|page|label|button|radio)\b", RegexOptions.IgnoreCase))))
					.Select(c => c.Name + " '" + c.Text + "'"));
			}
		}

		/// <summary>True when the text is nothing but (a part of) the name spelled out in words.</summary>
		private static bool SpelledOut(string text, string name)
		{
			string letters = new string(text.ToLowerInvariant().Where(char.IsLetter).ToArray());
			return letters.Length > 0 && new string(name.ToLowerInvariant().Where(char.IsLetter).ToArray()).Contains(letters);
		}

		private static IEnumerable<string> Captions(CommandBarControls controls)
		{
			foreach (CommandBarControl control in controls)
			{
				yield return control.Caption;
				if (control is CommandBarPopup)
					foreach (string caption in Captions(((CommandBarPopup)control).Controls))
						yield return caption;
			}
		}

		private static string Number(BPMNElement element)
		{
			SystemDefinedAttribute number = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.NUMBER);
			return number == null ? null : Convert.ToString(number.Value);
		}
	}
}
