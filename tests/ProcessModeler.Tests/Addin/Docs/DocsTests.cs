// The documentation, reporting, planning and simulation jobs of the add-in as a user does them in
// Visio: a small process drawn from the BPMN stencil, the menu entry clicked, the dialogs answered
// as a user answers them, and the file that the job writes (through the Word, Excel and Project
// stand-ins) read back.
using System;
using System.Collections.Generic;
using System.Drawing;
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
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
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
				// The documentation wizard's template helper and the patterns it read last live as long as
				// the process (Visio runs once a process), and the add-in's shutdown ends the helper; each
				// test is a Visio of its own.
				Type templateHelper = typeof(PelvoLin.ProcessModeler.Addin.DocumentationWizard.TemplateHelper);
				templateHelper.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				templateHelper.GetField("lastPatterns", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, new DocumentPattern[0]);
				addin = ConnectAtStart(Application);
				Document document = null;
				Answering(form => false, () => document = Application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Idle();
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

			/// <summary>Clicks the menu entry with the tag while the user answers the dialogs that open (Yes to the questions, where told).</summary>
			public List<string> Click(int tag, Func<Form, bool> answer, bool yes = false)
			{
				CommandBarButton button = (CommandBarButton)Application.CommandBars.ActiveMenuBar.FindControl(Tag: tag.ToString(), Recursive: true);
				Assert.NotNull(button);
				return Answering(answer, () => button.Execute(), yes);
			}

			public void Dispose()
			{
				ShutDown(addin, Application);
			}
		}

		/// <summary>
		/// Runs the action while the user answers each new modal dialog: the evaluation screens get
		/// "evaluate" and OK until they close; a message box is noted and closed (a question answered Yes, where
		/// told); any other dialog goes to the answer (true when it handled the dialog, else it is asked again). The
		/// texts of the message boxes (and the failures of the answers) are returned.
		/// </summary>
		private static List<string> Answering(Func<Form, bool> answer, Action action, bool yes = false)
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
						Button yesButton = Controls(dialog).OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Yes");
						if (yes && yesButton != null)
							yesButton.PerformClick();
						else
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
							try
							{
								if (!answer(asked))
									seen.Remove(asked);
							}
							catch (Exception e)
							{
								// an answer that fails is noted with the messages, and its dialog closed
								messages.Add(e.ToString());
								asked.Close();
							}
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
			FolderListed(dialog);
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

		/// <summary>Lets the program work until the condition holds, a minute at most.</summary>
		private static void Until(Func<bool> condition)
		{
			DateTime until = DateTime.Now.AddSeconds(60);
			while (!condition() && DateTime.Now < until)
			{
				System.Windows.Forms.Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
		}

		/// <summary>
		/// In the process documentation dialog the user picks the shipped template on the first tab (the
		/// doclets have a tab of their own) and creates the documentation without opening Word.
		/// </summary>
		private static void CreateFromShippedTemplate(Form dialog)
		{
			ListView templates = Controls(Named<TabControl>(dialog, "tabControlTemplates").TabPages[0]).OfType<ListView>().Single();
			ListViewItem template = templates.Items.Cast<ListViewItem>().Single(i => Path.GetFileName(i.SubItems[1].Text) == "default.dot");
			template.Focused = true;
			template.Selected = true;
			Named<CheckBox>(dialog, "checkBoxOpenWord").Checked = false;
			Press(Named<Button>(dialog, "buttonOk"));
		}

		/// <summary>
		/// The user clicks the button once it is enabled: the documentation dialog enables OK a moment
		/// after it opens, and the wizard's button once its check for Word on a thread of its own is done.
		/// </summary>
		private static void Press(Button button)
		{
			Until(() => button.Enabled);
			button.PerformClick();
		}

		/// <summary>
		/// The documentation wizard as the user goes through it: the shipped template clicked in the
		/// template tree (its properties then go to templatePage, where given), Next, and once the doclets
		/// page lists the template's patterns (read in the background) the page goes to the action, which
		/// closes the wizard.
		/// </summary>
		private static bool Wizard(Form wizard, Action<Form> docletsPage, Action<Form> templatePage = null)
		{
			if (wizard.GetType().Name != "DocumentationWizardForm")
				return false;
			TreeView tree = Named<TreeView>(wizard, "treeViewTemplates");
			Func<TreeNode> shipped = () => tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Text == "default");
			// the tree is filled a moment after the wizard opens
			Until(() => shipped() != null);
			TreeNode template = shipped();
			tree.SelectedNode = template;
			Call(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(template, MouseButtons.Left, 1, 0, 0));
			if (templatePage != null)
				templatePage(wizard);
			Named<Button>(wizard, "buttonNext").PerformClick();
			ComboBox patterns = Named<ComboBox>(wizard, "comboBoxPattern");
			Until(() => patterns.Items.Count > 1);
			docletsPage(wizard);
			return true;
		}

		/// <summary>
		/// Process documentation, Wizard: the action works in the wizard's template tree, then the wizard and the
		/// dialog are cancelled. The texts of the message boxes are returned (the questions answered Yes).
		/// </summary>
		private static List<string> InTemplateTree(Session session, Action<TreeView> action)
		{
			return session.Click(MenuProcessDocumentation, dialog =>
			{
				if (dialog.GetType().Name == "CreateDocumentationForm")
				{
					Press(Named<Button>(dialog, "buttonWizard"));
					Named<Button>(dialog, "buttonCancel").PerformClick();
					return true;
				}
				if (dialog.GetType().Name != "DocumentationWizardForm")
					return false;
				action(Named<TreeView>(dialog, "treeViewTemplates"));
				Press(Named<Button>(dialog, "buttonCancel"));
				return true;
			}, true);
		}

		private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
		{
			foreach (TreeNode node in nodes)
			{
				yield return node;
				foreach (TreeNode child in Nodes(node.Nodes))
					yield return child;
			}
		}

		/// <summary>The template (or the folder) of the tree with the name, once the tree shows it (it is filled a moment after the wizard opens).</summary>
		private static TreeNode TemplateNode(TreeView tree, string name, bool folder = false)
		{
			Func<TreeNode> node = () => Nodes(tree.Nodes).FirstOrDefault(n => n.Text == name && n is DirectoryNode == folder);
			Until(() => node() != null);
			return node();
		}

		/// <summary>The user right-clicks the node and clicks the entry of the context menu that opens.</summary>
		private static void ContextMenuEntry(TreeView tree, TreeNode node, string entry)
		{
			Form wizard = tree.FindForm();
			Timer clicker = new Timer { Interval = 100 };
			clicker.Tick += delegate
			{
				object tracker = typeof(Control).GetProperty("ActiveTracker", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(wizard, null);
				if (tracker == null)
					return;
				clicker.Stop();
				Menu menu = (Menu)tracker.GetType().GetField("TopMenu").GetValue(tracker);
				MenuItem item = menu.MenuItems.Cast<MenuItem>().FirstOrDefault(i => i.Text == entry);
				// the menu closes and the entry runs, as a click on it does (a missing entry: the menu just closes)
				if (item == null)
					tracker.GetType().GetMethod("Deactivate", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tracker, null);
				else
					tracker.GetType().GetMethod("ExecFocusedItem", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tracker, new object[] { menu, item });
			};
			clicker.Start();
			node.EnsureVisible();
			Rectangle bounds = node.Bounds;
			Call(tree, "OnMouseUp", new MouseEventArgs(MouseButtons.Right, 1, bounds.X + 5, bounds.Y + bounds.Height / 2, 0));
			clicker.Stop();
		}

		/// <summary>The user drags the template and drops it on the node.</summary>
		private static void Drop(TreeView tree, TreeNode template, TreeNode target)
		{
			target.EnsureVisible();
			Rectangle bounds = target.Bounds;
			Point point = tree.PointToScreen(new Point(bounds.X + 5, bounds.Y + bounds.Height / 2));
			Call(tree, "OnDragDrop", new DragEventArgs(new DataObject(template), 0, point.X, point.Y, DragDropEffects.Move, DragDropEffects.Move));
		}

		private static List<string> Paths(TreeView tree)
		{
			return Nodes(tree.Nodes).Select(n => n.FullPath).OrderBy(p => p).ToList();
		}

		private static string TemplatesFolder()
		{
			return Path.Combine(VisioDocumentHelper.GetApplicationDataPath(), "Templates", "Process Documentation");
		}

		private static string DocumentText(string file)
		{
			Interop.Word.Application word = new Interop.Word.ApplicationClass();
			object name = file, missing = System.Reflection.Missing.Value;
			Interop.Word.Document document = word.Documents.Open(ref name, ref missing, ref missing, ref missing, ref missing, ref missing,
				ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
			string text = document.Content.Text;
			word.Quit(ref missing, ref missing, ref missing);
			return text;
		}

		/// <summary>The next start of the add-in is a first one: it copies the shipped templates and doclets to the user's folder.</summary>
		private static void FirstStartNext()
		{
			Preferences.Instance.SetBool(Preferences.EntryId.FirstTimeCopy, true);
			Preferences.Instance.StoreToRegistry(Preferences.EntryId.FirstTimeCopy);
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
						CreateFromShippedTemplate(dialog);
						return true;
					}
					return SaveAs(dialog, file);
				});
				Assert.Empty(messages);
			}

			string text = DocumentText(file);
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
		public void TheWizardsDocletsPageListsThePatternsOfTheTemplateOnceTheyAreRead()
		{
			List<string> patterns = null;
			using (Session session = new Session())
			{
				List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
				{
					if (dialog.GetType().Name == "CreateDocumentationForm")
					{
						Press(Named<Button>(dialog, "buttonWizard"));
						Named<Button>(dialog, "buttonCancel").PerformClick();
						return true;
					}
					return Wizard(dialog, wizard =>
					{
						patterns = Named<ComboBox>(wizard, "comboBoxPattern").Items.Cast<object>().Select(Convert.ToString).ToList();
						Named<Button>(wizard, "buttonCancel").PerformClick();
					});
				});
				Assert.Empty(messages);
			}

			// the blank entry, then the patterns that the shipped template holds
			Assert.Equal(new[] { "", "activity", "pool", "lane" }.Select(p => p.Length == 0 ? p : CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern." + p)), patterns);
		}

		[Fact]
		public void ADoubleClickOnTheTemplateInAWizardOpenedAgainShowsTheDocletsPage()
		{
			List<bool> docletsShown = new List<bool>();
			using (Session session = new Session())
			{
				List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
				{
					if (dialog.GetType().Name == "CreateDocumentationForm")
					{
						Press(Named<Button>(dialog, "buttonWizard"));
						Press(Named<Button>(dialog, "buttonWizard"));
						Named<Button>(dialog, "buttonCancel").PerformClick();
						return true;
					}
					if (dialog.GetType().Name != "DocumentationWizardForm")
						return false;
					// the user double-clicks the shipped template, which goes on to the doclets page
					TreeView tree = Named<TreeView>(dialog, "treeViewTemplates");
					Func<TreeNode> shipped = () => tree.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).FirstOrDefault(n => n.Text == "default");
					Until(() => shipped() != null);
					TreeNode template = shipped();
					tree.SelectedNode = template;
					Call(tree, "OnNodeMouseClick", new TreeNodeMouseClickEventArgs(template, MouseButtons.Left, 1, 0, 0));
					Call(tree, "OnNodeMouseDoubleClick", new TreeNodeMouseClickEventArgs(template, MouseButtons.Left, 2, 0, 0));
					Func<ComboBox> patterns = () => Controls(dialog).OfType<ComboBox>().FirstOrDefault(c => c.Name == "comboBoxPattern");
					Until(() => patterns() != null && patterns().Items.Count > 1);
					docletsShown.Add(patterns() != null);
					Named<Button>(dialog, "buttonCancel").PerformClick();
					return true;
				});
				Assert.Empty(messages);
			}

			Assert.Equal(new[] { true, true }, docletsShown);
		}

		[Fact]
		public void ALineAddedToADocletInTheWizardAppearsWithTheRestOfTheDocletInTheProcessDocumentation()
		{
			string file = Path.Combine(folder, "process.docx");
			FirstStartNext();
			try
			{
				using (Session session = new Session())
				{
					List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
					{
						if (dialog.GetType().Name == "CreateDocumentationForm")
						{
							Press(Named<Button>(dialog, "buttonWizard"));
							CreateFromShippedTemplate(dialog);
							return true;
						}
						if (SaveAs(dialog, file))
							return true;
						return Wizard(dialog, wizard =>
						{
							// the activity pattern's doclet of tasks gets a line at its start, and is saved
							ComboBox patterns = Named<ComboBox>(wizard, "comboBoxPattern");
							patterns.SelectedItem = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.activity");
							ListView doclets = Named<ListView>(wizard, "listViewDocDefs");
							doclets.Items.Cast<ListViewItem>().First(i => i.SubItems[1].Text.EndsWith("Task.doc")).Selected = true;
							RichTextBoxExtended editor = Controls(wizard).OfType<RichTextBoxExtended>().Single();
							RichTextBox box = editor.RichTextBox;
							Until(() => box.Enabled && box.Text.Length > 0);
							box.Select(0, 0);
							box.SelectedText = "Checked by the wizard\n";
							Field<ToolStripButton>(editor, "buttonSave").PerformClick();
							Named<Button>(wizard, "buttonFinish").PerformClick();
						});
					});
					Assert.Empty(messages);
				}
			}
			finally
			{
				// the shipped templates come back for the next tests
				FirstStartNext();
			}

			Assert.Contains("Checked by the wizard\rCheck order\rTask, task type None\rPerformers: \rDocumentation: Checks the order against the stock\r", DocumentText(file));
		}

		[Fact]
		public void AProcessDocumentationWhoseTemplateWasDeletedReportsItAndClosesItsWaitDialog()
		{
			try
			{
				using (Session session = new Session())
				{
					List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
					{
						if (dialog.GetType().Name != "CreateDocumentationForm")
							return SaveAs(dialog, Path.Combine(folder, "process.docx"));
						// the template chosen is deleted meanwhile
						ListView templates = Controls(Named<TabControl>(dialog, "tabControlTemplates").TabPages[0]).OfType<ListView>().Single();
						File.Delete(templates.Items.Cast<ListViewItem>().Single(i => Path.GetFileName(i.SubItems[1].Text) == "default.dot").SubItems[1].Text);
						CreateFromShippedTemplate(dialog);
						return true;
					});
					Assert.Single(messages);
					Until(() => !System.Windows.Forms.Application.OpenForms.Cast<Form>().Any(f => f.GetType().Name == "WaitForm"));
					Assert.DoesNotContain(System.Windows.Forms.Application.OpenForms.Cast<Form>(), f => f.GetType().Name == "WaitForm");
				}
			}
			finally
			{
				FirstStartNext();
			}
		}

		[Fact]
		public void TheTemplatePropertiesSavedInTheWizardReadBackAndTheTemplateStillDocumentsTheProcess()
		{
			string file = Path.Combine(folder, "process.docx");
			string[] boxes = { "textBoxTitle", "textBoxSubject", "textBoxAuthor", "textBoxCompany" };
			string[] entered = { "Order handling", "Orders", "Jane Doe", "PelvoLin" };
			List<string[]> read = new List<string[]>();
			List<bool> saveBeforeChange = new List<bool>();
			FirstStartNext();
			try
			{
				using (Session session = new Session())
				{
					List<string> messages = session.Click(MenuProcessDocumentation, dialog =>
					{
						if (dialog.GetType().Name == "CreateDocumentationForm")
						{
							// the properties changed and saved in one wizard, finished; the next wizard shows them
							Press(Named<Button>(dialog, "buttonWizard"));
							Press(Named<Button>(dialog, "buttonWizard"));
							CreateFromShippedTemplate(dialog);
							return true;
						}
						if (SaveAs(dialog, file))
							return true;
						return Wizard(dialog, wizard => Named<Button>(wizard, read.Count == 1 ? "buttonFinish" : "buttonCancel").PerformClick(), wizard =>
						{
							read.Add(boxes.Select(b => Named<TextBox>(wizard, b).Text).ToArray());
							saveBeforeChange.Add(Named<Button>(wizard, "buttonSave").Enabled);
							if (read.Count > 1)
								return;
							Named<Button>(wizard, "buttonChange").PerformClick();
							for (int i = 0; i < boxes.Length; i++)
								Named<TextBox>(wizard, boxes[i]).Text = entered[i];
							Named<Button>(wizard, "buttonSave").PerformClick();
						});
					});
					Assert.Empty(messages);
				}
			}
			finally
			{
				FirstStartNext();
			}

			Assert.Equal(new[] { "Process documentation", "", "", "" }, read[0]);
			Assert.Equal(entered, read[1]);
			Assert.Equal(new[] { false, false }, saveBeforeChange);
			string text = DocumentText(file);
			Assert.True(text.IndexOf("Ship goods", text.IndexOf("Activities")) > text.IndexOf("Check order", text.IndexOf("Activities")));
		}

		[Fact]
		public void TheDeleteKeyInTheWizardsTemplateTreeLeavesTheShippedTemplate()
		{
			string shipped = Path.Combine(TemplatesFolder(), "default.dot");
			try
			{
				using (Session session = new Session())
				{
					// the user selects the shipped template and presses Delete (Yes, if asked)
					List<string> messages = InTemplateTree(session, tree =>
					{
						tree.SelectedNode = TemplateNode(tree, "default");
						Call(tree, "OnKeyUp", new KeyEventArgs(Keys.Delete));
					});
					Assert.Empty(messages);
				}
				Assert.True(File.Exists(shipped));
			}
			finally
			{
				FirstStartNext();
			}
		}

		[Fact]
		public void TemplatesMovedInTheWizardsTemplateTreeAreShownAndDeletedWhereTheyAreOnDisk()
		{
			string customFolder = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.custom.folder");
			List<string> moved = null, unmoved = null, shown = null, onDisk = null;
			try
			{
				using (Session session = new Session())
				{
					List<string> messages = InTemplateTree(session, tree =>
					{
						// a copy of the shipped template, a copy of the copy and a new template in the custom folder
						ContextMenuEntry(tree, TemplateNode(tree, "default"), "Copy");
						ContextMenuEntry(tree, TemplateNode(tree, "Copy of default"), "Copy");
						ContextMenuEntry(tree, TemplateNode(tree, customFolder, true), "New template");
						// the new template dragged onto the copy, the copy of the copy into the new template's folder,
						// and the new template back to the custom folder (the copy of the copy stays in the folder it went to)
						Drop(tree, TemplateNode(tree, "New template"), TemplateNode(tree, "Copy of default"));
						Drop(tree, TemplateNode(tree, "Copy of Copy of default"), TemplateNode(tree, "New template", true));
						Drop(tree, TemplateNode(tree, "New template"), TemplateNode(tree, customFolder, true));
						// dragged from or to the shipped templates, or onto itself, a template stays where it is
						moved = Paths(tree);
						Drop(tree, TemplateNode(tree, "default"), TemplateNode(tree, customFolder, true));
						Drop(tree, TemplateNode(tree, "New template"), TemplateNode(tree, "default"));
						Drop(tree, TemplateNode(tree, "New template"), TemplateNode(tree, "New template"));
						unmoved = Paths(tree);
						// then deleted with the Delete key; the tree shows what it shows once it is read anew (F5)
						tree.SelectedNode = TemplateNode(tree, "New template");
						Call(tree, "OnKeyUp", new KeyEventArgs(Keys.Delete));
						shown = Paths(tree);
						Call(tree, "OnKeyUp", new KeyEventArgs(Keys.F5));
						onDisk = Paths(tree);
					});
					Assert.Equal(new[] { "Delete the template?" }, messages);
				}
				Assert.Equal(moved, unmoved);
				Assert.True(File.Exists(Path.Combine(TemplatesFolder(), "default.dot")));
				Assert.Empty(Directory.GetFiles(Path.Combine(TemplatesFolder(), customFolder), "New template.*", SearchOption.AllDirectories));
				Assert.Equal(onDisk, shown);
			}
			finally
			{
				Directory.Delete(Path.Combine(TemplatesFolder(), customFolder), true);
				FirstStartNext();
			}
		}

		[Fact]
		public void ATemplateCopiedTwiceAndTwoNewTemplatesInTheWizardGetNamesOfTheirOwn()
		{
			string customFolder = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.custom.folder");
			List<string> templates = null;
			try
			{
				using (Session session = new Session())
				{
					List<string> messages = InTemplateTree(session, tree =>
					{
						ContextMenuEntry(tree, TemplateNode(tree, "default"), "Copy");
						ContextMenuEntry(tree, TemplateNode(tree, "default"), "Copy");
						ContextMenuEntry(tree, TemplateNode(tree, customFolder, true), "New template");
						ContextMenuEntry(tree, TemplateNode(tree, customFolder, true), "New template");
						templates = Nodes(tree.Nodes).Where(n => n is FileNode).Select(n => n.Text).OrderBy(t => t, StringComparer.Ordinal).ToList();
					});
					Assert.Empty(messages);
				}
				Assert.Equal(new[] { "(1) Copy of default", "(1) New template", "Copy of default", "New template", "default" }, templates);
			}
			finally
			{
				Directory.Delete(Path.Combine(TemplatesFolder(), customFolder), true);
			}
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
		public void ATraceRunFromTheSimulationViewLogsEachStepOnVisiosThread()
		{
			// a control touched from another thread than its own throws, as the view's handlers must not
			Control.CheckForIllegalCrossThreadCalls = true;
			try
			{
				using (Session session = new Session())
				{
					session.Click(MenuSimulation, dialog => false);
					Form simulation = session.Process.VisioSimulator.SimulationForm;
					Named<TabControl>(simulation, "tabControlMain").SelectedTab = Named<TabPage>(simulation, "tabPageTrace");
					Named<NumericUpDown>(simulation, "numericUpDownDisplayTime").Value = 10;
					Named<Button>(simulation, "buttonTraceStart").PerformClick();
					Until(() => !Field<PelvoLin.ProcessModeler.Core.Simulation.Simulator>(simulation, "simulator").IsThreadStillAlive);

					// each step's action and shape (the log's third and fourth column)
					IEnumerable<string> steps = Named<ListView>(simulation, "listViewLog").Items.Cast<ListViewItem>().Select(i => i.SubItems[2].Text + ";" + i.SubItems[3].Text);
					Assert.Equal(new[] { "Start Event", "Check order", "Ship goods", "End Event" }.SelectMany(shape => new[] { "Entered;" + shape, "Left;" + shape }), steps);
				}
			}
			finally
			{
				Control.CheckForIllegalCrossThreadCalls = false;
			}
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
					Until(() => File.Exists(file));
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
