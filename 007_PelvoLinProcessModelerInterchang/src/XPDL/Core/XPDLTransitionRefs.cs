/*
 * Keeps a set of TransitionRef children keyed by id.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
    using System.Collections;
    using System.Xml;

    public class XPDLTransitionRefs : XPDLElement
    {
        public XPDLTransitionRefs(XPDLDocument /*!*/ document, bool isLoading)
            : base("TransitionRefs", document, isLoading)
        {
        }

        /// <summary>
        /// Only adds references; ids absent from the collection keep any existing reference.
        /// </summary>
        public void Update(ICollection /*!*/ ids)
        {
            foreach (string id in ids)
            {
                this.AddTransitionRef(id);
            }
        }

        public void AddTransitionRef(string /*!*/ id)
        {
            // The existence check makes adding idempotent, so an id that appears twice yields one
            // reference.
            if (!this.HasChildElementWithId("TransitionRef", id))
            {
                this.AppendChild(new XPDLTransitionRef(id, this.XpdlDocument));
            }
        }

        public void RemoveTransitionRef(string /*!*/ id)
        {
            this.RemoveChildElementById("TransitionRef", id);
        }

        public XmlNodeList GetTransitionRefs()
        {
            return this.GetChildElements("TransitionRef");
        }
    }
}
