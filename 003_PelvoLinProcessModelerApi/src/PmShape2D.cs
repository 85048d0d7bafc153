/*
 * Read-only IPmShape2D view over a core PMShape2D. Every property reads the shape's Size or
 * Location when accessed, and the wrapper caches nothing.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmShape2D : IPmShape2D
    {
        private PMShape2D pmShape2D;

        private PmShape2D()
        { }

        /// <summary>
        /// This is the only way to construct the view; a null shape gives null.
        /// </summary>
        public static PmShape2D Make(PMShape2D pmShape2D)
        {
            if (pmShape2D == null)
            {
                return null;
            }

            PmShape2D result = new PmShape2D();
            result.pmShape2D = pmShape2D;

            return result;
        }

        public double Width
        {
            get
            {
                return this.pmShape2D.Size.Width;
            }
        }

        public double Height
        {
            get
            {
                return this.pmShape2D.Size.Height;
            }
        }
        public double X
        {
            get
            {
                // X and Y come from Location, not from Size.
                return this.pmShape2D.Location.X;
            }
        }

        public double Y
        {
            get
            {
                return this.pmShape2D.Location.Y;
            }
        }
    }
}
