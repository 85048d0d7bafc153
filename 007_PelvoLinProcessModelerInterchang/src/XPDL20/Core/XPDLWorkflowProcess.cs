/*
 * Maps one XPDL WorkflowProcess element to and from a BPMN process and decides whether it refers
 * to other XPDL elements. Update copies the BPMN process attributes out, makes the header and,
 * when needed, the activity sets, then writes the flow and extended attributes. ImportTo and the
 * ConvertInto overloads copy the other way, creating a BPMN process on the pool when it has none,
 * and ConvertFlowInto then converts each activity set. ReferencesElement picks a check by element
 * name or type; the checks run XPath queries under this process or across the whole package, and
 * group artifacts are also tested for overlap with the pool that points to this process.
 */
using System;
using System.Collections;
using System.Xml;
using System.Drawing;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact;
using PelvoLin.ProcessModeler.Interchange.XPDL20.ConnectionObject;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
    public class XPDLWorkflowProcess : XPDLWorkflowElement
    {
        public XPDLWorkflowProcess(XPDLDocument document, bool isLoading) :
            base("WorkflowProcess", document, isLoading) { }

        protected override string[] ChildNameOrder
        {
            get { return WorkflowProcessChildNameOrder; }
        }
        /// <summary>
        /// Child element names in the order they appear under WorkflowProcess; the ChildNameOrder
        /// override hands this list to the base class, so ActivitySets comes after DataFields and
        /// before Activities.
        /// </summary>
        private static string[] WorkflowProcessChildNameOrder = new string[]
		{
			"ProcessHeader",
			"RedefinableHeader",
			"FormalParameters",
			"Participants",
			"Applications",
			"DataFields",
			"ActivitySets",
			"Activities",
			"Transitions",
			"ExtendedAttributes",
			"Assignments",
			"PartnerLinks",
			"Object"
		};

        /// <summary>
        /// Writes the BPMN side into this element; the pool is used only to reach its process.
        /// </summary>
        public void Update(BPMNPool bpmnPool)
        {
            // Runs first in every update, before any attribute or child below is written.
            XpdlDocument.ResetNameRegistry();

            BPMNProcess process = bpmnPool.GetProcess();

            SetAttribute("ProcessType",
                process.GetAttributeByName("ProcessType").GetStringAttributeValue());
            SetAttribute("Status",
                process.GetAttributeByName("Status").GetStringAttributeValue());
            bool isAdHoc = process.GetAttributeByName("AdHoc").GetBoolAttributeValue();
            // A non-ad-hoc process drops all three ad-hoc attributes instead of writing false;
            // ImportTo reads a missing AdHoc as false, so both directions agree.
            if (isAdHoc)
            {
                SetBoolAttribute("AdHoc", isAdHoc);
                SetAttribute("AdHocOrdering",
                    process.GetAttributeByName("AdHocOrdering").GetStringAttributeValue());
                SetAttribute("AdHocCompletionCondition",
                    SupportingTypeUtil.Instance.GetExpressionBody(process.GetAttributeByName("AdHocCompletionCondition")));
            }
            else
            {
                RemoveAttribute("AdHoc");
                RemoveAttribute("AdHocOrdering");
                RemoveAttribute("AdHocCompletionCondition");
            }
            // The process header is made if missing; nothing is written into it here.
            MakeOrGetProcessHeader();

            ArrayList subProcesses = new ArrayList();
            // Embedded subprocesses are collected into the list by reference; ActivitySets is only
            // made when at least one exists, so a flat process gets no such element.
            XPDLWorkflowProcesses.GetEmbeddedSubProcesses(process, ref subProcesses);
            if (subProcesses.Count > 0)
                MakeOrGetActivitySets().Update(subProcesses);

            UpdateWorkflow(process);
            // Extended attributes are written last, from the BPMN process and the document's three
            // extended attribute sets.
            MakeOrGetExtendedAttributes().CreatePmAttributes(
                process, XpdlDocument.ExtAttrBPMN,
                XpdlDocument.ExtAttrSDA, XpdlDocument.ExtAttrUDA);
        }

        private XPDLProcessHeader MakeOrGetProcessHeader()
        {
            return (XPDLProcessHeader)MakeOrGet("ProcessHeader");
        }

        // Creates a ActivitySets element in this model element.
        public XPDLActivitySets MakeOrGetActivitySets()
        {
            return (XPDLActivitySets)MakeOrGet("ActivitySets");
        }

        private XPDLPool GetPool()
        {
            // Searches the whole package for a Pool whose Process attribute equals this process's
            // Id; null when no pool points here.
            return (XPDLPool)XpdlDocument.XpdlPackage.SelectSingleElement(
                "descendant::" +
                XmlNameUtil.Instance.Name("Pool", "xpdl") +
                "[@Process='" + Id + "']");
        }
        /// <summary>
        /// Tests run in this order and the first that fits decides, so an element named Application
        /// is never tried against the type checks; any element not covered gives false.
        /// </summary>
        public bool ReferencesElement(XPDLElement xpdlElement)
        {
            if (xpdlElement.Name.Equals("Application"))
                return ReferencesApplication(xpdlElement);
            if (xpdlElement is XPDLArtifact)
                return ReferencesArtifact((XPDLArtifact)xpdlElement);
            if (xpdlElement is XPDLAssociation)
                return ReferencesAssociation((XPDLAssociation)xpdlElement);
            if (xpdlElement is XPDLDataField)
                return ReferencesDataField((XPDLDataField)xpdlElement);
            if (xpdlElement is XPDLMessageFlow)
                return ReferencesMessageFlow((XPDLMessageFlow)xpdlElement);
            if (xpdlElement is XPDLParticipant)
                return ReferencesParticipant((XPDLParticipant)xpdlElement);
            if (xpdlElement.Name.Equals("PartnerLinkType"))
                return ReferencesPartnerLinkType(xpdlElement);
            if (xpdlElement is XPDLPool)
                return ReferencesPool((XPDLPool)xpdlElement);
            if (xpdlElement.Name.Equals("TypeDeclaration") &&
                ReferencesTypeDeclaration(xpdlElement))
                return true;
            return false;
        }
        private bool ReferencesApplication(XPDLElement xpdlApplication)
        {
            return (GetDescendantElementById("TaskApplication",
                xpdlApplication.Id) != null);
        }
        private bool ReferencesArtifact(XPDLArtifact xpdlArtifact)
        {
            XPDLPackage xpdlPackage = XpdlDocument.XpdlPackage;
            // An artifact counts as referenced if any association in the package that starts or
            // ends at it is referenced by this process.
            XmlNodeList associations = xpdlPackage.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name("Association", "xpdl") +
                "[@Source='" + xpdlArtifact.Id + "' or @Target='" + xpdlArtifact.Id + "']",
                XpdlDocument.XpdlNamespaceManager);
            foreach (XPDLAssociation xpdlAssociation in associations)
                if (ReferencesAssociation(xpdlAssociation))
                    return true;

            // Only Group artifacts are also tested by geometry: each graphics info of this
            // process's pool against each graphics info of the artifact.
            if (xpdlArtifact.GetAttribute("ArtifactType") == "Group")
            {
                XPDLPool pool = GetPool();
                if (pool != null)
                {
                    foreach (GraphicsInfo2D poolGi in pool.PMGraphicsInfos)
                    {
                        foreach (GraphicsInfo2D artifactGi in xpdlArtifact.PMGraphicsInfos)
                        {
                            // Each rectangle is moved half its width left and half its height
                            // up, so its location becomes its top-left corner; for a 200 by 100
                            // shape at (300, 50) the rectangle starts at (200, 0).
                            RectangleF poolRectangle = new RectangleF(poolGi.Location, poolGi.Size);
                            poolRectangle.Offset(-poolRectangle.Width / 2,
                                -poolRectangle.Height / 2);
                            RectangleF artifactRectangle = new RectangleF(artifactGi.Location,
                                artifactGi.Size);
                            artifactRectangle.Offset(-artifactRectangle.Width / 2,
                                -artifactRectangle.Height / 2);
                            // Both must be on the same page and overlap strictly; a pool spanning
                            // x 200 to 400 and a group starting at x 400 only touch, so
                            // IntersectsWith gives false.
                            if (poolGi.PageInfo.Equals(artifactGi.PageInfo) &&
                                poolRectangle.IntersectsWith(artifactRectangle))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        private bool ReferencesAssociation(XPDLAssociation xpdlAssociation)
        {
            // An association belongs here when either end is an activity or transition inside this
            // process, this process's pool or one of its lanes, or a message flow this process
            // references.
            if (GetDescendantElementById("Activity", xpdlAssociation.Source) != null ||
                GetDescendantElementById("Activity", xpdlAssociation.Target) != null ||
                GetDescendantElementById("Transition", xpdlAssociation.Source) != null ||
                GetDescendantElementById("Transition", xpdlAssociation.Target) != null)
                return true;
            XPDLPool pool = GetPool();
            if (pool != null)
            {
                if (xpdlAssociation.Source == pool.Id || xpdlAssociation.Target == pool.Id)
                    return true;
                if (pool.GetDescendantElementById("Lane", xpdlAssociation.Source) != null ||
                    pool.GetDescendantElementById("Lane", xpdlAssociation.Target) != null)
                    return true;
            }
            XPDLPackage xpdlPackage = XpdlDocument.XpdlPackage;
            // Message flows are looked up in the whole package, not just under this process, by
            // matching either association end against their Id.
            XmlNodeList messageFlows = xpdlPackage.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name("MessageFlow", "xpdl") +
                "[@Id='" + xpdlAssociation.Source + "' or @Id='" + xpdlAssociation.Target + "']",
                XpdlDocument.XpdlNamespaceManager);
            foreach (XPDLMessageFlow xpdlMessageFlow in messageFlows)
                if (ReferencesMessageFlow(xpdlMessageFlow))
                    return true;
            return false;
        }
        private bool ReferencesDataField(XPDLDataField xpdlDataField)
        {
            // Matches by substring on the text of descendants of this process, so a field with Id
            // Amount also counts when a condition mentions AmountTotal.
            if (DescendantInnerTextContains("Condition", xpdlDataField.Id))
                return true;
            if (DescendantInnerTextContains("Expression", xpdlDataField.Id))
                return true;
            if (DescendantInnerTextContains("ActualParameter", xpdlDataField.Id))
                return true;
            if (DescendantInnerTextContains("Target", xpdlDataField.Id))
                return true;
            if (DescendantInnerTextContains("Actual", xpdlDataField.Id))
                return true;
            if (DescendantInnerTextContains("DeadlineDuration", xpdlDataField.Id))
                return true;
            return false;
        }
        /// <summary>
        /// Queries only under this process element; contains(., ...) tests the node's full string
        /// value, including nested text.
        /// </summary>
        private bool DescendantInnerTextContains(string descendantXpdlElementName,
            string contains)
        {
            return (this.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name(descendantXpdlElementName, "xpdl") +
                "[contains(., '" + contains + "')]",
                XpdlDocument.XpdlNamespaceManager).Count > 0);
        }
        private bool ReferencesMessageFlow(XPDLMessageFlow xpdlMessageFlow)
        {
            // Either end being an activity inside this process or this process's pool makes the
            // message flow referenced; lanes are not checked here.
            if (GetDescendantElementById("Activity", xpdlMessageFlow.Source) != null ||
                GetDescendantElementById("Activity", xpdlMessageFlow.Target) != null)
                return true;
            XPDLPool pool = GetPool();
            if (pool != null)
                if (xpdlMessageFlow.Source == pool.Id || xpdlMessageFlow.Target == pool.Id)
                    return true;
            return false;
        }
        /// <summary>
        /// A participant is referenced through Message, MessageIn or MessageOut From/To, the pool's
        /// Participant attribute, a lane of the pool with that Id, or a Performer whose whole text
        /// equals the Id, an exact match unlike the data field test.
        /// </summary>
        private bool ReferencesParticipant(XPDLParticipant xpdlParticipant)
        {
            if (ReferencesParticipant("Message", xpdlParticipant.Id))
                return true;
            if (ReferencesParticipant("MessageIn", xpdlParticipant.Id))
                return true;
            if (ReferencesParticipant("MessageOut", xpdlParticipant.Id))
                return true;
            XPDLPool pool = GetPool();
            if (pool != null)
            {
                if (pool.GetAttribute("Participant") == xpdlParticipant.Id)
                    return true;
                if (pool.GetDescendantElementById("Lane", xpdlParticipant.Id) != null)
                    return true;
            }
            if (this.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name("Performer", "xpdl") +
                "[.='" + xpdlParticipant.Id + "']",
                XpdlDocument.XpdlNamespaceManager).Count > 0)
                return true;
            return false;
        }
        /// <summary>
        /// Overload that checks one message element name under this process for the participant Id
        /// in From or To.
        /// </summary>
        private bool ReferencesParticipant(string messageTypeName, string participantId)
        {
            return (this.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name(messageTypeName, "xpdl") +
                "[@From='" + participantId + "' or @To='" + participantId + "']",
                XpdlDocument.XpdlNamespaceManager).Count > 0);
        }
        private bool ReferencesPartnerLinkType(XPDLElement xpdlPartnerLinkType)
        {
            // Only PartnerLink elements under this process are searched.
            return (this.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name("PartnerLink", "xpdl") +
                "[@PartnerLinkTypeId='" + xpdlPartnerLinkType.Id + "']",
                XpdlDocument.XpdlNamespaceManager).Count > 0);
        }
        private bool ReferencesPool(XPDLPool xpdlPool)
        {
            // Compares the pool's Process attribute to this Id, the same link GetPool follows in
            // the other direction.
            return (xpdlPool.GetAttribute("Process") == Id);
        }
        private bool ReferencesTypeDeclaration(XPDLElement xpdlTypeDeclaration)
        {
            XPDLPackage xpdlPackage = XpdlDocument.XpdlPackage;
            // DeclaredType nodes with this Id are collected package-wide; one counts only when the
            // node two levels up is a data field that this process references.
            XmlNodeList dataFields = xpdlPackage.SelectNodes(
                "descendant::" +
                XmlNameUtil.Instance.Name("DeclaredType", "xpdl") +
                "[@Id='" + xpdlTypeDeclaration.Id + "']",
                XpdlDocument.XpdlNamespaceManager);
            foreach (XPDLElement node in dataFields)
                if (node.ParentNode.ParentNode is XPDLDataField && ReferencesDataField(
                    (XPDLDataField)node.ParentNode.ParentNode))
                    return true;
            return false;
        }

        // convertInto for new XPDLConverter
        public void ConvertInto(XPDLConverter converter)
        {
            // Registers a new pool with no source element before the overload fills it.
            BPMNPool pool = BPMNElementFactory.GetInstance().CreatePool();
            converter.UpdateConvertedBpmnObject(pool, null);
            ConvertInto(converter, pool);
        }
        public void ConvertInto(XPDLConverter converter, BPMNPool bpmnPool)
        {
            BPMNProcess process = bpmnPool.GetProcess();
            // Reuses the pool's process when present, so converting into an existing pool keeps
            // its process object.
            if (process == null)
            {
                process = BPMNElementFactory.GetInstance().CreateProcess();
                bpmnPool.SetProcess(process);
            }

            // The process is registered with this element as its source before attributes are
            // imported into it.
            converter.UpdateConvertedBpmnObject(process, this);
            ImportTo(process);
        }

        // Convert XPDL into BPMN
        public void ConvertFlowInto(
            XPDLConverter xpdlConverter,
            XPDLWorkflowProcess xpdlProcess)
        {
            // Convert info is built from the BPMN object the converter holds for xpdlProcess,
            // which must be a BPMNProcess, and its pool is the target. Process-level conversion
            // runs before any activity set, and each activity set then goes into the subprocess
            // the convert info maps to its Id.
            XPDLProcessConvertInfo convertInfo =
                new XPDLProcessConvertInfo(xpdlConverter, xpdlProcess,
                ((BPMNProcess)xpdlConverter.GetBPMNObject(
                xpdlProcess)).Pool);

            // 1. Convert PM attributes
            ConvertInto(convertInfo.BpmnPool, null, convertInfo);

            // 2. Creates BPMNSubProcesses from XPDLActivitySets
            foreach (XPDLActivitySet xpdlActivitySet in
                MakeOrGetActivitySets().GetActivitiySets())
                xpdlActivitySet.ConvertInto(convertInfo.BpmnPool,
                    convertInfo.GetSubProcess(xpdlActivitySet.Id), convertInfo);
        }

        // imports an XPDLWorkflowProcess
        public bool ImportTo(BPMNProcess bpmnProcess)
        {
            // The result reflects only this base import; the attribute copying below never changes
            // it.
            bool success = ImportBPMNObjectTo(bpmnProcess);

            // imports attributes
            if (HasAttribute("ProcessType"))
                bpmnProcess.GetAttributeByName("ProcessType").SetStringAttributeValue(
                    GetAttribute("ProcessType"));
            if (HasAttribute("Status"))
                bpmnProcess.GetAttributeByName("Status").SetStringAttributeValue(
                    GetAttribute("Status"));

            // AdHoc is always written, false when absent; ordering and completion condition are
            // copied only for ad-hoc processes, leaving the BPMN values as they were otherwise.
            bool isAdHoc = false;
            if (HasAttribute("AdHoc"))
                isAdHoc = GetBoolAttribute("AdHoc");
            bpmnProcess.GetAttributeByName("AdHoc")
                .SetBasicTypeAttributeValue(isAdHoc);
            if (isAdHoc)
            {
                bpmnProcess.GetAttributeByName("AdHocOrdering")
                    .SetStringAttributeValue(GetAttribute("AdHocOrdering"));
                SupportingTypeUtil.Instance.SetExpressionBody(
                    bpmnProcess.GetAttributeByName("AdHocCompletionCondition"),
                    GetAttribute("AdHocCompletionCondition"));
            }
            return success;
        }

    }
}
