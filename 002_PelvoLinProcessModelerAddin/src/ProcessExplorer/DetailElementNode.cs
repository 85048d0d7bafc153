/*
 * Tree nodes for a BPMN element in the explorer's detail view, plus child nodes for each Visio
 * shape of an element drawn on more than one shape. DetailElementNode builds its children when
 * constructed and again on Reload, adding each through AddProcessExplorerNode so they stay sorted.
 * Each child is labelled with its shape's containing page name. GoTo selects the element, or the
 * single shape, in the visible Visio document.
 */
using System;
using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.ImageLists;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public class DetailElementNode : ProcessExplorerDetailNode
	{
		private BPMNElement element;

		public DetailElementNode(BPMNElement element, int imageIndex, ProcessExplorerForm processExplorerForm) : 
			base(element.DisplayText, imageIndex, processExplorerForm)
		{
			this.element = element;
			LoadSupertwinNodes();
		}

		public BPMNElement Element
		{
			get
			{
				return element;
			}
		}

		/// <summary>
		/// Element nodes and subprocess partner nodes are ordered against each other through
		/// CompareElements, so both kinds share one ordering; any other node falls back to text
		/// order.
		/// </summary>
		public override int CompareTo(object obj)
		{
			if (obj is DetailSubProcessPartnerNode)
			{
				return CompareElements(Element, ((DetailSubProcessPartnerNode)obj).SubProcess);
			}
			else if (obj is DetailElementNode)
			{
				return CompareElements(Element, ((DetailElementNode)obj).Element);
			}
			else
			{
				return base.CompareTo (obj);
			}
		}

		public override void UpdateText()
		{
			ProcessExplorerNode.UpdateElementNodeName(element, this);
		}

		public override void GoTo()
		{
			VisibleVisioDocument.VisioDocumentHelper.SelectShape(element, true, element.IsRepositoryElement);
		}

		public void Reload()
		{
			LoadSupertwinNodes();
		}

		/// <summary>
		/// Clearing first keeps Reload from duplicating children. An element with one shape gets no
		/// children; one with three shapes gets three page-named children.
		/// </summary>
		private void LoadSupertwinNodes()
		{
			Nodes.Clear();
			if (element.Shapes.Count > 1)
			{
				foreach (Microsoft.Office.Interop.Visio.Shape shape in element.Shapes)
				{
					ProcessExplorerNode.AddProcessExplorerNode(Nodes, new DetailSupertwinNode(element, BpmnElementImageList.Unknown, shape, ProcessExplorerForm));
				}
			}
		}
	}


	public class DetailSupertwinNode : ProcessExplorerDetailNode
	{
		private Microsoft.Office.Interop.Visio.Shape shape;
		private BPMNElement element;

		public DetailSupertwinNode(BPMNElement element, int imageIndex, Microsoft.Office.Interop.Visio.Shape shape, ProcessExplorerForm processExplorerForm) : 
			base(((IVPage) shape.ContainingPage).Name, imageIndex, processExplorerForm)
		{
			this.element = element;
			this.shape = shape;
		}

		public BPMNElement Element
		{
			get
			{
				return element;
			}
		}

		public Microsoft.Office.Interop.Visio.Shape Shape
		{
			get
			{
				return shape;
			}
		}

		public override void UpdateText()
		{
			// The page name is read again on each call, so a renamed page shows up here.
			Text = ((IVPage) shape.ContainingPage).Name;
		}

		public override void GoTo()
		{
			VisibleVisioDocument.VisioDocumentHelper.SelectShape(shape, true);
		}
	}
}
