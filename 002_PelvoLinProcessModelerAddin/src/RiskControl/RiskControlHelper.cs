using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;

using Excel = Interop.Excel;
using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
	/// <summary>
	/// The risk and control shapes of a document. A risk shape holds the id of one risk of the
	/// repository (Prop.riskId), a control shape the ids of its controls (Prop.controlIds, separated
	/// by ';'). A risk shape is a member of the shape of the activity it threatens, a control shape
	/// a member of the risk shape it mitigates; the activity's risk/control matrix (its RCMatrix
	/// attribute) lists them: &lt;rcmatrix&gt;&lt;risk id=".."&gt;&lt;control id=".."/&gt;&lt;/risk&gt;&lt;/rcmatrix&gt;.
	/// </summary>
	public class RiskControlHelper
	{
		private const char IdSeparator = ';';
		private const string ElementMatrix = "rcmatrix";
		private const string ElementRisk = "risk";
		private const string ElementControl = "control";
		private const string AttributeId = "id";

		private VisioDocument visioDocument;

		public RiskControlHelper(VisioDocument visioDocument)
		{
			this.visioDocument = visioDocument;
		}

		#region ids of the shapes

		public string GetRiskId(Shape riskShape)
		{
			return VisioDocumentHelper.GetStringCustomProperty(riskShape, Constants.SHAPE_PROP_RISKID);
		}

		public List<string> GetControlIds(Shape controlShape)
		{
			List<string> ids = new List<string>();
			string value = VisioDocumentHelper.GetStringCustomProperty(controlShape, Constants.SHAPE_PROP_CONTROLIDS);
			if (value != null)
			{
				foreach (string id in value.Split(IdSeparator))
				{
					if (id.Trim().Length > 0 && !ids.Contains(id.Trim()))
					{
						ids.Add(id.Trim());
					}
				}
			}
			return ids;
		}

		#endregion

		#region permission and licence

		/// <summary>
		/// Risks and controls are kept in the repository: assigning them needs access to it.
		/// </summary>
		public bool CheckRiskControlAssignPermission()
		{
			try
			{
				return new RepositoryAccessPermission().HasPermission(RepositoryFunction.AssigneRiskControl);
			}
			catch (Exception e)
			{
				PMLogger.Instance.Log(e);
				return false;
			}
		}

		/// <summary>
		/// Without the risk/control licence the risk/control stencil is closed.
		/// </summary>
		public void CloseRiskControlStencilByLicense()
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
			{
				return;
			}

			ArrayList stencils = new ArrayList();
			foreach (Document document in visioDocument.Application.Documents)
			{
				if (document.Name == Constants.PM_STENCIL_RISKCONTROL_EN_FILENAME
					|| document.Name == Constants.PM_STENCIL_RISKCONTROL_JA_FILENAME)
				{
					stencils.Add(document);
				}
			}
			foreach (Document stencil in stencils)
			{
				stencil.Close();
			}
		}

		#endregion

		#region shape events

		/// <summary>
		/// A risk or control shape was dropped or pasted: without the licence it is deleted again;
		/// else its text shows its ids and the matrix of its activity is updated.
		/// </summary>
		public void ShapeAdded(Shape shape)
		{
			if (!LicenseManager.GetInstance().IsExecutable(Feature.RiskControl))
			{
				shape.Delete();
				return;
			}

			UpdateShapeText(shape);
			UpdateMatrix(GetActivityShape(shape), null);
		}

		/// <summary>
		/// A risk shape is being deleted: its activity's matrix loses the risk.
		/// </summary>
		public void RiskShapeRemoved(Shape shape)
		{
			UpdateMatrix(GetActivityShape(shape), shape);
		}

		/// <summary>
		/// A control shape is being deleted: its risk loses the controls in the matrix.
		/// </summary>
		public void ControlShapeRemoved(Shape shape)
		{
			UpdateMatrix(GetActivityShape(shape), shape);
		}

		#endregion

		#region edit dialogs

		/// <summary>
		/// Lets the user choose the risk of the risk shape among the risks of the repository.
		/// </summary>
		public void ShowEditRiskDialog(Shape shape)
		{
			List<string> current = new List<string>();
			string riskId = GetRiskId(shape);
			if (riskId != null && riskId.Length > 0)
			{
				current.Add(riskId);
			}

			List<string> chosen = ChooseIds(RiskControlData.Type.Risk, current, false,
				CoreResourceHelper.Instance.GetStringValue("pm.menuentry.risk.edit"));
			if (chosen != null)
			{
				ShapeUpdater.UpdateCustomProperty(shape, Constants.SHAPE_PROP_RISKID, chosen.Count > 0 ? chosen[0] : string.Empty);
				UpdateShapeText(shape);
				UpdateMatrix(GetActivityShape(shape), null);
			}
		}

		/// <summary>
		/// Lets the user choose the controls of the control shape among the controls of the
		/// repository.
		/// </summary>
		public void ShowEditControlDialog(Shape shape)
		{
			List<string> chosen = ChooseIds(RiskControlData.Type.Control, GetControlIds(shape), true,
				CoreResourceHelper.Instance.GetStringValue("pm.menuentry.control.edit"));
			if (chosen != null)
			{
				ShapeUpdater.UpdateCustomProperty(shape, Constants.SHAPE_PROP_CONTROLIDS, String.Join(IdSeparator.ToString(), chosen.ToArray()));
				UpdateShapeText(shape);
				UpdateMatrix(GetActivityShape(shape), null);
			}
		}

		private List<string> ChooseIds(RiskControlData.Type type, List<string> current, bool multiple, string caption)
		{
			List<string> ids = new List<string>();
			foreach (RiskControlData data in new Repository.Code.RiskControl.RiskControl(type).GetRiskControlData())
			{
				ids.Add(data.Id);
			}
			ids.Sort();

			using (Form form = new Form())
			using (ListBox listBox = new ListBox())
			using (Button buttonOK = new Button())
			using (Button buttonCancel = new Button())
			{
				listBox.SelectionMode = multiple ? SelectionMode.MultiExtended : SelectionMode.One;
				listBox.Location = new Point(8, 8);
				listBox.Size = new Size(264, 200);
				foreach (string id in ids)
				{
					int index = listBox.Items.Add(id);
					if (current.Contains(id))
					{
						listBox.SetSelected(index, true);
					}
				}
				buttonOK.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.ok");
				buttonOK.DialogResult = DialogResult.OK;
				buttonOK.Location = new Point(116, 216);
				buttonCancel.Text = CoreResourceHelper.Instance.GetStringValue("pm.button.cancel");
				buttonCancel.DialogResult = DialogResult.Cancel;
				buttonCancel.Location = new Point(197, 216);
				form.Text = caption;
				form.ClientSize = new Size(280, 248);
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MinimizeBox = false;
				form.MaximizeBox = false;
				form.StartPosition = FormStartPosition.CenterParent;
				form.AcceptButton = buttonOK;
				form.CancelButton = buttonCancel;
				form.Controls.AddRange(new Control[] { listBox, buttonOK, buttonCancel });

				if (form.ShowDialog() != DialogResult.OK)
				{
					return null;
				}

				List<string> chosen = new List<string>();
				foreach (string id in listBox.SelectedItems)
				{
					chosen.Add(id);
				}
				return chosen;
			}
		}

		#endregion

		#region matrix

		private void UpdateShapeText(Shape shape)
		{
			int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(shape);
			if (shapeTypeId == Constants.SHAPE_RISK)
			{
				shape.Text = GetRiskId(shape);
			}
			else
			{
				shape.Text = String.Join(Environment.NewLine, GetControlIds(shape).ToArray());
			}
		}

		/// <summary>
		/// The activity whose member the risk shape is, or whose member's member the control shape
		/// is; null for a shape that is no member.
		/// </summary>
		private Shape GetActivityShape(Shape shape)
		{
			Shape parent = shape.Parent as Shape;
			while (parent != null)
			{
				int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(parent);
				if (shapeTypeId != Constants.SHAPE_RISK && shapeTypeId != Constants.SHAPE_RISK + 1)
				{
					return parent;
				}
				parent = parent.Parent as Shape;
			}
			return null;
		}

		/// <summary>
		/// Writes the matrix of the activity (its RCMatrix attribute, made when it has none) from
		/// its risk shapes and their control shapes, leaving out the shape that is being deleted.
		/// </summary>
		private void UpdateMatrix(Shape activityShape, Shape removedShape)
		{
			if (activityShape == null || visioDocument.PMDrawing == null)
			{
				return;
			}

			PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(activityShape.get_UniqueID((short)VisUniqueIDArgs.visGetOrMakeGUID));
			BPMNElement element = pmShape != null ? pmShape.Element : null;
			if (element == null)
			{
				return;
			}
			SystemDefinedAttribute matrix = element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.RCMatrix);
			if (matrix == null)
			{
				matrix = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.RCMatrix, element);
			}

			XmlDocument document = new XmlDocument();
			XmlElement root = document.CreateElement(ElementMatrix);
			document.AppendChild(root);
			foreach (Shape riskShape in activityShape.Shapes)
			{
				if (riskShape == removedShape || VisioDocumentHelper.GetShapeTypeId(riskShape) != Constants.SHAPE_RISK)
				{
					continue;
				}
				XmlElement risk = document.CreateElement(ElementRisk);
				risk.SetAttribute(AttributeId, GetRiskId(riskShape));
				root.AppendChild(risk);
				foreach (Shape controlShape in riskShape.Shapes)
				{
					if (controlShape == removedShape || VisioDocumentHelper.GetShapeTypeId(controlShape) != Constants.SHAPE_RISK + 1)
					{
						continue;
					}
					foreach (string controlId in GetControlIds(controlShape))
					{
						XmlElement control = document.CreateElement(ElementControl);
						control.SetAttribute(AttributeId, controlId);
						risk.AppendChild(control);
					}
				}
			}
			matrix.Value = root.HasChildNodes ? root.OuterXml : string.Empty;
		}

		#endregion

		#region Excel formatting of the export

		/// <summary>
		/// Gives the cells of an exported column the number format of the attribute.
		/// </summary>
		public static void SetCellFormatting(RiskControlAttributeFormat format, Excel.Range range)
		{
			if (format == null || range == null)
			{
				return;
			}
			string numberFormat = format.ExcelFormat;
			if (numberFormat != null && numberFormat.Length > 0)
			{
				range.NumberFormat = numberFormat;
			}
		}

		/// <summary>
		/// Turns the text of a hyperlink cell (name and link) into a hyperlink of the sheet; the
		/// placeholder cell of the column stays as it is.
		/// </summary>
		public static void SetHyperlinkFormat(string value, Excel.Range range, bool placeholder)
		{
			if (range == null || placeholder || value == null || value.Length == 0)
			{
				return;
			}

			string name = AttributeFormatHyperlink.GetNameFromValue(value);
			string link = AttributeFormatHyperlink.GetLinkFromValue(value);
			range.Hyperlinks.Add(range, link, System.Reflection.Missing.Value, System.Reflection.Missing.Value, name.Length > 0 ? name : link);
		}

		#endregion
	}
}
