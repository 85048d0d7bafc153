/*
 * Builds a BPEL process element from an analysed BPMN process, and converts one back into a BPMN
 * diagram. Update runs the export in a fixed order. It sets the target namespace and a new
 * internal WSDL document, replaces the single activity child, creates variables from Properties
 * attributes, and writes namespace and process attributes last. Hashtables keyed by BPMN external
 * id let activity converters register the BPEL activity, scope or receive made for a BPMN object
 * and look it up later. Another table maps message names to the variables created for them.
 * ConvertInto copies attributes into the diagram, converts handlers and the activity into its
 * invisible pool, then links compensation events to activities.
 */
using System;
using System.Collections;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.BasicActivity;
using PelvoLin.ProcessModeler.Interchange.BPEL.Core.GeneralActivity;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core {
	///<summary>Representaion of Bpel Process object and elements</summary>
	public class BPELProcess : BPELElement {

		#region VARIABLES
		/// <summary>
		/// Set by Update; CreateVariables, SetAttributes and the property getters read it, so they
		/// depend on Update having run first.
		/// </summary>
		private FAProcess faProcess;
		/// <summary>
		/// Written both as the targetNamespace attribute and as the tns prefix declaration.
		/// </summary>
		private string targetNamespace;
		private WSDLSuite wsdlSuite;
		/// <summary>
		/// Holds property messages plus the default message and port types; a new one is made on
		/// every Update, so definitions from an earlier call are dropped.
		/// </summary>
		private WSDLDocument internalWsdlDocument;
		/// <summary>
		/// Maps a message type name to its variable name, so repeated lookups reuse one variable
		/// instead of adding another.
		/// </summary>
		private Hashtable messageToVariableRegistry = new Hashtable();
		/// <summary>
		/// Keyed by BPMN external id; registering the same id again overwrites the earlier entry.
		/// </summary>
		private Hashtable bpmnFlowObject2bpelReceive = new Hashtable();
		private Hashtable bpmnActivity2bpelActivity = new Hashtable();
		private Hashtable bpmnSubProcess2bpelScope = new Hashtable();
		/// <summary>
		/// Becomes true once any default message or port type is created; Update never resets it.
		/// </summary>
		private bool usedDefaults;
		#endregion

		#region STATICS
		/// <summary>
		/// Fixed order of the non-activity process children; ChildNameOrder appends the activity
		/// names after these.
		/// </summary>
		static private string[] ProcessChildNameOrder =
			new string[]{
							"partnerLinks",
							"partners",
							"variables",
							"correlationSets",
							"faultHandlers",
							"compensationHandler",
							"eventHandlers"
			};

		/// <summary>
		/// Builds a new array on each get, so the single activity child sorts after all handler and
		/// declaration elements.
		/// </summary>
		protected override string[] ChildNameOrder {
			get {
				ArrayList temp=new ArrayList();
				temp.AddRange(ProcessChildNameOrder);
				temp.AddRange(BPELActivity.ActivityNames);
				return (string[])temp.ToArray(typeof(string));
			}
		}

		#endregion

		public BPELProcess(BPELDocument document, bool isLoading) : base("process", document, isLoading) {
		}

		/// <summary>
		/// Expects a non-null wsdlSuite, which is used to make the internal document's prefix and
		/// again in SetAttributes.
		/// </summary>
		public void Update(FAProcess faProcess, WSDLSuite wsdlSuite) {

			this.faProcess=faProcess;
			this.wsdlSuite=wsdlSuite;

			SystemDefinedAttribute tnsAttr=faProcess.GetTargetNamespace();
			if(tnsAttr!=null) {
				targetNamespace=(string)tnsAttr.Value;
			}
			else {
				targetNamespace=PelvoLin.ProcessModeler.Interchange.Constants.DEFAULT_TARGET_NAMESPACE;
			}

			// Must come before CreateVariables, which adds variables and messages under this
			// document's prefix.
			internalWsdlDocument=new WSDLDocument(wsdlSuite.CreatePrefixForBpel(), PelvoLin.ProcessModeler.Interchange.Constants.NAMESPACE_INTERNAL_WSDL);

			//first delete existing activity
			BPELActivity existingActivity=GetActivity();
			if(existingActivity!=null) {
				RemoveChild(existingActivity);
			}

			//now create new Activity
			if(faProcess.IsProcess()) {
				CreateVariables();
				//add activity (there can only be one real activity)
				BPELActivity activity=BPELActivity.CreateChildActivityOrEmpty(this, faProcess.GetChild());
				// The activity is passed by ref, so assignment handling can replace the instance
				// that was just added.
				ActivityFactory.Instance.AssignmentsHandling(ref activity, BpelDocument.GetDerivedGuid(BpelDocument.ProcessPmId), ((BPMNObject)faProcess.Process).GetAttributeByName("Assignments"), false, true, false, BpelDocument);
			}

			// Runs after the activity is built, so HasElements in SetAttributes sees any messages
			// or default port types already added to the internal document.
			SetAttributes(wsdlSuite);

		}

		public FAProcess FaProcess {
			get { return faProcess; }
		}

		public WSDLSuite WsdlSuite {
			get { return wsdlSuite; }
		}

		public WSDLDocument InternalWsdlDocument {
			get { return internalWsdlDocument; }
		}

		/// <summary>
		/// For a process exported as "Order", the process variable is "Order_ProcessData" and its
		/// message is "Order_ProcessDataMessage". Each BPMN activity in this process's pool gets
		/// "&lt;registry name&gt;_ActivityData".
		/// </summary>
		private void CreateVariables() {

			//from Properties attr
			CreateVariableFromProperty(((BPMNObject)faProcess.Process).GetAttributeByName("Properties"), ((FAObject)faProcess).ExportName(false) + "_ProcessData");

			//from BPMN activities
			foreach (BPMNElement element in ((BPMNObject)faProcess.Process).ElementModel.Elements) {
				// Keeps only activities whose pool belongs to this process, so elements of other
				// pools get no variables.
				if(element is BPMNFlowObject && ((BPMNFlowObject)element).GetPool()!=null && ((BPMNFlowObject)element).GetPool().GetProcess()==faProcess.Process && element is BPMNActivity) {
					CreateVariableFromProperty(((BPMNObject)element).GetAttributeByName("Properties"), ((FAObject)FaProcess).Registry.GetNameByExternalId(((BPMNObject)element).GetExternalId(), false) + "_ActivityData");
				}
			}
		}

		/// <summary>
		/// If Prefix returns "ns1" and LocalName returns "Order", the result is
		/// "ns1Order_MessageData". If a variable with that name already exists, the name is
		/// returned but not put into the registry. Null input returns null.
		/// </summary>
		private string CreateVariableFromMessageName(string messageTypeName) {
			string result=null;
			if(messageTypeName!=null) {
				result=XmlNameUtil.Instance.Prefix(messageTypeName) + XmlNameUtil.Instance.LocalName(messageTypeName) + "_MessageData";
				if(!MakeOrGetVariables().ContainsVariable(result)) {
					MakeOrGetVariables().AddVariable(new BPELVariable(result, messageTypeName, null, null, BpelDocument));
					messageToVariableRegistry[messageTypeName]=result;
				}
			}
			return result;
		}

		/// <summary>
		/// Creates nothing when the attribute is missing or has no values.
		/// </summary>
		private void CreateVariableFromProperty(BPMNAttribute propertiesAttr, string variableName) {

			if(propertiesAttr!=null && propertiesAttr.GetAttributeValuesCollection().Count>0) {

				string suggestedName=variableName + "Message";

				//create props variable
				MakeOrGetVariables().AddVariable(new BPELVariable(variableName, XmlNameUtil.Instance.Name(suggestedName, internalWsdlDocument.PrefixForBpel), null, null, BpelDocument));

				//create props message
				WSDLMessage wsdlMessage=new WSDLMessage(internalWsdlDocument, suggestedName);

				// Only supporting-type values with a non-empty Name and Type become parts; others
				// are skipped, so the message can end up with no parts.
				foreach(IBPMNAttributeValue value in propertiesAttr.GetAttributeValuesCollection()) {
					if(value is BPMNSupportingType) {
						string name=((BPMNSupportingType)value).GetAttributeByName("Name").GetStringAttributeValue();
						string type=((BPMNSupportingType)value).GetAttributeByName("Type").GetStringAttributeValue();
						if(name!=null && name.Length>0 && type!=null && type.Length>0) {
							wsdlMessage.AppendChild(new WSDLPart(internalWsdlDocument, name, type));
						}
					}
				}

				internalWsdlDocument.Definitions.AddMessage(wsdlMessage);

			}
		}

		/// <summary>
		/// Returns null when the suite has no fault with that name.
		/// </summary>
		public string GetVariableNameOfFaultName(string faultName) {
			string result=null;
			WSDLFault fault=WsdlSuite.GetFault(faultName);
			if(fault!=null) {
				result=GetVariableNameOfMessageName(fault.GetAttrMessageWithBpelPrefix());
				if(result==null) {
					result=CreateVariableFromMessageName(fault.GetAttrMessageWithBpelPrefix());
				}
			}
			return result;
		}

		/// <summary>
		/// A null or empty name is treated as "DefaultMessage". An unregistered name gets a new
		/// variable rather than null.
		/// </summary>
		public string GetVariableNameOfMessageName(string messageName) {
			if(messageName==null || messageName.Length==0) {
				messageName="DefaultMessage";
			}
			if(messageToVariableRegistry.Contains(messageName)) {
				return (string)messageToVariableRegistry[messageName];
			}
			else {
				return CreateVariableFromMessageName(messageName);
			}
		}

		/// <summary>
		/// Calls where either argument is null are ignored.
		/// </summary>
		public void RegisterActivity(BPMNActivity bpmnActivity, BPELActivity bpelActivity) {
			if(bpmnActivity!=null && bpelActivity!=null) {
				bpmnActivity2bpelActivity[bpmnActivity.GetExternalId()]=bpelActivity;
			}
		}

		/// <summary>
		/// Returns null for a null activity or one that was never registered.
		/// </summary>
		public BPELActivity GetActivity(BPMNActivity bpmnActivity) {
			if(bpmnActivity!=null && bpmnActivity2bpelActivity.Contains(bpmnActivity.GetExternalId())) {
				return (BPELActivity)(bpmnActivity2bpelActivity[bpmnActivity.GetExternalId()]);
			}
			return null;
		}

		/// <summary>
		/// Same rules as RegisterActivity, but for sub-processes and their scopes.
		/// </summary>
		public void RegisterScope(BPMNSubProcess bpmnSubProcess, BPELScope bpelScope) {
			if(bpmnSubProcess!=null && bpelScope!=null) {
				bpmnSubProcess2bpelScope[bpmnSubProcess.GetExternalId()]=bpelScope;
			}
		}

		public BPELScope GetScope(BPMNSubProcess bpmnSubProcess) {
			if(bpmnSubProcess!=null && bpmnSubProcess2bpelScope.Contains(bpmnSubProcess.GetExternalId())) {
				return (BPELScope)(bpmnSubProcess2bpelScope[bpmnSubProcess.GetExternalId()]);
			}
			return null;
		}

		/// <summary>
		/// Same rules as RegisterActivity, keyed by the flow object's external id.
		/// </summary>
		public void RegisterReceive(BPMNFlowObject bpmnFlowObject, BPELReceive bpelReceiveActivity) {
			if(bpmnFlowObject!=null && bpelReceiveActivity!=null) {
				bpmnFlowObject2bpelReceive[bpmnFlowObject.GetExternalId()]=bpelReceiveActivity;
			}
		}

		/// <summary>
		/// An empty Interface falls back to the default one-way port type. The Operation is
		/// replaced by the name of the WSDL operation when the port type and operation can be
		/// found. An empty result falls back to "DefaultOneWay".
		/// </summary>
		public BPELReceive GetMatchingReceive(BPMNAttribute webService) {
			if(webService!=null && webService.GetAttributeValue() is BPMNSupportingType) {
				BPMNSupportingType webServiceTask=(BPMNSupportingType)(webService.GetAttributeValue());
				string wsPortTypeAttr=webServiceTask.GetAttributeByName("Interface").GetStringAttributeValue();
				if(wsPortTypeAttr.Length==0) {
					wsPortTypeAttr=GetDefaultPortTypeName(WSDLOperation.OperationType.OneWay);
				}
				string wsOperation=webServiceTask.GetAttributeByName("Operation").GetStringAttributeValue();
				string wsOperationAttr=wsOperation;
				//try to get the operation attr
				if(WsdlSuite!=null) {
					WSDLPortType wsPortType=WsdlSuite.GetPortType(wsPortTypeAttr);
					if(wsPortType!=null) {
						WSDLOperation wsOp=wsPortType.GetOperationByName(wsOperation);
						if(wsOp!=null) {
							wsOperationAttr=wsOp.GetAttrName();
						}
					}
				}
				//default value?
				if(wsOperationAttr.Length==0) {
					wsOperationAttr=GetDefaultOperationName(WSDLOperation.OperationType.OneWay);
				}

				// Returns the first receive whose port type and operation both match; Hashtable
				// value order is unspecified, so with several matches which one is returned is not
				// defined.
				foreach(BPELReceive receive in bpmnFlowObject2bpelReceive.Values) {
					if(receive.PortTypeAttr.Equals(wsPortTypeAttr) && receive.OperationAttr.Equals(wsOperationAttr)) {
						return receive;
					}
				}
			}
			return null;
		}

		private void SetAttributes(WSDLSuite wsdlSuite) {
			SetAttribute("targetNamespace", targetNamespace);
			SetAttribute("xmlns", "http://schemas.xmlsoap.org/ws/2003/03/business-process/");
			SetAttribute("xmlns:xsd", "http://www.w3.org/2001/XMLSchema");
			SetAttribute("xmlns:bpws", "http://schemas.xmlsoap.org/ws/2003/03/business-process/");
			SetAttribute("xmlns:pm", BPELConstants.NAMESPACE_PROCESS_MODELER);
			SetAttribute("xmlns:tns", targetNamespace);

			// Only loaded WSDL documents get a namespace declaration on the process.
			foreach(WSDLDocument wsdlDoc in wsdlSuite.WsdlDocuments) {
				if(wsdlDoc.Loaded) {
					SetAttribute("xmlns" + ':' + wsdlDoc.PrefixForBpel, wsdlDoc.Definitions.TargetNameSpace);
				}
			}
			if(InternalWsdlDocument.HasElements()) {
				SetAttribute("xmlns" + ':' + internalWsdlDocument.PrefixForBpel, internalWsdlDocument.Definitions.TargetNameSpace);
			}

			// When the internal document has content, it declares and imports every suite
			// document, loaded or not. Each import is prepended, so the last document in the loop
			// ends up first.
			if(InternalWsdlDocument.HasElements()) {
				foreach(WSDLDocument wsdlDoc in wsdlSuite.WsdlDocuments) {
					internalWsdlDocument.Definitions.SetAttribute("xmlns" + ':' + wsdlDoc.PrefixForBpel, wsdlDoc.Definitions.TargetNameSpace);
					XmlElement importElement=internalWsdlDocument.CreateElement("import");
					importElement.SetAttribute("namespace", wsdlDoc.Definitions.TargetNameSpace);
					importElement.SetAttribute("location", wsdlDoc.Location.Location);
					internalWsdlDocument.Definitions.PrependChild(importElement);
				}
			}
			// Name and id come from the analysed process's export name and external id.
			SetNameAndId(faProcess.ExportName(false), faProcess.ExternalId);

			// An empty or null query language leaves the attribute unset.
			string queryLanguage=faProcess.Diagram.GetAttributeByName("QueryLanguage").GetStringAttributeValue();
			if(queryLanguage!=null && queryLanguage.Length>0) {
				SetAttribute("queryLanguage", queryLanguage);
			}

			// Any ProcessType other than "Private" or "Abstract" leaves abstractProcess unwritten.
			if(faProcess.IsProcess()) {
				string processType=faProcess.Process.GetAttributeByName("ProcessType").GetStringAttributeValue();
				if(processType=="Private") {
					SetBoolAttribute("abstractProcess", false);
				}
				else if(processType=="Abstract") {
					SetBoolAttribute("abstractProcess", true);
				}
			}
		}

		/// <summary>
		/// Adds "DefaultMessage" to the internal definitions and returns its name qualified with
		/// the internal prefix.
		/// </summary>
		public string CreateDefaultMessage() {
			usedDefaults=true;
			return internalWsdlDocument.Definitions.CreateMessage("DefaultMessage").GetAttrNameWithBpelPrefix();
		}

		/// <summary>
		/// The one-way port's operation has only an input, while request-response uses
		/// DefaultMessage for both input and output; the message itself is created by
		/// CreateDefaultMessage below.
		/// </summary>
		public string CreateDefaultPortType(WSDLOperation.OperationType operationType) {
			usedDefaults=true;
			WSDLPortType portType;
			if(operationType==WSDLOperation.OperationType.OneWay) {
				portType=internalWsdlDocument.Definitions.CreatePortType("DefaultOneWayPort");
				portType.AddOperation(new WSDLOperation(internalWsdlDocument, "DefaultOneWay", XmlNameUtil.Instance.Name("DefaultMessage", "tns"), null));
			}
			else {
				portType=internalWsdlDocument.Definitions.CreatePortType("DefaultRequestResponsePort");
				portType.AddOperation(new WSDLOperation(internalWsdlDocument, "DefaultRequestResponse", XmlNameUtil.Instance.Name("DefaultMessage", "tns"), XmlNameUtil.Instance.Name("DefaultMessage", "tns")));
			}
			CreateDefaultMessage();
			return portType.GetAttrNameWithBpelPrefix();
		}

		/// <summary>
		/// Returns the qualified names of the ports CreateDefaultPortType makes, or null for any
		/// other operation type; it does not create them.
		/// </summary>
		public string GetDefaultPortTypeName(WSDLOperation.OperationType operationType) {
			if(operationType==WSDLOperation.OperationType.RequestResponse) {
				return XmlNameUtil.Instance.Name("DefaultRequestResponsePort", internalWsdlDocument.PrefixForBpel);
			}
			if(operationType==WSDLOperation.OperationType.OneWay) {
				return XmlNameUtil.Instance.Name("DefaultOneWayPort", internalWsdlDocument.PrefixForBpel);
			}
			return null;
		}

		/// <summary>
		/// Operation names match those created by CreateDefaultPortType; other types give null.
		/// </summary>
		public string GetDefaultOperationName(WSDLOperation.OperationType operationType) {
			if(operationType==WSDLOperation.OperationType.RequestResponse) {
				return "DefaultRequestResponse";
			}
			if(operationType==WSDLOperation.OperationType.OneWay) {
				return "DefaultOneWay";
			}
			return null;
		}

		public bool UsedDefaults {
			get { return usedDefaults; }
		}

		/// <summary>
		/// Each MakeOrGet accessor returns the named child cast to its BPEL type.
		/// </summary>
		public BPELPartnerLinks MakeOrGetPartnerLinks() {
			return (BPELPartnerLinks)MakeOrGet("partnerLinks");
		}

		public BPELVariables MakeOrGetVariables() {
			return (BPELVariables)MakeOrGet("variables");
		}

		public BPELFaultHandlers MakeOrGetFaultHandlers() {
			return (BPELFaultHandlers)MakeOrGet("faultHandlers");
		}

		public BPELEventHandlers MakeOrGetEventHandlers() {
			return (BPELEventHandlers)MakeOrGet("eventHandlers");
		}

		public BPELCompensationHandler MakeOrGetCompensationHandler() {
			return (BPELCompensationHandler)MakeOrGet("compensationHandler");
		}

		/// <summary>
		/// Checks for the variables child without creating it, unlike MakeOrGetVariables.
		/// </summary>
		public bool HasVariables() {
			return HasChildElement("variables");
		}

		/// <summary>
		/// Attributes are converted first, because the handlers and the activity are converted into
		/// the invisible pool that ConvertAttributes has named and configured.
		/// </summary>
		public void ConvertInto(BPMNDiagram bpmnDiagram, bool xorMarkerVisible) {
			ConvertAttributes(bpmnDiagram);

			if(HasChildElement("faultHandlers")) {
				MakeOrGetFaultHandlers().ConvertInto(bpmnDiagram.GetInvisiblePool(), null, null);
			}

			if(HasChildElement("eventHandlers")) {
				MakeOrGetEventHandlers().ConvertInto(bpmnDiagram.GetInvisiblePool(), null, null);
			}

			BPELActivity activity=GetActivity();
			if(activity!=null) {
				BPMNSubProcess subProcess=null;
				// A compensation handler becomes a new sub-process, which is passed to the
				// activity conversion.
				if(HasChildElement("compensationHandler")) {
					subProcess=BPMNElementFactory.GetInstance().CreateSubProcess();
					BPELUtil.Instance.UpdateConvertedBpmnElement(bpmnDiagram.GetInvisiblePool(), null, subProcess);
					MakeOrGetCompensationHandler().ConvertInto(bpmnDiagram.GetInvisiblePool(), null, subProcess);
				}

				BPMNFlowObject firstShape;
				BPMNSequenceFlow firstFlow;
				activity.ConvertInto(bpmnDiagram.GetInvisiblePool(), subProcess, out firstShape, out firstFlow);

				if(xorMarkerVisible) {
					ImplementationUtil.Instance.SetXORMarkerVisibility(bpmnDiagram);
				}

				// Runs last because it looks up BPMN elements by name that the activity conversion
				// created.
				UpdateCompensationActivities(bpmnDiagram);
			}

		}

		/// <summary>
		/// Copies the process name to the diagram, its invisible pool and that pool's process.
		/// </summary>
		private void ConvertAttributes(BPMNDiagram bpmnDiagram) {
			bpmnDiagram.GetAttributeByName("Name").SetStringAttributeValue(NameAttr);
			if(HasAttribute("queryLanguage")) {
				bpmnDiagram.GetAttributeByName("QueryLanguage").SetStringAttributeValue(GetAttribute("queryLanguage"));
			}
			bpmnDiagram.GetInvisiblePool().GetAttributeByName("Name").SetStringAttributeValue(NameAttr);
			if(HasAttribute("targetNamespace")) {
				SystemDefinedAttribute tnsAttr=SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.TargetNamespace, bpmnDiagram.GetInvisiblePool());
				tnsAttr.Value=GetAttribute("targetNamespace");
			}
			bpmnDiagram.GetInvisiblePool().GetProcess().GetAttributeByName("Name").SetStringAttributeValue(NameAttr);
			// A missing or false abstractProcess attribute gives "Private"; only true gives
			// "Abstract".
			string processType="Private";
			if(HasAttribute("abstractProcess") && GetBoolAttribute("abstractProcess")) {
				processType="Abstract";
			}
			bpmnDiagram.GetInvisiblePool().GetProcess().GetAttributeByName("ProcessType").SetStringAttributeValue(processType);

			SetAttribute("xmlns:pm", BPELConstants.NAMESPACE_PROCESS_MODELER);
			// Sets PmId to the BPMN process's external id so the process can later be matched to
			// that process.
			PmId=bpmnDiagram.GetInvisiblePool().GetProcess().GetExternalId();
		}

		/// <summary>
		/// Handles compensation intermediate events with no target and compensation end events. For
		/// each one, it reads the scope attribute of the BPEL element with the same id and links
		/// the event to the BPMN activity of that name.
		/// </summary>
		private void UpdateCompensationActivities(BPMNDiagram bpmnDiagram) {
			BPELElement bpelElement;
			string scopeName;
			BPMNElement bpmnElement;
			foreach(BPMNElement element in bpmnDiagram.ElementModel.Elements) {
				if((element is BPMNIntermediateEvent && ((BPMNEvent)(BPMNIntermediateEvent)element).IsEventTypeCompensation && !((BPMNIntermediateEvent)element).HasTarget()) || (element is BPMNEndEvent && ((BPMNEvent)(BPMNEndEvent)element).IsEventTypeCompensation)) {
					bpelElement=BpelDocument.GetElementByPmId(element.GetExternalId());
					if(bpelElement.HasAttribute("scope")) {
						scopeName=bpelElement.GetAttribute("scope");
						// Events with an empty scope, or whose scope names something other than an
						// activity, stay unlinked.
						if(scopeName!=null && scopeName.Length > 0) {
							bpmnElement=bpmnDiagram.ElementModel.GetElementByName(scopeName);
							if(bpmnElement is BPMNActivity && element is BPMNIntermediateEvent) {
								((BPMNIntermediateEvent)element).SetActivity(bpmnElement);
							}
							else if(bpmnElement is BPMNActivity && element is BPMNEndEvent) {
								((BPMNEndEvent)element).SetActivity(bpmnElement);
							}
						}
					}
				}
			}
		}

	}
}
