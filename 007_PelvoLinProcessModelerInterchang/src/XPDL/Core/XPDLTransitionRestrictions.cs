/*
 * Keeps split and join settings under TransitionRestrictions, handing each update to an XPDLSplit
 * or XPDLJoin found in, or added to, a TransitionRestriction child. The Split and Join getters
 * scan child nodes in order and take the first restriction that has one. When none has one, a new
 * TransitionRestriction is appended, so a split and a join created separately end up in two
 * different restriction children.
 */
using System.Collections;

using PelvoLin.ProcessModeler.Core.FlowAnalyser;	

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	public class XPDLTransitionRestrictions : XPDLElement
	{
		public XPDLTransitionRestrictions(XPDLDocument document, bool isLoading) : base("TransitionRestrictions", document, isLoading)
		{}

		public void Update(FASplit faSplit)
		{
			MakeOrGetSplit().Update(faSplit);
		}
	
		public void Update(FAMerge faMerge)
		{
			MakeOrGetJoin().Update(faMerge);
		}
	
		public void UpdateSplit(string splitType)
		{
			MakeOrGetSplit().Update(splitType);
		}
	
		public void UpdateSplit(string splitType, ICollection ids)
		{
			MakeOrGetSplit().Update(splitType, ids);
		}
	
		public void UpdateJoin(string joinType)
		{
			MakeOrGetJoin().Update(joinType);
		}

		public XPDLSplit Split
		{ 
			get 
			{ 
				for (int i = 0; i < ChildNodes.Count; i++)
				{
					// Child nodes of other types are skipped by the type check.
					if (ChildNodes[i] is XPDLTransitionRestriction && ((XPDLTransitionRestriction)ChildNodes[i]).HasSplit())
					{
						return ((XPDLTransitionRestriction)ChildNodes[i]).Split;
					}
				}
				return null;
			}
		}

		public XPDLJoin Join
		{
			get
			{
				for (int i = 0; i < ChildNodes.Count; i++)
				{
					if (ChildNodes[i] is XPDLTransitionRestriction && ((XPDLTransitionRestriction)ChildNodes[i]).HasJoin())
					{
						return ((XPDLTransitionRestriction)ChildNodes[i]).Join;
					}
				}
				return null;
			}
		}
	
		private XPDLSplit MakeOrGetSplit()
		{
			XPDLSplit split = Split;
			if (split == null)
			{
				// The restriction is built with isLoading false and appended at the end. Its own
				// MakeOrGetSplit then creates the split inside it.
				split = ((XPDLTransitionRestriction)AppendChild(new XPDLTransitionRestriction(XpdlDocument, false))).MakeOrGetSplit();
			}
			return split;
		}
	
		private XPDLJoin MakeOrGetJoin()
		{
			XPDLJoin join = Join;
			if (join == null)
			{
				// A join is added in a fresh restriction even when an existing one already holds a
				// split, because Join found no restriction with a join.
				join = ((XPDLTransitionRestriction)AppendChild(new XPDLTransitionRestriction(XpdlDocument, false))).MakeOrGetJoin();
			}
			return join;
		}
	}
}
