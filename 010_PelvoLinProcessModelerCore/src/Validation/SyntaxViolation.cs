using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// One rule that an object breaks: the code of the rule, the object, and how severe it is.
	/// The severity starts at the rule's default and may be changed by the user view. Created by
	/// <see cref="Violations.Violations.Make"/>.
	/// </summary>
	public class SyntaxViolation
	{
		/// <summary>
		/// Several names stand for each value. The order inside each value matters: Enum.ToString
		/// picks among equal values by a binary search over the names sorted by value, and this
		/// order makes it return Error, Warning, Info and None, the names that the user view
		/// writes and reads back.
		/// </summary>
		public enum TSeverity
		{
			ERROR = 0,
			SEV_ERR = 0,
			Error = 0,
			WARNING = 1,
			Warning = 1,
			SEV_WARN = 1,
			Info = 2,
			INFO = 2,
			SEV_INFO = 2,
			None = 3,
			Hidden = 3,
			HIDDEN = 3,
			SEV_PEDANTIC = 3
		}

		private static int violationsCounter;

		private readonly BPMNObject owner;
		private readonly TViolationCode code;
		private readonly TSeverity defaultSeverity;
		private readonly ValidationGroup validationGroup;
		private readonly ValidationType validationType;
		private TSeverity severity;

		internal SyntaxViolation(BPMNObject owner, TViolationCode code, TSeverity defaultSeverity,
			ValidationGroup validationGroup, ValidationType validationType)
		{
			this.owner = owner;
			this.code = code;
			this.defaultSeverity = defaultSeverity;
			this.severity = defaultSeverity;
			this.validationGroup = validationGroup;
			this.validationType = validationType;
			violationsCounter++;
		}

		/// <summary>
		/// The number of violations made since the last reset (the statistic of a validation run).
		/// </summary>
		public static int GetViolationsCounter()
		{
			return violationsCounter;
		}

		public static void ResetViolationsCounter()
		{
			violationsCounter = 0;
		}

		/// <summary>
		/// The object that breaks the rule; null for a violation that only describes a rule.
		/// </summary>
		public BPMNObject Owner
		{
			get { return owner; }
		}

		public TViolationCode Code
		{
			get { return code; }
		}

		public string CodeAsString
		{
			get { return code.ToString(); }
		}

		public TSeverity Severity
		{
			get { return severity; }
			set { severity = value; }
		}

		public TSeverity DefaultSeverity
		{
			get { return defaultSeverity; }
		}

		public ValidationGroup ValidationGroup
		{
			get { return validationGroup; }
		}

		/// <summary>
		/// The kind of check that finds this violation; clearing the violations of one kind keeps
		/// the others.
		/// </summary>
		public ValidationType ValidationType
		{
			get { return validationType; }
		}

		/// <summary>
		/// The key of the message and of the action in the violation resources.
		/// </summary>
		public string MessageKey
		{
			get { return CodeAsString + ".Message"; }
		}

		public string Message
		{
			get { return Violations.Violations.GetText(MessageKey); }
		}

		/// <summary>
		/// What the user can do about the violation (the tooltip of the violation list).
		/// </summary>
		public string Action
		{
			get { return Violations.Violations.GetText(CodeAsString + ".Action"); }
		}

		/// <summary>
		/// The help topic that explains the rule.
		/// </summary>
		public string ContextHelp
		{
			get { return "violations.htm#" + CodeAsString; }
		}

		public override string ToString()
		{
			return CodeAsString + ": " + Message;
		}
	}
}
