/*
 * Groups report elements by the pool that contains them: a flow object maps to its pool, a lane to
 * its parent pool, and any other element, or one with no pool, gets the supplied fallback group
 * object for uncontained elements. The result holds at most one group object, or none when no
 * fallback is given.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
	public class GroupingPools : Grouping
	{
		#region Constructor

		/// <summary>
		/// The fixed name "Pools" identifies the grouping, while the display name comes from the
		/// resource strings and is what ToString returns.
		/// </summary>
		public GroupingPools()
			: base( "Pools", CoreResourceHelper.Instance.GetStringValue( "pm.reporting.grouping.pool" ) )
		{
		}

		#endregion

		public override ICollection GetGroupObjects( BPMNElement element, RPGroupObject groupObjectForUncontained, VisioDocumentHelper visioDocumentHelper)
		{
			ArrayList groupObjects = new ArrayList();

			if ( element is BPMNFlowObject )
			{
				if ( ((BPMNFlowObject)element).HasPool() )
				{
					groupObjects.Add( new RPGroupObject( ((BPMNFlowObject)element).GetPool() ) );
				}
			}
			else if ( element is BPMNLane )
			{
				if ( ( ( BPMNLane )element ).HasParentPool() )
				{
					groupObjects.Add( new RPGroupObject( ( ( BPMNLane )element ).GetParentPool() ) );
				}
			}

			if ( groupObjects.Count == 0 && groupObjectForUncontained != null )
			{
				groupObjects.Add( groupObjectForUncontained );
			}

			return groupObjects;
		}

		public override bool IsGroupElement( BPMNElement element )
		{
			return element is BPMNPool;
		}
	}
}
