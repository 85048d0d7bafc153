/*
 * Set of elements read by position, id or name; GetElementsByType returns a filtered collection of
 * the same kind, so filters can be chained.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("BC526FFB-7AC2-4429-AB75-2E164FDBC711")]
    public interface IPmElementCollection
    {
        int Count { get; }
        IPmElement GetElement(int index);
        IPmElement GetElementById(string id);
        IPmElement GetElementByName(string name);
        IPmElementCollection GetElementsByType(string type);
    }
}
