/*
 * Adapts a core UserDefinedAttribute to IPmAttribute as a single-valued attribute. Its value is
 * returned unchanged, and its children form a nested PmUserDefinedAttributeCollection, so
 * attributes can be walked as a tree.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmUserDefinedAttribute : IPmAttribute
    {
        private UserDefinedAttribute userDefinedAttribute;

        private PmUserDefinedAttribute()
        { }

        public static PmUserDefinedAttribute Make(UserDefinedAttribute userDefinedAttribute)
        {
            if (userDefinedAttribute == null)
            {
                return null;
            }

            PmUserDefinedAttribute result = new PmUserDefinedAttribute();
            result.userDefinedAttribute = userDefinedAttribute;

            return result;
        }

        public string Type
        {
            get
            {
                return this.userDefinedAttribute.Name;
            }
        }
        
        public string Name
        {
            get
            {
                // Name returns the same core Name as Type; no localized name is read for this
                // attribute kind.
                return this.userDefinedAttribute.Name;
            }
        }

        public object Value
        {
            get
            {
                return this.userDefinedAttribute.Value;
            }
        }

        public int ValuesCount
        {
            get
            {
                // The count is fixed at one, matching GetValue, which answers only index 0.
                return 1;
            }
        }

        public object GetValue(int index)
        {
            // Any other index, including a negative one, returns null rather than throwing.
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
                // A null child collection from the core attribute becomes null through Make.
                return PmUserDefinedAttributeCollection.Make(this.userDefinedAttribute.GetChildsCollection());
            }
        }

    }
}
