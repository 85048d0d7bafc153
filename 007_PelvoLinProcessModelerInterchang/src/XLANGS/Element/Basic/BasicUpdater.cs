using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Basic
{
    /// <summary>
    /// this class represents an BasicUpdater object.
    /// An BasicUpdater object is a basic updater object
    /// </summary>
    public abstract class BasicUpdater : ElementUpdater
    {
        /// <summary>
        /// Passes the element to be updated to ElementUpdater; this class adds no behavior of its
        /// own.
        /// </summary>
        protected BasicUpdater(XLANGSElement xlangsElement) : base(xlangsElement) { }
        
    }
}
