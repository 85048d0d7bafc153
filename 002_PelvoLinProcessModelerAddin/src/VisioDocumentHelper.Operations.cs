using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.SheetHandling;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Util;
using Hyperlink = PelvoLin.ProcessModeler.Core.Util.Hyperlink;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// The operations of the shape context menu on the relations between elements (process levels,
	/// link partners, identical elements, referred and compensated activities), the conversion of
	/// shapes into other types, the layout of pages and the hyperlinks of an element.
	/// </summary>
	public partial class VisioDocumentHelper
	{
		/// <summary>The kinds of shapes that the validation icons are placed by (their shape type).</summary>
		public enum ShapeType
		{
			ActivityShape = SHAPE_TYPES.task,
			TextAnnotationShape = SHAPE_TYPES.text_annotation,
			SequenceFlowShape = SHAPE_TYPES.sequence_flow,
			GroupShape = SHAPE_TYPES.group,
			PoolShape = SHAPE_TYPES.pool
		}

		/// <summary>The masters of the stencil that are no BPMN elements (index in the stencil).</summary>
		public enum VAMasterType
		{
			ProcessBackground = 16
		}

		/// <summary>The stencil's master of a shape that is no BPMN element.</summary>
		public static Master GetMaster(VAMasterType masterType)
		{
			return GetMaster((int)masterType);
		}

		/// <summary>The shape type of an element: that of its first shape; -1 for an element without shapes.</summary>
		public int GetShapeTypeId(BPMNElement element)
		{
			if (element == null || element.PMShapes.Count == 0)
			{
				return -1;
			}
			return GetShapeTypeId((IVShape)element.PMShapes[0].Shape);
		}

		/// <summary>
		/// Opens the add-in's help at a page given by name, with an anchor after '#'
		/// ("violations.htm#CODE").
		/// </summary>
		public static void ShowHelpTopic(string topic)
		{
			try
			{
				Help.ShowHelp(null, GetInstallPath() + Constants.PM_HELPFILE_NAME, HelpNavigator.Topic, topic);
			}
			catch (Exception e)
			{
				PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(typeof(VisioDocumentHelper), e.Message);
			}
		}

		#region Process levels

		/// <summary>
		/// Moves the contents of a collapsed sub-process to a process level of its own: a new page
		/// with a new logical id, which the sub-process is attached to and the window shows.
		/// </summary>
		public void ExpandToNewProcessLevel(string shapeId)
		{
			PMShape pmShape = visioDocument.PMDrawing.GetPMShapeByShapeId(shapeId);
			if (pmShape == null || !(pmShape.Element is BPMNSubProcess))
			{
				return;
			}
			CreateNewProcessLevel();
			string logicalId = GetLogicalIdByPageSheet(((Page)visioDocument.ActivePage).PageSheet);
			visioDocument.ObjectModelUpdater.AttachProcessLevel(pmShape, logicalId);
		}

		/// <summary>
		/// Attaches a process level that no sub-process refers to yet to a collapsed sub-process:
		/// the user picks it from the list of those levels.
		/// </summary>
		public void AttachProcessLevel(Shape subProcessShape)
		{
			PMShape pmShape = visioDocument.ObjectModelUpdater.GetShape(subProcessShape);
			if (pmShape == null || !(pmShape.Element is BPMNSubProcess))
			{
				return;
			}
			string mainLogicalId = GetLogicalIdByPageSheet(GetMainPage());
			ArrayList logicalIds = new ArrayList();
			ArrayList names = new ArrayList();
			foreach (string logicalId in GetAllUnreferencedLogicalIds())
			{
				if (logicalId != mainLogicalId)
				{
					logicalIds.Add(logicalId);
					names.Add(GetProcessLevelName(logicalId));
				}
			}
			int index = ChooseFromList(subProcessShape.Text, names);
			if (index >= 0)
			{
				visioDocument.ObjectModelUpdater.AttachProcessLevel(pmShape, (string)logicalIds[index]);
			}
		}

		/// <summary>Detaches the process level of a collapsed sub-process (the level stays as a page of its own).</summary>
		public void DetachProcessLevel(Shape subProcessShape)
		{
			visioDocument.ObjectModelUpdater.DetachProcessLevel(visioDocument.ObjectModelUpdater.GetShape(subProcessShape));
			ShapeUpdater.UpdateCustomProperty(subProcessShape, PropLogicalId, string.Empty);
		}

		#endregion

		#region Link partners

		/// <summary>
		/// Links an event with its partner: the user chooses it from the other link events of the
		/// document, listed by name and page (both then carry the same link id).
		/// </summary>
		public void AttachPartner(Shape eventShape)
		{
			PMShape pmShape = visioDocument.ObjectModelUpdater.GetShape(eventShape);
			if (pmShape == null || !(pmShape.Element is BPMNEvent))
			{
				return;
			}
			ArrayList partners = new ArrayList();
			ArrayList names = new ArrayList();
			foreach (BPMNElement element in visioDocument.ElementModel.Elements)
			{
				BPMNEvent partner = element as BPMNEvent;
				if (partner != null && partner != pmShape.Element && partner.IsEventTypeLink && partner.PMShapes.Count > 0)
				{
					PMShape partnerShape = partner.PMShapes[0];
					partners.Add(partnerShape);
					names.Add(partner.DisplayText + " (" + ((Shape)partnerShape.Shape).ContainingPage.Name + ")");
				}
			}
			int index = ChooseFromList(eventShape.Text, names);
			if (index >= 0)
			{
				visioDocument.ObjectModelUpdater.AttachPartner(pmShape, (PMShape)partners[index]);
			}
		}

		/// <summary>Shows the partners of a link event; the one chosen is selected.</summary>
		public void GotoPartner(Shape eventShape, BPMNIntermediateEvent linkEvent)
		{
			using (GotoPartnerForm form = new GotoPartnerForm(visioDocument))
			{
				form.SetEvent(visioDocument.ObjectModelUpdater.GetShape(eventShape));
				form.ShowDialog();
			}
		}

		/// <summary>Takes a link event out of the group of its partners.</summary>
		public void DetachPartner(Shape eventShape, BPMNIntermediateEvent linkEvent)
		{
			visioDocument.ObjectModelUpdater.DetachPartner(visioDocument.ObjectModelUpdater.GetShape(eventShape));
		}

		#endregion

		#region Identical elements

		/// <summary>Lets the user choose the element that the shape's element is identical with (in this document or the repository).</summary>
		public void IsIdenticalWith(PMShape pmShape)
		{
			using (AttachSupertwinForm form = new AttachSupertwinForm(visioDocument))
			{
				form.SetShape(pmShape);
				form.ShowDialog();
			}
		}

		/// <summary>Makes the shape stand for an element of its own again: a clone of the element it shared.</summary>
		public void DetachIdentity(PMShape pmShape)
		{
			if (pmShape == null || pmShape.Element == null || pmShape.Element.PMShapes.Count < 2 && !pmShape.Element.IsRepositoryIdentical)
			{
				return;
			}
			BPMNElement clone = CloneBPMNElement(pmShape.Element);
			SystemDefinedAttribute repositoryId = clone.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.RepositoryIdentifier);
			if (repositoryId != null)
			{
				clone.RemoveSystemDefinedAttribute(repositoryId);
			}
			visioDocument.ObjectModelUpdater.IsIdenticalWith(pmShape, clone);
		}

		/// <summary>
		/// A copy of an element: a new element of the same type (with an id of its own) that has the
		/// element's attribute values, system-defined and user-defined attributes; it belongs to no shape.
		/// </summary>
		public BPMNElement CloneBPMNElement(BPMNElement element)
		{
			BPMNElement clone = BPMNElementFactory.GetInstance().CreateElementType(element.Name);
			string id = clone.GetId();
			CopyAttributeValues(element, clone);
			foreach (SystemDefinedAttribute sda in element.GetSystemDefinedAttributesCollection())
			{
				clone.AddSystemDefinedAttribute(sda.Clone());
			}
			foreach (UserDefinedAttribute uda in element.GetUserDefinedAttributesCollection())
			{
				clone.AddUserDefinedAttribute(uda.Clone(), true);
			}
			if (clone.GetAttributeByName("Id") != null)
			{
				clone.GetAttributeByName("Id").SetStringAttributeValue(id);
			}
			return clone;
		}

		/// <summary>
		/// Gives the copy's attributes the values of the object's attributes of the same name, each as
		/// what it is: basic values as they are, supporting types (event details, categories, ...) as
		/// copies of their own, and the objects that an attribute refers to as the same objects.
		/// </summary>
		private static void CopyAttributeValues(BPMNObject bpmnObject, BPMNObject copy)
		{
			foreach (BPMNAttribute attribute in bpmnObject.GetAttributesCollection())
			{
				BPMNAttribute copyAttribute = copy.GetAttributeByName(attribute.Name);
				if (copyAttribute == null)
				{
					continue;
				}
				copyAttribute.ClearAttributeValues(false);
				foreach (IBPMNAttributeValue value in attribute.GetAttributeValues())
				{
					BPMNSupportingType supportingType = value as BPMNSupportingType;
					if (supportingType != null)
					{
						BPMNSupportingType supportingTypeCopy = BPMNElementFactory.GetInstance().CreateSupporingType(supportingType.Name);
						CopyAttributeValues(supportingType, supportingTypeCopy);
						if (supportingType is BPMNProperty)
						{
							((BPMNProperty)supportingTypeCopy).PropertyFormat = ((BPMNProperty)supportingType).PropertyFormat;
						}
						copyAttribute.AddAttributeValue(supportingTypeCopy);
					}
					else
					{
						copyAttribute.AddAttributeValue(value);
					}
				}
			}
		}

		#endregion

		#region Referred activities

		/// <summary>
		/// Lets the user choose the task or sub-process (or process) that the activity refers to; the
		/// activity becomes a reference task or sub-process (a reusable one for a process), the type
		/// that the BPMN description gives such a reference.
		/// </summary>
		public void ReferActivity(Shape shape, BPMNActivity activity)
		{
			using (ReferActivityForm form = new ReferActivityForm(visioDocument))
			{
				form.SetActivity(activity);
				if (form.ShowDialog() != DialogResult.OK || form.ReferencedElement == null)
				{
					return;
				}
				if (activity is BPMNTask && form.ReferencedElement is BPMNTask)
				{
					activity.GetAttributeByName("TaskType").SetStringAttributeValue(BPMNTask.TaskTypeReference);
					((BPMNTask)activity).SetTaskRef((BPMNTask)form.ReferencedElement);
				}
				else if (activity is BPMNSubProcess && form.ReferencedElement is BPMNSubProcess)
				{
					activity.GetAttributeByName("SubProcessType").SetStringAttributeValue(BPMNSubProcess.SUBPROCESSTYPE_REFERENCE);
					((BPMNSubProcess)activity).SetSubProcessRef((BPMNSubProcess)form.ReferencedElement);
				}
				else if (activity is BPMNSubProcess && form.ReferencedElement is BPMNProcess)
				{
					activity.GetAttributeByName("SubProcessType").SetStringAttributeValue(BPMNSubProcess.SUBPROCESSTYPE_REUSABLE);
					((BPMNSubProcess)activity).SetProcessRef((BPMNProcess)form.ReferencedElement);
				}
				activity.UpdateActivityRefName();
				visioDocument.ShapeUpdater.UpdateShape(activity);
			}
		}

		/// <summary>
		/// Removes the reference of a task or sub-process to another activity; the activity gets back
		/// the type that refers to nothing (a task of type None, whose reference the shape update
		/// removes, an embedded sub-process).
		/// </summary>
		public void UnreferActivity(Shape shape, BPMNActivity activity)
		{
			if (activity is BPMNTask)
			{
				activity.GetAttributeByName("TaskType").SetStringAttributeValue(BPMNTask.TaskTypeNone);
			}
			else if (activity is BPMNSubProcess)
			{
				activity.GetAttributeByName("SubProcessType").SetStringAttributeValue(BPMNSubProcess.SUBPROCESSTYPE_EMBEDDED);
				((BPMNSubProcess)activity).RemoveSubProcessRef();
				((BPMNSubProcess)activity).SetProcessRef(null);
			}
			visioDocument.ShapeUpdater.UpdateShape(activity);
		}

		/// <summary>Selects the shape of the activity that a task or sub-process refers to.</summary>
		public void GoToReferedActivity(Shape shape, BPMNActivity activity)
		{
			BPMNElement referred = null;
			if (activity is BPMNTask)
			{
				referred = ((BPMNTask)activity).GetTaskRef();
			}
			else if (activity is BPMNSubProcess)
			{
				referred = ((BPMNSubProcess)activity).GetSubProcessRef();
			}
			if (referred != null)
			{
				SelectShape(referred, true, true);
			}
		}

		#endregion

		#region Compensation

		/// <summary>Lets the user choose the activity that a compensation event compensates.</summary>
		public void AttachActivityToCompensate(Shape shape, BPMNEvent compensateEvent)
		{
			using (AttachActivityToCompensateForm form = new AttachActivityToCompensateForm(visioDocument))
			{
				form.SetCompensateEvent(compensateEvent);
				if (form.ShowDialog() == DialogResult.OK)
				{
					visioDocument.ShapeUpdater.UpdateShape(compensateEvent);
				}
			}
		}

		/// <summary>Removes the activity that a compensation event compensates.</summary>
		public void DetachActivityToCompensate(Shape shape, BPMNEvent compensateEvent)
		{
			if (compensateEvent is BPMNIntermediateEvent)
			{
				((BPMNIntermediateEvent)compensateEvent).RemoveActivity();
			}
			else if (compensateEvent is BPMNEndEvent)
			{
				((BPMNEndEvent)compensateEvent).RemoveActivity();
			}
			visioDocument.ShapeUpdater.UpdateShape(compensateEvent);
		}

		#endregion

		#region Conversion and layout

		/// <summary>
		/// Converts the shapes into shapes of another type (Prop.id): each one that is of another
		/// type leaves the model and comes back as a new element of the new type, with its text and
		/// connections.
		/// </summary>
		public void ConvertShapes(ArrayList shapes, int shapeType)
		{
			VisibleVisioDocument document = visioDocument as VisibleVisioDocument;
			if (document == null)
			{
				return;
			}
			foreach (Shape shape in shapes)
			{
				if (GetShapeTypeId(shape) == shapeType || Is1dShape(shape))
				{
					continue;
				}
				visioDocument.ObjectModelUpdater.RemoveShape(shape);
				ShapeUpdater.UpdateCustomProperty(shape, "Prop.data", string.Empty);
				ShapeUpdater.UpdateIntCustomProperty(shape, PropId, shapeType);
				document.ShapeAdded(shape);
				visioDocument.ObjectModelUpdater.ConvertShape(shape);
			}
		}

		/// <summary>Lays out the pages of the active process level by the settings the user chooses.</summary>
		public void Layout()
		{
			using (Form form = new Form())
			{
				PelvoLin.ProcessModeler.Addin.Layout.LayoutControl layoutControl = new PelvoLin.ProcessModeler.Addin.Layout.LayoutControl();
				layoutControl.Dock = DockStyle.Fill;
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Bottom;
				form.Controls.Add(layoutControl);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.StartPosition = FormStartPosition.CenterParent;
				form.Text = CoreResourceHelper.Instance.GetStringValue("pm.menuentry.layout");
				if (form.ShowDialog() != DialogResult.OK)
				{
					return;
				}
				string logicalId = GetLogicalIdByPageSheet(((Page)visioDocument.ActivePage).PageSheet);
				Layout(visioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId), layoutSetting: layoutControl.LayoutSetting);
			}
		}

		/// <summary>
		/// Lays out pages: with ChangeOrientation the page's width and height and the x and y of its
		/// 2-D shapes are swapped; with Stretch the positions are scaled by StretchX and StretchY
		/// (the page grows with them). Connectors follow the shapes they are glued to.
		/// </summary>
		public void Layout(PMPages pmPages, LayoutSetting layoutSetting)
		{
			foreach (PMPage pmPage in pmPages)
			{
				Page page = (Page)pmPage.Page;
				Shape pageSheet = page.PageSheet;
				double width = pageSheet.get_Cells("PageWidth").ResultIU;
				double height = pageSheet.get_Cells("PageHeight").ResultIU;
				double stretchX = layoutSetting.Stretch ? layoutSetting.StretchX : 1.0;
				double stretchY = layoutSetting.Stretch ? layoutSetting.StretchY : 1.0;
				if (layoutSetting.ChangeOrientation)
				{
					double swap = width;
					width = height;
					height = swap;
				}
				pageSheet.get_Cells("PageWidth").ResultIU = width * stretchX;
				pageSheet.get_Cells("PageHeight").ResultIU = height * stretchY;
				foreach (Shape shape in page.Shapes)
				{
					if (Is1dShape(shape))
					{
						continue;
					}
					double x = shape.get_Cells("PinX").ResultIU;
					double y = shape.get_Cells("PinY").ResultIU;
					if (layoutSetting.ChangeOrientation)
					{
						double swap = x;
						x = y;
						y = swap;
					}
					shape.get_Cells("PinX").ResultIU = x * stretchX;
					shape.get_Cells("PinY").ResultIU = y * stretchY;
				}
			}
		}

		#endregion

		#region Hyperlinks

		/// <summary>
		/// Opens a hyperlink of an element or diagram: the only one at once, of several the one the
		/// user chooses. Its hyperlinks are its own and those of its user-defined attributes, as the
		/// ShapeUpdater hands them to the shape.
		/// </summary>
		public void ShowHyperlinks(BPMNObject bpmnObject)
		{
			if (bpmnObject == null)
			{
				return;
			}
			ArrayList hyperlinks = new ArrayList(bpmnObject.GetHyperlinksCollection());
			foreach (UserDefinedAttribute uda in bpmnObject.GetUserDefinedAttributes())
			{
				hyperlinks.AddRange(uda.GetHyperlinksCollection());
			}
			if (hyperlinks.Count == 0)
			{
				return;
			}
			int index = 0;
			if (hyperlinks.Count > 1)
			{
				ArrayList names = new ArrayList();
				foreach (Hyperlink hyperlink in hyperlinks)
				{
					names.Add(string.IsNullOrEmpty(hyperlink.Description) ? hyperlink.URI : hyperlink.Description + " (" + hyperlink.URI + ")");
				}
				index = ChooseFromList(bpmnObject.DisplayText, names);
			}
			if (index >= 0)
			{
				try
				{
					Process.Start(((Hyperlink)hyperlinks[index]).URI);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, bpmnObject.DisplayText, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
		}

		#endregion

		/// <summary>A dialog with a list to choose one entry from; the index chosen, or -1.</summary>
		private static int ChooseFromList(string caption, ArrayList entries)
		{
			if (entries.Count == 0)
			{
				return -1;
			}
			using (Form form = new Form())
			{
				ListBox listBox = new ListBox();
				listBox.Dock = DockStyle.Fill;
				listBox.Items.AddRange(entries.ToArray());
				listBox.SelectedIndex = 0;
				Button ok = new Button();
				ok.Text = "OK";
				ok.DialogResult = DialogResult.OK;
				ok.Dock = DockStyle.Bottom;
				listBox.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
				form.Controls.Add(listBox);
				form.Controls.Add(ok);
				form.AcceptButton = ok;
				form.Text = caption;
				form.StartPosition = FormStartPosition.CenterParent;
				return form.ShowDialog() == DialogResult.OK ? listBox.SelectedIndex : -1;
			}
		}

		/// <summary>
		/// Selects a shape in the document that holds it (activates its window and shows its page).
		/// </summary>
		public static void SelectShapeEx(Shape shape, bool showPage)
		{
			foreach (VisioDocument document in VisioDocument.AllOpenVisioDocuments)
			{
				if (document.Document == shape.Document)
				{
					document.VisioDocumentHelper.SelectShape(shape, showPage);
					return;
				}
			}
		}

		/// <summary>Selects the shape of a repository element in the first open process document that holds it.</summary>
		public static void SelectRepositoryShape(BPMNElement element)
		{
			foreach (VisioDocument document in VisioDocument.AllOpenVisioDocuments)
			{
				BPMNElement found = document.ElementModel == null ? null : document.ElementModel.GetElementById(element.GetId());
				if (found != null && found.PMShapes.Count > 0)
				{
					document.VisioDocumentHelper.SelectShape((Shape)((PMShape)found.PMShapes[0]).Shape, true);
					return;
				}
			}
		}
	}
}
