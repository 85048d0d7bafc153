/*
 * Wraps a collection of core UserDefinedAttribute objects and creates a new PmUserDefinedAttribute
 * wrapper per lookup. It is used for an element's user-defined attributes and for an attribute's
 * children. Enumeration casts each item to UserDefinedAttribute, so the source must contain only
 * that type.
 */
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmUserDefinedAttributeCollection : IPmAttributeCollection
    {
        private ICollection userDefinedAttributes;

        private PmUserDefinedAttributeCollection()
        { }

        public static PmUserDefinedAttributeCollection Make(ICollection userDefinedAttributes)
        {
            if (userDefinedAttributes == null)
            {
                return null;
            }

            PmUserDefinedAttributeCollection result = new PmUserDefinedAttributeCollection();
            result.userDefinedAttributes = userDefinedAttributes;

            return result;
        }

        public int Count
        {
            get
            {
                return this.userDefinedAttributes.Count;
            }
        }

        public IPmAttribute GetAttribute(int index)
        {
            // Walks linearly to the position; for example, index 0 returns the first item, and an
            // index at or past Count returns null.
            int i = 0;
            foreach (UserDefinedAttribute userDefinedAttribute in this.userDefinedAttributes)
            {
                if (i == index)
                {
                    return PmUserDefinedAttribute.Make(userDefinedAttribute);
                }
                i++;
            }
            return null;
        }

        public IPmAttribute GetAttributeByType(string type)
        {
            foreach (UserDefinedAttribute userDefinedAttribute in this.userDefinedAttributes)
            {
                // Compares Name exactly by ordinal comparison; when names repeat, only the first
                // in enumeration order can be reached this way.
                if (userDefinedAttribute.Name == type)
                {
                    return PmUserDefinedAttribute.Make(userDefinedAttribute);
                }
            }
            return null;
        }

    }
}
