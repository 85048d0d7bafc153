/*
 * A SourceGrid cell view that draws a button element before the cell's usual content. Before
 * drawing, and before each hit test, PrepareVisualElementButton copies visibility, style, image,
 * dock, size and border from the cell's IButton model into the one button element. GetElements
 * then yields that button ahead of the base elements, and ButtonHitTest tests mouse positions
 * against the prepared button.
 */
using SourceGrid;
using SourceGrid.Cells.Models;
using SourceGrid.Cells.Views;
using System;
using DevAge;
using DevAge.Drawing;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Views
{
	[Serializable]
	public class Button : Cell
	{
		VisualElements.ButtonElement mElementButton = new VisualElements.ButtonElement();

		public Button() : base()
		{
		}


		public Button(Button p_Source):base(p_Source)
		{
			this.ElementButton = (VisualElements.ButtonElement)this.ElementButton.Clone();
		}
  
		protected override void PrepareView(CellContext context)
		{
			base.PrepareView(context);
			this.PrepareVisualElementButton(context);
		}

		protected override System.Collections.Generic.IEnumerable<DevAge.Drawing.VisualElements.IVisualElement> GetElements()
		{
            // The setter accepts null, so a view with no button only yields the base elements.
            if (this.ElementButton != null)
                yield return this.ElementButton;
            foreach (DevAge.Drawing.VisualElements.IVisualElement ve in base.GetElements())
                yield return ve;
		}


        public VisualElements.ButtonElement ElementButton
        {
            get
            {
                return this.mElementButton;
            }
            set
            {
                this.mElementButton = value;
            }
        }

		protected void PrepareVisualElementButton(CellContext context)
		{

            Cells.Models.IButton buttonModel =
                (Cells.Models.IButton)context.Cell.Model.FindModel(typeof(Cells.Models.IButton));

			// A cell without an IButton model keeps whatever settings the element received in its
			// last preparation.
			if(buttonModel != null)
			{
				this.ElementButton.Visible = buttonModel.Visible;
				this.ElementButton.Style = buttonModel.Style;
                this.ElementButton.Image = buttonModel.Image;
				this.ElementButton.Dock = buttonModel.Dock;
				this.ElementButton.Size = buttonModel.Size;
				this.ElementButton.Border = buttonModel.Border;
			}

		}

		public bool ButtonHitTest(CellContext context, System.Windows.Forms.MouseEventArgs mouseEventArgs)
		{
			// The element is prepared again here so the hit test uses this cell's button dock and
			// size rather than settings left from another cell.
			this.PrepareVisualElementButton(context);

			// The button is placed inside the cell rectangle minus this view's padding.
			var rect = base.Padding.GetContentRectangle(context.Grid.PositionToRectangle(context.Position));
			
			if (this.ElementButton.HitTest(rect, mouseEventArgs))
				return true;
			
			return false;
		}


  		public override object Clone()
		{
			return new Button(this);
		}


	}
}
