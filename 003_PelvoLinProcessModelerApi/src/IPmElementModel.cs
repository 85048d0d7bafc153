/*
 * Entry point to the active document's model: its diagram element, all its elements, or the
 * element behind a shape id.
 */
using System;
using System.Runtime.InteropServices;

namespace PelvoLin.ProcessModeler.Api
{
    [Guid("B2425A2E-51F7-486a-B70B-7944A35D040E")]
    public interface IPmElementModel
    {
        IPmElement GetDiagram();
        IPmElementCollection GetElements();
        IPmElement GetElement(string shapeId);
    }
}
