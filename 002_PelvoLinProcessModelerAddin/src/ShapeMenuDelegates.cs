/*
 * Callback signatures for shape context-menu changes and for actions called from a shape menu.
 */
using System;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin
{
	public delegate void AfterContextMenuOfShapeChangedEventHandler(Shape shape, EventArgs e);

	public delegate void CalledFromShapeMenuEventHandler(Shape shape, int menuId, EventArgs e);
}
