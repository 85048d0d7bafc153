/*
 * Tests that the flow analyser turns a pool's process into a tree of nested blocks. Each test
 * builds a diagram with NewDiagram, registers flow objects and flows with Add and Flow, and then
 * analyses it. StructureAnalysis returns whether the process is structured and fills the Registry.
 * In the Registry a process's child is a sequence of flow objects, branches for split and merge
 * pairs, and loops. StructureAnalysisForValidation returns the gateways where the structure
 * breaks, empty when there are none. CreateFAFlow returns the start of the flow without the full
 * analysis.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using Xunit;

namespace ProcessModeler.Tests.Core.FlowAnalyser
{
	public class FlowAnalyserTests
	{
		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		private BPMNDiagram diagram;
		private BPMNPool pool;

		/// <summary>
		/// Each test calls this first, since Add and Flow work on these fields; the process is
		/// registered in the element model as well as set on the pool.
		/// </summary>
		private void NewDiagram()
		{
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			pool = factory.CreatePool();
			pool.SetProcess(factory.CreateProcess());
			diagram.ElementModel.AddElement(pool);
			diagram.ElementModel.AddElement(pool.GetProcess());
		}

		/// <summary>
		/// Every element goes into both the element model and the pool's process, and flow objects
		/// are also given the pool.
		/// </summary>
		private T Add<T>(T element) where T : BPMNElement
		{
			diagram.ElementModel.AddElement(element);
			pool.GetProcess().AddGraphicalElement(element);
			if (element is BPMNFlowObject)
				((BPMNFlowObject)(object)element).SetPool(pool);
			return element;
		}

		/// <summary>
		/// Sequence flows go through Add as well, so they belong to the process like the flow
		/// objects they join.
		/// </summary>
		private BPMNSequenceFlow Flow(BPMNFlowObject from, BPMNFlowObject to)
		{
			BPMNSequenceFlow flow = Add(factory.CreateSequenceFlow());
			flow.SetSource(from);
			flow.SetTarget(to);
			return flow;
		}

		/// <summary>
		/// Throws InvalidCastException when the analyser node is not an FAFlowObject, such as a
		/// branch or loop.
		/// </summary>
		private static BPMNFlowObject Of(object faObject)
		{
			return ((FAFlowObject)faObject).GetBPMNFlowObject();
		}

		[Fact]
		public void ProcessWithSplitMergeAndLoopBecomesNestedBlocks()
		{
			NewDiagram();
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNTask a = Add(factory.CreateTask());
			BPMNGateway split = Add(factory.CreateExclusiveGateway());
			BPMNTask b = Add(factory.CreateTask());
			BPMNTask c = Add(factory.CreateTask());
			BPMNGateway merge = Add(factory.CreateExclusiveGateway());
			BPMNGateway loopStart = Add(factory.CreateExclusiveGateway());
			BPMNTask d = Add(factory.CreateTask());
			BPMNGateway loopTest = Add(factory.CreateExclusiveGateway());
			BPMNEndEvent end = Add(factory.CreateEndEvent());
			// start, a, split to b or c, merge, then loopStart, d and loopTest, which goes back to
			// loopStart or on to end.
			Flow(start, a); Flow(a, split); Flow(split, b); Flow(split, c); Flow(b, merge); Flow(c, merge);
			Flow(merge, loopStart); Flow(loopStart, d); Flow(d, loopTest);
			BPMNSequenceFlow back = Flow(loopTest, loopStart);
			Flow(loopTest, end);

			PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser analyser = new PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser();
			Assert.True(analyser.StructureAnalysis(diagram.ElementModel, diagram.GetPools(), "Orders"));

			FAProcess faProcess = (FAProcess)new ArrayList(analyser.Registry.GetProcesses())[0];
			Assert.Same(pool.GetProcess(), faProcess.Process);
			ArrayList children = ((FASequence)faProcess.GetChild()).GetChildren();
			// Five children: start, a, one branch for everything from split to merge, one loop for
			// loopStart to loopTest, and end.
			Assert.Equal(5, children.Count);
			Assert.Same(start, Of(children[0]));
			Assert.Same(a, Of(children[1]));

			FABranch branch = (FABranch)children[2];
			Assert.Same(split, branch.GetStartSplitBPMNFlowObject());
			Assert.Same(merge, branch.GetEndMergeBPMNFlowObject());
			Assert.Same(b, Of(branch.GetChildren()[0]));
			Assert.Same(c, Of(branch.GetChildren()[1]));
			Assert.Same(branch, analyser.Registry.GetSplittingBranch(split));

			// do-until: the body lies between the merge and the split, which leads straight back
			FALoop loop = (FALoop)children[3];
			Assert.Same(loopStart, Of(loop.Start));
			Assert.Same(loopTest, Of(loop.End));
			// The loop's closing split leads back to its opening merge through the way at
			// LoopIndex.
			Assert.Same(loop.Start, ((FASplit)loop.End).NextFlow[loop.LoopIndex]);
			Assert.Same(d, Of(((FAMerge)loop.Start).Next));
			Assert.Same(back, loop.GetLoopSequenceFlow());

			Assert.Same(end, Of(children[4]));
			// The end event is followed by an FAEnd node that closes the flow.
			Assert.IsType<FAEnd>(((IFASingleOutput)children[4]).Next);
		}

		[Fact]
		public void SeveralStartsNestedSplitsAndSeveralEndsAreStructured()
		{
			NewDiagram();
			BPMNStartEvent start1 = Add(factory.CreateStartEvent());
			BPMNStartEvent start2 = Add(factory.CreateStartEvent());
			BPMNGateway join = Add(factory.CreateExclusiveGateway());
			BPMNGateway outer = Add(factory.CreateExclusiveGateway());
			BPMNTask a = Add(factory.CreateTask());
			BPMNGateway inner = Add(factory.CreateExclusiveGateway());
			BPMNTask b = Add(factory.CreateTask());
			BPMNTask c = Add(factory.CreateTask());
			BPMNGateway shared = Add(factory.CreateExclusiveGateway());
			BPMNEndEvent end1 = Add(factory.CreateEndEvent());
			BPMNEndEvent end2 = Add(factory.CreateEndEvent());
			// start1 and start2 join; outer goes to a or inner, inner to b or c; a and b meet at
			// shared, while c goes straight to end2.
			Flow(start1, join); Flow(start2, join); Flow(join, outer);
			Flow(outer, a); Flow(outer, inner); Flow(inner, b); Flow(inner, c);
			Flow(a, shared); Flow(b, shared); Flow(c, end2); Flow(shared, end1);

			PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser analyser = new PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser();
			FAStart faStart = analyser.CreateFAFlow(pool.GetProcess());
			// The two start events show up as a start whose next node is a split with no BPMN flow
			// object.
			Assert.True(faStart.HasMultipleStartElements);
			Assert.Null(((FASplit)faStart.Next).GetBPMNFlowObject());

			// An empty list means no gateway breaks the structure.
			Assert.Empty(analyser.StructureAnalysisForValidation(pool.GetProcess()));
			FABranch outerBranch = analyser.Registry.GetSplittingBranch(outer);
			FABranch innerBranch = analyser.Registry.GetSplittingBranch(inner);
			Assert.Same(shared, outerBranch.GetEndMergeBPMNFlowObject());
			// The inner branch nests inside the outer branch as its second way.
			Assert.Same(innerBranch, outerBranch.GetChildren()[1]);
			// the inner branch's second way ends the flow on its own and need not reach the merge
			FASequence toEnd = (FASequence)innerBranch.GetChildren()[1];
			Assert.Same(end2, Of(toEnd.GetChildren()[1]));
			// The a way of the outer branch and the b way of the inner branch both reach shared,
			// and the registry lists two branches merging there.
			Assert.Equal(2, analyser.Registry.GetMergingBranches(shared).Count);
		}

		[Fact]
		public void CrossingFlowsAreReportedAsUnstructured()
		{
			NewDiagram();
			BPMNStartEvent start = Add(factory.CreateStartEvent());
			BPMNGateway split1 = Add(factory.CreateExclusiveGateway());
			BPMNGateway split2 = Add(factory.CreateExclusiveGateway());
			BPMNGateway merge1 = Add(factory.CreateExclusiveGateway());
			BPMNGateway merge2 = Add(factory.CreateExclusiveGateway());
			BPMNEndEvent end = Add(factory.CreateEndEvent());
			// split1 goes to split2 and merge1, and split2 goes to merge1 and merge2, so the two
			// split-merge blocks overlap instead of nesting.
			Flow(start, split1); Flow(split1, split2); Flow(split1, merge1);
			Flow(split2, merge1); Flow(split2, merge2); Flow(merge1, merge2); Flow(merge2, end);

			PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser analyser = new PelvoLin.ProcessModeler.Core.FlowAnalyser.FlowAnalyser();
			ArrayList unstructured = analyser.StructureAnalysisForValidation(pool.GetProcess());

			// Casting to object makes xUnit's generic Contains match the object array from
			// ToArray.
			Assert.Contains((object)split1, unstructured.ToArray());
			Assert.Contains((object)merge2, unstructured.ToArray());
			// The full analysis of the same process reports failure.
			Assert.False(analyser.StructureAnalysis(diagram.ElementModel, diagram.GetPools(), "Orders"));
		}
	}
}
