using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// Base of the updaters that write an FALoop as a While element; the loop kinds differ only in
	/// the expression they give the While and in what they put around and inside it.
	/// </summary>
	public abstract class LoopUpdater : StructureUpdater
	{
		protected LoopUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		/// <summary>
		/// Links the While to its parent and names it after the gateway that decides the loop.
		/// </summary>
		public virtual void Update(FALoop faLoop)
		{
			UpdateParentLink();
			XlangsElement.NameProperty = faLoop.ExportName(true);
		}

		/// <summary>
		/// The While's Expression property; null when it has none.
		/// </summary>
		public string ExpressionProperty
		{
			get
			{
				XLANGSProperty property = XlangsElement.GetProperty("Expression");
				return property != null ? property.ValueAttr : null;
			}
			set
			{
				XlangsElement.SetProperty("Expression", value);
			}
		}

		/// <summary>
		/// The condition under which the loop goes round again: the expression of the split's
		/// flow that leads back into the loop. When that flow is the default flow, it is taken
		/// when no other flow is, so the condition is the negation of every other flow joined with
		/// and, e.g. "!(a) &amp;&amp; !(b)". Empty when the loop does not end at a split.
		/// </summary>
		protected string GetLoopCondition(FALoop faLoop)
		{
			string condition = string.Empty;
			if (faLoop.End is FASplit)
			{
				IEnumerable outgoingSequenceFlows = ((FASplit)faLoop.End).GetBPMNFlowObject().GetOutgoingSequenceFlows();
				int indexOfLoopCase = faLoop.LoopIndex;
				bool structuralCondition = false;

				int i = 0;
				foreach (BPMNSequenceFlow outgoingSequenceFlow in outgoingSequenceFlows)
				{
					if (i == indexOfLoopCase)
					{
						if (outgoingSequenceFlow.IsConditionTypeDefault())
							structuralCondition = true;
						else
							condition = XLANGSUtil.Instance.GetExpressionOrTrue(outgoingSequenceFlow);
						break;
					}
					++i;
				}

				if (structuralCondition)
				{
					i = 0;
					foreach (BPMNSequenceFlow outgoingSequenceFlow in outgoingSequenceFlows)
					{
						if (i != indexOfLoopCase)
						{
							if (condition != string.Empty)
								condition += " && ";
							condition += "!(" + XLANGSUtil.Instance.GetExpressionOrTrue(outgoingSequenceFlow) + ")";
						}
						++i;
					}
				}
			}
			return condition;
		}
	}
}
