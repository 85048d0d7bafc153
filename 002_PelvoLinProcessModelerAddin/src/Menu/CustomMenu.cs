/*
 * Describes one custom context menu entry and decides whether it applies to the current selection.
 * IsActive compares the selected elements' names with an optional list of allowed element types.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
    /// <summary>
    /// Helper class to represent a single menu entry of the customer context menu entries.
    /// </summary>
    public class CustomMenu
    {
        #region Private objects of class
        private string id;
        private string caption;
        private int faceId;
        private string onAction;
        private ArrayList elementTypes;
        #endregion

        #region Properties
        public CustomMenu(string caption, int faceId, string onAction, ArrayList elementTypes)
        {
            // A new GUID per instance, so entries with equal captions still have distinct ids.
            id = System.Guid.NewGuid().ToString();
            this.caption = caption;
            this.faceId = faceId;
            this.onAction = onAction;
            this.elementTypes = elementTypes;
        }

        public string Id
        {
            get { return id; }
        }

        public string Caption
        {
            get { return caption; }
        }
        
        public int FaceId
        {
            get { return faceId; }
        }
        
        public string OnAction
        {
            get { return onAction; }
        }

        /// <summary>
        /// A null type list means active for any non-empty selection, and an empty list means
        /// active only when nothing is selected. Otherwise every selected element's Name must be in
        /// the list: with types {"Task"}, a selection of Task and Gateway returns false.
        /// </summary>
        public bool IsActive(ArrayList selectedElements)
        {
            if (elementTypes == null)
            {
                // No restrictions applied:
                return (selectedElements.Count > 0);
            }
            else if (elementTypes.Count == 0)
            {
                // No editable element selected:
                return (selectedElements.Count == 0);
            }
            else if (selectedElements.Count == 0)
            {
                return false;
            }
            else
            {
                // Each selected item is cast to BPMNElement.
                foreach (BPMNElement shape in selectedElements)
                {
                    if (!elementTypes.Contains(shape.Name))
                        return false;
                }
            }
            return true;
        }
        #endregion
    }
}
