/*
 * Wraps a non-generic collection of core BPMNAttribute objects as an IPmAttributeCollection and
 * builds a new PmBPMNAttribute wrapper on each lookup. Enumeration casts every item to
 * BPMNAttribute, so the source must contain only that type.
 */
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Api
{
    public class PmBPMNAttributeCollection : IPmAttributeCollection
    {
        private ICollection bpmnAttributes;

        private PmBPMNAttributeCollection()
        { }

        public static PmBPMNAttributeCollection Make(ICollection bpmnAttributes)
        {
            if (bpmnAttributes == null)
            {
                return null;
            }

            PmBPMNAttributeCollection result = new PmBPMNAttributeCollection();
            result.bpmnAttributes = bpmnAttributes;

            return result;
        }

        public int Count
        {
            get
            {
                return this.bpmnAttributes.Count;
            }
        }

        public IPmAttribute GetAttribute(int index)
        {
            // Finds the position by counting during enumeration, so access is linear. An index
            // below zero, or at or past Count, returns null; for example, index 2 of three items
            // returns the third.
            int i = 0;
            foreach (BPMNAttribute bpmnAttribute in this.bpmnAttributes)
            {
                if (i == index)
                {
                    return PmBPMNAttribute.Make(bpmnAttribute);
                }
                i++;
            }
            return null;
        }

        public IPmAttribute GetAttributeByType(string type)
        {
            foreach (BPMNAttribute bpmnAttribute in this.bpmnAttributes)
            {
                // Unlike GetAttribute and Count, this lookup skips attributes whose
                // ConditionsFulfilled is false. It returns the first remaining attribute whose
                // Name equals type by ordinal comparison.
                if (bpmnAttribute.ConditionsFulfilled() && bpmnAttribute.Name == type)
                {
                    return PmBPMNAttribute.Make(bpmnAttribute);
                }
            }
            return null;
        }

    }
}
