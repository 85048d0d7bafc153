/*
 * Numbering dialog for one Visio document. The constructor builds the controls and copies the
 * numbering preferences into fields through LoadFromOptions. The caller sets NumberingLevel and
 * CreateNumbers and, after OK, calls StartCreatingOrRemoveNumbers. That call either removes the
 * number shapes for the chosen level or hands the copied options to the document's
 * ElementNumberingHelper and creates numbers for the level. The preferences are read only in
 * LoadFromOptions, so the fields keep their earlier values until it runs again.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Util;

using Visio = Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.ElementNumbering
{
	/// <summary>
	/// Numbering dialog of a document: numbers the elements of the whole diagram, of the active
	/// process level or of the selection, or removes their numbers. How they are numbered is set
	/// in the options (preferences); LoadFromOptions reads them again after the options changed.
	/// </summary>
	public class ElementNumberingForm : Form
	{
		private VisioDocument visioDocument;
		/// <summary>
		/// The field starts as Diagram, but labelLevel stays empty until the NumberingLevel setter
		/// runs.
		/// </summary>
		private ElementNumberingHelper.NumberingLevel numberingLevel = ElementNumberingHelper.NumberingLevel.Diagram;

		/// <summary>
		/// These fields hold a copy of the preferences made by LoadFromOptions; InitOptions
		/// receives them on each numbering run.
		/// </summary>
		private bool recursive;
		private bool manuallyConfirm;
		private string prefix;
		private int startingNumber;
		private ElementNumberingHelper.NumberingType numberingType;
		private ElementNumberingHelper.NumberingFormat numberingFormat;
		private ElementNumberingHelper.NumberingOrder numberingOrder;
		private Color numberingColor;
		private ElementNumberingHelper.NumberingStyle numberingStyle;
		private int elementTypesToNumber;

		private Label labelLevel;
		private RadioButton radioButtonCreate;
		private RadioButton radioButtonRemove;
		private Label labelOptions;
		private Button buttonOK;
		private Button buttonCancel;

		public ElementNumberingForm(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
			InitializeComponent();
			// LoadFromOptions must run after InitializeComponent because it writes
			// labelOptions.Text.
			LoadFromOptions();
		}

		private void InitializeComponent()
		{
			this.labelLevel = new Label();
			this.radioButtonCreate = new RadioButton();
			this.radioButtonRemove = new RadioButton();
			this.labelOptions = new Label();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();

			this.labelLevel.Location = new Point(12, 9);
			this.labelLevel.Size = new Size(300, 20);

			this.radioButtonCreate.Location = new Point(12, 34);
			this.radioButtonCreate.Size = new Size(300, 20);
			this.radioButtonCreate.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.elementnumbering.form.create", false);
			this.radioButtonCreate.Checked = true;

			this.radioButtonRemove.Location = new Point(12, 58);
			this.radioButtonRemove.Size = new Size(300, 20);
			this.radioButtonRemove.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.elementnumbering.form.remove", false);

			this.labelOptions.Location = new Point(12, 86);
			this.labelOptions.Size = new Size(300, 60);

			this.buttonOK.Location = new Point(156, 154);
			this.buttonOK.Size = new Size(75, 23);
			this.buttonOK.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.ok", false);
			this.buttonOK.DialogResult = DialogResult.OK;

			this.buttonCancel.Location = new Point(237, 154);
			this.buttonCancel.Size = new Size(75, 23);
			this.buttonCancel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.button.cancel", false);
			this.buttonCancel.DialogResult = DialogResult.Cancel;

			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new Size(324, 189);
			this.Controls.Add(this.labelLevel);
			this.Controls.Add(this.radioButtonCreate);
			this.Controls.Add(this.radioButtonRemove);
			this.Controls.Add(this.labelOptions);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.elementnumbering.form.title", false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// What is numbered: the whole diagram, the active process level or the selection.
		/// </summary>
		public ElementNumberingHelper.NumberingLevel NumberingLevel
		{
			get { return numberingLevel; }
			set
			{
				numberingLevel = value;
				string key;
				switch (value)
				{
					case ElementNumberingHelper.NumberingLevel.ProcessLevel:
						key = "pm.elementnumbering.form.level.processlevel";
						break;
					case ElementNumberingHelper.NumberingLevel.Selection:
						key = "pm.elementnumbering.form.level.selection";
						break;
					default:
						key = "pm.elementnumbering.form.level.diagram";
						break;
				}
				// Any level other than ProcessLevel or Selection shows the diagram text, matching
				// the default branches in StartCreatingOrRemoveNumbers.
				labelLevel.Text = CoreResourceHelper.Instance.GetStringValueOrEmpty(key, false);
			}
		}

		/// <summary>
		/// Whether OK numbers (true) or removes the numbers (false).
		/// </summary>
		public bool CreateNumbers
		{
			get { return radioButtonCreate.Checked; }
			set
			{
				radioButtonCreate.Checked = value;
				// Both buttons are set because unchecking one radio button does not check the
				// other.
				radioButtonRemove.Checked = !value;
			}
		}

		/// <summary>
		/// Reads the numbering options from the preferences (codes as the options page stores
		/// them).
		/// </summary>
		public void LoadFromOptions()
		{
			Preferences preferences = Preferences.Instance;
			recursive = preferences.GetBool(Preferences.EntryId.NumberingRecursive);
			manuallyConfirm = preferences.GetBool(Preferences.EntryId.NumberingConfirm);
			prefix = preferences.GetString(Preferences.EntryId.NumberingPrefix);
			if (prefix == null)
			{
				// A null prefix becomes empty, so both the label text and the helper get a string.
				prefix = string.Empty;
			}
			startingNumber = preferences.GetInt(Preferences.EntryId.NumberingStartNumber);
			// Code 2 gives Hierarchical; every other code, including 0, gives Flat.
			numberingType = preferences.GetInt(Preferences.EntryId.NumberingCounterType) == 2
				? ElementNumberingHelper.NumberingType.Hierarchical : ElementNumberingHelper.NumberingType.Flat;

			int formatCode = preferences.GetInt(Preferences.EntryId.NumberingCounterFormat);
			// The stored code is cast only if the enum defines that number; any other code gives
			// Normal.
			numberingFormat = Enum.IsDefined(typeof(ElementNumberingHelper.NumberingFormat), formatCode)
				? (ElementNumberingHelper.NumberingFormat)formatCode : ElementNumberingHelper.NumberingFormat.Normal;

			// Code 1 gives ControlFlow and 3 gives LeftToRight; any other code, such as 0 or 2,
			// gives TopDown.
			switch (preferences.GetInt(Preferences.EntryId.NumberingCounterOrder))
			{
				case 1:
					numberingOrder = ElementNumberingHelper.NumberingOrder.ControlFlow;
					break;
				case 3:
					numberingOrder = ElementNumberingHelper.NumberingOrder.LeftToRight;
					break;
				default:
					numberingOrder = ElementNumberingHelper.NumberingOrder.TopDown;
					break;
			}

			numberingColor = preferences.GetColor(Preferences.EntryId.NumberingColor);

			string style = preferences.GetString(Preferences.EntryId.NumberingStyle);
			numberingStyle = ElementNumberingHelper.NumberingStyle.Notes;
			// The style is stored by name. IsDefined with a string matches enum names exactly, so
			// a null, misspelled or differently cased name keeps Notes, and Parse never sees an
			// unknown name.
			if (style != null && Enum.IsDefined(typeof(ElementNumberingHelper.NumberingStyle), style))
			{
				numberingStyle = (ElementNumberingHelper.NumberingStyle)Enum.Parse(typeof(ElementNumberingHelper.NumberingStyle), style);
			}

			elementTypesToNumber = preferences.GetInt(Preferences.EntryId.NumberingElementTypes);

			// The label shows a starting number of at least 1; a stored 0 displays as 1, while the
			// helper still gets the stored 0.
			labelOptions.Text = String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.elementnumbering.form.options", false),
				ElementNumberingHelper.GetLocalizedStringByStyle(numberingStyle), prefix, Math.Max(1, startingNumber));
		}

		/// <summary>
		/// Numbers the elements of the chosen level, or removes their numbers.
		/// </summary>
		public void StartCreatingOrRemoveNumbers()
		{
			ElementNumberingHelper helper = visioDocument.ElementNumberingHelper;
			// The finally block restores the default cursor even if the helper throws.
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// Removing uses none of the numbering options.
				if (!CreateNumbers)
				{
					switch (numberingLevel)
					{
						case ElementNumberingHelper.NumberingLevel.ProcessLevel:
							helper.RemoveNumberShapesForProcessLevel(GetActiveLogicalId());
							break;
						case ElementNumberingHelper.NumberingLevel.Selection:
							helper.RemoveNumberShapesForCurrentSelection(visioDocument.VisioDocumentHelper.GetSelectedShapes());
							break;
						default:
							helper.RemoveNumberShapesForWholeDiagram();
							break;
					}
					// The return runs through the finally block, so the cursor is restored here
					// too.
					return;
				}

				helper.InitOptions(recursive, manuallyConfirm, prefix, startingNumber, numberingType, numberingFormat,
					numberingOrder, numberingColor, numberingStyle);
				helper.ElementTypesToNumber = elementTypesToNumber;
				// the helper asks for each number through the confirm dialog that it is handed
				if (manuallyConfirm && helper.ManuallyConfirmForm == null)
				{
					// The confirm form is made on the first confirmed run and kept on the helper
					// for later runs.
					helper.ManuallyConfirmForm = new ManuallyConfirmForm();
				}
				helper.ClearQueue();
				switch (numberingLevel)
				{
					case ElementNumberingHelper.NumberingLevel.ProcessLevel:
						// The process level is the one of the active page, found through its page
						// sheet.
						helper.CreateNumberShapesForProcessLevel(GetActiveLogicalId(), prefix, true);
						break;
					case ElementNumberingHelper.NumberingLevel.Selection:
						// Only for a selection does the form build and sort the list of shapes
						// itself.
						helper.CreateNumberShapes(GetSelectedShapesToNumber(), prefix, true);
						break;
					default:
						helper.CreateNumberShapesForDiagram();
						break;
				}
			}
			finally
			{
				Cursor.Current = Cursors.Default;
			}
		}

		private string GetActiveLogicalId()
		{
			return visioDocument.VisioDocumentHelper.GetLogicalIdByPageSheet(visioDocument.ActivePage.PageSheet);
		}

		/// <summary>
		/// The selected shapes in numbering order (by their place on the page).
		/// </summary>
		private ArrayList GetSelectedShapesToNumber()
		{
			ArrayList shapesToNumber = new ArrayList();
			foreach (Visio.Shape shape in visioDocument.VisioDocumentHelper.GetSelectedShapes())
			{
				// ArrayList.Sort compares the items through their own IComparable implementation,
				// so each item gets the numbering order it sorts by.
				ShapeToNumber shapeToNumber = new ShapeToNumber(numberingOrder);
				shapeToNumber.Shape = shape;
				shapeToNumber.Element = visioDocument.ElementModel.GetElementByShapeId(
					shape.get_UniqueID((short)Visio.VisUniqueIDArgs.visGetOrMakeGUID));
				shapeToNumber.NumberingColor = numberingColor;
				shapeToNumber.Format = visioDocument.ElementNumberingHelper.ConvertNumberingFormatToString(numberingFormat);
				shapesToNumber.Add(shapeToNumber);
			}
			shapesToNumber.Sort();
			return shapesToNumber;
		}
	}
}
