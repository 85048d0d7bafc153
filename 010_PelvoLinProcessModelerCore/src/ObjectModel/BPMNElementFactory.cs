/*
 * Creates diagrams and BPMN elements and maps BPMN type names to those creators. Each diagram and
 * element passes through WithNewId, which calls CreateNewID on it. The factory is one shared
 * instance, made when the class is first used and reached through GetInstance. Values of
 * supporting and basic types are built directly and never get CreateNewID called.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>Makes diagrams, elements and attribute values, each element with a new id.</summary>
	public class BPMNElementFactory
	{
		/// <summary>
		/// The type initializer sets this once, and the private constructor below prevents any
		/// other instance.
		/// </summary>
		private static readonly BPMNElementFactory instance = new BPMNElementFactory();

		private BPMNElementFactory()
		{
		}

		public static BPMNElementFactory GetInstance()
		{
			return instance;
		}

		/// <summary>
		/// Being generic over T lets each Create method return its own class without a cast. The
		/// same object that comes in goes out, after CreateNewID.
		/// </summary>
		private static T WithNewId<T>(T bpmnObject) where T : BPMNObject
		{
			bpmnObject.CreateNewID();
			return bpmnObject;
		}

		public BPMNDiagram CreateDiagram(DiagramEdition edition)
		{
			// CreateNewID is called in addition to the session number (ID) that the diagram's
			// constructor takes.
			return WithNewId(new BPMNDiagram(edition));
		}

		public BPMNProcess CreateProcess() { return WithNewId(new BPMNProcess()); }
		public BPMNPool CreatePool() { return WithNewId(new BPMNPool()); }
		public BPMNLane CreateLane() { return WithNewId(new BPMNLane()); }
		public BPMNTask CreateTask() { return WithNewId(new BPMNTask()); }
		public BPMNStartEvent CreateStartEvent() { return WithNewId(new BPMNStartEvent()); }
		public BPMNIntermediateEvent CreateIntermediateEvent() { return WithNewId(new BPMNIntermediateEvent()); }
		public BPMNEndEvent CreateEndEvent() { return WithNewId(new BPMNEndEvent()); }
		public BPMNGateway CreateGateway() { return WithNewId(new BPMNGateway()); }
		public BPMNSequenceFlow CreateSequenceFlow() { return WithNewId(new BPMNSequenceFlow()); }
		public BPMNMessageFlow CreateMessageFlow() { return WithNewId(new BPMNMessageFlow()); }
		public BPMNAssociation CreateAssociation() { return WithNewId(new BPMNAssociation()); }
		public BPMNDataObject CreateDataObject() { return WithNewId(new BPMNDataObject()); }
		public BPMNTextAnnotation CreateTextAnnotation() { return WithNewId(new BPMNTextAnnotation()); }
		public BPMNGroup CreateGroup() { return WithNewId(new BPMNGroup()); }

		/// <summary>A sub-process (shown expanded).</summary>
		public BPMNSubProcess CreateSubProcess() { return WithNewId(new BPMNSubProcess()); }

		public BPMNSubProcess CreateExpandedSubProcess()
		{
			// No IsCollapsed is set, so the sub-process keeps whatever state its constructor gives
			// it.
			return CreateSubProcess();
		}

		public BPMNSubProcess CreateCollapsedSubProcess()
		{
			BPMNSubProcess subProcess = CreateSubProcess();
			subProcess.IsCollapsed = true;
			return subProcess;
		}

		/// <summary>An exclusive (data-based) gateway.</summary>
		public BPMNGateway CreateExclusiveGateway()
		{
			BPMNGateway gateway = CreateGateway();
			BPMNAttribute gatewayType = gateway.GetAttributeByName("GatewayType");
			// A gateway with no GatewayType attribute is returned unchanged instead of failing.
			if (gatewayType != null)
				gatewayType.SetStringAttributeValue(BPMNGateway.GATEWAY_TYPE_EXCL);
			return gateway;
		}

		/// <summary>An element of the BPMN type name; null for a name that is no element type.</summary>
		public BPMNElement CreateElementType(string typeName)
		{
			// Matching is exact and case-sensitive. "Sub-Process" and "SubProcess" both go to
			// CreateSubProcess, while "task" gives null. A null name also gives null, because a
			// switch on a null string goes to default.
			switch (typeName)
			{
				case "Process": return CreateProcess();
				case "Pool": return CreatePool();
				case "Lane": return CreateLane();
				case "Task": return CreateTask();
				case "Sub-Process":
				case "SubProcess": return CreateSubProcess();
				case "Collapsed-Sub-Process": return CreateCollapsedSubProcess();
				case "Expanded-Sub-Process": return CreateExpandedSubProcess();
				case "StartEvent": return CreateStartEvent();
				case "IntermediateEvent": return CreateIntermediateEvent();
				case "EndEvent": return CreateEndEvent();
				case "Gateway": return CreateGateway();
				case "SequenceFlow": return CreateSequenceFlow();
				case "MessageFlow": return CreateMessageFlow();
				case "Association": return CreateAssociation();
				case "DataObject": return CreateDataObject();
				case "TextAnnotation": return CreateTextAnnotation();
				case "Group": return CreateGroup();
				default: return null;
			}
		}

		/// <summary>A value of the supporting type (EventDetail, Gate and Property get their own classes).</summary>
		public BPMNSupportingType CreateSupporingType(string typeName)
		{
			// This never returns null. Any name other than the three listed, unknown ones
			// included, becomes a plain BPMNSupportingType carrying that name, and none of these
			// values gets a new id.
			switch (typeName)
			{
				case "EventDetail": return CreateEventDetail();
				case "Gate": return new BPMNGate();
				case "Property": return CreateProperty();
				default: return new BPMNSupportingType(typeName);
			}
		}

		public BPMNEventDetail CreateEventDetail()
		{
			return new BPMNEventDetail();
		}

		public BPMNProperty CreateProperty()
		{
			return new BPMNProperty();
		}

		public BPMNBasicType CreateBasicType(string typeName)
		{
			// The name is passed on without being checked against the basic types that the loader
			// reads.
			return new BPMNBasicType(typeName);
		}
	}
}
