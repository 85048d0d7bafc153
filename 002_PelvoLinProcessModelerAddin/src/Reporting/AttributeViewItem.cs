/*
 * Pairs a localized display label with a target type string, so a list control shows the label
 * through ToString while callers read the type back through ElementTargetType. The static
 * AttributeViewItems property supplies the fixed set of entries: an all-attributes entry first,
 * then Bpmn, System and User.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
    public class AttributeViewItem
    {
        private readonly string localizedName;
        private readonly string rootTargetType;

        public AttributeViewItem(string localizedName, string rootTargetType)
        {
            this.localizedName = localizedName;
            this.rootTargetType = rootTargetType;
        }

        public string ElementTargetType
        {
            get { return rootTargetType; }
        }

        public override string ToString()
        {
            return localizedName;
        }

        /// <summary>
        /// Builds a new list of four items on every read, so changing one returned collection does
        /// not affect the next.
        /// </summary>
        public static ICollection AttributeViewItems
        {
            get
            {
                ArrayList viewItems = new ArrayList();

                // The first entry carries a null target type, so ElementTargetType returns null
                // for it.
                viewItems.Add(
                    new AttributeViewItem(
                        CoreResourceHelper.Instance.GetStringValue("pm.reporting.view.attributes.all"),
                        null));
                viewItems.Add(new AttributeViewItem(
                                  CoreResourceHelper.Instance.GetStringValue("pm.reporting.view.attributes.bpmn"),
                                  "Bpmn"));
                viewItems.Add(new AttributeViewItem(
                                  CoreResourceHelper.Instance.GetStringValue("pm.reporting.view.attributes.system"),
                                  "System"));
                viewItems.Add(new AttributeViewItem(
                                  CoreResourceHelper.Instance.GetStringValue("pm.reporting.view.attributes.user"),
                                  "User"));

                return viewItems;
            }
        }
    }
}
