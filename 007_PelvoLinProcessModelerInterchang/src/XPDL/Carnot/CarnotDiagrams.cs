/*
 * Wraps a Diagrams element that holds one child Diagram named Default, through which process
 * updates and position resets are routed. Update creates that child on first use. DefaultDiagram
 * and both ResetPositions overloads only look it up and do nothing when it is absent.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;

using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotDiagrams: CarnotElement
	{
		#region Create

		public CarnotDiagrams (XPDLDocument document, bool isLoading)
			: base   ("Diagrams", document, isLoading)
		{}

		#endregion Create

		#region Update

		public void Update (XPDLWorkflowProcess xpdlWorkflowProcess)
		{
			MakeOrGetDefaultDiagram ().Update (xpdlWorkflowProcess);
		}

		#endregion Update

		#region Make / get

		private CarnotDiagram MakeOrGetDefaultDiagram ()
		{
			// The lookup uses both element name and Name value, so a second Update reuses the
			// diagram appended by the first.
			CarnotDiagram carnotDiagram = GetChildElementByName ("Diagram", "Default") as CarnotDiagram;
			if (carnotDiagram != null)
			{
				return carnotDiagram;
			}
			return (CarnotDiagram)AppendChild (new CarnotDiagram ("Default", XpdlDocument));
		}

		#endregion Make / get

		public CarnotDiagram DefaultDiagram
		{
			get { return (CarnotDiagram) GetChildElementByName ("Diagram", "Default"); }
		}

		public void ResetPositions (BPMNElement bpmnElement)
		{
			CarnotDiagram carnotDiagram = DefaultDiagram;
			if (carnotDiagram != null)
			{
				carnotDiagram.ResetPositions (bpmnElement);
			}
		}

		public void ResetPositions ()
		{
			CarnotDiagram carnotDiagram = DefaultDiagram;
			if (carnotDiagram != null)
			{
				carnotDiagram.ResetPositions ();
			}
		}
	}
}
