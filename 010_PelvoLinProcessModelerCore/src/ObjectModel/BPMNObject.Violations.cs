using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>The violations that validation found on the object.</summary>
	public abstract partial class BPMNObject
	{
		/// <summary>How an object's violations show: the most severe shown one, View when all are hidden, None without any.</summary>
		public enum ViolationLevel
		{
			None,
			View,
			Info,
			Warning,
			Error
		}

		private ArrayList violations = new ArrayList();

		public void AddViolation(TViolationCode code)
		{
			violations.Add(PelvoLin.ProcessModeler.Core.Validation.Violations.Violations.Make(this, code));
		}

		public ArrayList GetViolationsCollection()
		{
			return violations;
		}

		public ArrayList GetViolationsCollection(SyntaxViolation.TSeverity severity)
		{
			ArrayList result = new ArrayList();
			foreach (SyntaxViolation violation in violations)
				if (violation.Severity == severity)
					result.Add(violation);
			return result;
		}

		/// <summary>Removes the violations of the given validation types.</summary>
		public void ClearViolations(ValidationType types)
		{
			foreach (SyntaxViolation violation in new ArrayList(violations))
				if ((violation.ValidationType & types) != 0)
					violations.Remove(violation);
		}

		/// <summary>A code listed by the user gets the listed severity; every other violation its default severity.</summary>
		public void FilterViolations(Hashtable userViolations)
		{
			foreach (SyntaxViolation violation in violations)
			{
				if (userViolations != null && userViolations.ContainsKey(violation.Code))
					violation.Severity = (SyntaxViolation.TSeverity)userViolations[violation.Code];
				else
					violation.Severity = violation.DefaultSeverity;
			}
		}

		public ViolationLevel GetViolationLevel()
		{
			return GetViolationLevel(false, false, false);
		}

		public ViolationLevel GetViolationLevel(bool hideErrors, bool hideWarnings, bool hideInfos)
		{
			if (violations.Count == 0)
				return ViolationLevel.None;
			ViolationLevel level = ViolationLevel.View;
			foreach (SyntaxViolation violation in violations)
			{
				ViolationLevel shown = ViolationLevel.View;
				if (violation.Severity == SyntaxViolation.TSeverity.Error && !hideErrors)
					shown = ViolationLevel.Error;
				else if (violation.Severity == SyntaxViolation.TSeverity.Warning && !hideWarnings)
					shown = ViolationLevel.Warning;
				else if (violation.Severity == SyntaxViolation.TSeverity.Info && !hideInfos)
					shown = ViolationLevel.Info;
				if (shown > level)
					level = shown;
			}
			return level;
		}

		/// <summary>
		/// Lets the validator check the object at each class level it has a check for, from
		/// BPMNObject down to the object's own class.
		/// </summary>
		public void Validate(IValidator validator)
		{
			validator.Validate(this);
			if (this is BPMNDiagram) validator.Validate((BPMNDiagram)this);
			if (this is BPMNProcess) validator.Validate((BPMNProcess)this);
			if (this is BPMNPool) validator.Validate((BPMNPool)this);
			if (this is BPMNFlowObject) validator.Validate((BPMNFlowObject)this);
			if (this is BPMNActivity) validator.Validate((BPMNActivity)this);
			if (this is BPMNTask) validator.Validate((BPMNTask)this);
			if (this is BPMNSubProcess) validator.Validate((BPMNSubProcess)this);
			if (this is BPMNGateway) validator.Validate((BPMNGateway)this);
			if (this is BPMNStartEvent) validator.Validate((BPMNStartEvent)this);
			if (this is BPMNIntermediateEvent) validator.Validate((BPMNIntermediateEvent)this);
			if (this is BPMNEndEvent) validator.Validate((BPMNEndEvent)this);
			if (this is BPMNSequenceFlow) validator.Validate((BPMNSequenceFlow)this);
			if (this is BPMNMessageFlow) validator.Validate((BPMNMessageFlow)this);
		}
	}
}
