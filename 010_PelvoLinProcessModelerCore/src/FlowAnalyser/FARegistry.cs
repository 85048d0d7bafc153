using System.Collections;
using System.Text;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Core.FlowAnalyser
{
	/// <summary>
	/// Everything one flow analyser made: the objects of the flows, the analysed processes and
	/// the export names of the elements.
	/// </summary>
	public class FARegistry
	{
		private readonly ArrayList faObjects = new ArrayList();
		private readonly ArrayList processes = new ArrayList();
		// external id -> name of the element, in the order the elements were met
		private readonly Hashtable elementNames = new Hashtable();
		private readonly ArrayList externalIds = new ArrayList();
		private readonly Hashtable uniqueNames = new Hashtable();

		internal FARegistry()
		{
		}

		/// <summary>
		/// All objects of all flows analysed, structures included.
		/// </summary>
		public ICollection FAObjects
		{
			get { return faObjects; }
		}

		internal void Add(FAObject faObject)
		{
			faObject.SetRegistry(this);
			faObjects.Add(faObject);
			if (faObject is FAProcess)
			{
				processes.Add(faObject);
			}
			else if (faObject is FAFlowObject && ((FAFlowObject)faObject).GetBPMNFlowObject() != null)
			{
				BPMNFlowObject flowObject = ((FAFlowObject)faObject).GetBPMNFlowObject();
				AddElementName(flowObject.GetExternalId(), flowObject.IsUnnamed() ? TypeName(flowObject) : flowObject.GetName());
			}
		}

		internal void AddElementName(string externalId, string name)
		{
			if (externalId != null && !elementNames.ContainsKey(externalId))
			{
				elementNames[externalId] = name;
				externalIds.Add(externalId);
			}
		}

		/// <summary>
		/// The object that stands for the flow object in the flow: the flow object itself, or,
		/// for a gateway that merges or splits, its merge or else its split. Null when the flow
		/// object was not analysed.
		/// </summary>
		public FAObject GetFAObject(BPMNFlowObject flowObject)
		{
			FAObject found = null;
			foreach (FAObject faObject in faObjects)
			{
				if (faObject is FAFlowObject && ((FAFlowObject)faObject).GetBPMNFlowObject() == flowObject)
				{
					if (faObject is FASimple)
					{
						return faObject;
					}
					if (found == null || faObject is FAMerge)
					{
						found = faObject;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// The analysed processes of the pools (not the sub-processes).
		/// </summary>
		public ICollection GetProcesses()
		{
			ArrayList result = new ArrayList();
			foreach (FAProcess faProcess in processes)
			{
				if (faProcess.IsProcess())
				{
					result.Add(faProcess);
				}
			}
			return result;
		}

		/// <summary>
		/// The analysed sub-process with the given id, or null.
		/// </summary>
		public FAProcess GetSubProcess(string id)
		{
			foreach (FAProcess faProcess in processes)
			{
				if (!faProcess.IsProcess() && faProcess.ProcessOrSubProcess.GetId() == id)
				{
					return faProcess;
				}
			}
			return null;
		}

		/// <summary>
		/// The branch that the flow object splits, or null when it splits none (or the flow is
		/// not structured there).
		/// </summary>
		public FABranch GetSplittingBranch(BPMNFlowObject flowObject)
		{
			foreach (FAObject faObject in faObjects)
			{
				if (faObject is FABranch && ((FABranch)faObject).GetStartSplitBPMNFlowObject() == flowObject)
				{
					return (FABranch)faObject;
				}
			}
			return null;
		}

		/// <summary>
		/// The branches whose ways meet again at the flow object.
		/// </summary>
		public ArrayList GetMergingBranches(BPMNFlowObject flowObject)
		{
			ArrayList result = new ArrayList();
			foreach (FAObject faObject in faObjects)
			{
				if (faObject is FABranch && ((FABranch)faObject).GetEndMergeBPMNFlowObject() == flowObject)
				{
					result.Add(faObject);
				}
			}
			return result;
		}

		/// <summary>
		/// The export name of an element: its name (or its kind when it has none) made an
		/// identifier of letters, digits and underscores. With unique, elements with equal names
		/// get "_2", "_3", ... in the order the analysis met them. An element the analysis did not
		/// meet is named after its external id.
		/// </summary>
		public string GetNameByExternalId(string externalId, bool unique)
		{
			string name = (string)elementNames[externalId];
			if (name == null)
			{
				return ToIdentifier(externalId);
			}
			string identifier = ToIdentifier(name);
			if (!unique)
			{
				return identifier;
			}
			string uniqueName = (string)uniqueNames[externalId];
			if (uniqueName == null)
			{
				int count = 0;
				foreach (string otherId in externalIds)
				{
					if (ToIdentifier((string)elementNames[otherId]).ToLower() == identifier.ToLower())
					{
						count++;
					}
					if (otherId == externalId)
					{
						break;
					}
				}
				uniqueName = count > 1 ? identifier + "_" + count : identifier;
				uniqueNames[externalId] = uniqueName;
			}
			return uniqueName;
		}

		private static string ToIdentifier(string text)
		{
			StringBuilder identifier = new StringBuilder();
			foreach (char c in (text ?? string.Empty).Trim())
			{
				identifier.Append(char.IsLetterOrDigit(c) || c == '_' ? c : '_');
			}
			if (identifier.Length == 0 || char.IsDigit(identifier[0]))
			{
				identifier.Insert(0, '_');
			}
			return identifier.ToString();
		}

		private static string TypeName(BPMNObject bpmnObject)
		{
			string name = bpmnObject.GetType().Name;
			return name.StartsWith("BPMN") ? name.Substring(4) : name;
		}
	}
}
