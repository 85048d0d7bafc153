using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Turns the flow of a process or sub-process into objects: CreateFAFlow makes the flow from
	/// its start elements to its end (flow objects, splits, merges); the structure analysis
	/// joins these into sequences, branches and loops until the whole flow is one object, which
	/// the exporters write as nested blocks. Everything made is kept in the Registry.
	/// </summary>
	public class FlowAnalyser
	{
		private readonly FARegistry registry = new FARegistry();
		private FAStart currentStart;
		private FAEnd currentEnd;

		public FlowAnalyser()
		{
		}

		public FARegistry Registry
		{
			get { return registry; }
		}

		#region Flow

		/// <summary>
		/// The flow objects of the collection where the flow begins: those without incoming
		/// sequence flow, except the intermediate events on the boundary of an activity (their
		/// flow begins at the activity). In the order of the collection.
		/// </summary>
		public ArrayList GetStartElements(IBPMNGraphicalElementsCollection collection)
		{
			ArrayList flowObjects = GetFlowObjects(collection);
			ArrayList startElements = new ArrayList();
			foreach (BPMNFlowObject flowObject in flowObjects)
			{
				if (!IsBoundaryEvent(flowObject) && GetIncoming(flowObject, flowObjects).Count == 0)
				{
					startElements.Add(flowObject);
				}
			}
			return startElements;
		}

		/// <summary>
		/// The flow of the collection's own flow objects (a sub-process inside is one object), or
		/// null when the collection has no start element.
		/// </summary>
		public FAStart CreateFAFlow(IBPMNGraphicalElementsCollection collection)
		{
			ArrayList flowObjects = GetFlowObjects(collection);
			ArrayList startElements = GetStartElements(collection);
			if (startElements.Count == 0)
			{
				return null;
			}

			FAEnd end = new FAEnd();
			registry.Add(end);
			Hashtable entries = new Hashtable();
			Hashtable exits = new Hashtable();
			foreach (BPMNFlowObject flowObject in flowObjects)
			{
				MakeObjects(flowObject, flowObjects, entries, exits);
			}

			foreach (BPMNFlowObject flowObject in flowObjects)
			{
				FAObject exit = (FAObject)exits[flowObject];
				if (exit is FASplit)
				{
					FASplit split = (FASplit)exit;
					foreach (BPMNSequenceFlow sequenceFlow in GetOutgoing(flowObject, flowObjects))
					{
						FAObject target = (FAObject)entries[sequenceFlow.GetTarget()];
						split.NextFlow.Add(target);
						SetPrev(target, split);
					}
					foreach (BPMNIntermediateEvent boundaryEvent in GetErrorEvents(flowObject, flowObjects))
					{
						FAObject target = (FAObject)entries[boundaryEvent];
						split.NextError.Add(target);
						SetPrev(target, split);
					}
				}
				else
				{
					ArrayList outgoing = GetOutgoing(flowObject, flowObjects);
					FAObject target = outgoing.Count == 0 ? end : (FAObject)entries[((BPMNSequenceFlow)outgoing[0]).GetTarget()];
					SetNext(exit, target);
					SetPrev(target, exit);
				}
			}

			FAStart start = new FAStart(new List<BPMNFlowObject>((BPMNFlowObject[])startElements.ToArray(typeof(BPMNFlowObject))));
			registry.Add(start);
			start.End = end;
			ArrayList normalStarts = new ArrayList();
			ArrayList errorStarts = new ArrayList();
			foreach (BPMNFlowObject startElement in startElements)
			{
				// An intermediate event that nothing leads to waits for its trigger while the
				// process runs: its flow is handled like the error flow of the whole process.
				if (startElement is BPMNIntermediateEvent && !((BPMNIntermediateEvent)startElement).IsEventTypeLink)
				{
					errorStarts.Add(entries[startElement]);
				}
				else
				{
					normalStarts.Add(entries[startElement]);
				}
			}
			if (normalStarts.Count == 1 && errorStarts.Count == 0)
			{
				start.Next = (FAObject)normalStarts[0];
				SetPrev(start.Next, start);
			}
			else
			{
				FASplit startSplit = new FASplit(null);
				registry.Add(startSplit);
				start.Next = startSplit;
				startSplit.Prev = start;
				foreach (FAObject target in normalStarts)
				{
					startSplit.NextFlow.Add(target);
					SetPrev(target, startSplit);
				}
				foreach (FAObject target in errorStarts)
				{
					startSplit.NextError.Add(target);
					SetPrev(target, startSplit);
				}
			}
			return start;
		}

		/// <summary>
		/// A flow object becomes a merge (several incoming sequence flows), itself, and a split
		/// (several outgoing sequence flows, or error flows from its boundary), linked in this
		/// order. A gateway that merges or splits is not made an object of its own.
		/// </summary>
		private void MakeObjects(BPMNFlowObject flowObject, ArrayList flowObjects, Hashtable entries, Hashtable exits)
		{
			int errorCount = GetErrorEvents(flowObject, flowObjects).Count;
			bool merges = GetIncoming(flowObject, flowObjects).Count > 1;
			bool splits = GetOutgoing(flowObject, flowObjects).Count + errorCount > 1 || errorCount > 0;

			FAMerge merge = merges ? new FAMerge(flowObject) : null;
			FASplit split = splits ? new FASplit(flowObject) : null;
			FASimple simple = null;
			if (!(flowObject is BPMNGateway) || (!merges && !splits))
			{
				simple = flowObject is BPMNSubProcess ? new FASubProcess((BPMNSubProcess)flowObject) : new FASimple(flowObject);
			}

			FAObject last = null;
			foreach (FAObject faObject in new FAObject[] { merge, simple, split })
			{
				if (faObject == null)
				{
					continue;
				}
				registry.Add(faObject);
				if (last == null)
				{
					entries[flowObject] = faObject;
				}
				else
				{
					SetNext(last, faObject);
					SetPrev(faObject, last);
				}
				last = faObject;
			}
			exits[flowObject] = last;
		}

		private static void SetNext(FAObject faObject, FAObject next)
		{
			if (faObject is FASimple) ((FASimple)faObject).Next = next;
			else if (faObject is FAMerge) ((FAMerge)faObject).Next = next;
			else if (faObject is FAStructure) ((FAStructure)faObject).Next = next;
			else if (faObject is FAStart) ((FAStart)faObject).Next = next;
		}

		private static void SetPrev(FAObject faObject, FAObject prev)
		{
			if (faObject is FASimple) ((FASimple)faObject).Prev = prev;
			else if (faObject is FASplit) ((FASplit)faObject).Prev = prev;
			else if (faObject is FAStructure) ((FAStructure)faObject).Prev = prev;
			else if (faObject is FAMerge) ((FAMerge)faObject).Prev.Add(prev);
			else if (faObject is FAEnd) ((FAEnd)faObject).Prev.Add(prev);
		}

		private static ArrayList GetFlowObjects(IBPMNGraphicalElementsCollection collection)
		{
			ArrayList flowObjects = new ArrayList();
			foreach (object element in collection.GetGraphicalElements())
			{
				if (element is BPMNFlowObject)
				{
					flowObjects.Add(element);
				}
			}
			return flowObjects;
		}

		private static bool IsBoundaryEvent(BPMNFlowObject flowObject)
		{
			return flowObject is BPMNIntermediateEvent && ((BPMNIntermediateEvent)flowObject).HasTarget();
		}

		/// <summary>
		/// The incoming sequence flows that come from flow objects of the same collection.
		/// </summary>
		private static ArrayList GetIncoming(BPMNFlowObject flowObject, ArrayList flowObjects)
		{
			ArrayList incoming = new ArrayList();
			foreach (BPMNSequenceFlow sequenceFlow in flowObject.GetIncomingSequenceFlows())
			{
				if (flowObjects.Contains(sequenceFlow.GetSource()))
				{
					incoming.Add(sequenceFlow);
				}
			}
			return incoming;
		}

		/// <summary>
		/// The outgoing sequence flows that lead to flow objects of the same collection.
		/// </summary>
		private static ArrayList GetOutgoing(BPMNFlowObject flowObject, ArrayList flowObjects)
		{
			ArrayList outgoing = new ArrayList();
			foreach (BPMNSequenceFlow sequenceFlow in flowObject.GetOutgoingSequenceFlows())
			{
				if (flowObjects.Contains(sequenceFlow.GetTarget()))
				{
					outgoing.Add(sequenceFlow);
				}
			}
			return outgoing;
		}

		/// <summary>
		/// The intermediate events on the boundary of an activity that lead on with sequence
		/// flows: each one begins an error branch of the activity.
		/// </summary>
		private static ArrayList GetErrorEvents(BPMNFlowObject flowObject, ArrayList flowObjects)
		{
			ArrayList errorEvents = new ArrayList();
			if (flowObject is BPMNActivity)
			{
				foreach (BPMNIntermediateEvent boundaryEvent in ((BPMNActivity)flowObject).GetBorderIntermediateEvents(false))
				{
					if (flowObjects.Contains(boundaryEvent) && GetOutgoing(boundaryEvent, flowObjects).Count > 0)
					{
						errorEvents.Add(boundaryEvent);
					}
				}
			}
			return errorEvents;
		}

		#endregion

		#region Structure

		/// <summary>
		/// Analyses the processes of the pools, and every expanded sub-process in them, into
		/// FAProcesses of the registry. False when a flow cannot be made one structure.
		/// </summary>
		public bool StructureAnalysis(BPMNElementModel elementModel, ICollection pools, string diagramName)
		{
			bool successful = true;
			foreach (BPMNPool pool in pools)
			{
				BPMNProcess process = pool.GetProcess();
				if (process != null)
				{
					registry.AddElementName(process.GetExternalId(), process.IsUnnamed() ? diagramName : process.GetName());
					successful &= Analyse(process, elementModel.Diagram, new ArrayList());
				}
			}
			return successful;
		}

		/// <summary>
		/// Analyses the process or sub-process and the expanded sub-processes in it. Returns the
		/// flow objects that split or merge the flow where it is not made of nested blocks
		/// (empty when the whole flow is structured).
		/// </summary>
		public ArrayList StructureAnalysisForValidation(IBPMNGraphicalElementsCollection processOrSubProcess)
		{
			ArrayList unstructured = new ArrayList();
			BPMNDiagram diagram = ((BPMNObject)processOrSubProcess).ElementModel == null ? null : ((BPMNObject)processOrSubProcess).ElementModel.Diagram;
			Analyse(processOrSubProcess, diagram, unstructured);
			return unstructured;
		}

		private bool Analyse(IBPMNGraphicalElementsCollection collection, BPMNDiagram diagram, ArrayList unstructured)
		{
			bool successful = true;
			FAStart start = CreateFAFlow(collection);
			FAObject child = null;
			if (start != null)
			{
				successful = Reduce(start);
				child = start.Next is FAEnd ? null : start.Next;
				if (!successful)
				{
					foreach (FAObject faObject in Reachable(start))
					{
						BPMNFlowObject flowObject = faObject is FAFlowObject ? ((FAFlowObject)faObject).GetBPMNFlowObject() : null;
						if ((faObject is FASplit || faObject is FAMerge) && flowObject != null && !unstructured.Contains(flowObject))
						{
							unstructured.Add(flowObject);
						}
					}
				}
			}
			registry.Add(new FAProcess((BPMNObject)collection, diagram, child));

			foreach (object element in collection.GetGraphicalElements())
			{
				if (element is BPMNSubProcess && ((BPMNSubProcess)element).GetGraphicalElements().Count > 0)
				{
					successful &= Analyse((BPMNSubProcess)element, diagram, unstructured);
				}
			}
			return successful;
		}

		/// <summary>
		/// Joins the objects of the flow into sequences, branches and loops until nothing more
		/// can be joined. True when the flow from the start to the end is one object.
		/// </summary>
		private bool Reduce(FAStart start)
		{
			currentStart = start;
			currentEnd = start.End;
			bool changed = true;
			while (changed)
			{
				changed = false;
				foreach (FAObject faObject in Reachable(start))
				{
					if (ReduceSequence(faObject) || ReduceLoop(faObject) || ReduceBranch(faObject) || ReduceMerge(faObject))
					{
						changed = true;
						break;
					}
				}
			}
			return start.Next is FAEnd || (start.Next.IsUnit && ((IFASingleOutput)start.Next).Next is FAEnd);
		}

		private static ArrayList Reachable(FAObject from)
		{
			return Reachable(from, null);
		}

		/// <summary>
		/// The objects reached from the object, not passing the avoided one.
		/// </summary>
		private static ArrayList Reachable(FAObject from, FAObject avoided)
		{
			ArrayList reached = new ArrayList();
			Queue queue = new Queue();
			queue.Enqueue(from);
			while (queue.Count > 0)
			{
				FAObject faObject = (FAObject)queue.Dequeue();
				if (faObject != null && faObject != avoided && !reached.Contains(faObject))
				{
					reached.Add(faObject);
					foreach (FAObject successor in faObject.Successors)
					{
						queue.Enqueue(successor);
					}
				}
			}
			return reached;
		}

		/// <summary>
		/// Two objects with one way in and out that follow each other become a sequence.
		/// </summary>
		private bool ReduceSequence(FAObject first)
		{
			if (!first.IsUnit)
			{
				return false;
			}
			FAObject second = ((IFASingleOutput)first).Next;
			if (second == null || !second.IsUnit || ((IFASingleInput)second).Prev != first)
			{
				return false;
			}
			FAObject next = ((IFASingleOutput)second).Next;
			FASequence sequence;
			if (first is FASequence)
			{
				sequence = (FASequence)first;
			}
			else
			{
				sequence = new FASequence();
				registry.Add(sequence);
				FAObject prev = ((IFASingleInput)first).Prev;
				sequence.Prev = prev;
				prev.ReplaceSuccessor(first, sequence);
				sequence.Append(first);
			}
			sequence.Append(second);
			sequence.Next = next;
			next.ReplacePredecessor(second, sequence);
			return true;
		}

		/// <summary>
		/// A split whose branches (each one object at most) all meet at one merge, or end the
		/// flow, becomes a branch. When other ways meet at the merge too, the branch leads to the
		/// merge in their place.
		/// </summary>
		private bool ReduceBranch(FAObject faObject)
		{
			if (!(faObject is FASplit))
			{
				return false;
			}
			FASplit split = (FASplit)faObject;
			FAMerge merge = null;
			ArrayList branchEnds = new ArrayList();
			foreach (FAObject first in split.Next)
			{
				FAObject last = split;
				FAObject target = first;
				if (first.IsUnit)
				{
					last = first;
					target = ((IFASingleOutput)first).Next;
				}
				if (target is FAMerge && (merge == null || merge == target))
				{
					merge = (FAMerge)target;
					branchEnds.Add(last);
				}
				else if (!(target is FAEnd))
				{
					return false;
				}
			}
			// A way back to a merge that every way to the split passes is a loop, not a branch.
			if (merge != null && !Reachable(currentStart, merge).Contains(split))
			{
				return false;
			}

			FABranch branch = new FABranch(split, merge == null ? (FAObject)currentEnd : merge);
			registry.Add(branch);
			branch.Prev = split.Prev;
			split.Prev.ReplaceSuccessor(split, branch);
			if (merge == null)
			{
				branch.Next = currentEnd;
				currentEnd.Prev.Add(branch);
			}
			else if (merge.Prev.Count == branchEnds.Count)
			{
				branch.Next = merge.Next;
				merge.Next.ReplacePredecessor(merge, branch);
			}
			else
			{
				branch.Next = merge;
				foreach (FAObject branchEnd in branchEnds)
				{
					merge.Prev.Remove(branchEnd);
				}
				merge.Prev.Add(branch);
			}
			return true;
		}

		/// <summary>
		/// A merge that only one way is left to reach is passed through.
		/// </summary>
		private static bool ReduceMerge(FAObject faObject)
		{
			if (!(faObject is FAMerge) || ((FAMerge)faObject).Prev.Count != 1)
			{
				return false;
			}
			FAMerge merge = (FAMerge)faObject;
			FAObject prev = (FAObject)merge.Prev[0];
			prev.ReplaceSuccessor(merge, merge.Next);
			merge.Next.ReplacePredecessor(merge, prev);
			merge.Prev.Clear();
			return true;
		}

		/// <summary>
		/// A merge of two ways, one of which comes back from a split behind it, becomes a loop;
		/// so does a merge whose way leads straight back to it (a loop without exit).
		/// </summary>
		private bool ReduceLoop(FAObject faObject)
		{
			if (!(faObject is FAMerge) || ((FAMerge)faObject).Prev.Count != 2)
			{
				return false;
			}
			FAMerge merge = (FAMerge)faObject;
			FAObject first = merge.Next;
			FASplit split = null;
			if (first is FASplit)
			{
				split = (FASplit)first;
			}
			else if (first.IsUnit && ((IFASingleOutput)first).Next is FASplit)
			{
				split = (FASplit)((IFASingleOutput)first).Next;
			}
			else if (first.IsUnit && ((IFASingleOutput)first).Next == merge)
			{
				FALoop endless = new FALoop(merge, null, -1, GetReturnFlow(merge, first, null, -1));
				InsertLoop(endless, merge, first);
				endless.Next = currentEnd;
				currentEnd.Prev.Add(endless);
				return true;
			}
			if (split == null || split.NextError.Count != 0 || split.NextFlow.Count != 2)
			{
				return false;
			}
			for (int loopIndex = 0; loopIndex < 2; loopIndex++)
			{
				FAObject back = (FAObject)split.NextFlow[loopIndex];
				FAObject exit = (FAObject)split.NextFlow[1 - loopIndex];
				FAObject backSource = back == merge ? split : back;
				if ((back == merge || (back.IsUnit && ((IFASingleOutput)back).Next == merge))
					&& exit != merge && merge.Prev.Contains(backSource))
				{
					FALoop loop = new FALoop(merge, split, loopIndex, GetReturnFlow(merge, backSource, split, loopIndex));
					InsertLoop(loop, merge, backSource);
					loop.Next = exit;
					exit.ReplacePredecessor(split, loop);
					return true;
				}
			}
			return false;
		}

		private void InsertLoop(FALoop loop, FAMerge merge, FAObject backSource)
		{
			registry.Add(loop);
			ArrayList entries = new ArrayList(merge.Prev);
			entries.Remove(backSource);
			FAObject entry = (FAObject)entries[0];
			loop.Prev = entry;
			entry.ReplaceSuccessor(merge, loop);
		}

		/// <summary>
		/// The sequence flow from the last flow object of the way back into the merging flow
		/// object; without one, the split's sequence flow of the way back.
		/// </summary>
		private static BPMNSequenceFlow GetReturnFlow(FAMerge merge, FAObject backSource, FASplit split, int loopIndex)
		{
			BPMNFlowObject source = backSource.LastFlowObject;
			foreach (BPMNSequenceFlow sequenceFlow in merge.GetBPMNFlowObject().GetIncomingSequenceFlows())
			{
				if (sequenceFlow.GetSource() == source)
				{
					return sequenceFlow;
				}
			}
			if (split != null && split.GetBPMNFlowObject() != null)
			{
				return (BPMNSequenceFlow)new ArrayList(split.GetBPMNFlowObject().GetOutgoingSequenceFlows())[loopIndex];
			}
			return null;
		}

		#endregion
	}
}
