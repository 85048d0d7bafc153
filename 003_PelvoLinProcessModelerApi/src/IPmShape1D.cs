/*
 * Geometry of a one-dimensional shape: its width and height plus the coordinates of its start and
 * end points.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("6200486D-209E-4ce3-83BB-47FAD9277041")]
    public interface IPmShape1D
    {
        double Width { get; }
        double Height { get; }
        double StartX { get; }
        double StartY { get; }
        double EndX { get; }
        double EndY { get; }
    }
}
