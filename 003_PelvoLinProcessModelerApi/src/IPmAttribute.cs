/*
 * Read-only view of one attribute: its type key, display name, a primary value, values by index
 * and optional nested child attributes.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("CFC50262-B7D7-4127-BC16-8974914C5DD5")]
    public interface IPmAttribute
    {
        string Type { get; }
        string Name { get; }
        object Value { get; }
        int ValuesCount { get; }
        object GetValue(int index);
        IPmAttributeCollection ChildAttributes { get; }
    }
}
