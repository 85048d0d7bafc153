/*
 * View of one model element: read-only type and id, an editable external id, name and
 * documentation, three separate attribute groups, and the element's shapes.
 */
using System;
using System.Runtime.InteropServices;


namespace PelvoLin.ProcessModeler.Api
{
    [Guid("5FAC75DA-BEA5-4d56-A84B-8EFA6712C230")]
    public interface IPmElement
    {

        string Type { get; }

        string Id { get; }

        string ExternalId { get; set; }

        string Name { get; set; }

        string Documentation { get; set; }

        IPmAttributeCollection GetBPMNAttributes();

        IPmAttributeCollection GetSystemDefinedAttributes();

        IPmAttributeCollection GetUserDefinedAttributes();

        IPmShapeCollection GetShapes();

    }
}
