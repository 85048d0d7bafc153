/*
 * Draws a simulation token as a Visio rectangle inside the shape of the BPMN flow object it sits
 * on, and moves, hides or deletes it as the token travels. Token keeps the flow object and the
 * label, while the nested TokenShape owns the Visio shape and its host element. Both construction
 * and Enter go through Create, which removes the drawing or builds or reuses a TokenShape.
 */
using Visio = Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class Token
	{
		public const string SHAPE_NAME_TOKEN = "SimulationToken";
		public const string SHAPE_NAME_TOKENLABEL = "SimulationTokenLabel";

		private BPMNFlowObject flowObject;
		private string label;
		/// <summary>
		/// Null whenever nothing is drawn; a set value is reused on the next visible Create instead
		/// of building a new TokenShape.
		/// </summary>
		private TokenShape tokenShape;

		/// <summary>
		/// tokenShape is still null here, so a visible token on a valid flow object always gets a
		/// new TokenShape.
		/// </summary>
		public Token(BPMNFlowObject flowObject, string label, bool visible)
		{
			this.label = label;
			this.Create(
				flowObject,
				label,
				visible,
				this.tokenShape
				);
		}

		public void Update(bool visible)
		{
			this.Enter(this.flowObject, visible);
		}

		/// <summary>
		/// A null flow object removes the drawing and keeps the previous flow object.
		/// </summary>
		public void Enter(BPMNFlowObject bpmnFlowObject, bool visible)
		{
			this.Create(
				bpmnFlowObject,
				this.label,
				visible,
				this.tokenShape
				);
		}

		private void Create(BPMNFlowObject bpmnFlowObject, string label, bool visible, TokenShape oldTokenShape)
		{
			// An invisible token, a missing flow object, or a first shape that is not 2D removes
			// the drawn token; a hidden token still records a given flow object, otherwise the
			// previous flow object is kept.
			if (!visible || bpmnFlowObject == null || bpmnFlowObject.PMShapes.Count == 0 || !(bpmnFlowObject.PMShapes[0] is PMShape2D))
			{
				if (!visible && bpmnFlowObject != null)
				{
					this.flowObject = bpmnFlowObject;
				}
				this.RemoveShapes();
			}
			else
			{
				this.flowObject = bpmnFlowObject;
				if (oldTokenShape != null)
				{
					oldTokenShape.Update((PMShape2D)this.flowObject.PMShapes[0], label);
					this.tokenShape = oldTokenShape;
				}
				else
				{
					this.tokenShape = new TokenShape((PMShape2D)this.flowObject.PMShapes[0], label);
				}
			}
		}

		/// <summary>
		/// Nulling the field makes a second call do nothing and lets the next visible Create build
		/// a fresh TokenShape.
		/// </summary>
		public void RemoveShapes()
		{
			if (this.tokenShape != null)
			{
				this.tokenShape.Remove();
				tokenShape = null;
			}
		}

		public void ShapeRemoved(PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMShape pmShape)
		{
			// Compared by reference with the hosting element, so removals of other shapes are
			// ignored.
			if (this.tokenShape != null && pmShape == this.tokenShape.PmShape2D)
			{
				this.RemoveShapes();
			}
		}

		private class TokenShape
		{
			private PMShape2D pmShape2D;
			private Visio.Shape tokenShape;

			public TokenShape(PMShape2D pmShape2D, string label)
			{
				this.pmShape2D = pmShape2D;
				CreateTokenShape((Visio.Shape)this.pmShape2D.Shape, label);
			}

			public PMShape2D PmShape2D
			{
				get { return pmShape2D; }
			}

			public void Update(PMShape2D pmShape2D, string label)
			{
				Visio.Shape shape = (Visio.Shape)pmShape2D.Shape;

				this.pmShape2D = pmShape2D;

				// The page's token layer stays hidden while the drawing is swapped and rebound.
				TokenLayer.Instance.SetVisible(false, shape.ContainingPage);
				// Drop copies the current token into the new element, so the old shape is deleted
				// only after the copy exists.
				Visio.Shape newTokenShape = (Visio.Shape)shape.Drop(tokenShape, 0, 0);
				this.tokenShape.Delete();
				this.tokenShape = newTokenShape;
				this.tokenShape.Text = label;
				TokenLayer.Instance.AddShape(shape.ContainingPage, this.tokenShape);

				// The copy's formulas still name the old element, so they are rebound to the new
				// one.
				this.UpdateSizeAndPosition();
				TokenLayer.Instance.SetVisible(true, shape.ContainingPage);
			}

			public void Remove()
			{
				tokenShape.Delete();
			}

			private void CreateTokenShape(Visio.Shape elementShape, string label)
			{
				this.tokenShape = elementShape.DrawRectangle(0, 0, 0, 0);

				// Section, row and cell triples, matched in order with the entries of Formulas.
				short[] SRCs = new short[] {
					1, 1, 0, 
					1, 1, 1, 
					1, 1, 2, 
					1, 1, 3, 
					1, 3, 0, 
					1, 3, 6, 
					1, 3, 7, 
					1, 2, 2, 
					1, 17, 9, 
					3, 0, 7, 
					4, 0, 6, 
					1, 12, 3, 
					1, 12, 1, 
					1, 15, 13, 
					1, 15, 15, 
					1, 15, 12, 
					1, 15, 11 
				};

				// The first four formulas refer to the element's Width and Height by NameID, so
				// the token follows the element's size.
				object[] Formulas = new object[]
					{
						elementShape.NameID + "!Width*0.5", 
						elementShape.NameID + "!Height*0.5 + 1mm", 
						elementShape.NameID + "!Width + 6mm", 
						elementShape.NameID + "!Height + 8mm", 
						"RGB(128,128,128)", 
						"85%", 
						"85%", 
						"0", 
						"8", 
						"8pt", 
						"2", 
						"1.5mm", 
						"Height-1.8mm", 
						"1", 
						"1", 
						"1", 
						"0" 
					};

				// Universal syntax keeps cell names, functions and units readable whatever the
				// Visio interface language.
				this.tokenShape.SetFormulas(ref SRCs, ref Formulas, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);
				this.tokenShape.NameU = Token.SHAPE_NAME_TOKEN;
				this.tokenShape.Text = label;
				TokenLayer.Instance.AddShape(elementShape.ContainingPage, tokenShape);
			}

			private void UpdateSizeAndPosition()
			{
				Visio.Shape elementShape = (Visio.Shape)pmShape2D.Shape;

				short[] SRCs = new short[] {
					1, 1, 0, 
					1, 1, 1, 
					1, 1, 2, 
					1, 1, 3
				};

				object[] Formulas = new object[]
					{
						elementShape.NameID + "!Width*0.5", 
						elementShape.NameID + "!Height*0.5 + 1mm", 
						elementShape.NameID + "!Width + 6mm", 
						elementShape.NameID + "!Height + 8mm"
					};

				this.tokenShape.SetFormulas(ref SRCs, ref Formulas, (short)Visio.VisGetSetArgs.visSetUniversalSyntax);
			}
		}
	}
}
