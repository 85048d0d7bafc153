/*
 * Shapes read by position; GetShape returns object because an entry may be a 1D or a 2D shape
 * view.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("AEC4E6AA-7B4A-424e-B7EA-AF73A4A12467")]
    public interface IPmShapeCollection
    {
        int Count { get; }
        object GetShape(int index);
    }
}
