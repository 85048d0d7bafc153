/*
 * Fills an XLANGS loop element for a loop that never ends on its own: after the base loop update
 * it sets the loop expression to "true".
 */
using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
    public class LoopInfiniteUpdater : LoopUpdater
    {
        public LoopInfiniteUpdater(XLANGSElement xlangsElement)
            : base(xlangsElement)
        {
        }

        public override void Update(FALoop faLoop)
        {
            base.Update(faLoop);
            ExpressionProperty = "true";
            // When the loop starts at a merge, the child is created from the node after that
            // merge, not from the merge itself.
            if(faLoop.Start is FAMerge)
            {
                XlangsElement.CreateChild(((FAMerge)faLoop.Start).Next);
            }
        }
    }
}
