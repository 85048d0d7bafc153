using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// Checks that several validators share.
	/// </summary>
	public class ValidationUtil
	{
		private ValidationUtil()
		{
		}

		/// <summary>
		/// The elements grouped by name: name -> ArrayList of the elements with that name.
		/// Without caseSensitive, names that differ only in case count as equal (they become
		/// the same file name on export).
		/// </summary>
		public static Hashtable GetDuplicateNamesOfElements(ICollection elements, bool caseSensitive)
		{
			Hashtable groups = new Hashtable();
			foreach (BPMNObject element in elements)
			{
				string name = element.GetName() ?? string.Empty;
				AddToGroup(groups, caseSensitive ? name : name.ToLower(), element);
			}
			return groups;
		}

		/// <summary>
		/// The elements grouped by external id: id -> ArrayList of the elements with that id.
		/// </summary>
		public static Hashtable GetDuplicateExternalIdsOfElements(ICollection elements)
		{
			Hashtable groups = new Hashtable();
			foreach (object element in elements)
			{
				if (element is BPMNObject && ((BPMNObject)element).GetExternalId() != null)
				{
					AddToGroup(groups, ((BPMNObject)element).GetExternalId(), element);
				}
			}
			return groups;
		}

		private static void AddToGroup(Hashtable groups, string key, object element)
		{
			ArrayList group = (ArrayList)groups[key];
			if (group == null)
			{
				group = new ArrayList();
				groups[key] = group;
			}
			group.Add(element);
		}

		/// <summary>
		/// True when two properties (the "Properties" attribute) of the object have the same name.
		/// </summary>
		public static bool HasDuplicatePropertyNames(BPMNObject bpmnObject)
		{
			BPMNAttribute properties = bpmnObject.GetAttributeByName("Properties");
			if (properties == null)
			{
				return false;
			}
			Hashtable names = new Hashtable();
			foreach (object property in properties.GetAttributeValuesCollection())
			{
				if (property is BPMNSupportingType)
				{
					BPMNAttribute nameAttribute = ((BPMNSupportingType)property).GetAttributeByName("Name");
					string name = nameAttribute == null ? null : nameAttribute.GetStringAttributeValue();
					if (name != null && name.Length > 0)
					{
						if (names.ContainsKey(name))
						{
							return true;
						}
						names[name] = property;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// True when a sequence flow into the flow object comes from an event-based exclusive
		/// gateway.
		/// </summary>
		public static bool HasIncomingFlowWithEventXOR(BPMNFlowObject flowObject)
		{
			foreach (BPMNSequenceFlow sequenceFlow in flowObject.GetIncomingSequenceFlows())
			{
				if (sequenceFlow.GetSource() is BPMNGateway && ((BPMNGateway)sequenceFlow.GetSource()).IsXOREventGateway())
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True when the joining gateway closes a branch that a parallel split opens (a parallel
		/// gateway, or an activity whose outgoing sequence flows have no conditions).
		/// </summary>
		public static bool HasSynchronizingANDSplit(BPMNGateway join, FARegistry registry)
		{
			return HasMatchingSplit(join, registry, GatewayKind.AND);
		}

		/// <summary>
		/// True when the joining gateway closes a branch that an inclusive split opens (an
		/// inclusive gateway, or an activity with conditional outgoing sequence flows).
		/// </summary>
		public static bool HasSynchronizingORSplit(BPMNGateway join, FARegistry registry)
		{
			return HasMatchingSplit(join, registry, GatewayKind.OR);
		}

		/// <summary>
		/// Every parallel join (and, with includeOR, inclusive join) of the process must close a
		/// branch that a split of its kind opens (joinCode), and every such split must be closed
		/// by a join of its kind or end the flow in all its branches (forkCode). Needs the
		/// registry of a structure analysis of the process.
		/// </summary>
		public static void ValidateSynchronizedJoinGateways(IBPMNGraphicalElementsCollection process, FARegistry registry,
			TViolationCode joinCode, TViolationCode forkCode, bool includeOR)
		{
			ValidateBlocks(process, registry, joinCode, forkCode, GatewayKind.AND);
			if (includeOR)
			{
				ValidateBlocks(process, registry, joinCode, forkCode, GatewayKind.OR);
			}
		}

		/// <summary>
		/// Every merging data-based exclusive gateway of the process must close a branch that an
		/// exclusive split opens (mergeCode), and every such split must be closed by an exclusive
		/// merge or end the flow in all its branches (splitCode).
		/// </summary>
		public static void ValidateSynchronizedMergeGateways(IBPMNGraphicalElementsCollection process, FARegistry registry,
			TViolationCode mergeCode, TViolationCode splitCode)
		{
			ValidateBlocks(process, registry, mergeCode, splitCode, GatewayKind.XOR);
		}

		private enum GatewayKind { AND, OR, XOR, Other }

		private static GatewayKind KindOf(BPMNFlowObject flowObject)
		{
			if (flowObject is BPMNGateway)
			{
				BPMNGateway gateway = (BPMNGateway)flowObject;
				if (gateway.IsANDGateway()) return GatewayKind.AND;
				if (gateway.IsORGateway()) return GatewayKind.OR;
				if (gateway.IsXORDataGateway()) return GatewayKind.XOR;
				return GatewayKind.Other;
			}
			if (flowObject is BPMNActivity)
			{
				foreach (BPMNSequenceFlow sequenceFlow in flowObject.GetOutgoingSequenceFlows())
				{
					if (!sequenceFlow.IsConditionTypeNone())
					{
						return GatewayKind.OR;
					}
				}
				return GatewayKind.AND;
			}
			return GatewayKind.Other;
		}

		private static bool HasMatchingSplit(BPMNFlowObject join, FARegistry registry, GatewayKind kind)
		{
			if (registry == null)
			{
				return false;
			}
			foreach (FABranch branch in registry.GetMergingBranches(join))
			{
				if (branch.GetStartSplitBPMNFlowObject() != null && KindOf(branch.GetStartSplitBPMNFlowObject()) == kind)
				{
					return true;
				}
			}
			return false;
		}

		private static void ValidateBlocks(IBPMNGraphicalElementsCollection process, FARegistry registry,
			TViolationCode joinCode, TViolationCode forkCode, GatewayKind kind)
		{
			foreach (object element in process.GetGraphicalElements())
			{
				if (element is BPMNSubProcess)
				{
					ValidateBlocks((BPMNSubProcess)element, registry, joinCode, forkCode, kind);
				}
				if (!(element is BPMNGateway) || KindOf((BPMNGateway)element) != kind)
				{
					continue;
				}
				BPMNGateway gateway = (BPMNGateway)element;
				if (gateway.CountIncomingSequenceFlows() > 1 && !HasMatchingSplit(gateway, registry, kind))
				{
					gateway.AddViolation(joinCode);
				}
				if (gateway.CountOutgoingSequenceFlows() > 1)
				{
					FABranch branch = registry == null ? null : registry.GetSplittingBranch(gateway);
					if (branch == null || (branch.End is FAMerge && KindOf(branch.GetEndMergeBPMNFlowObject()) != kind))
					{
						gateway.AddViolation(forkCode);
					}
				}
			}
		}
	}
}
