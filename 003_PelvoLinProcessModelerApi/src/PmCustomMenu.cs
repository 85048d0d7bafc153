/*
 * Passes menu calls on to the CustomMenuRegistry of VisibleVisioDocument.ActiveDocumentInstance.
 * Each call first requires the ReadAPI or the WriteAPI license feature to be executable, then
 * requires an active document. If either check fails, the call returns null, false or 0 instead of
 * throwing. Shape and page menus share RegisterMenu and differ only in the type list they pass on.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Addin;

namespace PelvoLin.ProcessModeler.Api
{
    public class PmCustomMenu : IPmCustomMenu
    {
        public PmCustomMenu()
        { }

        public string RegisterShapeMenu(string caption, int faceId, string onAction, string elementTypes)
        {
            ArrayList types = null;
            // A null or empty elementTypes leaves types null, and that null goes to the registry
            // as is, unlike the empty list a page menu sends.
            if (elementTypes != null && elementTypes != string.Empty)
            {
                types = new ArrayList();
                string[] typeArray = elementTypes.Split(new char[] {','});
                for (int i = 0; i < typeArray.Length; i++)
                {
                    // Empty pieces are dropped before trimming; for example, "Task,,Gateway "
                    // yields Task and Gateway.
                    if (typeArray[i] != string.Empty)
                    {
                        types.Add(typeArray[i].Trim());
                    }
                }
            }

            return this.RegisterMenu(caption, faceId, onAction, types);
        }

        public string RegisterPageMenu(string caption, int faceId, string onAction)
        {
            // A new, empty list is sent rather than null; this is the only difference from a shape
            // menu registration.
            return this.RegisterMenu(caption, faceId, onAction, new ArrayList());
        }

        public bool UnregisterMenu(string id)
        {
            // Either feature alone is enough, so a license with only ReadAPI can still remove
            // menus.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return false;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return false;
            }

            return VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.Remove(id);
        }

        public int UnregisterAllMenus()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return 0;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return 0;
            }

            return VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.RemoveAll();
        }

        /// <summary>
        /// Shared by both register methods and applies the same two guards as the unregister
        /// methods. A failed guard returns null, so callers receive no menu id.
        /// </summary>
        private string RegisterMenu(
            string caption, int faceId, string onAction, ArrayList elementTypes)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return null;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return null;
            }

            return VisibleVisioDocument.ActiveDocumentInstance.CustomMenuRegistry.Add(
                caption, faceId, onAction, elementTypes);
        }

    }
}
