using System;
using System.Collections;


namespace PelvoLin.ProcessModeler.Addin.Validation {

	/// <summary>
	/// Fixed provider: it hands back the one collection given at construction whatever scope is
	/// asked for.
	/// </summary>
	public class ViolationProvider : IViolationProvider {

		private   ViolationProviderType   type;
		private   ICollection             violations;
		private   string                  caption;
		private   string                  info;

		/// <summary>
		/// Constructor for stubb ViolationProvider.
		/// </summary>
		public ViolationProvider(ViolationProviderType type, ICollection violations,
			string caption, string info) {
			
			this.type        = type;
			this.violations  = violations;
			this.caption     = caption;
			this.info        = info;
		}


		/// <summary>
		/// Returns violations of current selection.
		/// </summary>
		public ICollection CurrentSelectionViolations() {
			// Selection, sheet and diagram all return the same collection reference, not copies.
			return this.violations;
		}
		
		
		/// <summary>
		/// Returns violations of current sheet in modeler
		/// </summary>
		public ICollection CurrentSheetViolations() {
			return this.violations;
		}	
		
		
		/// <summary>
		/// Returns violations of whole diagram - validates subsheets
		/// too.
		/// </summary>
		public ICollection DiagramViolations() {
			return this.violations;
		}	


		/// <summary>
		/// Returns type of calling validate module.
		/// <seealso cref="PelvoLin.ProcessModeler.Addin.Validation.IViolationProvider"/>
		/// </summary>
		public ViolationProviderType Type {
			get {
				return this.type;
			}
		}

		/// <summary>
		/// Returns localized caption appropriate to task.
		/// </summary>
		public string Caption {
			get {
				return this.caption;
			}
		}

		/// <summary>
		/// Returns localized info appropriate to itask.
		/// </summary>
		public string Info {
			get {
				return this.info;
			}
		}

	}
}
