/*
 * Builds small BPMN diagrams and exports them through the XPDL 2.0, XPDL 1.0, BPEL and XLANGS
 * managers into a temporary folder, then checks the written XML with XPath; one test reads an XPDL
 * 2.0 export back into a diagram. NewDiagram sets the diagram and pool fields that Add, Flow,
 * Approve and Package use afterwards, so it must run before them, and a second call replaces both.
 * Package wraps the diagram and its single pool for the managers, whose SuccessfulAnalyses says
 * whether the process could be analysed for export. The WSDL test loads a written file through a
 * suite and a loader and waits for the loader's stop event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Interchange;
using Xunit;

namespace ProcessModeler.Tests.Interchange
{
	/// <summary>
	/// The exports and imports of 007 as the add-in's export form drives them: a diagram's pools
	/// in an ImplementationPackage, a manager of the format, its export to a file.
	/// </summary>
	public class InterchangeTests : IDisposable
	{
		private readonly BPMNElementFactory factory = BPMNElementFactory.GetInstance();
		/// <summary>
		/// Each test instance gets its own folder, named with a fresh GUID, so runs don't write
		/// into each other's files; the constructor creates it and Dispose deletes it.
		/// </summary>
		private readonly string folder = Path.Combine(Path.GetTempPath(), "ich_" + Guid.NewGuid().ToString("N"));
		private BPMNDiagram diagram;
		private BPMNPool pool;

		public InterchangeTests()
		{
			Directory.CreateDirectory(folder);
		}

		public void Dispose()
		{
			// The delete is recursive because the exports leave their files inside the folder.
			Directory.Delete(folder, true);
		}

		private void NewDiagram(string processName)
		{
			diagram = factory.CreateDiagram(DiagramEdition.Standard);
			// The pool and its process both get the given name, which the tests expect to find as
			// the exported process name, in file names and as the imported pool's name.
			diagram.GetAttributeByName("Name").SetStringAttributeValue("Orders");
			pool = factory.CreatePool();
			pool.SetProcess(factory.CreateProcess());
			pool.GetAttributeByName("Name").SetStringAttributeValue(processName);
			pool.GetProcess().GetAttributeByName("Name").SetStringAttributeValue(processName);
			diagram.ElementModel.AddElement(pool);
			diagram.ElementModel.AddElement(pool.GetProcess());
			// As the add-in does for every element it creates: the ids the exports write.
			pool.AddExternalId();
		}

		private T Add<T>(T element, string name) where T : BPMNElement
		{
			// A null name leaves the Name attribute as it is, as for the merge gateway and the
			// sequence flows.
			if (name != null)
				element.GetAttributeByName("Name").SetStringAttributeValue(name);
			diagram.ElementModel.AddElement(element);
			// The external id is what the exports write and what the BPEL and round-trip checks
			// compare with Approve().GetExternalId().
			element.AddExternalId();
			pool.GetProcess().AddGraphicalElement(element);
			if (element is BPMNFlowObject)
				((BPMNFlowObject)(object)element).SetPool(pool);
			return element;
		}

		private BPMNSequenceFlow Flow(BPMNFlowObject from, BPMNFlowObject to)
		{
			// Flow returns the flow so that callers can set a condition expression or the Default
			// condition type on it.
			BPMNSequenceFlow flow = Add(factory.CreateSequenceFlow(), null);
			flow.SetSource(from);
			flow.SetTarget(to);
			return flow;
		}

		/// <summary>
		/// Start, Check, an exclusive split to Approve (amount &lt; 100) or Reject (default), the
		/// merge, End.
		/// </summary>
		private void NewSplitMergeDiagram()
		{
			NewDiagram("Order handling");
			BPMNStartEvent start = Add(factory.CreateStartEvent(), "Start");
			BPMNTask check = Add(factory.CreateTask(), "Check");
			BPMNGateway split = Add(factory.CreateExclusiveGateway(), "Amount");
			BPMNTask approve = Add(factory.CreateTask(), "Approve");
			BPMNTask reject = Add(factory.CreateTask(), "Reject");
			BPMNGateway merge = Add(factory.CreateExclusiveGateway(), null);
			BPMNEndEvent end = Add(factory.CreateEndEvent(), "End");
			Flow(start, check);
			Flow(check, split);
			// The conditional branch: its body "amount < 100" must reappear as the XPDL condition
			// text, the BPEL case condition and the XLANGS branch expression.
			SupportingTypeUtil.Instance.SetExpressionBody(Flow(split, approve), "amount < 100");
			// The other branch is the default, which shows up below as an OTHERWISE condition, a
			// BPEL otherwise block and an XLANGS branch with no expression.
			Flow(split, reject).GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
			Flow(approve, merge);
			Flow(reject, merge);
			Flow(merge, end);
		}

		private BPMNTask Approve()
		{
			// Searches the current diagram field by name, so after the round trip it still finds
			// the exported original; it returns null if NewDiagram has since built a process
			// without Approve.
			foreach (BPMNElement element in diagram.ElementModel.Elements)
				if (element is BPMNTask && element.GetName() == "Approve")
					return (BPMNTask)element;
			return null;
		}

		private ImplementationPackage Package()
		{
			// The managers take the pools to export in a table keyed by pool id, and only the one
			// pool of the current diagram goes in.
			Hashtable pools = new Hashtable();
			pools[pool.GetId()] = pool;
			return new ImplementationPackage(diagram, pools);
		}

		private static XmlNamespaceManager Namespaces(XmlDocument document, string prefix, string uri)
		{
			XmlNamespaceManager namespaces = new XmlNamespaceManager(document.NameTable);
			namespaces.AddNamespace(prefix, uri);
			return namespaces;
		}

		private string NameOfId(XmlDocument document, XmlNamespaceManager ns, string id)
		{
			// An id that matches no activity gives null, which turns into an empty side of the
			// "From>To" string built below.
			XmlElement activity = (XmlElement)document.SelectSingleNode("//x:Activity[@Id='" + id + "']", ns);
			return activity == null ? null : activity.GetAttribute("Name");
		}

		[Fact]
		public void Xpdl20ExportListsActivitiesAndTransitions()
		{
			NewSplitMergeDiagram();
			PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager manager =
				new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager(Package(), false, new ImplementationCollection(), null);
			// The analysis runs when the manager is constructed, and it must succeed before the
			// export is worth checking.
			Assert.True(manager.SuccessfulAnalyses);
			string file = Path.Combine(folder, "orders.xpdl");
			// All option flags are off here; the XPDL 1.0 test turns on the fourth.
			manager.ExportXpdlDocument(file, Encoding.UTF8, false, false, false, false, false, null);

			XmlDocument xpdl = new XmlDocument();
			xpdl.Load(file);
			XmlNamespaceManager ns = Namespaces(xpdl, "x", "http://www.wfmc.org/2004/XPDL2.0alpha");
			XmlNodeList processes = xpdl.SelectNodes("/x:Package/x:WorkflowProcesses/x:WorkflowProcess", ns);
			Assert.Equal(1, processes.Count);
			Assert.Equal("Order handling", ((XmlElement)processes[0]).GetAttribute("Name"));
			// Seven activities: Start, Check, Amount, Approve, Reject, the unnamed merge and End,
			// so every flow object becomes an activity, gateways included.
			Assert.Equal(7, xpdl.SelectNodes("//x:WorkflowProcess/x:Activities/x:Activity", ns).Count);
			Assert.NotNull(xpdl.SelectSingleNode("//x:Activity[@Name='Approve']/x:Implementation/x:Task", ns));
			Assert.NotNull(xpdl.SelectSingleNode("//x:Activity[@Name='Amount']/x:Route[@GatewayType='XOR']", ns));

			List<string> transitions = new List<string>();
			foreach (XmlElement transition in xpdl.SelectNodes("//x:WorkflowProcess/x:Transitions/x:Transition", ns))
				transitions.Add(NameOfId(xpdl, ns, transition.GetAttribute("From")) + ">" + NameOfId(xpdl, ns, transition.GetAttribute("To")));
			// The seven sequence flows become seven transitions, each mapped through NameOfId to
			// "From>To" by activity names.
			Assert.Equal(7, transitions.Count);
			Assert.Contains("Start>Check", transitions);
			Assert.Contains("Amount>Approve", transitions);
			Assert.Contains("Amount>Reject", transitions);
			// The nested XPath picks the transition whose To equals Approve's activity Id; its
			// Condition is of type CONDITION and holds the expression in its text.
			XmlElement toApprove = (XmlElement)xpdl.SelectSingleNode("//x:Transition[@To=//x:Activity[@Name='Approve']/@Id]/x:Condition", ns);
			Assert.Equal("CONDITION", toApprove.GetAttribute("Type"));
			Assert.Contains("amount < 100", toApprove.InnerText);
		}

		[Fact]
		public void Xpdl10ExportWithCarnotExtensions()
		{
			NewSplitMergeDiagram();
			// Approve becomes a user task, which the 1.0 export turns into an application sharing
			// the activity's Id, as checked further down.
			Approve().GetAttributeByName("TaskType").SetStringAttributeValue("User");
			// As the export form passes them: the manager gets the negated Carnot option.
			PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager manager =
				new PelvoLin.ProcessModeler.Interchange.XPDL.XPDLManager(Package(), false, new ImplementationCollection(), null);
			string file = Path.Combine(folder, "orders10.xpdl");
			// Only the fourth flag is true; with it, every activity and transition carries the
			// engine's extended attribute.
			manager.ExportXpdlDocument(file, Encoding.UTF8, false, false, false, true, false, null);

			XmlDocument xpdl = new XmlDocument();
			xpdl.Load(file);
			XmlNamespaceManager ns = Namespaces(xpdl, "x", "http://www.wfmc.org/2002/XPDL1.0");
			ns.AddNamespace("c", "http://www.carnot.ag/xpdl/3.1");
			// A relative path into the engine's extended attribute, which is appended to the
			// activity, transition, application and process paths below.
			string carnotExt = "x:ExtendedAttributes/x:ExtendedAttribute[@Name='CarnotExt']/";
			Assert.Equal(7, xpdl.SelectNodes("//x:WorkflowProcess/x:Activities/x:Activity[" + carnotExt + "c:Activity]", ns).Count);
			Assert.Equal(7, xpdl.SelectNodes("//x:WorkflowProcess/x:Transitions/x:Transition[" + carnotExt + "c:Transition]", ns).Count);
			// The default branch to Reject is written with condition type OTHERWISE.
			Assert.Equal("OTHERWISE", ((XmlElement)xpdl.SelectSingleNode(
				"//x:Transition[@To=//x:Activity[@Name='Reject']/@Id]/x:Condition", ns)).GetAttribute("Type"));

			// The user task is an application of the engine, the tool of its activity.
			XmlElement approve = (XmlElement)xpdl.SelectSingleNode("//x:Activity[@Name='Approve']", ns);
			// The package-level application that carries the extension has the same Id as Approve,
			// and Approve's Tool refers to that Id.
			XmlElement application = (XmlElement)xpdl.SelectSingleNode("/x:Package/x:Applications/x:Application[" + carnotExt + "c:Application]", ns);
			Assert.Equal(approve.GetAttribute("Id"), application.GetAttribute("Id"));
			Assert.Equal(approve.GetAttribute("Id"), ((XmlElement)approve.SelectSingleNode("x:Implementation/x:Tool", ns)).GetAttribute("Id"));
			Assert.Equal("Application", ((XmlElement)approve.SelectSingleNode(carnotExt + "c:Activity", ns)).GetAttribute("Implementation"));

			// The process carries the engine's diagram: one symbol for each activity.
			Assert.Equal(7, xpdl.SelectNodes("//x:WorkflowProcess/" + carnotExt + "c:WorkflowProcess/c:Diagrams/c:Diagram//c:Symbol[@Kind='ACTIVITY']", ns).Count);
		}

		[Fact]
		public void BpelExportOfStructuredProcess()
		{
			NewSplitMergeDiagram();
			PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager manager =
				new PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager(Package(), new ImplementationCollection(), null);
			// True here means the split and merge could be fitted into BPEL blocks; the crossing
			// process in BpelRulesRejectUnstructuredProcess makes it false.
			Assert.True(manager.SuccessfulAnalyses);
			// One entry is returned per exported process, and its file is written into folder.
			ICollection processes = manager.ExportBPELDocuments(folder, Encoding.UTF8, new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite(), false, false, false);
			Assert.Equal(1, processes.Count);

			// The file is named after the process; the split and merge become a switch inside the
			// process's sequence.
			XmlDocument bpel = new XmlDocument();
			// The space in "Order handling" becomes an underscore in the BPEL file name, whereas
			// the XLANGS export keeps it.
			bpel.Load(Path.Combine(folder, "Order_handling.bpel"));
			XmlNamespaceManager ns = Namespaces(bpel, "b", "http://schemas.xmlsoap.org/ws/2003/03/business-process/");
			XmlNodeList steps = bpel.SelectNodes("/b:process/b:sequence/*", ns);
			// Only two children: Check as an empty activity, then the switch for the split and
			// merge; Start, End and the gateways add no activity of their own to the sequence.
			Assert.Equal(2, steps.Count);
			Assert.Equal("empty", steps[0].LocalName);
			Assert.Equal("Check", ((XmlElement)steps[0]).GetAttribute("name"));
			Assert.Equal("switch", steps[1].LocalName);
			// The first case holds the conditional branch to Approve, and Reject sits in
			// otherwise.
			XmlElement approveCase = (XmlElement)steps[1].SelectSingleNode("b:case", ns);
			Assert.Equal("amount < 100", approveCase.GetAttribute("condition"));
			Assert.Equal("Approve", ((XmlElement)approveCase.SelectSingleNode("b:empty", ns)).GetAttribute("name"));
			Assert.Equal("Reject", ((XmlElement)steps[1].SelectSingleNode("b:otherwise/b:empty", ns)).GetAttribute("name"));
			// Every activity carries the id of its element in the modeler's namespace.
			Assert.Equal(Approve().GetExternalId(), ((XmlElement)approveCase.SelectSingleNode("b:empty", ns)).GetAttribute("id", "http://www.modeler-vendor.example/schemas/bpel/pm/"));
		}

		[Fact]
		public void BpelExportOfLoops()
		{
			// Work, then Fix and Work again while the retry condition holds; and Poll for ever.
			NewDiagram("Repair");
			BPMNStartEvent start = Add(factory.CreateStartEvent(), "Start");
			// The unnamed merge before Work lets Fix lead back into Work, so the loop tests its
			// exit after the body has run.
			BPMNGateway merge = Add(factory.CreateExclusiveGateway(), null);
			BPMNTask work = Add(factory.CreateTask(), "Work");
			BPMNGateway split = Add(factory.CreateExclusiveGateway(), "Again");
			BPMNTask fix = Add(factory.CreateTask(), "Fix");
			BPMNEndEvent end = Add(factory.CreateEndEvent(), "End");
			Flow(start, merge); Flow(merge, work); Flow(work, split);
			SupportingTypeUtil.Instance.SetExpressionBody(Flow(split, fix), "retry");
			Flow(split, end).GetAttributeByName("ConditionType").SetStringAttributeValue("Default");
			Flow(fix, merge);
			// Both exports in this test write into the same folder, each into a file named after
			// its process.
			new PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager(Package(), new ImplementationCollection(), null)
				.ExportBPELDocuments(folder, Encoding.UTF8, new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite(), false, false, false);

			// The flag starts false and is set true after the first pass, which it forces; then the
			// retry condition alone decides.
			XmlDocument bpel = new XmlDocument();
			bpel.Load(Path.Combine(folder, "Repair.bpel"));
			XmlNamespaceManager ns = Namespaces(bpel, "b", "http://schemas.xmlsoap.org/ws/2003/03/business-process/");
			// The assign ahead of the while starts the flag at false().
			Assert.Equal("false()", ((XmlElement)bpel.SelectSingleNode("/b:process/b:sequence/b:assign/b:copy/b:from", ns)).GetAttribute("expression"));
			XmlElement loop = (XmlElement)bpel.SelectSingleNode("/b:process/b:sequence/b:while", ns);
			// The flag's name is read from the switch's case inside the loop rather than fixed in
			// the test. On the first check the flag is false, so not(flag) holds and the body
			// runs; the case on the flag fails, and otherwise sets it to true(). After that, only
			// retry decides.
			string flag = ((XmlElement)loop.SelectSingleNode("b:sequence/b:switch/b:case", ns)).GetAttribute("condition");
			Assert.Equal("(retry) or not(" + flag + ")", loop.GetAttribute("condition"));
			Assert.Equal("true()", ((XmlElement)loop.SelectSingleNode("b:sequence/b:switch/b:otherwise/b:assign/b:copy/b:from", ns)).GetAttribute("expression"));

			// The second diagram replaces the first in the fields; Poll loops back to the merge
			// with no exit, so the export writes a while with condition true() holding Poll
			// directly under the process.
			NewDiagram("Watch");
			start = Add(factory.CreateStartEvent(), "Start");
			merge = Add(factory.CreateExclusiveGateway(), null);
			BPMNTask poll = Add(factory.CreateTask(), "Poll");
			Flow(start, merge); Flow(merge, poll); Flow(poll, merge);
			new PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager(Package(), new ImplementationCollection(), null)
				.ExportBPELDocuments(folder, Encoding.UTF8, new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite(), false, false, false);
			bpel.Load(Path.Combine(folder, "Watch.bpel"));
			loop = (XmlElement)bpel.SelectSingleNode("/b:process/b:while", ns);
			Assert.Equal("true()", loop.GetAttribute("condition"));
			Assert.Equal("Poll", ((XmlElement)loop.SelectSingleNode("b:empty", ns)).GetAttribute("name"));
		}

		[Fact]
		public void Xpdl20FileReadBackIntoDiagram()
		{
			NewSplitMergeDiagram();
			string file = Path.Combine(folder, "orders.xpdl");
			new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLManager(Package(), false, new ImplementationCollection(), null)
				.ExportXpdlDocument(file, Encoding.UTF8, false, false, false, false, false, null);

			// As the add-in's XPDL 2.0 import does it.
			PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLImplementation implementation =
				PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLImplementation.MakeXpdlImplementation(file);
			// ConvertInto(false) builds a new BPMN diagram from the parsed XPDL, which the
			// converter exposes as BpmnDiagram.
			PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLConverter converter = implementation.XpdlDocument.ConvertInto(false);
			BPMNDiagram imported = converter.BpmnDiagram;

			List<string> tasks = new List<string>();
			List<string> flows = new List<string>();
			int gateways = 0, starts = 0, ends = 0;
			BPMNSequenceFlow toApprove = null;
			foreach (BPMNElement element in imported.ElementModel.Elements)
			{
				if (element is BPMNTask) tasks.Add(element.GetName());
				// Only XOR data gateways are counted; the expected two are the split and the
				// merge.
				if (element is BPMNGateway && ((BPMNGateway)element).IsXORDataGateway()) gateways++;
				if (element is BPMNStartEvent) starts++;
				if (element is BPMNEndEvent) ends++;
				if (element is BPMNSequenceFlow)
				{
					BPMNSequenceFlow flow = (BPMNSequenceFlow)element;
					flows.Add(flow.GetSource().GetName() + ">" + flow.GetTarget().GetName());
					// The flow into Approve is kept to check that its condition survives the round
					// trip as an expression type with the same body.
					if (flow.GetTarget().GetName() == "Approve") toApprove = flow;
				}
			}
			tasks.Sort();
			Assert.Equal(new[] { "Approve", "Check", "Reject" }, tasks.ToArray());
			Assert.Equal(2, gateways);
			Assert.Equal(1, starts);
			Assert.Equal(1, ends);
			// Seven flows, matching the seven transitions the export wrote.
			Assert.Equal(7, flows.Count);
			Assert.Contains("Start>Check", flows);
			Assert.Contains("Amount>Reject", flows);
			Assert.True(toApprove.IsConditionTypeExpression());
			Assert.Equal("amount < 100", SupportingTypeUtil.Instance.GetExpressionBody(toApprove.GetAttributeByName("ConditionExpression")));

			// The elements keep their ids and lie in one pool of the imported diagram.
			BPMNTask approve = null;
			foreach (BPMNElement element in imported.ElementModel.Elements)
				if (element is BPMNTask && element.GetName() == "Approve") approve = (BPMNTask)element;
			// Approve() searches the exported original, so this compares external ids across
			// export and import; the imported Approve also lies in a pool named after the process.
			Assert.Equal(Approve().GetExternalId(), approve.GetExternalId());
			Assert.Equal("Order handling", approve.GetPool().GetName());
		}

		[Fact]
		public void BpelRulesRejectUnstructuredProcess()
		{
			// Two splits whose branches cross: no block of BPEL can hold them.
			NewDiagram("Crossing");
			BPMNStartEvent start = Add(factory.CreateStartEvent(), "Start");
			BPMNGateway split1 = Add(factory.CreateExclusiveGateway(), "Split 1");
			BPMNGateway split2 = Add(factory.CreateExclusiveGateway(), "Split 2");
			BPMNGateway merge1 = Add(factory.CreateExclusiveGateway(), "Merge 1");
			BPMNGateway merge2 = Add(factory.CreateExclusiveGateway(), "Merge 2");
			BPMNEndEvent end = Add(factory.CreateEndEvent(), "End");
			// split1 leads to split2 and merge1, and split2 to merge1 and merge2; split2's
			// branches end in two different merges, so no nesting of blocks covers both.
			Flow(start, split1); Flow(split1, split2); Flow(split1, merge1);
			Flow(split2, merge1); Flow(split2, merge2); Flow(merge1, merge2); Flow(merge2, end);

			PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager manager =
				new PelvoLin.ProcessModeler.Interchange.BPEL.BPELManager(Package(), new ImplementationCollection(), null);
			// The analysis already fails when the manager is constructed, before any export.
			Assert.False(manager.SuccessfulAnalyses);

			// The export form validates the process with the BPEL rules before it exports.
			IValidator deep = PelvoLin.ProcessModeler.Interchange.BPEL.Validation.BPELValidatorFactory.Instance
				.CreateValidator(PelvoLin.ProcessModeler.Core.Validation.ValidationType.Deep, new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite());
			// Validating the process with the Deep validator attaches violations to its elements:
			// the structure error lands on split1, and Start gets none of Error severity.
			pool.GetProcess().Validate(deep);
			List<TViolationCode> codes = new List<TViolationCode>();
			foreach (SyntaxViolation violation in split1.GetViolationsCollection(SyntaxViolation.TSeverity.Error))
				codes.Add(violation.Code);
			Assert.Contains(TViolationCode.PROCESS_SEMANTIC_STRUCTURE_OF_NODES_VIOLATION, codes);
			Assert.Empty(start.GetViolationsCollection(SyntaxViolation.TSeverity.Error));
		}

		[Fact]
		public void WsdlWithPortTypeAndOperationLoaded()
		{
			// A minimal WSDL with one port type whose one operation has both an input and an
			// output, which makes it request-response.
			File.WriteAllText(Path.Combine(folder, "orders.wsdl"),
				"<definitions xmlns='http://schemas.xmlsoap.org/wsdl/' xmlns:tns='urn:orders' targetNamespace='urn:orders' name='Orders'>" +
				"<message name='OrderRequest'><part name='order' type='xsd:string'/></message>" +
				"<message name='OrderResponse'><part name='confirmation' type='xsd:string'/></message>" +
				"<portType name='OrderService'><operation name='PlaceOrder'>" +
				"<input message='tns:OrderRequest'/><output message='tns:OrderResponse'/></operation></portType>" +
				"</definitions>");

			// As the WSDL loader form does it: the suite imports the location, the loader reads it.
			PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite suite = new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLSuite();
			// Import only registers the location under prefix wsdl0; the document stays unloaded
			// until the loader runs, as the false Loaded shows.
			PelvoLin.ProcessModeler.Interchange.WSDL.WSDLDocument wsdl = suite.Import(
				PelvoLin.ProcessModeler.Interchange.WSDL.WSDLLocation.MakeFromString("orders.wsdl"), "wsdl0", "Orders");
			Assert.False(wsdl.Loaded);
			// The relative location orders.wsdl names a file in folder, which is passed to the
			// loader together with the suite's documents.
			PelvoLin.ProcessModeler.Interchange.WSDL.WSDLLoader loader =
				new PelvoLin.ProcessModeler.Interchange.WSDL.WSDLLoader(suite.WsdlDocuments, string.Empty, folder);
			// The test waits on this handle, set by LoadingStopped, for up to 10000 ms before
			// reading any results.
			System.Threading.ManualResetEvent stopped = new System.Threading.ManualResetEvent(false);
			List<string> started = new List<string>();
			loader.StartLoadingDocument += delegate(string location) { started.Add(location); };
			loader.LoadingStopped += delegate { stopped.Set(); };
			loader.StartLoading();
			Assert.True(stopped.WaitOne(10000));

			Assert.Equal(new[] { "orders.wsdl" }, started.ToArray());
			Assert.True(wsdl.Loaded);
			Assert.Equal(1, wsdl.Definitions.PortTypes.Count);
			PelvoLin.ProcessModeler.Interchange.WSDL.WSDLOperation operation =
				suite.WsdlDocument("wsdl0").Definitions.GetPortType("OrderService").GetOperationByName("PlaceOrder");
			Assert.Equal(PelvoLin.ProcessModeler.Interchange.WSDL.WSDLOperation.OperationType.RequestResponse, operation.Type);
			Assert.Equal("OrderRequest", operation.GetInputMessageName());
			// The input message name comes back plain, the output one prefixed with the suite
			// prefix wsdl0.
			Assert.Equal("wsdl0:OrderResponse", operation.GetOutputMessageNameWithBpelPrefix());
		}

		[Fact]
		public void XlangsExportWithBam()
		{
			NewSplitMergeDiagram();
			PelvoLin.ProcessModeler.Interchange.XLANGS.XLANGSManager manager =
				new PelvoLin.ProcessModeler.Interchange.XLANGS.XLANGSManager(Package(), new ImplementationCollection(), null);
			Assert.True(manager.SuccessfulAnalyses);
			// The true flag goes with the BAM definition file checked at the end.
			ICollection documents = manager.ExportXLANGSDocuments(folder, Encoding.UTF8, true);
			Assert.Equal(1, documents.Count);

			// The orchestration's designer data sits between the preprocessor lines of the .odx.
			string odx = File.ReadAllText(Path.Combine(folder, "Order handling.odx"));
			// Only the text from "<?xml" up to the first "#endif" is parsed as XML; both markers
			// must be present, or IndexOf returns -1 and Substring throws.
			int xmlStart = odx.IndexOf("<?xml");
			XmlDocument xlangs = new XmlDocument();
			xlangs.LoadXml(odx.Substring(xmlStart, odx.IndexOf("#endif") - xmlStart));
			XmlNamespaceManager ns = Namespaces(xlangs, "om", "http://schemas.microsoft.com/BizTalk/2003/DesignerData");
			XmlNodeList statements = xlangs.SelectNodes("//om:Element[@Type='ServiceBody']/om:Element", ns);
			// Two statements in the service body, as in BPEL: Check as a Task and the split with
			// its merge as one Decision.
			Assert.Equal(2, statements.Count);
			Assert.Equal("Task", ((XmlElement)statements[0]).GetAttribute("Type"));
			Assert.Equal("Decision", ((XmlElement)statements[1]).GetAttribute("Type"));
			XmlNodeList branches = statements[1].SelectNodes("om:Element[@Type='DecisionBranch']", ns);
			Assert.Equal(2, branches.Count);
			Assert.Equal("amount < 100", ((XmlElement)branches[0].SelectSingleNode("om:Property[@Name='Expression']", ns)).GetAttribute("Value"));
			Assert.NotNull(branches[0].SelectSingleNode("om:Element[@Type='Task']/om:Property[@Name='Name' and @Value='Approve']", ns));
			// The else branch holds Reject and has no expression.
			Assert.Null(branches[1].SelectSingleNode("om:Property[@Name='Expression']", ns));
			Assert.NotNull(branches[1].SelectSingleNode("om:Element[@Type='Task']/om:Property[@Name='Name' and @Value='Reject']", ns));

			// The BAM definition: an activity for the process and a view onto it.
			XmlDocument bam = new XmlDocument();
			bam.Load(Path.Combine(folder, "Order handling.xml"));
			XmlNamespaceManager bns = Namespaces(bam, "bam", "http://schemas.microsoft.com/BizTalkServer/2004/10/BAM");
			XmlElement activity = (XmlElement)bam.SelectSingleNode("/bam:BAMDefinition/bam:Activity[@Name='Order handling']", bns);
			// The view refers to the activity by its ID, so the view's ActivityRef must equal the
			// activity's ID attribute.
			Assert.Equal(activity.GetAttribute("ID"), ((XmlElement)bam.SelectSingleNode("//bam:View/bam:ActivityView", bns)).GetAttribute("ActivityRef"));
		}
	}
}
