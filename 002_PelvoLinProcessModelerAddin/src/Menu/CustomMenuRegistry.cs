using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common;

namespace PelvoLin.ProcessModeler.Addin.Menu
{
    /// <summary>
    /// administrates custom menues
    /// </summary>
    public class CustomMenuRegistry
    {
        /// <summary>
        /// Kept in insertion order; GetActiveCustomMenues returns matches in that same order.
        /// </summary>
        private ArrayList customMenus = new ArrayList();

        public CustomMenuRegistry()
        {
        }

        /// <summary>
        /// adds a new menu
        /// </summary>
        /// <param name="caption">the display-text of menu element</param>
        /// <param name="faceId">face id of the menu element</param>
        /// <param name="onAction">action to be executed on selecting</param>
        /// <param name="elementTypes">element-types to be included</param>
        /// <returns>id of the new menu</returns>
        public string Add(string caption, int faceId, string onAction, ArrayList elementTypes)
        {
            CustomMenu customMenu = new CustomMenu(caption, faceId, onAction, elementTypes);
            customMenus.Add(customMenu);
            return customMenu.Id;
        }

        /// <summary>
        /// removes a menu
        /// </summary>
        /// <param name="id">id of menu entry to be removed</param>
        /// <returns>true when successfully removed, false otherwise</returns>
        public bool Remove(string id)
        {
            // Returning right after Remove keeps the enumeration from continuing over the changed
            // list. If several menus share an id, only the first is removed.
            foreach (CustomMenu customMenu in customMenus)
            {
                if (customMenu.Id == id)
                {
                    customMenus.Remove(customMenu);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// removes all custom menus stored in registry
        /// </summary>
        public int RemoveAll()
        {
            // Returns the number of menus removed; zero when the registry was already empty.
            int count = customMenus.Count;
            customMenus.Clear();
            return count;
        }

        /// <summary>
        /// use to suppress unnecessary regeneration of active menues
        /// </summary>
        public bool HasCustomMenues
        {
            get {  return customMenus.Count > 0; }
        }

        /// <summary>
        /// gets active menus
        /// </summary>
        /// <param name="selectedElements">current selection</param>
        /// <returns>list of active custommenus</returns>
        public ICollection GetActiveCustomMenues(ArrayList selectedElements)
        {
            ArrayList customMenuList = new ArrayList();
            // A new list is built on each call, so callers can change the result without touching
            // the registry.
            foreach (CustomMenu customMenu in customMenus)
            {
                if (customMenu.IsActive(selectedElements))
                    customMenuList.Add(customMenu);
            }
            return customMenuList;
        }
    }
}
