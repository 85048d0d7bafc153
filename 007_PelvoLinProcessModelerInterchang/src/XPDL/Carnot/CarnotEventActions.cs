/*
 * Builds a Carnot EventActions element, either empty (loading or not) or holding one or two event
 * actions appended in argument order. Both appending constructors pass false for loading.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
    public class CarnotEventActions : CarnotElement
    {
        public CarnotEventActions(XPDLDocument document, bool isLoading)
            : base("EventActions", document, isLoading)
        { }

        public CarnotEventActions(CarnotEventAction carnotEventAction, XPDLDocument document) :
            base("EventActions", document, false)
        {
            AppendChild(carnotEventAction);
        }


        public CarnotEventActions(CarnotEventAction firstCarnotEventAction,
            CarnotEventAction secondCrnotEventAction, XPDLDocument document) :
                base("EventActions", document, false)
        {
            AppendChild(firstCarnotEventAction);
            AppendChild(secondCrnotEventAction);
        }
    }
}
