/*
 * Registers custom shape or page menus and returns a menu id for each one; UnregisterMenu takes
 * that id back, and UnregisterAllMenus clears every menu.
 */
using System;
using System.Runtime.InteropServices;

namespace PelvoLin.ProcessModeler.Api
{
    [Guid("3134DFC8-BDEE-4307-8338-DB9A72618B69")]
    public interface IPmCustomMenu
    {
        string RegisterShapeMenu(string caption, int faceId, string onAction, string elementTypes);
        string RegisterPageMenu(string caption, int faceId, string onAction);
        bool UnregisterMenu(string menuId);
        int UnregisterAllMenus();
    }
}
