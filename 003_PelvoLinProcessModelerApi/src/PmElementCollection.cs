/*
 * Wraps a non-generic collection of core BPMNElement objects and answers every lookup with a
 * linear scan, wrapping each match in a new PmElement. Enumeration casts each item to BPMNElement,
 * so the source must hold only that type.
 */
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Api
{
    public class PmElementCollection : IPmElementCollection
    {
        private ICollection bpmnElements;

        private PmElementCollection()
        { }

        public static PmElementCollection Make(ICollection bpmnElements)
        {
            if (bpmnElements == null)
            {
                return null;
            }

            PmElementCollection result = new PmElementCollection();
            result.bpmnElements = bpmnElements;

            return result;
        }

        public int Count
        {
            get
            {
                return this.bpmnElements.Count;
            }
        }

        public IPmElement GetElement(int index)
        {
            // Counts positions during enumeration; an index outside 0 to Count-1 returns null.
            int i = 0;
            foreach (BPMNElement element in this.bpmnElements)
            {
                if (i == index)
                {
                    return PmElement.Make(element);
                }
                i++;
            }
            return null;
        }

        public IPmElement GetElementById(string id)
        {
            foreach (BPMNElement element in this.bpmnElements)
            {
                // Uses ordinal string equality, and the first element with this id wins.
                if (element.GetId() == id)
                {
                    return PmElement.Make(element);
                }
            }
            return null;
        }

        public IPmElement GetElementByName(string name)
        {
            foreach (BPMNElement element in this.bpmnElements)
            {
                // Elements flagged IsUnnamed are skipped even if their DisplayText equals name.
                // When names repeat, the first in enumeration order is returned.
                if (!element.IsUnnamed() && element.DisplayText == name)
                {
                    return PmElement.Make(element);
                }
            }
            return null;
        }

        public IPmElementCollection GetElementsByType(string type)
        {
            // The list is never null, so no match gives an empty collection rather than null, and
            // the result can be filtered again.
            ArrayList elements = new ArrayList();
            foreach (BPMNElement element in this.bpmnElements)
            {
                if (element.Name == type)
                {
                    elements.Add(element);
                }
            }
            return PmElementCollection.Make(elements);
        }
    }
}
