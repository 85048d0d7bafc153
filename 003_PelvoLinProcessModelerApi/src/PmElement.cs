/*
 * Adapts a core BPMNObject to IPmElement and reads and writes through it. Type and Id come from
 * the object directly, the external id from a system-defined attribute, the name from its display
 * attribute and the documentation from an attribute named Documentation. The attribute getters and
 * GetShapes wrap core collections in the matching Pm collection types, and each of those turns a
 * null source into null.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmElement : IPmElement
    {
        private BPMNObject bpmnObject;

        private PmElement()
        { }

        /// <summary>
        /// Null in gives null out, which lets PmElementModel and the collections pass core lookups
        /// straight through without checking.
        /// </summary>
        public static PmElement Make(BPMNObject bpmnObject)
        {
            if (bpmnObject == null)
            {
                return null;
            }

            PmElement result = new PmElement();
            result.bpmnObject = bpmnObject;

            return result;
        }

        public string Type
        {
            get
            {
                return this.bpmnObject.Name;
            }
        }

        public string Id
        {
            get
            {
                return this.bpmnObject.GetId();
            }
        }

        public string ExternalId
        {
            get
            {
                // A missing ExternalId attribute reads as an empty string, never null; writing
                // goes through SetExternalId instead of this attribute.
                SystemDefinedAttribute attr =
                    this.bpmnObject.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ExternalId);
                if (attr != null)
                {
                    return attr.ToString();
                }

                return string.Empty;
            }
            set
            {
                this.bpmnObject.SetExternalId(value);
            }
        }

        public string Name
        {
            get
            {
                // The getter and the setter both go through GetDisplayAttribute, so Name follows
                // whichever attribute the core object treats as its display attribute.
                return this.bpmnObject.GetDisplayAttribute().GetStringAttributeValue();
            }
            set
            {
                this.bpmnObject.GetDisplayAttribute().SetStringAttributeValue(value);
            }
        }

        public string Documentation
        {
            get
            {
                BPMNAttribute attr = this.bpmnObject.GetAttributeByName("Documentation");
                if (attr != null)
                {
                    return attr.GetStringAttributeValue();
                }
                return string.Empty;
            }
            set
            {
                // If the object has no Documentation attribute, the value is discarded without
                // notice, and the getter keeps returning an empty string.
                BPMNAttribute attr = this.bpmnObject.GetAttributeByName("Documentation");
                if (attr != null)
                {
                    attr.SetStringAttributeValue(value);
                }
            }
        }

        public IPmAttributeCollection GetBPMNAttributes()
        {
            return PmBPMNAttributeCollection.Make(this.bpmnObject.GetAttributesCollection());
        }

        public IPmAttributeCollection GetSystemDefinedAttributes()
        {
            // The true argument is passed unchanged to the core collection getter.
            return PmSystemDefinedAttributeCollection.Make(this.bpmnObject.GetSystemDefinedAttributesCollection(true));
        }

        public IPmAttributeCollection GetUserDefinedAttributes()
        {
            return PmUserDefinedAttributeCollection.Make(this.bpmnObject.GetUserDefinedAttributesCollection());
        }

        public IPmShapeCollection GetShapes()
        {
            // Only a BPMNElement carries shapes; any other BPMNObject gives null rather than an
            // empty collection.
            if (this.bpmnObject is BPMNElement)
            {
                return PmShapeCollection.Make(((BPMNElement)this.bpmnObject).PMShapes);
            }
            return null;
        }

    }
}
