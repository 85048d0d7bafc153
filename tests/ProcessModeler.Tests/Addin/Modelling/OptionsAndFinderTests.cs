// The Options dialog and the element finder of the add-in as a user opens them from the Process
// menu in Visio.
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
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using Xunit;
using Application = Microsoft.Office.Interop.Visio.Application;
using Shape = Microsoft.Office.Interop.Visio.Shape;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Modelling
{
	/// <summary>
	/// Each test starts its own Session (Visio plus the add-in), clicks menu entries by tag,
	/// answers the dialogs through Answering and reads private fields by reflection. Tests that
	/// change a preference restore it in finally, both in memory and in the registry, because
	/// Preferences.Instance is shared by every test.
	/// </summary>
	public class OptionsAndFinderTests
	{
		/// <summary>Visio with the add-in and a new BPMN document (as in ModellingTests).</summary>
		private sealed class Session : IDisposable
		{
			/// <summary>
			/// The field initializer starts Visio before the constructor body runs, so the add-in
			/// can be connected to it there.
			/// </summary>
			public readonly Application Application = new Application();
			private readonly IDTExtensibility2 addin;
			public readonly VisibleVisioDocument Process;
			private readonly Document stencil;

			public Session()
			{
				// These are static fields, so they outlive an earlier Session in the same test
				// process. Setting them to null by reflection lets ConnectAtStart begin without
				// them.
				foreach (string bar in new[] { "drawObjSelContextMenuCommandBar", "fullscreenContextMenuCommandBar" })
					typeof(VisioApplication).GetField(bar, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
				addin = ConnectAtStart(Application);
				// No answer callback is passed, so any modal dialog that Documents.Add raises gets
				// OK, or the evaluation screen treatment.
				Document document = Answering(null, () => Application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
				Idle();
				// The wrapper gives the tests ElementModel and ElementFinder for the new document.
				Process = VisibleVisioDocument.GetInstance(document, false);
				// The stencil is kept so that Drop can look up masters by shape type.
				stencil = VisioDocumentHelper.GetStencil(Application.Documents);
			}

			public Shape Drop(SHAPE_TYPES type, double x, double y, string text)
			{
				// The int value of the shape type picks the master, which is dropped at page
				// coordinates x, y on the active page.
				Shape shape = Application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)type, stencil), x, y);
				shape.Text = text;
				return shape;
			}

			/// <summary>Clicks the menu entry with the tag.</summary>
			public void Click(int tag, Action<Form> answer = null)
			{
				// FindControl searches the active menu bar recursively by the tag as a string. The
				// test fails here if no entry has that tag.
				CommandBarButton button = (CommandBarButton)Application.CommandBars.ActiveMenuBar.FindControl(Tag: tag.ToString(), Recursive: true);
				Assert.NotNull(button);
				// Execute runs inside Answering so that a modal dialog it opens does not block the
				// test; the returned 0 only satisfies Func<T>.
				Answering(answer, () => { button.Execute(); return 0; });
			}

			public void Dispose()
			{
				// Every test holds the session in a using block, so Visio is shut down even when
				// an assertion fails.
				ShutDown(addin, Application);
			}
		}

		/// <summary>
		/// Runs the action while a user answers the modal dialogs it opens: the answer sees each new
		/// dialog first (it may close it); dialogs it leaves open get OK (the evaluation screen gets
		/// "evaluate").
		/// </summary>
		private static T Answering<T>(Action<Form> answer, Func<T> action)
		{
			// A dialog is handed to answer only on the first tick that finds it. On later ticks
			// the same dialog gets the default treatment if it is still open.
			HashSet<Form> seen = new HashSet<Form>();
			// This set queues AcceptInFront once per dialog, although the timer keeps firing every
			// 100 ms while the dialog stays open.
			HashSet<Form> clicked = new HashSet<Form>();
			// A Windows Forms timer ticks on the UI thread's message loop. A modal dialog keeps
			// that loop pumping, so the tick can reach dialogs opened inside action.
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// The last open form that is modal and visible counts as the front dialog. For
				// example, a message box opened from the Options dialog is answered before the
				// Options dialog itself.
				Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				// The return skips the default for the tick that calls answer. A dialog that
				// answer leaves open gets OK one tick later.
				if (seen.Add(dialog) && answer != null)
				{
					answer(dialog);
					return;
				}
				if (dialog.GetType().Name == "StartupForm")
				{
					// The form's protected handlers receive a mouse move to a fixed point and then
					// a click, without a real mouse.
					Call(dialog, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
					Call(dialog, "OnClick", EventArgs.Empty);
				}
				else if (dialog.AcceptButton != null)
				{
					// AcceptInFront is posted with BeginInvoke, so it runs after this tick has
					// returned.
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
				// The timer is stopped even when action throws, so later code's dialogs are not
				// answered.
				timer.Stop();
			}
		}

		private static T Field<T>(object owner, string name)
		{
			// Only private instance fields declared on the runtime type are found. A wrong name
			// makes GetField return null and throws NullReferenceException; a wrong T throws
			// InvalidCastException.
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		[Fact]
		public void TheOptionsDialogOpensWithoutErrorBoxesAndStoresAChangedOption()
		{
			// The current value is saved so that finally can put it back after the session is
			// gone.
			bool visible = Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible);
			try
			{
				using (Session session = new Session())
				{
					List<string> dialogs = new List<string>();
					// The user turns the XOR marker option over on the General tab; the dialog then gets OK.
					session.Click(2011, dialog =>
					{
						// The type name and the title of each dialog that answer sees are
						// recorded.
						dialogs.Add(dialog.GetType().Name + " " + dialog.Text);
						if (dialog is PreferencesForm)
						{
							// The check box is reached through the general page control, and
							// flipping Checked works as a user's click on it would.
							CheckBox marker = Field<CheckBox>(Field<object>(dialog, "generalPrefControl"), "checkBoxXORDataMarkerVisible");
							marker.Checked = !marker.Checked;
						}
					});

					// Only the type names are compared. Exactly one entry means that no error box
					// appeared besides the PreferencesForm.
					Assert.Equal(new[] { "PreferencesForm" }, dialogs.Select(d => d.Split(' ')[0]));
					// A flipped stored value shows that the OK given by Answering wrote the
					// option.
					Assert.Equal(!visible, Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));
				}
			}
			finally
			{
				Preferences.Instance.SetBool(Preferences.EntryId.XORDataMarkerVisible, visible);
				// StoreToRegistry persists the restored value, so it does not stay changed in the
				// registry after the test.
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.XORDataMarkerVisible);
			}
		}

		[Fact]
		public void UnderAFrenchLocaleTheOptionsDialogOpensWithoutErrorBoxes()
		{
			// Visio's version "12.0" read by the add-in where the decimal separator is a comma
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The culture is set before the Session, so the add-in starts and reads its values
			// under fr-FR.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");
			try
			{
				using (Session session = new Session())
				{
					List<string> dialogs = new List<string>();
					session.Click(2011, dialog => dialogs.Add(dialog.GetType().Name));

					// A single entry means that no error box opened beside the Options dialog.
					Assert.Equal(new[] { "PreferencesForm" }, dialogs);
				}
			}
			finally
			{
				// The thread culture is restored even if the session fails.
				System.Threading.Thread.CurrentThread.CurrentCulture = culture;
			}
		}

		/// <summary>The control of a page of the dialog (by their field names), the page shown as the user clicks its tab.</summary>
		private static T Page<T>(Form dialog, string page, string field)
		{
			// The named field is a control that sits on a TabPage, and its Parent is that page.
			Control control = Field<Control>(dialog, page);
			// Selecting the tab runs the same tab-change checks that a user's click would.
			Field<TabControl>(dialog, "tabControl").SelectedTab = (TabPage)control.Parent;
			return Field<T>(control, field);
		}

		[Fact]
		public void EveryPageOfTheOptionsDialogCanBeReached()
		{
			using (Session session = new Session())
			{
				List<string> boxes = new List<string>();
				int pages = 0, reached = 0;
				// Each change of tab checks every page (the reporting page its templates); a refused check keeps the page.
				session.Click(2011, dialog =>
				{
					// Any message box counts as a failure; its text is kept for the assertion's
					// output.
					if (dialog.GetType().Name == "MessageBoxForm")
						boxes.Add(Field<string>(dialog, "msgbox_text"));
					else if (dialog is PreferencesForm)
						dialog.BeginInvoke((MethodInvoker)delegate
						{
							// This runs through BeginInvoke, after answer has returned and the
							// dialog is shown.
							TabControl tabs = Field<TabControl>(dialog, "tabControl");
							for (pages = 0; pages < tabs.TabCount; pages++)
							{
								tabs.SelectedIndex = pages;
								// A refused check leaves SelectedIndex where it was, so reached is
								// not incremented for that page.
								reached += tabs.SelectedIndex == pages ? 1 : 0;
							}
							// Cancel closes the dialog without storing anything.
							dialog.DialogResult = DialogResult.Cancel;
						});
				});

				Assert.Empty(boxes);
				// After the loop, pages equals TabCount, so equal counts mean that every tab
				// accepted the change.
				Assert.Equal(pages, reached);
			}
		}

		[Fact]
		public void ANewLogFileTypedOnTheLogPageIsStored()
		{
			string logFile = Preferences.Instance.GetString(Preferences.EntryId.LogFilePath);
			// A fresh GUID in the name makes sure the file does not exist yet.
			string newLogFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "pmlog-" + Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				using (Session session = new Session())
				{
					// OK checks the log file while logging runs: a file that is not there yet falls back to the default log, which is created anew.
					session.Click(2011, dialog =>
					{
						if (dialog is PreferencesForm)
							dialog.BeginInvoke((MethodInvoker)delegate
							{
								Page<TextBox>(dialog, "loggingPrefControl", "textBoxLogPath").Text = newLogFile;
								try
								{
									// If OK leaves the dialog open, finally closes it with Cancel,
									// so the dialog does not stay up waiting for a second OK from
									// the timer.
									dialog.AcceptButton.PerformClick();
								}
								finally
								{
									if (dialog.Visible)
										dialog.DialogResult = DialogResult.Cancel;
								}
							});
					});

					// The typed path is stored even though the file did not exist when OK was
					// clicked.
					Assert.Equal(newLogFile, Preferences.Instance.GetString(Preferences.EntryId.LogFilePath));
				}
			}
			finally
			{
				Preferences.Instance.SetString(Preferences.EntryId.LogFilePath, logFile);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.LogFilePath);
			}
		}

		/// <summary>The flush timers of Mono's registry pending for the keys of the preferences (each write that is flushed leaves one).</summary>
		private static int PreferencesFlushTimers()
		{
			// This reads the runtime's internal Timer.Scheduler singleton by reflection. Where
			// that nested type or its members are absent, a null lookup throws.
			Type scheduler = typeof(System.Threading.Timer).GetNestedType("Scheduler", BindingFlags.NonPublic);
			object instance = scheduler.GetField("instance", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
			System.Threading.Timer[] timers;
			// The list is copied under a lock on the scheduler instance, and the count then works
			// on that snapshot.
			lock (instance)
				timers = Field<List<System.Threading.Timer>>(instance, "list").ToArray();
			// The callback's Target is the object that owns the pending timer. Only KeyHandler
			// targets whose Dir contains "/preferences", compared in lower case, are counted.
			return timers.Select(t => Field<Delegate>(t, "callback").Target).Count(handler => handler != null && handler.GetType().FullName == "Microsoft.Win32.KeyHandler"
				&& ((string)handler.GetType().GetField("Dir").GetValue(handler)).ToLowerInvariant().Contains("/preferences"));
		}

		[Fact]
		public void AnOptionsOkWritesTheSettingsToTheRegistryFilesWithAFlushTimerForEachKeyNotForEachSetting()
		{
			// The current size is saved so that finally can restore it.
			int size = Preferences.Instance.GetInt(Preferences.EntryId.MaximumRTFSize);
			try
			{
				using (Session session = new Session())
				{
					int before = 0;
					// Attributes page: the largest RTF text changed; the dialog then gets OK
					session.Click(2011, dialog =>
					{
						if (dialog is PreferencesForm)
						{
							// The typed number differs from the saved size, so OK has a changed
							// setting to write.
							Page<TextBox>(dialog, "attributesPrefControl", "textBoxMaxRTFSize").Text = (size + 36).ToString();
							// The timers are counted while the dialog is still open, before OK, so
							// the difference covers only what OK created.
							before = PreferencesFlushTimers();
						}
					});
					// Click has returned here, so the dialog has closed and OK has been given.
					int after = PreferencesFlushTimers();

					string registry = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".mono", "registry");
					// The regex allows any whitespace between the name and type attributes and
					// requires the new size as the text of that value.
					Assert.Contains(System.IO.Directory.GetFiles(registry, "values.xml", System.IO.SearchOption.AllDirectories),
						file => System.Text.RegularExpressions.Regex.IsMatch(System.IO.File.ReadAllText(file), "<value name=\"MaximumRTFSize\"\\s+type=\"int\">" + (size + 36) + "<"));
					// one for Preferences and one for Preferences\RiskControl at most
					Assert.True(after - before <= 2, before + " -> " + after);
				}
			}
			finally
			{
				Preferences.Instance.SetInt(Preferences.EntryId.MaximumRTFSize, size);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.MaximumRTFSize);
			}
		}

		[Fact]
		public void TheShapesOfANewDocumentHaveTheColorsOfTheChosenTheme()
		{
			using (Session session = new Session())
			{
				// (the evaluation screen, passed with "evaluate", chooses the theme of the licensed edition)
				Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");

				// ThemeColors must be a Master whose universal name equals the theme stored in the
				// preferences.
				Master theme = Assert.IsType<Master>(session.Application.ActivePage.ThemeColors);
				Assert.Equal(Preferences.Instance.GetString(Preferences.EntryId.ThemeColors), theme.NameU);
				// The task's fill formula must be the same formula as the theme fill cell of the
				// first shape of the theme master.
				Assert.Equal(theme.Shapes[1].get_CellsU("User.msvThemeFillColor").FormulaU, task.get_CellsU("FillForegnd").FormulaU);
			}
		}

		[Fact]
		public void AnAttributeOfATaskSavedAsTemplateIsGivenToEachNewTask()
		{
			string template = Preferences.Instance.GetString(Preferences.EntryId.UserTemplateFile);
			// A unique path under the temp folder keeps runs from sharing a template file.
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".atx");
			try
			{
				using (Session session = new Session())
				{
					Shape checkOrder = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// The task's GUID finds its model element, which gets an attribute with only a
					// name and the type String.
					session.Process.ElementModel.GetElementByShapeId(checkOrder.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID))
						.AddUserDefinedAttribute(new UserDefinedAttribute("Approver", null, "String", null, null));

					// Attributes page > New template: the attribute ticked, saved, the template replaced
					session.Click(2011, dialog =>
					{
						// The click goes through BeginInvoke so that the template dialog it opens
						// is shown after this answer has returned.
						if (dialog is PreferencesForm)
							dialog.BeginInvoke((MethodInvoker)Page<Button>(dialog, "attributesPrefControl", "buttonNewTemplate").PerformClick);
						else if (dialog is UserDefinedAttributesTemplateForm)
						{
							// The Approver node is looked for among the children of the first root
							// node, and Single fails if it is absent or appears twice.
							Field<TreeView>(dialog, "treeView").Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "Approver").Checked = true;
							dialog.BeginInvoke((MethodInvoker)Field<Button>(dialog, "buttonSave").PerformClick);
						}
						else if (dialog.Text == "Save As")
						{
							FolderListed(dialog);
							// The editable combo box is taken as the file name box, and the Save
							// button is found by its text among all nested controls.
							dialog.Controls.Cast<Control>().SelectMany(Descendants).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
							dialog.Controls.Cast<Control>().SelectMany(Descendants).OfType<Button>().First(b => b.Text == "Save").PerformClick();
						}
						else if (dialog.GetType().Name == "MessageBoxForm")
							dialog.DialogResult = DialogResult.Yes;
					});
					// This task is dropped after the template has been saved, so it shows what new
					// tasks receive.
					Shape shipGoods = session.Drop(SHAPE_TYPES.task, 5, 3, "Ship goods");

					// Among the template's element types, only Task may carry the Approver
					// attribute.
					Assert.Equal(new[] { "Task" }, System.Xml.Linq.XDocument.Load(file).Descendants("element-type")
						.Where(e => e.Descendants().Any(a => (string)a.Attribute("name") == "Approver")).Select(e => (string)e.Attribute("name")).Distinct());
					Assert.Contains("Approver", session.Process.ElementModel.GetElementByShapeId(shipGoods.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID))
						.GetUserDefinedAttributes().Select(a => a.Name));
				}
			}
			finally
			{
				Preferences.Instance.SetString(Preferences.EntryId.UserTemplateFile, template);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.UserTemplateFile);
				// The temp template is deleted after the preference has been restored.
				System.IO.File.Delete(file);
			}
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			// Depth first: the control itself comes first, then the descendants of each child in
			// turn.
			return new[] { control }.Concat(control.Controls.Cast<Control>().SelectMany(Descendants));
		}

		/// <summary>Options > Attributes page > Open...: the user picks the template file; the dialog then gets OK.</summary>
		private static void ChooseTemplate(Session session, string file)
		{
			session.Click(2011, dialog =>
			{
				if (dialog is PreferencesForm)
					dialog.BeginInvoke((MethodInvoker)Page<Button>(dialog, "attributesPrefControl", "buttonOpen").PerformClick);
				else if (dialog.Text == "Open")
				{
					FolderListed(dialog);
					dialog.Controls.Cast<Control>().SelectMany(Descendants).OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
					dialog.Controls.Cast<Control>().SelectMany(Descendants).OfType<Button>().First(b => b.Text == "Open").PerformClick();
				}
			});
		}

		/// <summary>
		/// The validation list sets one violation code to Warning; two tests append it to a
		/// template they write.
		/// </summary>
		private const string UserSeverity = "<validations><validation number=\"BPMN_FLOW_OBJECT_NO_INCOMING_FLOW\">Warning</validation></validations>";

		[Fact]
		public void TheSeverityThatTheUsersTemplateGivesAViolationHoldsAfterPropagatingTheAttributes()
		{
			string template = Preferences.Instance.GetString(Preferences.EntryId.UserTemplateFile);
			string file = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".atx");
			// The file is written before the session, so the Open dialog can pick it.
			System.IO.File.WriteAllText(file, "<template version=\"5.0.1200\" bpmn-version=\"1.1\"><user />" + UserSeverity + "</template>");
			try
			{
				using (Session session = new Session())
				{
					// The template is chosen before any shape is dropped.
					ChooseTemplate(session, file);
					session.Drop(SHAPE_TYPES.start_event, 1, 3, "Order received");
					Shape task = session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
					// Processmodeler > Diagram > Propagate, then Validation
					session.Click(2015);
					session.Click(2007);

					// Single requires exactly one violation with that code on the task, and its
					// severity must be Warning.
					Assert.Equal(SyntaxViolation.TSeverity.Warning, session.Process.ElementModel.GetElementByShapeId(task.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID))
						.GetViolationsCollection().Cast<SyntaxViolation>().Single(v => v.Code == TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW).Severity);
				}
			}
			finally
			{
				// The severity is removed from the shared UserView singleton, so later tests do
				// not see it.
				UserView.Instance.RemoveUserViolation(TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW);
				Preferences.Instance.SetString(Preferences.EntryId.UserTemplateFile, template);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.UserTemplateFile);
				System.IO.File.Delete(file);
			}
		}

		[Fact]
		public void ClosingVisioSavesTheUsersSeveritiesIntoATemplateThatBeginsWithAnXmlDeclaration()
		{
			string template = Preferences.Instance.GetString(Preferences.EntryId.UserTemplateFile);
			string withSeverity = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".atx");
			string declared = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "template-" + Guid.NewGuid().ToString("N") + ".atx");
			System.IO.File.WriteAllText(withSeverity, "<template version=\"5.0.1200\" bpmn-version=\"1.1\"><user />" + UserSeverity + "</template>");
			// This second template starts with an XML declaration and has no validations.
			System.IO.File.WriteAllText(declared, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<template version=\"5.0.1200\" bpmn-version=\"1.1\"><user /></template>");
			try
			{
				// the template with the user's severity, then one made by another tool, which has none
				using (Session session = new Session())
				{
					ChooseTemplate(session, withSeverity);
					// Choosing the second template replaces the first; disposing the session then
					// closes Visio before the file is read.
					ChooseTemplate(session, declared);
				}

				// The declared template must now hold the validation that came from the first
				// template, and nothing else.
				Assert.Equal(new[] { "BPMN_FLOW_OBJECT_NO_INCOMING_FLOW Warning" }, System.Xml.Linq.XDocument.Load(declared).Descendants("validation")
					.Select(v => (string)v.Attribute("number") + " " + v.Value));
			}
			finally
			{
				UserView.Instance.RemoveUserViolation(TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW);
				Preferences.Instance.SetString(Preferences.EntryId.UserTemplateFile, template);
				Preferences.Instance.StoreToRegistry(Preferences.EntryId.UserTemplateFile);
				System.IO.File.Delete(withSeverity);
				System.IO.File.Delete(declared);
			}
		}

		[Fact]
		public void TheElementFinderListsADroppedTask()
		{
			using (Session session = new Session())
			{
				session.Drop(SHAPE_TYPES.task, 3, 3, "Check order");
				session.Click(2022);

				// Tag 2022 must have made the element finder visible.
				Assert.True(session.Process.ElementFinder.IsVisible());
				// The list is reached through the finder's private form and its list view field.
				ListView list = Field<ListView>(Field<object>(session.Process.ElementFinder, "findElementForm"), "listViewElements");
				Assert.Contains("Check order", list.Items.Cast<ListViewItem>().Select(item => item.Text));
			}
		}
	}
}
