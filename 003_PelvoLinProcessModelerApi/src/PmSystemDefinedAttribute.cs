/*
 * Adapts a core SystemDefinedAttribute to IPmAttribute as a single-valued attribute. Value returns
 * the core value unchanged, and the children appear as a nested
 * PmSystemDefinedAttributeCollection, so attributes can be walked as a tree.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmSystemDefinedAttribute : IPmAttribute
    {
        private SystemDefinedAttribute systemDefinedAttribute;

        private PmSystemDefinedAttribute()
        { }

        public static PmSystemDefinedAttribute Make(SystemDefinedAttribute systemDefinedAttribute)
        {
            if (systemDefinedAttribute == null)
            {
                return null;
            }

            PmSystemDefinedAttribute result = new PmSystemDefinedAttribute();
            result.systemDefinedAttribute = systemDefinedAttribute;

            return result;
        }

        public string Type
        {
            get
            {
                return this.systemDefinedAttribute.Name;
            }
        }
        
        public string Name
        {
            get
            {
                return this.systemDefinedAttribute.LocalizedName;
            }
        }

        public object Value
        {
            get
            {
                // The value is returned without the conversion that the BPMN attribute wrapper
                // applies.
                return this.systemDefinedAttribute.Value;
            }
        }

        public int ValuesCount
        {
            get
            {
                // The count is always one, matching GetValue, which answers only index 0.
                return 1;
            }
        }

        public object GetValue(int index)
        {
            // Any other index, negative or greater than zero, returns null instead of throwing.
            if (index == 0)
            {
                return this.Value;
            }
            return null;
        }

        public IPmAttributeCollection ChildAttributes
        {
            get
            {
                // A null child collection from the core attribute becomes null here through Make.
                return PmSystemDefinedAttributeCollection.Make(this.systemDefinedAttribute.GetChildsCollection());
            }
        }

    }
}
