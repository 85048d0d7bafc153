/*
 * Keeps a table from each violation code to its rule set, check kind and default severity, and
 * turns a code into a SyntaxViolation with those values; it also reads violation texts from the
 * resources embedded beside the class. The static constructor fills the table through Register
 * once, before any static member is used, so Make always sees the full table. Make falls back to
 * the entry of TViolationCode.Unknown for a code that was never registered, so that entry must
 * stay in the table. GetText builds its resource reader on the first call and reuses it for every
 * later key.
 */
using System.Collections;
using System.Reflection;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Validation.Violations
{
	/// <summary>
	/// Makes violations: each code belongs to one rule set (ValidationGroup), is found by one
	/// kind of check (ValidationType) and has a default severity. The messages and actions are
	/// the resources of this class, under "CODE.Message" and "CODE.Action".
	/// </summary>
	public class Violations
	{
		/// <summary>
		/// One entry of the table: the three values that Make copies into every violation of a
		/// code.
		/// </summary>
		private class Rule
		{
			/// <summary>
			/// The rule set as a flag value. The BPMN entries use the combined BPMN value (1|2|4 =
			/// 7), while the export entries each name a single version, such as BPEL11 (16) or
			/// XPDL20 (128).
			/// </summary>
			public ValidationGroup Group;
			/// <summary>
			/// Every registration below uses a single kind (Attribute, Element or Diagram), never
			/// All.
			/// </summary>
			public ValidationType Type;
			public SyntaxViolation.TSeverity Severity;
		}

		/// <summary>
		/// Keyed by the boxed TViolationCode, with Rule values. The Hashtable indexer returns null
		/// for a missing key, and Make relies on that to detect an unregistered code. Only Register
		/// writes to it.
		/// </summary>
		private static readonly Hashtable rules = new Hashtable();
		/// <summary>
		/// Null until the first GetText call, then built once and kept for the life of the process.
		/// </summary>
		private static ResourceHelper resourceHelper;

		/// <summary>
		/// Order does not matter here except for duplicates. Register stores through the indexer,
		/// so a code registered twice keeps its last entry instead of throwing.
		/// </summary>
		static Violations()
		{
			// The fallback entry for Make. Without it, an unregistered code would make the lookup
			// in Make return null and the next line would throw.
			Register(TViolationCode.Unknown, ValidationGroup.BPMN, ValidationType.Attribute, SyntaxViolation.TSeverity.Info);
			Register(TViolationCode.BPMN_START_EVENT_INCOMING_FLOW, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_END_EVENT_OUTGOING_FLOW, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_FLOW_OBJECT_NO_INCOMING_FLOW, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_FLOW_OBJECT_NO_OUTGOING_FLOW, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_GATEWAY_NO_SPLIT_OR_MERGE, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.BPMN_SEQUENCE_FLOW_CROSSES_POOL, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_MESSAGE_FLOW_IN_SAME_POOL, ValidationGroup.BPMN, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPMN_CONDITION_EXPRESSION_MISSING, ValidationGroup.BPMN, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			// Unreachability is judged over a whole process, so this BPMN rule is a Diagram kind
			// check at Warning severity, unlike the Element kind flow checks above it.
			Register(TViolationCode.BPMN_FLOW_OBJECT_UNREACHABLE, ValidationGroup.BPMN, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			// The only entry in the modeler's own rule set, PM (8).
			Register(TViolationCode.UNKNOWN_REPOSITORY_REFERENCE, ValidationGroup.PM, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			// All the numbered BPEL codes are Attribute kind errors of BPEL11 only. As flags,
			// BPEL11 (16) shares its bit with the combined BPEL (48) but has no bit in common with
			// BPEL20 (32).
			Register(TViolationCode.BPEL111201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL112201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL113201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL113202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL120201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL120202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL120203, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL120204, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL121201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL121202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL121203, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL122201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL122202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL122204, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL134201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL141202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL141203, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL180201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL180202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL180203, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL180204, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL180205, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL191201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL191202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL191203, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL191204, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL193201, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL193202, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.BPEL193205, ValidationGroup.BPEL11, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			// From here on, the BPEL11 entries use Element and Diagram kinds, mixed with one
			// Warning.
			Register(TViolationCode.BPELImplementationNoMatchingElements, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.E213_201, ValidationGroup.BPEL11, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.E213_202, ValidationGroup.BPEL11, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.E220_201, ValidationGroup.BPEL11, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.E220_202, ValidationGroup.BPEL11, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			// The block structure codes for joins and forks.
			// ValidationUtil.ValidateSynchronizedJoinGateways takes its join and fork codes as
			// parameters and adds them to the gateways it checks; the kind and severity of such a
			// violation come from this table, not from the caller.
			Register(TViolationCode.PROCESS_BLOCK_STRUCTURE_VIOLATION_JOIN, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_BLOCK_STRUCTURE_VIOLATION_FORK, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_END_EVENT_INCOMING_COMPENSATION_SEQUENCE_FLOW_VIOLATION, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_SEMANTIC_EVENT_BASED_GATEWAY_VIOLATION, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_SEMANTIC_START_NODES_VIOLATION, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_SEMANTIC_STRUCTURE_OF_NODES_VIOLATION, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.PROCESS_SEMANTIC_UNIQUE_NAMES_VIOLATION, ValidationGroup.BPEL11, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			// The XPDL codes up to XpdlInvalidProcessImport belong to XPDL10 (64). A W_ prefix
			// goes with Warning and an EX_ prefix with Error throughout this block.
			Register(TViolationCode.EX_ID_48, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_EV_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.EX_EV_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_EV_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_EE_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.W_EE_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.EX_EE_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_IE_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.EX_IE_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_IE_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_SQ_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_SQ_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_SP_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.EX_TK_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_TK_102, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_TK_103, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_TK_104, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_TK_105, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_TK_106, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_GW_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_GW_101, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.W_GW_103, ValidationGroup.XPDL10, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			// The XPDL10 event and flow support checks look at an element's connections, so they
			// are Element kind errors.
			Register(TViolationCode.XPDL_001_Start_Event_Is_Not_Allowed, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XPDL_002_Target_Event_Is_Not_Supported, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XPDL_003_Intermediate_Event_Is_Not_Supported, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XPDL_005_Outgoing_Sequence_Flows_Are_Not_Supported, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XPDL_012_End_Event_Is_Not_Supported, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XPDL_013_Start_Event_Is_Not_Supported, ValidationGroup.XPDL10, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			// The XPDL10 Diagram kind entries, covering sub-processes, event gateways, processes
			// and gateways.
			Register(TViolationCode.EX_SP_101, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_EG_201, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_EG_202, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.EX_PR_101, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.W_GW_201, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.W_GW_202, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.W_GW_203, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.W_GW_204, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.XpdlInvalidProcessImport, ValidationGroup.XPDL10, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			// The XPDL20 (128) entries: the CODE_ and VPM entries are Diagram warnings, while the
			// signal event entries are Element errors.
			Register(TViolationCode.CODE_333351, ValidationGroup.XPDL20, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.CODE_335351, ValidationGroup.XPDL20, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.CODE_333352, ValidationGroup.XPDL20, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.CODE_335352, ValidationGroup.XPDL20, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.VPM400005, ValidationGroup.XPDL20, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.STARTEVENT_SIGNAL, ValidationGroup.XPDL20, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.INTERMEDIATEEVENT_SIGNAL, ValidationGroup.XPDL20, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.ENDEVENT_SIGNAL, ValidationGroup.XPDL20, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			// The XLANGS (256) best practice entries are all Attribute kind warnings. The
			// structural XLANGS entries that follow are errors, except TE000482.
			Register(TViolationCode.PRACTICE_START_EVENT_TYPE_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_END_EVENT_TYPE_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_INTERMEDIATE_EVENT_TYPE_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_ACTIVITY_MULTIINSTANCE_PARALLEL_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_SUBPROCESS_ADHOC_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_TASK_TYPE_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_COMPLEX_GATEWAY_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_DIAGRAMNAME_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_PROCESSNAME_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_PROCESS_ADHOC_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.PRACTICE_TOKEN_ID_XLANGS, ValidationGroup.XLANGS, ValidationType.Attribute, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.XlangsLinkEventWithIncomingAndOutgoingFlows, ValidationGroup.XLANGS, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XlangsIntermediateEventNeedsOneIncomingFlow, ValidationGroup.XLANGS, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.XlangsActivityMixedOutgoingConditions, ValidationGroup.XLANGS, ValidationType.Element, SyntaxViolation.TSeverity.Error);
			// Uniqueness of names and external ids can only be seen by comparing elements with one
			// another, so these are Diagram kind. ValidationUtil's GetDuplicateNamesOfElements and
			// GetDuplicateExternalIdsOfElements build the name and id groups in which a group of
			// more than one element is a duplicate.
			Register(TViolationCode.MUST_BE_UNIQUE_NAME, ValidationGroup.XLANGS, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.MUST_BE_UNIQUE_EXTERNAL_ID, ValidationGroup.XLANGS, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.TE000482, ValidationGroup.XLANGS, ValidationType.Diagram, SyntaxViolation.TSeverity.Warning);
			// The Simulation (512) rules use all three kinds: a missing start event is a Diagram
			// error, a probability sum is an Element warning, and a negative duration is an
			// Attribute error.
			Register(TViolationCode.SIMULATION_NO_START_EVENT, ValidationGroup.Simulation, ValidationType.Diagram, SyntaxViolation.TSeverity.Error);
			Register(TViolationCode.SIMULATION_PROBABILITY_SUM, ValidationGroup.Simulation, ValidationType.Element, SyntaxViolation.TSeverity.Warning);
			Register(TViolationCode.SIMULATION_NEGATIVE_DURATION, ValidationGroup.Simulation, ValidationType.Attribute, SyntaxViolation.TSeverity.Error);
		}

		/// <summary>
		/// Makes a new Rule for every call, so no two codes share an entry object.
		/// </summary>
		private static void Register(TViolationCode code, ValidationGroup group, ValidationType type, SyntaxViolation.TSeverity severity)
		{
			Rule rule = new Rule();
			rule.Group = group;
			rule.Type = type;
			rule.Severity = severity;
			// Assigns through the indexer rather than Add, so a repeated code overwrites its
			// earlier entry instead of throwing.
			rules[code] = rule;
		}

		/// <summary>
		/// A new violation of the given rule by the object, at the rule's default severity.
		/// </summary>
		public static SyntaxViolation Make(BPMNObject owner, TViolationCode code)
		{
			// The cast of the indexer's null result for an unknown key is null, not an exception.
			Rule rule = (Rule)rules[code];
			if (rule == null)
			{
				// An unregistered code keeps its own code in the violation but takes Unknown's
				// values: group BPMN (7), type Attribute and severity Info.
				rule = (Rule)rules[TViolationCode.Unknown];
			}
			// Every violation gets its severity from the table. Make takes no severity argument,
			// so any other severity must be set after creation.
			return new SyntaxViolation(owner, code, rule.Severity, rule.Group, rule.Type);
		}

		/// <summary>
		/// Returns the text under a resource key, such as a code name followed by ".Message" or
		/// ".Action". The reader is created lazily on the first call.
		/// </summary>
		internal static string GetText(string key)
		{
			if (resourceHelper == null)
			{
				// The resources are embedded beside this class; their name depends on how the
				// project names embedded files, so it is looked up by its ending.
				Assembly assembly = typeof(Violations).Assembly;
				// The fallback base name, used when no embedded resource has the expected ending;
				// it is the class's full name, including its namespace.
				string baseName = typeof(Violations).FullName;
				// The loop does not stop at the first match, so if several resources end the same
				// way, the last one listed wins.
				foreach (string name in assembly.GetManifestResourceNames())
				{
					if (name.EndsWith("Validation.Violations.Violations.resources"))
					{
						// Strips the 10 characters of ".resources". For example, a resource named
						// "A.Validation.Violations.Violations.resources" gives the base name
						// "A.Validation.Violations.Violations".
						baseName = name.Substring(0, name.Length - ".resources".Length);
					}
				}
				// Cached in the static field, so the manifest scan runs only once.
				resourceHelper = new ResourceHelper(baseName, assembly);
			}
			return resourceHelper.GetStringValue(key);
		}
	}
}
