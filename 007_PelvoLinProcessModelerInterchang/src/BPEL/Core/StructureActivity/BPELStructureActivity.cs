/*
 * Abstract base for activities that can hold children, whose four constructors pass their
 * arguments unchanged to BPELActivity and which adds only a virtual check for whether any child
 * nodes exist.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL.Core.StructureActivity
{
    public abstract class BPELStructureActivity : BPELActivity
    {
        protected BPELStructureActivity(string elementName, BPELDocument document, bool isLoading)
            : base(elementName, document, isLoading)
        {
        }

        protected BPELStructureActivity(string elementName, BPELDocument document)
            : base(elementName, document)
        {
        }

        protected BPELStructureActivity(string elementName, string pmId, BPELDocument document)
            : base(elementName, pmId, document)
        {
        }

        protected BPELStructureActivity(string elementName, string pmId, string name, BPELDocument document)
            : base(elementName, pmId, name, document)
        {
        }

        public virtual bool HasChildActivities()
        {
            // Counts every entry in ChildNodes, so one child of any kind gives true and an empty
            // collection gives false; subclasses may override to be stricter.
            return this.ChildNodes.Count > 0;
        }
    }
}
