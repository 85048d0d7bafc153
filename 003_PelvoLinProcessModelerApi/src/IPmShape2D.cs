/*
 * Geometry of a two-dimensional shape: its width and height plus its location as X and Y.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("F5CEDEEB-0A99-4dc4-AA15-962EACD2C767")]
    public interface IPmShape2D
    {
        double Width { get; }
        double Height { get; }
        double X { get; }
        double Y { get; }
    }
}
