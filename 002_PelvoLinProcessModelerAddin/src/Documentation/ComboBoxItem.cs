using System;


namespace PelvoLin.ProcessModeler.Addin.Documentation {

	/// <summary>
	/// Utility class, wrapper for ComboBox containing .pdx files 
	/// </summary>
	public class ComboBoxItem {
			
		/// <summary>
		/// Name of the .pdx file
		/// </summary>
		private   string    pdxName;

		/// <summary>
		/// Full path of the .pdx file
		/// </summary>
		private   string    pdxFullPath;
		
		/// <summary>
		/// no public constructor
		/// </summary>
		private ComboBoxItem() {}
		
		/// <summary>
		/// Constructor
		/// </summary>
		public ComboBoxItem(string pdxName, string pdxFullPath) {
			this.pdxName        = pdxName;
			this.pdxFullPath    = pdxFullPath;
		}
		
		/// <summary>
		/// Returns full path of .pdx file
		/// </summary>
		public string PdxFullPath { 
			get { 
				return this.pdxFullPath; 
			}
		}

		/// <summary>
		/// Returns name of the .pdx file
		/// </summary>
		public string PdxName { 
			get { 
				return this.pdxName; 
			}
		}
	
		
		/// <summary>
		/// String displayed as tooltip tip in the view
		/// </summary>
		public string Tooltip {
			get {
				return this.pdxFullPath;
			}
		}
		
		/// <summary>
		/// implementation of equals 
		/// </summary>
		public override bool Equals(object obj) {
			if (!(obj is ComboBoxItem))
				return false;

			// Equality rests on the full path alone, so two items with different display names but
			// the same path are equal; this matches GetHashCode, which also uses only the path.
			return Tooltip.Equals(((ComboBoxItem)obj).Tooltip);
		}

		/// <summary>
		/// Returns hash code
		/// </summary>
		public override int GetHashCode() {
			// Throws if the item was built with a null path, so a null path cannot go into a
			// hashed collection.
			return this.pdxFullPath.GetHashCode();
		}
		
		/// <summary>
		/// Returns the name of the .pdx file
		/// </summary>
		public override string ToString() {
			// A null name shows as an empty entry in the ComboBox instead of throwing when the
			// list draws it.
			if (this.pdxName == null) {
				return string.Empty;
			}
			return this.pdxName;
		}
	}
}
