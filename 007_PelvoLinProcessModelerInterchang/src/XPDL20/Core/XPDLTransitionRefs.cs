/*
 * Keeps the TransitionRef children matching a given list of ids. Update first removes refs whose
 * id is not listed, then adds each missing one, reusing refs that already exist.
 */
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
	public class XPDLTransitionRefs : XPDLElement
	{
        public XPDLTransitionRefs(XPDLDocument document, bool isLoading)
            : base("TransitionRefs", document, isLoading)
		{
		}

		public void Update(List<string> ids)
		{
			foreach (XPDLTransitionRef transitionRef in this.GetTransitionRefs())
			{
				if(!ids.Contains(transitionRef.Id))
				{
					this.RemoveChildElementById("TransitionRef", transitionRef.Id);
				}
			}
			foreach (string id in ids)
			{
				this.MakeOrGetTransitionRef(id);
			}
		}

		/// <summary>
		/// Returns the existing child when found, so a duplicate id in the list still yields a
		/// single ref.
		/// </summary>
		public XPDLTransitionRef MakeOrGetTransitionRef(string id)
		{
            if (GetChildElementById("TransitionRef", id) != null)
			{
                return (XPDLTransitionRef)GetChildElementById("TransitionRef", id);
			}
			return (XPDLTransitionRef)this.AppendChild(new XPDLTransitionRef(id, XpdlDocument));
		}
		public XmlNodeList GetTransitionRefs()
		{
			return this.GetChildElements("TransitionRef");
		}
	}
}
