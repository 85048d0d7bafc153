/*
 * Wraps a collection of core PMShape objects and returns, by position, a PmShape1D or PmShape2D
 * wrapper typed as object.
 */
using System.Collections.Generic;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmShapeCollection : IPmShapeCollection
    {
        private ICollection pmShapes;

        private PmShapeCollection()
        { }

        public static PmShapeCollection Make(ICollection pmShapes)
        {
            if (pmShapes == null)
            {
                return null;
            }

            PmShapeCollection result = new PmShapeCollection();
            result.pmShapes = pmShapes;

            return result;
        }

        public int Count
        {
            get
            {
                return this.pmShapes.Count;
            }
        }

        public object GetShape(int index)
        {
            // Enumeration casts each item to PMShape, and reaching an index takes a linear walk.
            int i = 0;
            foreach (PMShape pmShape in this.pmShapes)
            {
                if (i == index)
                {
                    // A shape at the index that is neither PMShape1D nor PMShape2D falls through:
                    // the counter moves past it and the method ends with null. For example, index
                    // 1 holding such a shape returns null.
                    if (pmShape is PMShape1D)
                    {
                        return PmShape1D.Make((PMShape1D)pmShape);
                    }
                    else if (pmShape is PMShape2D)
                    {
                        return PmShape2D.Make((PMShape2D)pmShape);
                    }
                }
                i++;
            }
            return null;
        }

    }
}
