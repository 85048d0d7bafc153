using System;
using System.Collections;

using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Addin.Validation {

	/// <summary>
	/// Progress-module compatible validator
	/// </summary>
	public class StepValidator : IJobExecutor {

		/// <summary>
		/// User view to be validated
		/// </summary>
		private PelvoLin.ProcessModeler.Addin.Preference.UserView userView;

		/// <summary>
		/// Collection of all validators to run
		/// </summary>
		private ArrayList validators;

		/// <summary>
		/// Iterator of collection of BPM entities to validate
		/// </summary>
		private System.Collections.IEnumerator validatables;

		private BPMNObject currentValidatable;

		/// <summary>
		/// Total number of jobs
		/// </summary>
		private   int jobsTotal;

		/// <summary>
		/// Number of executed jobs
		/// </summary>
		private   int jobsExecuted;

		/// <summary>
		/// Constructor.
		/// </summary>
		public StepValidator(PelvoLin.ProcessModeler.Addin.Preference.UserView userView, ICollection validatables) {
			this.userView = userView;

			this.validators = new ArrayList();

			// The enumerator is taken once here, so changing the collection afterwards breaks
			// iteration.
			this.validatables = validatables.GetEnumerator();
			this.validatables.Reset();
			
			// init stats
			this.jobsTotal   = validatables.Count;
			// The violation counter is shared and reset per validator, so the second statistic
			// counts only violations from this run; creating another StepValidator mid-run resets
			// it too.
			SyntaxViolation.ResetViolationsCounter();
		}
	
		/// <summary>
		/// Adds new validator to run.
		/// </summary>
		public void Add(IValidator validator) {
			this.validators.Add(validator);
		}


		/// <summary>
		/// Runs every registered validator on one object per call; validators added after iteration
		/// starts apply only to the remaining objects.
		/// </summary>
		public bool Next() {
			if (validatables.MoveNext()) {
				// Every item must be a BPMNObject or the cast throws.
				currentValidatable = (BPMNObject) validatables.Current;

				foreach(IValidator validator in validators) {
					currentValidatable.Validate(validator);
				}
				
				jobsExecuted++;
				
				return true;
			}

			return false;
		}

	
		public int Count {
			get {
				return this.jobsTotal;
			}
		}

		/// <summary>
		/// Stays on the last object after iteration ends; empty before the first Next.
		/// </summary>
		public string JobInfo {
			get {
				if (currentValidatable != null)
					return currentValidatable.DisplayText;
				else
					return "";
			}
		}

		public string Statistic1 {
			get {
				return this.jobsExecuted.ToString();
			}
		}

		/// <summary>
		/// Reports violations found so far, not a job count as in the conversion step.
		/// </summary>
		public string Statistic2 {
			get {
				return SyntaxViolation.GetViolationsCounter().ToString();
			}
		}

		/// <summary>
		/// Returns localized caption for description of current job
		/// </summary>
		public string JobInfoCaption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.validation.progress.form.label.currentjob") ;
			}
		}

		/// <summary>
		/// Returns localized caption for description of first statistic
		/// </summary>
		public string Statistic1Caption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.validation.progress.form.label.statistic1") ;
			}
		}
	
		/// <summary>
		/// Returns localized caption for description of second statistic
		/// </summary>
		public string Statistic2Caption {
			get {
				return CoreResourceHelper.Instance.GetStringValue("pm.validation.progress.form.label.statistic2") ;
			}
		}
	}
}
