// The interchange jobs of the add-in as a user does them in Visio: the BPEL implementation form,
// the BPEL and XPDL exports of the Diagram menu and its process-level import, on a pool
// "Order handling" whose flow objects are glued in a row.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.WSDL;
using Xunit;
using Shape = Microsoft.Office.Interop.Visio.Shape;

namespace ProcessModeler.Tests.Addin.Modelling
{
	public partial class ModellingTests
	{
		private const string OrdersWsdl =
			"<definitions xmlns='http://schemas.xmlsoap.org/wsdl/' xmlns:tns='urn:orders' xmlns:xsd='http://www.w3.org/2001/XMLSchema' targetNamespace='urn:orders' name='Orders'>" +
			"<message name='Order'><part name='order' type='xsd:string'/></message>" +
			"<portType name='OrderPT'><operation name='checkOrder'><input message='tns:Order'/></operation>" +
			"<operation name='shipGoods'><input message='tns:Order'/><output message='tns:Order'/></operation></portType>" +
			"</definitions>";

		[Fact]
		public void TheBpelImplementationFormKeepsTheLoadedWsdlAndTheProcess()
		{
			string folder = NewFolder();
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					ImplementInBpel(session, Path.Combine(folder, "orders.wsdl"), "Orders");

					BPMNProcess process = ((BPMNPool)session.Element(shapes[0])).GetProcess();
					Assert.Equal("Orders", process.GetName());
					Assert.Equal("Private", process.GetAttributeByName("ProcessType").GetStringAttributeValue());
					WSDLDocument wsdl = Assert.Single(session.Process.DiagramImplementations.WsdlSuite.WsdlDocuments.Cast<WSDLDocument>());
					Assert.NotNull(wsdl.Definitions.GetPortType("OrderPT"));
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TheWsdlImportFormThatWarnsOfAWsdlAlreadyImportedIsDisposedOnceClosed()
		{
			string folder = NewFolder();
			try
			{
				using (Session session = new Session())
				{
					OrderHandling(session, "Check order");
					string wsdl = Path.Combine(folder, "orders.wsdl");
					ImplementInBpel(session, wsdl, "Orders");

					// Implementation > BPEL again: New with the same WSDL, the warning (owned by the import
					// form), Cancel in the import form and in the BPEL form.
					Form importForm = null;
					List<string> boxes = new List<string>();
					session.Click(2017, dialog =>
					{
						if (dialog.GetType().Name == "BPELForm")
							dialog.BeginInvoke((Action)delegate
							{
								Field<Button>(Field<object>(dialog, "wsdlSuiteControl"), "buttonNew").PerformClick();
								Field<Button>(dialog, "buttonCancel").PerformClick();
							});
						else if (dialog.GetType().Name == "WSDLImportForm")
						{
							importForm = dialog;
							Field<TextBox>(dialog, "textBoxLocation").Text = wsdl;
						}
						else if (dialog.GetType().Name == "MessageBoxForm" && dialog.Owner == importForm)
						{
							boxes.Add(Field<string>(dialog, "msgbox_text"));
							dialog.BeginInvoke((Action)delegate
							{
								dialog.Close();
								Field<Button>(importForm, "buttonCancel").PerformClick();
							});
						}
					});

					Assert.Equal(new[] { CoreResourceHelper.Instance.GetStringValue("pm.wsdl.import.exists") }, boxes);
					Assert.True(importForm.IsDisposed, "The WSDL import form is not disposed once closed.");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void TasksBoundToWsdlOperationsAreExportedToBpelInFlowOrderAndDrawnAgainOnImport()
		{
			string folder = NewFolder();
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order", "Ship goods");
					ImplementInBpel(session, Path.Combine(folder, "orders.wsdl"), "Order handling");
					// The receive task starts the process; both tasks get their operation.
					ShapeMenu(session, shapes[2], null, "pm.menuentry.task.tasktype", "pm.menuentry.task.tasktype.receive");
					ShapeMenu(session, shapes[3], null, "pm.menuentry.task.tasktype", "pm.menuentry.task.tasktype.service");
					session.Select(shapes[2]);
					TypeInAttributeExplorer(session, "attributeGridElement", "Instantiate", "True");
					BindToOperation(session, shapes[2], "checkOrder");
					BindToOperation(session, shapes[3], "shipGoods");
					Assert.Equal("Check order", shapes[2].Text);

					ExportBpel(session, folder);
					string file = Path.Combine(folder, "Order_handling.bpel");
					XNamespace bpel = "http://schemas.xmlsoap.org/ws/2003/03/business-process/";
					List<string> steps = XDocument.Load(file).Root.Element(bpel + "sequence").Elements()
						.Select(step => step.Name.LocalName + " " + (string)step.Attribute("name") + " " + (string)step.Attribute("operation")).ToList();
					Assert.Equal(new[] { "receive Check_order checkOrder", "invoke Ship_goods shipGoods" }, steps);

					// File > BPMN > BPMN import of the file draws its steps again.
					session.Click(4002, dialog => ChooseFormatOrFile(dialog, "importComboBox", "BPEL", file));
					List<string> texts = session.Application.ActiveDocument.Pages[1].Shapes.Cast<Shape>().Select(shape => shape.Text).ToList();
					Assert.Contains("Check_order", texts);
					Assert.Contains("Ship_goods", texts);
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void ABpelExportOfAReceiveTaskWithoutWebServiceListsTheMissingWebService()
		{
			string folder = NewFolder();
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					ImplementInBpel(session, Path.Combine(folder, "orders.wsdl"), "Order handling");
					ShapeMenu(session, shapes[2], null, "pm.menuentry.task.tasktype", "pm.menuentry.task.tasktype.receive");
					// The user assigns the receive task an operation and takes it away again: no web service is set.
					BindToOperation(session, shapes[2], "checkOrder");
					ShapeMenu(session, shapes[2], dialog =>
					{
						Field<Button>(dialog, "buttonOperationUnassign").PerformClick();
						Field<Button>(dialog, "buttonOK").PerformClick();
					}, "pm.menupopup.implementation", "pm.menuentry.bpel");

					// Diagram menu, "Export": the user picks BPEL; the list of violations opens instead.
					List<string> opened = new List<string>();
					List<SyntaxViolation> listed = new List<SyntaxViolation>();
					session.Click(2004, dialog =>
					{
						opened.Add(dialog.GetType().Name);
						ChooseFormatOrFile(dialog, "exportComboBox", "BPEL", null);
						if (dialog is ViolationListForm)
							listed.AddRange(Field<IViolationProvider>(dialog, "violationProvider").DiagramViolations().Cast<SyntaxViolation>());
					});

					Assert.DoesNotContain(opened, name => name.Contains("MessageBox"));
					Assert.Contains(listed, violation => violation.Code == TViolationCode.BPEL193202 && violation.Owner.DisplayText == "Check order");
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void XpdlExportsWithExtendedAttributesWriteEachSystemAttributeOnceAndEachGateAndPerformerWithItsOwnValues()
		{
			string stem = SavedFile();
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					// A gateway after the start event whose two outgoing flows lead to the task and to the end event: two gates.
					Shape gateway = session.Drop(SHAPE_TYPES.gateway, 2, 5);
					session.Connect(new[] { shapes[1], gateway }, new[] { gateway, shapes[2] }, new[] { gateway, shapes[3] });
					List<string> gates = ((BPMNGateway)session.Element(gateway)).GetGates().Cast<BPMNGate>()
						.SelectMany(gate => new[] { gate.GetAttributeByName("GateId").ToString(), gate.GetOutgoingSequenceFlow().GetExternalId() }).ToList();
					// The task gets two performers.
					session.Select(shapes[2]);
					AddInAttributeExplorer(session, "Performers", "Clerk", "Manager");
					foreach (string format in new[] { "XPDL 1.0", "XPDL 2.0" })
					{
						string file = stem + format.Replace(" ", "") + ".xpdl";
						ExportXpdlWithExtendedAttributes(session, format, file);
						List<XElement> attributes = ExtendedAttributes(file);
						List<string> names = attributes.Select(element => (string)element.Attribute("Name")).ToList();
						Assert.Equal(1, names.Count(name => name == "system.KPIDuration.KPIDurationActiveTime"));
						Assert.Equal(1, names.Count(name => name == "system.KPIDuration.KPIDurationWaitTime"));
						// Each gate once, with its own id and flow.
						Assert.Equal(gates, attributes.Where(element => new[] { "bpmn.Gates.GateId", "bpmn.Gates.OutgoingSequenceFlowRef" }.Contains((string)element.Attribute("Name")))
							.Select(element => (string)element.Attribute("Value")));
						// The task's performers: their count, then each with its own value.
						Assert.Equal(new[] { "2", "Clerk", "Manager" }, attributes.Where(element => (string)element.Attribute("Name") == "bpmn.Performers")
							.Select(element => (string)element.Attribute("Value")).SkipWhile(value => value != "2").Take(3));
					}
				}
			}
			finally
			{
				File.Delete(stem + "XPDL1.0.xpdl");
				File.Delete(stem + "XPDL2.0.xpdl");
			}
		}

		[Fact]
		public void ChangingTheTriggerOfAStartEventDropsOnlyItsOwnStoredCarnotTriggers()
		{
			string stem = SavedFile();
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					Shape mail = session.Drop(SHAPE_TYPES.start_event, 1, 5);
					session.Connect(new[] { mail, shapes[2] });
					// The user gives the two start events the ids that the process engine knows them by.
					session.Select(shapes[1]);
					TypeInAttributeExplorer(session, "attributeGridElement", "ExternalId", "1");
					session.Select(mail);
					TypeInAttributeExplorer(session, "attributeGridElement", "ExternalId", "10");
					session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", "XPDL 1.0", stem + ".xpdl"));
					// The engine adds its trigger of each start event to the file; Diagram menu, "Import" of it stores the definition.
					XNamespace xpdl = "http://www.wfmc.org/2002/XPDL1.0", carnot = "http://www.carnot.ag/xpdl/3.1";
					XDocument file = XDocument.Load(stem + ".xpdl");
					file.Descendants(xpdl + "WorkflowProcess").Single().Element(xpdl + "ExtendedAttributes").Add(new XElement(xpdl + "ExtendedAttribute", new XAttribute("Name", "CarnotExt"),
						new XElement(carnot + "WorkflowProcess", new XElement(carnot + "Triggers",
							new XElement(carnot + "Trigger", new XAttribute("Id", "1"), new XAttribute("Type", "jms")),
							new XElement(carnot + "Trigger", new XAttribute("Id", "10"), new XAttribute("Type", "mail"))))));
					file.Save(stem + ".xpdl");
					session.Click(2003, dialog => ChooseFormatOrFile(dialog, "importComboBox", "XPDL 1.0", stem + ".xpdl"));

					// Shape menu Trigger > Message of the start event "1", then "Export" again: "1" gets a new trigger, "10" keeps its own.
					session.RightClick(shapes[1], bar => ((CommandBarPopup)bar.Controls.Cast<CommandBarControl>().First(control => control.Caption == "Trigger")).Controls.Cast<CommandBarControl>()
						.First(control => control.Caption.Replace("&", "") == CoreResourceHelper.Instance.GetStringValue("pm.menuentry.event.trigger.message")).Execute());
					session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", "XPDL 1.0", stem + "again.xpdl"));
					Assert.Equal(new[] { "1 jms", "10 mail" }, XDocument.Load(stem + "again.xpdl").Descendants(carnot + "Trigger")
						.Select(trigger => (string)trigger.Attribute("Id") + " " + (string)trigger.Attribute("Type")).OrderBy(trigger => trigger));
				}
			}
			finally
			{
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(stem), Path.GetFileName(stem) + "*"))
					File.Delete(file);
			}
		}

		[Fact]
		public void AnXpdlFileExportedAgainAfterItsDiagramImportHoldsEachExtendedAttributeOnce()
		{
			string stem = SavedFile();
			try
			{
				using (Session session = new Session())
				{
					OrderHandling(session, "Check order");
					foreach (string format in new[] { "XPDL 1.0", "XPDL 2.0" })
					{
						string file = stem + format.Replace(" ", "") + ".xpdl";
						ExportXpdlWithExtendedAttributes(session, format, file);
						// Diagram menu, "Import" of the file, then "Export" again: the stored definitions are merged.
						session.Click(2003, dialog => ChooseFormatOrFile(dialog, "importComboBox", format, file));
						ExportXpdlWithExtendedAttributes(session, format, stem + "again" + format.Replace(" ", "") + ".xpdl");
						Assert.Equal(ExtendedAttributes(file).Select(element => (string)element.Attribute("Name")).OrderBy(name => name),
							ExtendedAttributes(stem + "again" + format.Replace(" ", "") + ".xpdl").Select(element => (string)element.Attribute("Name")).OrderBy(name => name));
					}
				}
			}
			finally
			{
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(stem), Path.GetFileName(stem) + "*"))
					File.Delete(file);
			}
		}

		[Fact]
		public void AnXpdlFileImportedFromTheBpmnMenuDrawsThePoolsOfTheFileAndNoOthers()
		{
			string stem = SavedFile();
			try
			{
				using (Session session = new Session())
				{
					OrderHandling(session, "Check order");
					string[] formats = { "XPDL 1.0", "XPDL 2.0" };
					foreach (string format in formats)
						session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", format, stem + format.Replace(" ", "") + ".xpdl"));
					foreach (string format in formats)
					{
						// BPMN menu, "Import": the user picks the format, then the file; the drawing opens.
						session.Click(4002, dialog => ChooseFormatOrFile(dialog, "importComboBox", format, stem + format.Replace(" ", "") + ".xpdl"));
						Assert.Equal(new[] { "Order handling" }, session.Application.ActiveDocument.Pages.Cast<Page>().SelectMany(page => page.Shapes.Cast<Shape>())
							.Where(shape => shape.Master != null && shape.Master.Name == "Pool").Select(shape => shape.Text));
					}
				}
			}
			finally
			{
				foreach (string file in Directory.GetFiles(Path.GetDirectoryName(stem), Path.GetFileName(stem) + "*"))
					File.Delete(file);
			}
		}

		[Fact]
		public void ADiagramImportStoresTheImplementationOfTheProcessAndOffersIt()
		{
			string file = SavedFile() + ".xpdl";
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", "XPDL 2.0", file));

					// Diagram menu, "Import": the user picks XPDL 2.0, then the file exported before.
					session.Click(2003, dialog => ChooseFormatOrFile(dialog, "importComboBox", "XPDL 2.0", file));

					BPMNProcess process = ((BPMNPool)session.Element(shapes[0])).GetProcess();
					Implementation implementation = session.Process.DiagramImplementations.GetImplementation(process.GetExternalId(), ImplementationTechnologie.XPDL20);
					Assert.Equal(ImplementationState.Import, implementation.State);
					Assert.True(session.Process.Diagram.UpdateImplementation().IsXPDL20);
					Assert.True(((CommandBarButton)session.Application.CommandBars.ActiveMenuBar.FindControl(Tag: "2025", Recursive: true)).Enabled);
				}
			}
			finally
			{
				File.Delete(file);
			}
		}

		[Fact]
		public void AnXpdl20FileDrawnUnderADecimalCommaKeepsPlacesSizesAndAReceiveTasksInstantiate()
		{
			string file = SavedFile() + ".xpdl";
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			try
			{
				using (Session session = new Session())
				{
					Shape[] shapes = OrderHandling(session, "Check order");
					ShapeMenu(session, shapes[2], null, "pm.menuentry.task.tasktype", "pm.menuentry.task.tasktype.receive");
					session.Select(shapes[2]);
					TypeInAttributeExplorer(session, "attributeGridElement", "Instantiate", "True");
					session.Click(2004, dialog => ChooseFormatOrFile(dialog, "exportComboBox", "XPDL 2.0", file));

					// A user whose decimal separator is a comma draws the file: BPMN menu, "Import".
					Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
					session.Click(4002, dialog => ChooseFormatOrFile(dialog, "importComboBox", "XPDL 2.0", file));
					Shape task = session.Application.ActivePage.Shapes.Cast<Shape>().Single(shape => shape.Text == "Check order");
					Assert.Equal(X(shapes[2]), X(task), 2);
					Shape pool = session.Application.ActivePage.Shapes.Cast<Shape>().Single(shape => shape.Text == "Order handling");
					Assert.Equal(shapes[0].get_CellsU("Width").ResultIU, pool.get_CellsU("Width").ResultIU, 2);
					BPMNElement receive = VisibleVisioDocument.GetInstance(session.Application.ActiveDocument, false).ElementModel
						.GetElementByShapeId(task.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
					Assert.True(receive.GetAttributeByName("Instantiate").GetBoolAttributeValue());
				}
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
				File.Delete(file);
			}
		}

		/// <summary>
		/// A new name (without extension) for a file that is saved through a file dialog, in a folder
		/// that stays and holds little: the next file dialog opens in the folder of the last file
		/// saved and lists it.
		/// </summary>
		private static string SavedFile()
		{
			string folder = Path.Combine(Path.GetTempPath(), "ProcessModeler.Tests.Saved");
			Directory.CreateDirectory(folder);
			return Path.Combine(folder, Guid.NewGuid().ToString("N"));
		}

		/// <summary>Diagram menu, "Export": the user picks the format and ticks "extended attributes" (with its system-defined attributes) in the options, then the file.</summary>
		private static void ExportXpdlWithExtendedAttributes(Session session, string format, string file)
		{
			session.Click(2004, dialog =>
			{
				ChooseFormatOrFile(dialog, "exportComboBox", format, file);
				TreeView options = (TreeView)AllControls(dialog).FirstOrDefault(control => control is TreeView);
				if (options != null)
					options.Nodes.OfType<OptionItemNode>().First(node => node.Id == Field<int>(dialog, "OptionExtAttr")).Checked = true;
			});
		}

		private static List<XElement> ExtendedAttributes(string file)
		{
			return XDocument.Load(file).Descendants().Where(element => element.Name.LocalName == "ExtendedAttribute").ToList();
		}

		/// <summary>A new folder with the WSDL of the orders in it.</summary>
		private static string NewFolder()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "orders.wsdl"), OrdersWsdl);
			return folder;
		}

		/// <summary>
		/// A pool "Order handling" holding a start event, the tasks and an end event, glued in this
		/// order: the pool's shape first, then the flow objects.
		/// </summary>
		private static Shape[] OrderHandling(Session session, params string[] tasks)
		{
			List<Shape> shapes = new List<Shape> { session.Drop(SHAPE_TYPES.pool, 5, 4, "Order handling"), session.Drop(SHAPE_TYPES.start_event, 1, 4) };
			foreach (string task in tasks)
				shapes.Add(session.Drop(SHAPE_TYPES.task, X(shapes.Last()) + 2, 4, task));
			shapes.Add(session.Drop(SHAPE_TYPES.end_event, X(shapes.Last()) + 2, 4));
			session.Connect(Enumerable.Range(1, shapes.Count - 2).Select(i => new[] { shapes[i], shapes[i + 1] }).ToArray());
			return shapes.ToArray();
		}

		/// <summary>
		/// The user right-clicks the shape and chooses the entry whose captions have the resource
		/// keys, answering the dialogs it opens.
		/// </summary>
		private static void ShapeMenu(Session session, Shape shape, Action<Form> answer, params string[] captionKeys)
		{
			session.Select(shape);
			session.Application.CommandBars.PopupHandler = (bar, x, y) =>
			{
				CommandBarControls controls = bar.Controls;
				CommandBarControl entry = null;
				foreach (string key in captionKeys)
				{
					entry = controls.Cast<CommandBarControl>().First(control => control.Visible && control.Caption.Replace("&", "") == CoreResourceHelper.Instance.GetStringValue(key));
					if (entry is CommandBarPopup)
						controls = ((CommandBarPopup)entry).Controls;
				}
				Answering(answer, () => { entry.Execute(); return 0; });
			};
			session.Application.OnMouseUp((int)VisKeyButtonFlags.visMouseRight, 0, X(shape), shape.get_CellsU("PinY").ResultIU);
		}

		/// <summary>
		/// The user types the value of the attribute into the attribute explorer's grid (of the
		/// selected element or of the diagram); a row that the personal view hides is shown first.
		/// </summary>
		private static void TypeInAttributeExplorer(Session session, string gridName, string attribute, object value)
		{
			if (!session.Process.AttributeExplorer.IsVisible())
				session.Click(2005);
			SourceGrid.Grid grid = Field<SourceGrid.Grid>(Field<object>(session.Process.AttributeExplorer, "attributeGridForm"), gridName);
			Func<int> row = () => Enumerable.Range(0, grid.Rows.Count).FirstOrDefault(r => grid[r, 1] is SourceGrid.Cells.Cell && attribute.Equals(((SourceGrid.Cells.Cell)grid[r, 1]).Value));
			// Each section has its own toggle: the sections are shown in full one after the other until the row shows.
			foreach (UserViewCell toggle in Enumerable.Range(0, grid.Rows.Count).Select(r => grid[r, 1]).OfType<UserViewCell>().ToList())
				if (row() == 0)
					toggle.Toggle();
			((SourceGrid.Cells.Cell)grid[row(), 2]).Value = value;
		}

		/// <summary>
		/// The user adds values to a multi-valued attribute of the selected element in the attribute
		/// explorer: "Add" in the menu of the attribute's row, then the value typed into the new row.
		/// </summary>
		private static void AddInAttributeExplorer(Session session, string attribute, params string[] values)
		{
			if (!session.Process.AttributeExplorer.IsVisible())
				session.Click(2005);
			SourceGrid.Grid grid = Field<SourceGrid.Grid>(Field<object>(session.Process.AttributeExplorer, "attributeGridForm"), "attributeGridElement");
			for (int i = 0; i < values.Length; i++)
			{
				CaptionCell caption = Enumerable.Range(0, grid.Rows.Count).Select(r => grid[r, 1]).OfType<CaptionCell>().First(cell => attribute.Equals(cell.Value));
				PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers.AttributeContextMenu.Make(caption.AttributeRow).MenuItems.Cast<MenuItem>()
					.First(item => item.Text == CoreResourceHelper.Instance.GetStringValue("pm.attributeexplorer.contextmenu.add")).PerformClick();
				TypeInAttributeExplorer(session, "attributeGridElement", "[" + (i + 1) + "] String", values[i]);
			}
		}

		/// <summary>
		/// The diagram's implementation becomes BPEL in the attribute explorer; then in
		/// Processmodeler > Implementation > BPEL the user adds the WSDL file on the import tab,
		/// names the process and makes it private on the process tab, and presses OK.
		/// </summary>
		private static void ImplementInBpel(Session session, string wsdl, string processName)
		{
			session.Application.ActiveWindow.DeselectAll();
			TypeInAttributeExplorer(session, "attributeGridDiagram", "IMPLEMENTATION", "BPEL");
			session.Click(2017, dialog =>
			{
				if (dialog.GetType().Name == "WSDLImportForm")
					Field<TextBox>(dialog, "textBoxLocation").Text = wsdl;
				if (dialog.GetType().Name != "BPELForm")
					return;
				dialog.BeginInvoke((Action)delegate
				{
					Field<Button>(Field<object>(dialog, "wsdlSuiteControl"), "buttonNew").PerformClick();
					Field<TabControl>(dialog, "tabControl").SelectedTab = Field<TabPage>(dialog, "tabPageProcessConfig");
					Field<TextBox>(dialog, "processNameTextBox").Text = processName;
					Field<ComboBox>(dialog, "processTypeComboBox").SelectedItem = "Private";
					Field<Button>(dialog, "buttonOK").PerformClick();
				});
			});
		}

		/// <summary>Shape menu Implementation > BPEL of the task: the user picks the operation in the tree, assigns it and presses OK.</summary>
		private static void BindToOperation(Session session, Shape task, string operation)
		{
			ShapeMenu(session, task, dialog =>
			{
				TreeView tree = Field<TreeView>(dialog, "operationTree");
				tree.SelectedNode = Expanded(tree.Nodes).First(node => node.GetType().Name == "WSDLOperationNode" && node.Text.Contains(operation));
				Field<Button>(dialog, "buttonOperationAssign").PerformClick();
				Field<Button>(dialog, "buttonOK").PerformClick();
			}, "pm.menupopup.implementation", "pm.menuentry.bpel");
		}

		private static IEnumerable<TreeNode> Expanded(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes.Cast<TreeNode>().ToList())
			{
				yield return node;
				node.Expand();
				foreach (TreeNode child in Expanded(node.Nodes))
					yield return child;
			}
		}

		/// <summary>Diagram menu, "Export": the user picks BPEL, then the folder.</summary>
		private static void ExportBpel(Session session, string folder)
		{
			session.Click(2004, dialog =>
			{
				ChooseFormatOrFile(dialog, "exportComboBox", "BPEL", null);
				if (dialog.GetType().Name == "ExportForm")
					Field<FolderBrowserDialog>(dialog, "folderBrowserDialog").SelectedPath = folder;
			});
		}
	}
}
