using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
	/// <summary>
	/// Abstract base-class for all groupings.
	/// </summary>
	public abstract class Grouping
	{
		#region Attributes

		private string name;
		private string localizedName;

		#endregion

		#region Constructor

		protected Grouping( string name, string localizedName )
		{
			this.name = name;
			this.localizedName = localizedName;
		}

		#endregion

		#region Properties

		public string Name
		{
			get
			{
				return name;
			}
		}

		public string LocalizedName
		{
			get
			{
				return localizedName;
			}
		}

		#endregion

		public override string ToString()
		{
			return LocalizedName;
		}

		/// <summary>
		/// Determines the group objects for an element.
		/// </summary>
		/// <param name="element">element to determine the group objects for.</param>
		public abstract ICollection GetGroupObjects( BPMNElement element, RPGroupObject groupObjectForUncontained, VisioDocumentHelper visioDocumentHelper );

		/// <summary>
		/// By default no element is treated as a group element itself; subclasses override this.
		/// </summary>
		public virtual bool IsGroupElement( BPMNElement element )
		{
			return false;
		}

	}
}
