// The documentation, reporting, planning and simulation jobs of the add-in as a user does them in
// Visio: a small process drawn from the BPMN stencil, the menu entry clicked, the dialogs answered
// as a user answers them, and the file that the job writes (through the Word, Excel and Project
// stand-ins) read back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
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
	public class DocsTests : IDisposable
	{
		private const int MenuProcessDocumentation = 2020;
		private const int MenuReport = 2021;
		private const int MenuSimulation = 2027;
		private const int MenuPlanning = 2029;

		private readonly string folder = Path.Combine(Path.GetTempPath(), "docs_" + Guid.NewGuid().ToString("N"));

		public DocsTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			Directory.Delete(folder, true);
		}

		/// <summary>
		/// Visio with the add-in and a new BPMN document holding a start event, the tasks "Check
		/// order" (documented) and "Ship goods", and an end event, connected in this order.
		/// </summary>
		private sealed class Session : IDisposable
		{
			public readonly Application Application = new Application();
			private readonly IDTExtensibility2 addin;
			public readonly VisibleVisioDocument Process;
			public readonly Shape CheckOrder;
			public readonly Shape ShipGoods;

			public Session()
			{
				addin = CreateByProgId("ProcessModelerVisioConnect.Connect");
				Array custom = new object[0];
				// The splash screen (a form on a thread of its own) is left out: Visio is shown once the add-in is in.
				Application.Visible = false;
				addin.OnConnection(Application, ext_ConnectMode.ext_cm_Startup, addin, ref custom);
				addin.OnStartupComplete(ref custom);
				Application.Visible = true;
				Document document = null;
				Answering(form => false, () => document = Application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Process = VisibleVisioDocument.GetInstance(document, false);

				Document stencil = VisioDocumentHelper.GetStencil(Application.Documents);
				Shape start = Drop(stencil, SHAPE_TYPES.start_event, 1, 3, null);
				CheckOrder = Drop(stencil, SHAPE_TYPES.task, 3, 3, "Check order");
				ShipGoods = Drop(stencil, SHAPE_TYPES.task, 5, 3, "Ship goods");
				Shape end = Drop(stencil, SHAPE_TYPES.end_event, 7, 3, null);
				Connect(stencil, start, CheckOrder);
				Connect(stencil, CheckOrder, ShipGoods);
				Connect(stencil, ShipGoods, end);
				Element(CheckOrder).GetAttributeByName("Documentation").SetStringAttributeValue("Checks the order against the stock");
			}

			private Shape Drop(Document stencil, SHAPE_TYPES type, double x, double y, string text)
			{
				Shape shape = Application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)type, stencil), x, y);
				if (text != null)
					shape.Text = text;
				return shape;
			}

			private void Connect(Document stencil, Shape from, Shape to)
			{
				Shape flow = Drop(stencil, SHAPE_TYPES.sequence_flow, 1, 1, null);
				flow.get_CellsU("BeginX").GlueTo(from.get_CellsU("PinX"));
				flow.get_CellsU("EndX").GlueTo(to.get_CellsU("PinX"));
			}

			public BPMNElement Element(Shape shape)
			{
				return Process.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
			}

			/// <summary>Clicks the menu entry with the tag while the user answers the dialogs that open.</summary>
			public List<string> Click(int tag, Func<Form, bool> answer)
			{
				CommandBarButton button = (CommandBarButton)Application.CommandBars.ActiveMenuBar.FindControl(Tag: tag.ToString(), Recursive: true);
				Assert.NotNull(button);
				return Answering(answer, () => button.Execute());
			}

			public void Dispose()
			{
				Array custom = new object[0];
				addin.OnBeginShutdown(ref custom);
				addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
				Application.Quit();
			}
		}

		/// <summary>
		/// Runs the action while the user answers each new modal dialog: the evaluation screens get
		/// "evaluate" and OK until they close; a message box is noted and closed; any other dialog goes to the answer
		/// (true when it handled the dialog, else it is asked again). The texts of the message boxes are returned.
		/// </summary>
		private static List<string> Answering(Func<Form, bool> answer, Action action)
		{
			List<string> messages = new List<string>();
			HashSet<Form> seen = new HashSet<Form>();
			Timer timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				foreach (Form dialog in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList())
				{
					// the wait form runs on a thread of its own and closes by itself
					if (!dialog.Visible || !dialog.Modal || dialog.InvokeRequired)
						continue;
					// a dialog closed while it comes up stays open: the user answers it again
					bool first = seen.Add(dialog);
					if (dialog.GetType().Name == "MessageBoxForm")
					{
						if (first)
							messages.Add(Field<string>(dialog, "msgbox_text"));
						dialog.Close();
					}
					else if (dialog.GetType().Name == "StartupForm")
					{
						Call(dialog, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
						Call(dialog, "OnClick", EventArgs.Empty);
					}
					else if (dialog.GetType().Name == "EvalInfoForm")
					{
						// the evaluation goes on
						if (dialog.AcceptButton != null)
							dialog.AcceptButton.PerformClick();
						else
							dialog.DialogResult = DialogResult.OK;
					}
					else if (first)
					{
						// outside the tick, so that the dialogs the answer opens get their answers too
						Form asked = dialog;
						asked.BeginInvoke((MethodInvoker)delegate
						{
							if (!answer(asked))
								seen.Remove(asked);
						});
					}
				}
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Stop();
			}
			return messages;
		}

		/// <summary>Types the file name into a save dialog and clicks Save, as a user does.</summary>
		private static bool SaveAs(Form dialog, string file)
		{
			if (dialog.Text != "Save As")
				return false;
			Controls(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
			Controls(dialog).OfType<Button>().First(b => b.Text == "Save").PerformClick();
			return true;
		}

		private static IEnumerable<Control> Controls(Control control)
		{
			foreach (Control child in control.Controls)
			{
				yield return child;
				foreach (Control grandChild in Controls(child))
					yield return grandChild;
			}
		}

		private static T Named<T>(Control form, string name) where T : Control
		{
			return Controls(form).OfType<T>().First(c => c.Name == name);
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		[Fact]
		public void TheProcessDocumentationFromTheShippedTemplateHoldsTheActivitiesAndTheirAttributes()
		{
			string file = Path.Combine(folder, "process.docx");
			using (Session session = new Session())
			{
				List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
				{
					if (dialog.GetType().Name == "CreateDocumentationForm")
					{
						// the user picks the shipped template on the first tab (the doclets have a tab of their own)
						ListView templates = Controls(Named<TabControl>(dialog, "tabControlTemplates").TabPages[0]).OfType<ListView>().Single();
						ListViewItem template = templates.Items.Cast<ListViewItem>().Single(i => Path.GetFileName(i.SubItems[1].Text) == "default.dot");
						template.Focused = true;
						template.Selected = true;
						Named<CheckBox>(dialog, "checkBoxOpenWord").Checked = false;
						Named<Button>(dialog, "buttonOk").PerformClick();
						return true;
					}
					return SaveAs(dialog, file);
				});
				Assert.Empty(messages);
			}

			Interop.Word.Application word = new Interop.Word.ApplicationClass();
			object name = file, missing = System.Reflection.Missing.Value;
			Interop.Word.Document document = word.Documents.Open(ref name, ref missing, ref missing, ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
			string text = document.Content.Text;
			word.Quit(ref missing, ref missing, ref missing);

			Assert.Contains("Activities", text);
			Assert.Contains("Check order", text);
			Assert.Contains("Checks the order against the stock", text);
			Assert.Contains("Ship goods", text);
			// the activities follow the heading of their pattern, in the order of the flow
			Assert.True(text.IndexOf("Ship goods", text.IndexOf("Activities")) > text.IndexOf("Check order", text.IndexOf("Activities")));
			// the graphics pattern pasted the diagram's picture
			Assert.DoesNotContain("<unable to insert picture>", text);
			using (DocumentFormat.OpenXml.Packaging.WordprocessingDocument saved = DocumentFormat.OpenXml.Packaging.WordprocessingDocument.Open(file, false))
				Assert.NotEmpty(saved.MainDocumentPart.ImageParts);
		}

		[Fact]
		public void AReportDefinedRunAndWrittenToExcelHoldsARowPerElement()
		{
			string file = Path.Combine(folder, "report.xlsx");
			using (Session session = new Session())
			{
				List<string> messages = session.Click(MenuReport, dialog =>
				{
					switch (dialog.GetType().Name)
					{
						case "ReportForm":
							// a new definition, then created from the list
							Named<Button>(dialog, "buttonNew").PerformClick();
							ListView reports = Named<ListView>(dialog, "reportsListView");
							reports.Items.Cast<ListViewItem>().Single(i => i.Text == "Tasks").Selected = true;
							Named<Button>(dialog, "buttonCreate").PerformClick();
							Named<Button>(dialog, "buttonOK").PerformClick();
							return true;
						case "ReportDefinitionForm":
							TreeView targets = Named<TreeView>(dialog, "targetTreeView");
							TreeNode task = targets.Nodes.Cast<TreeNode>().Single(n => n.Text == "Task");
							task.Expand();
							foreach (string attribute in new[] { "Name", "Documentation" })
							{
								targets.SelectedNode = task.Nodes.Cast<TreeNode>().First(n => n.Text == attribute);
								Named<Button>(dialog, "buttonAdd").PerformClick();
							}
							Named<Button>(dialog, "buttonOK").PerformClick();
							return true;
						case "SaveReportDefinitionForm":
							Controls(dialog).OfType<TextBox>().Single().Text = "Tasks";
							dialog.AcceptButton.PerformClick();
							return true;
						case "CreateForm":
							Controls(dialog).OfType<RadioButton>().Single(r => r.Text.Contains("Excel workbook")).Checked = true;
							dialog.AcceptButton.PerformClick();
							return true;
					}
					return SaveAs(dialog, file);
				});
				Assert.Empty(messages);
			}

			Interop.Excel.Application excel = new Interop.Excel.ApplicationClass();
			Interop.Excel.Workbook workbook = excel.Workbooks.Open(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)workbook.Worksheets.get_Item(1);
			List<string> names = new List<string>();
			for (int row = 2; Convert.ToString(((Interop.Excel.Range)sheet.Cells[row, 1]).Value2) != ""; row++)
				names.Add(Convert.ToString(((Interop.Excel.Range)sheet.Cells[row, 1]).Value2) + "|" + Convert.ToString(((Interop.Excel.Range)sheet.Cells[row, 2]).Value2));
			excel.Quit();

			Assert.Equal("Tasks", sheet.Name);
			Assert.Equal(new[] { "Check order|Checks the order against the stock", "Ship goods|" }, names.OrderBy(n => n));
		}

		[Fact]
		public void APlanningExportHoldsATaskPerActivityWithItsDuration()
		{
			string file = Path.Combine(folder, "plan.mpp");
			using (Session session = new Session())
			{
				// the active and wait time that the user enters for "Check order" (Element > Simulation): 2 and 1 hours
				SystemDefinedAttribute duration = session.Element(session.CheckOrder).GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.KPIDuration);
				duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationActiveTime).Value = 7200.0;
				duration.GetChildByName(SystemDefinedAttribute.AttributeType.KPIDurationWaitTime).Value = 3600.0;
				duration.RecalculateKPIDuration();
				List<string> messages = session.Click(MenuPlanning, dialog =>
				{
					if (dialog.GetType().Name == "CreatePlanningForm")
					{
						Named<CheckBox>(dialog, "checkBoxOpenMSProj").Checked = false;
						Named<CheckBox>(dialog, "checkBoxDuration").Checked = true;
						Named<Button>(dialog, "buttonOk").PerformClick();
						return true;
					}
					return SaveAs(dialog, file);
				});
				Assert.Empty(messages);
			}

			XmlDocument project = new XmlDocument();
			project.Load(file);
			XmlNamespaceManager ns = new XmlNamespaceManager(project.NameTable);
			ns.AddNamespace("p", "http://schemas.microsoft.com/project");
			Dictionary<string, string> durations = new Dictionary<string, string>();
			foreach (XmlElement task in project.SelectNodes("/p:Project/p:Tasks/p:Task", ns))
				durations[task.SelectSingleNode("p:Name", ns).InnerText] = task.SelectSingleNode("p:Duration", ns).InnerText;

			Assert.Equal("PT3H", durations["Check order"]);
			Assert.Equal("PT0S", durations["Ship goods"]);
		}

		[Fact]
		public void ASimulationRunFromTheMenuListsTheInstancesAndTheirTimes()
		{
			string file = Path.Combine(folder, "simulation.xlsx");
			using (Session session = new Session())
			{
				session.Click(MenuSimulation, dialog => false);
				Form simulation = session.Process.VisioSimulator.SimulationForm;
				Assert.True(simulation.Visible);

				Named<CheckBox>(simulation, "checkBoxDurationEndIterations").Checked = true;
				Named<NumericUpDown>(simulation, "numericUpDownIterations").Value = 5;
				Named<CheckBox>(simulation, "checkBoxSimulationOutput").Checked = true;
				Named<ComboBox>(simulation, "comboBoxOutputFormat").SelectedIndex = 0;
				Named<CheckBox>(simulation, "checkBoxOpenInExcel").Checked = false;
				List<string> messages = Answering(dialog => SaveAs(dialog, file), () =>
				{
					Named<Button>(simulation, "buttonAnalysisStart").PerformClick();
					DateTime until = DateTime.Now.AddSeconds(60);
					while (!File.Exists(file) && DateTime.Now < until)
					{
						System.Windows.Forms.Application.DoEvents();
						System.Threading.Thread.Sleep(20);
					}
				});
				Assert.Empty(messages);
			}

			Interop.Excel.Application excel = new Interop.Excel.ApplicationClass();
			Interop.Excel.Workbook workbook = excel.Workbooks.Open(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			Dictionary<string, Interop.Excel.Worksheet> sheets = workbook.Worksheets.Cast<Interop.Excel.Worksheet>().ToDictionary(s => s.Name);
			Interop.Excel.Worksheet summary = sheets["Simulation"];
			Interop.Excel.Worksheet trace = sheets["Process instance trace"];
			Func<Interop.Excel.Worksheet, int, int, string> cell = (sheet, row, column) => Convert.ToString(((Interop.Excel.Range)sheet.Cells[row, column]).Value2);
			// the output is imported from row 2 on: the headers, then the values
			string started = cell(summary, 3, 7), finished = cell(summary, 3, 8);
			List<string> instances = new List<string>();
			for (int row = 3; cell(trace, row, 1) != ""; row++)
				instances.Add(cell(trace, row, 1) + "|" + cell(trace, row, 3) + "|" + cell(trace, row, 4));
			excel.Quit();

			Assert.Equal("5", started);
			Assert.Equal("5", finished);
			Assert.Equal(5, instances.Count);
			// each instance starts and ends at a time of its own
			Assert.Equal(5, instances.Select(i => i.Split('|')[1]).Distinct().Count());
			Assert.All(instances, i => Assert.NotEqual("", i.Split('|')[2]));
		}
	}
}
