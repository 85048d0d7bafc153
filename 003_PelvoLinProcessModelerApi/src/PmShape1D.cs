/*
 * Read-only IPmShape1D view over a core PMShape1D. Every property reads Size, Start or End at the
 * moment of access, and the wrapper caches nothing.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmShape1D : IPmShape1D
    {
        private PMShape1D pmShape1D;

        private PmShape1D()
        { }

        /// <summary>
        /// This is the only way to construct the view; a null shape gives null.
        /// </summary>
        public static PmShape1D Make(PMShape1D pmShape1D)
        {
            if (pmShape1D == null)
            {
                return null;
            }

            PmShape1D result = new PmShape1D();
            result.pmShape1D = pmShape1D;

            return result;
        }

        public double Width
        {
            get
            {
                // Width and Height come from the shape's Size and are independent of the Start and
                // End points below.
                return this.pmShape1D.Size.Width;
            }
        }

        public double Height
        {
            get
            {
                return this.pmShape1D.Size.Height;
            }
        }

        public double StartX
        {
            get
            {
                // The start coordinates come from Start and the end coordinates from End; the two
                // are never mixed.
                return this.pmShape1D.Start.X;
            }
        }

        public double StartY
        {
            get
            {
                return this.pmShape1D.Start.Y;
            }
        }

        public double EndX
        {
            get
            {
                return this.pmShape1D.End.X;
            }
        }

        public double EndY
        {
            get
            {
                return this.pmShape1D.End.Y;
            }
        }

    }
}
