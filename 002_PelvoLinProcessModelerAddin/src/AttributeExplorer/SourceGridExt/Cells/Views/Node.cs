using System;
using System.Collections.Generic;
using System.Collections;
using SourceGrid.Cells.Views;
using System.Drawing;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models;
using INode = PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models.INode;
using DevAge.Drawing.VisualElements;
using DevAge.Drawing;
using SourceGrid.Cells.Controllers;
using System.Windows.Forms;
using SourceGrid.Cells.Editors;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Editors;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Views
{
    /// <summary>
    /// View that draws a tree node in front of the elements of a button view.
    /// </summary>
	[Serializable]
    public class Node : SourceGrid.Cells.Views.Button
    {

        #region private Objects of class

        private Color imageBackColor = Color.Empty;
        private DevAge.Drawing.ContentAlignment m_NodeAlignment = DevAge.Drawing.ContentAlignment.MiddleCenter;
        private NodeElement mElementNode = new NodeElement();

        #endregion

        #region Constructors

        /// <summary>
        /// imageBackColor stays Color.Empty unless it is given here or set through ImageBackColor.
        /// </summary>
        public Node()
            : base()
        {}

        public Node(Color imageBackColor)
            : base()
        {
            this.imageBackColor = imageBackColor;
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Node(Node p_Source)
            : base(p_Source)
        {
            // imageBackColor is not copied, so a clone goes back to Color.Empty.
            m_NodeAlignment = p_Source.m_NodeAlignment;

            // The node element is cloned so that the copy does not share drawing state with its
            // source.
            ElementNode = (NodeElement)p_Source.ElementNode.Clone();
        }

        #endregion

        #region Properties

        ///<summary>
        /// Alignment of the text
        ///</summary>
        public DevAge.Drawing.ContentAlignment NodeAlignment
        {
            get { return m_NodeAlignment; }
            set { m_NodeAlignment = value; }
        }

        /// <summary>
        /// Get/set the imagebackcolor
        /// </summary>
        public Color ImageBackColor
        {
            get { return imageBackColor; }
            set { imageBackColor = value; }
        }

        #endregion

        #region overrides

        /// <summary>
        /// Prepares the text with model
        /// </summary>
        /// <param name="context"></param>
        protected override void PrepareView(SourceGrid.CellContext context)
        {
            //First PrepareView of base implementation.
            //The Background Element and all the others element
            //except the ElementText. It contains options to when select a cell.
            base.PrepareView(context);

            //Than PrepareVisualElement the text with Node
            PrepareVisualElementNode(context);
        }

        /// <summary>
        /// Overrides the method, so that the Visual Element (all the background, image and text)
        /// are ordered the text. Is draw the Node, than we call the base method to draw
        /// all the others elements.
        /// </summary>
        protected override IEnumerable<IVisualElement> GetElements()
        {
            //First draw the node
            if (ElementNode != null)
                yield return ElementNode;

            //Then draw all the others elements
            //The background, in backcolor, image and highlight border.
            foreach (IVisualElement el in GetBaseElements())
                yield return el;
        }

        /// <summary>
        /// A yield iterator cannot call base.GetElements directly, so this wrapper makes that call.
        /// </summary>
        private IEnumerable<IVisualElement> GetBaseElements()
        {
            return base.GetElements();
        }

        #endregion

        #region VisualElementNode

        /// <summary>
        /// VisualElement used for the Node element
        /// </summary>
        public NodeElement ElementNode
        {
            get { return mElementNode; }
            set { mElementNode = value; }
        }

        /// <summary>
        /// Prepare the Data VisualElement
        /// </summary>
        /// <param name="context"></param>
        protected void PrepareVisualElementNode(SourceGrid.CellContext context)
        {
            // The node is always anchored middle-left, before the text and image of the button
            // view.
            ElementNode.AnchorArea = new DevAge.Drawing.AnchorArea(DevAge.Drawing.ContentAlignment.MiddleLeft,
                                                               false);

            INode valueModel = (INode)context.Cell.Model.FindModel(typeof(INode));

            // Without an INode model the element keeps its last state, level and padding.
            if (valueModel != null)
            {
                ElementNode.NodeState = valueModel.NodeState;
                ElementNode.Level = valueModel.Level;
                ElementNode.Padding = Padding;
                ElementNode.ImageBackColor = imageBackColor;
            }

        }

        #endregion

        #region Public Methods Node HitTest

        /// <summary>
        /// Used to check if mouse position (relative to the cell) hits the node element.
        /// </summary>
        /// <param name="mouseEventArgs">Current MouseEventArgs.</param>
        /// <returns>True if mouse position is on the node element.</returns>
        public bool NodeHitTest(SourceGrid.CellContext context, MouseEventArgs mouseEventArgs)
        {
            // The node is prepared again so that its level and state match this cell before the
            // hit test. Otherwise the values left from another cell could be used.
            PrepareVisualElementNode(context);

            // The hit area is the cell rectangle minus padding, the same area used when drawing.
            RectangleF cellArea = Padding.GetContentRectangle(context.Grid.PositionToRectangle(context.Position));
            if (ElementNode.HitTest(cellArea, mouseEventArgs))
                return true;

            return false;
        }
        #endregion

        #region ICloneable Members

        public override object Clone()
        {
            return new Node(this);
        }

        #endregion

    }
}
