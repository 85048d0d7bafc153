using System.Collections;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Util;
using ResourceHelper=PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
    /// <summary>
    /// No grouping.
    /// All objects are represented by one group object per page.
    /// </summary>
    public class GroupingNone:Grouping
    {
        /// <summary>
        /// Sets the properties for this grouping.
        /// </summary>
        public GroupingNone():base("None",ResourceHelper.Instance.GetStringValue("pm.reporting.grouping.none"))
        {
        }

        #region Grouping Members

        /// <summary>
        /// Ignores the element's position and the uncontained fallback and always returns exactly
        /// one group object for the element's whole diagram, so every element on a page lands in
        /// the same group.
        /// </summary>
        public override ICollection GetGroupObjects(BPMNElement element,RPGroupObject groupObjectForUncontained,VisioDocumentHelper visioDocumentHelper)
        {
            ArrayList groupObjects = new ArrayList();
            groupObjects.Add(new RPGroupObject(element.ElementModel.Diagram));
            return groupObjects;
        }

        #endregion
    }
}
