/*
 * Writes a BPMN pool's process, or an embedded sub-process, into an XPDL WorkflowProcess element,
 * and reads it back into BPMN. Each Update resets the document's name registry, then fills header,
 * participants, activity sets, workflow and extended attributes in that order. When CarnotSupport
 * is on, participants and activity sets are skipped and Carnot extension data is written last. The
 * Reference checks run XPath queries over all descendants and stop at the first hit. ConvertInto
 * asks the converter for the per-process state and converts the main flow into the pool, then each
 * activity set into its registered sub-process.
 */
#region

using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

#endregion

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// Summary description for XPDLWorkflowProcess.
	/// </summary>
	public class XPDLWorkflowProcess : XPDLWorkflowElement
	{
		public XPDLWorkflowProcess(XPDLDocument document, bool isLoading)
			: base("WorkflowProcess", document, isLoading)
		{
		}

		/// <summary>
		/// Returns the static list at the end of the class; every instance shares the same child
		/// element order.
		/// </summary>
		protected override string[] ChildNameOrder
		{
			get { return WorkflowProcessChildNameOrder; }
		}

		#region Update

		public void Update(BPMNPool bpmnPool)
		{
			// The registry is reset before any name is set, so name registration while writing
			// this process starts from a reset state.
			XpdlDocument.ResetNameRegistry();
			BPMNProcess bpmnProcess = bpmnPool.GetProcess();
			SetIdAndName(bpmnProcess);
			SetAttribute("AccessLevel", "PUBLIC");

			// The name given by SetIdAndName is replaced with one taken from the pool when the
			// process itself has no name.
			if (bpmnProcess.IsUnnamed())
			{
				SetName(bpmnPool);
			}

			MakeOrGetProcessHeader().Update(bpmnProcess);
			// Participants and activity sets are written only without Carnot support; the two
			// blocks test the same flag separately.
			if (!XpdlDocument.CarnotSupport)
			{
				MakeOrGetParticipants().Update(bpmnProcess);
			}

			if (!XpdlDocument.CarnotSupport)
			{
				ArrayList embeddedSubProcesses = new ArrayList();
				// The helper fills the list through the ref argument; an ActivitySets element is
				// requested only when at least one embedded sub-process was found.
				XPDLWorkflowProcesses.GetEmbeddedSubProcesses(bpmnProcess, ref embeddedSubProcesses);
				if (embeddedSubProcesses.Count > 0)
				{
					MakeOrGetActivitySets().Update(embeddedSubProcesses);
				}
			}

			// The workflow body is written after the header, participants and activity sets, and
			// before the extended attributes.
			UpdateWorkflow(bpmnProcess);

			MakeOrGetExtendedAttributes().CreatePmAttributes(bpmnProcess, XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA,
			                                                 XpdlDocument.ExtAttrUDA);

			if (XpdlDocument.CarnotSupport)
			{
				// Carnot process data is written last and receives this element, so it runs after
				// the workflow and extended attributes are in place.
				MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotWorkflowProcess().Update(bpmnProcess, this);
			}
		}

		/// <summary>
		/// Unlike the pool overload, this one marks access PRIVATE, writes no participants or
		/// activity sets, has no unnamed-process fallback, and in Carnot mode only updates the
		/// diagrams.
		/// </summary>
		public void Update(BPMNSubProcess bpmnSubProcess)
		{
			XpdlDocument.ResetNameRegistry();
			SetIdAndName(bpmnSubProcess);
			SetAttribute("AccessLevel", "PRIVATE");

			MakeOrGetProcessHeader().Update(bpmnSubProcess);
			UpdateWorkflow(bpmnSubProcess);

			MakeOrGetExtendedAttributes().CreatePmAttributes(bpmnSubProcess, XpdlDocument.ExtAttrBPMN, XpdlDocument.ExtAttrSDA,
			                                                 XpdlDocument.ExtAttrUDA);

			if (XpdlDocument.CarnotSupport)
			{
				MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotWorkflowProcess().UpdateDiagrams(this);
			}
		}

		#endregion

		#region Element makers

		private XPDLProcessHeader MakeOrGetProcessHeader()
		{
			// The base MakeOrGet looks up or creates the child by element name; the cast relies on
			// it returning the matching wrapper type.
			return (XPDLProcessHeader) MakeOrGet("ProcessHeader");
		}

		public XPDLActivitySets MakeOrGetActivitySets()
		{
			return (XPDLActivitySets) MakeOrGet("ActivitySets");
		}

		private XPDLParticipants MakeOrGetParticipants()
		{
			return (XPDLParticipants) MakeOrGet("Participants");
		}

		/// <summary>
		/// Reaches the Carnot process element through the ExtendedAttributes child, so that child
		/// is requested or created first.
		/// </summary>
		public CarnotWorkflowProcess MakeOrGetCarnotWorkflowProcess()
		{
			return MakeOrGetExtendedAttributes().CarnotExt.MakeOrGetCarnotWorkflowProcess();
		}

		#endregion

		#region References

		/// <summary>
		/// Dispatches on the exact element name; any other name returns false. A null elementName
		/// throws, because Equals is called on it.
		/// </summary>
		public bool ReferencesElement(string elementName, string elementId)
		{
			if (elementName.Equals("Participant"))
			{
				return ReferencesParticipant(elementId);
			}
			else if (elementName.Equals("Application"))
			{
				return ReferencesApplication(elementId);
			}
			else if (elementName.Equals("DataField"))
			{
				return ReferencesDataField(elementId);
			}

			return false;
		}

		/// <summary>
		/// The tests run in order and return on the first match: Performer text equal to the id;
		/// Carnot Attribute elements named engine participant, target or receiver whose Value
		/// equals the id; a Carnot Member with that Id; a Carnot Symbol whose ModelElement is the
		/// id. For example, "P1" builds a query of the form descendant::&lt;Performer
		/// name&gt;[.='P1'], with the qualified name supplied by XmlNameUtil.
		/// </summary>
		private bool ReferencesParticipant(string participantId)
		{
			// XPDLWorkflowProcess referencing participants
			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Performer", "xpdl") + "[.='" + participantId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:participant' and @Value='" +
				participantId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:target' and @Value='" +
				participantId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:receiver' and @Value='" +
				participantId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Member", "carnot") + "[@Id='" + participantId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@ModelElement='" + participantId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// An application counts as referenced when a Tool has that Id and Type APPLICATION, or a
		/// Carnot Symbol points at it.
		/// </summary>
		private bool ReferencesApplication(string applicationId)
		{
			// XPDLWorkflowProcess referencing applications
			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Tool", "xpdl") + "[@Id='" + applicationId + "' and @Type='APPLICATION']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@ModelElement='" + applicationId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The Condition and ActualParameter tests match on text fragments, not whole values. With
		/// id "Amt", a CONDITION containing "Amt &gt; 5" matches, and so does one containing
		/// "AmtTotal &gt; 5". An ActualParameter "Amt.value" matches through starts-with. The
		/// remaining Carnot tests compare whole attribute values.
		/// </summary>
		private bool ReferencesDataField(string dataFieldId)
		{
			// XPDLWorkflowProcess referencing data fields
			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Condition", "xpdl") + "[@Type='CONDITION' and contains(., '" + dataFieldId +
				"')]",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("ActualParameter", "xpdl") + "[starts-with(., '" + dataFieldId + "')]",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			// Carnot activities match when their LoopCondition attribute contains the id anywhere
			// in its text.
			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Activity", "carnot") + "[contains(@LoopCondition, '" + dataFieldId + "')]",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:dataId' and @Value='" +
				dataFieldId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:data' and @Value='" +
				dataFieldId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") + "[@Name='carnot:engine:mailBodyData' and @Value='" +
				dataFieldId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("Attribute", "carnot") +
				"[@Name='carnot:engine:excludedPerformerData' and @Value='" + dataFieldId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			// DataFlow and DataRef elements match on their own Id attribute being equal to the
			// data field id.
			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("DataFlow", "carnot") + "[@Id='" + dataFieldId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("DataRef", "carnot") + "[@Id='" + dataFieldId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes(
				"descendant::" + XmlNameUtil.Instance.Name("ConditionalPerformer", "carnot") + "[@DataId='" + dataFieldId + "']",
				XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}

			if (SelectNodes("descendant::" + XmlNameUtil.Instance.Name("Symbol", "carnot") + "[@ModelElement='" + dataFieldId + "']",
			                XpdlDocument.XpdlNamespaceManager).Count > 0)
			{
				return true;
			}
			return false;
		}

		#endregion

		public void ConvertInto(XPDLConverter converter)
		{
			// The converter returns null when it holds no state for this process, and nothing is
			// converted.
			XPDLProcessConvertInfo xpdlProcessConvertInfo = converter.GetProcessConvertInfo(this);
			if (xpdlProcessConvertInfo != null)
			{
				// The main flow is converted with no containing sub-process, so its activities
				// land directly in the pool.
				ConvertInto(xpdlProcessConvertInfo.BpmnPool, null, xpdlProcessConvertInfo);

				foreach (XPDLActivitySet xpdlActivitySet in MakeOrGetActivitySets().GetActivitiySets())
				{
					// Each activity set goes into the sub-process registered under its id; an
					// unregistered id yields null here.
					xpdlActivitySet.ConvertInto(
						xpdlProcessConvertInfo.BpmnPool, xpdlProcessConvertInfo.GetSubProcess(xpdlActivitySet.Id), xpdlProcessConvertInfo);
				}
			}
		}

		#region Static

		/// <summary>
		/// The order of child element names used for this element.
		/// </summary>
		private static string[] WorkflowProcessChildNameOrder =
			new string[]
				{
				"ProcessHeader",
				"RedefinableHeader",
				"FormalParameters",
				"DataTypes",
				"DataFields",
				"Participants",
				"Applications",
				"ActivitySets",
				"Activities",
				"Transitions",
				"ExtendedAttributes"
				};

		#endregion
	}
}
