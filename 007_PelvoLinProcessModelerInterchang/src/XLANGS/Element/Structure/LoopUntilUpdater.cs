using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.Structure
{
	/// <summary>
	/// A loop whose test comes after its body (the split leads straight back to the merge). XLANGS
	/// has no such loop, so it is written as a While whose expression also holds while a
	/// first-cycle flag is set: the flag is set before the While and cleared at the end of its
	/// body, so the body runs at least once.
	/// </summary>
	public class LoopUntilUpdater : LoopUpdater
	{
		public LoopUntilUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
		{
		}

		public override void Update(FALoop faLoop)
		{
			base.Update(faLoop);
			BPMNSequenceFlow loopSequenceFlow = faLoop.GetLoopSequenceFlow();
			string firstCycleVariableName = "LoopFirstCycle_" + XLANGSUtil.Instance.IdAsName(loopSequenceFlow);

			// One declaration per loop sequence flow, before any element that uses it.
			if (XlangsDocument.GetElementByTypeAndName("VariableDeclaration", firstCycleVariableName) == null)
			{
				XLANGSElement variableDeclarationElement =
					(XLANGSElement)XlangsDocument.XlangsMetaModel.ServiceDeclaration.PrependChild(
					new XLANGSElement("VariableDeclaration", XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument));
				new VariableDeclarationUpdater(variableDeclarationElement).Update(firstCycleVariableName, "System.Boolean");
			}

			XLANGSElement firstAssignmentElement = (XLANGSElement)(XlangsElement.ParentNode).InsertBefore(
				new XLANGSElement("VariableAssignment", XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument), XlangsElement);
			new VariableAssignmentUpdater(firstAssignmentElement).Update(firstCycleVariableName, "true");

			this.ExpressionProperty = "(" + this.GetLoopCondition(faLoop) + ") || " + firstCycleVariableName;

			if (faLoop.Start is FAMerge)
			{
				XlangsElement.CreateChild(((FAMerge)faLoop.Start).Next);
			}

			XLANGSElement lastAssignmentElement = (XLANGSElement)XlangsElement.AppendChild(
				new XLANGSElement("VariableAssignment", XlangsDocument.GetDerivedGuid(loopSequenceFlow), XlangsDocument));
			new VariableAssignmentUpdater(lastAssignmentElement).Update(firstCycleVariableName, "false");
		}
	}
}
