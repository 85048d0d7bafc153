/*
 * Abstract intermediate base that adds nothing to ElementUpdater; structure updaters such as
 * BranchUpdater derive from it.
 */
using System.Xml.XPath;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// Summary description for StructureUpdater.
	/// </summary>
	public abstract class StructureUpdater : ElementUpdater
	{
    /// <summary>
    /// Only passes the wrapped element to ElementUpdater.
    /// </summary>
    protected StructureUpdater   (XLANGSElement xlangsElement) : base (xlangsElement)
    {
    }
	}
}
