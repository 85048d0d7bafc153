/*
 * Wraps a collection of core SystemDefinedAttribute objects and builds a new
 * PmSystemDefinedAttribute wrapper on each lookup. It serves both for an element's system-defined
 * attributes and for an attribute's children. Enumeration casts each item to
 * SystemDefinedAttribute, so the source must hold only that type.
 */
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Api
{
    public class PmSystemDefinedAttributeCollection : IPmAttributeCollection
    {
        private ICollection systemDefinedAttributes;

        private PmSystemDefinedAttributeCollection()
        { }

        public static PmSystemDefinedAttributeCollection Make(ICollection systemDefinedAttributes)
        {
            if (systemDefinedAttributes == null)
            {
                return null;
            }

            PmSystemDefinedAttributeCollection result = new PmSystemDefinedAttributeCollection();
            result.systemDefinedAttributes = systemDefinedAttributes;

            return result;
        }

        public int Count
        {
            get
            {
                return this.systemDefinedAttributes.Count;
            }
        }

        public IPmAttribute GetAttribute(int index)
        {
            // Finds the position by a linear walk; an index outside 0 to Count-1 returns null, for
            // example index 3 of three items.
            int i = 0;
            foreach (SystemDefinedAttribute systemDefinedAttribute in this.systemDefinedAttributes)
            {
                if (i == index)
                {
                    return PmSystemDefinedAttribute.Make(systemDefinedAttribute);
                }
                i++;
            }
            return null;
        }

        public IPmAttribute GetAttributeByType(string type)
        {
            foreach (SystemDefinedAttribute systemDefinedAttribute in this.systemDefinedAttributes)
            {
                // Matches Name exactly by ordinal comparison, with no ConditionsFulfilled filter,
                // unlike the BPMN collection; the first match wins.
                if (systemDefinedAttribute.Name == type)
                {
                    return PmSystemDefinedAttribute.Make(systemDefinedAttribute);
                }
            }
            return null;
        }

    }
}
