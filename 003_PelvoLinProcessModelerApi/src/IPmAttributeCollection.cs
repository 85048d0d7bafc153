/*
 * Read-only set of attributes that can be read by position or by type key; the implementations
 * return null when nothing matches.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("94776BF6-5445-4b16-A33F-8AB45A9C0D8A")]
    public interface IPmAttributeCollection
    {
        int Count { get; }
        IPmAttribute GetAttribute(int index);
        IPmAttribute GetAttributeByType(string type);
    }
}
