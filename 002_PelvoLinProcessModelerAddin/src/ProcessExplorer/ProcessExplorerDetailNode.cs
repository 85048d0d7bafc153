/*
 * Base for detail nodes, adding the element comparison shared by element nodes and subprocess
 * partner nodes.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.ProcessExplorer
{
	public abstract class ProcessExplorerDetailNode : ProcessExplorerNode
	{
		
		public ProcessExplorerDetailNode(string text, int imageIndex, ProcessExplorerForm processExplorerForm) : 
			base(text, imageIndex, processExplorerForm)
		{
			
		}

		/// <summary>
		/// Orders by Visio shape type id first and then by display text, putting an unnamed element
		/// after named ones of the same type; returns 1 when both are unnamed.
		/// </summary>
		protected int CompareElements(BPMNElement element1, BPMNElement element2)
		{
			int typeId1 = VisibleVisioDocument.VisioDocumentHelper.GetShapeTypeId(element1);
			int typeId2 = VisibleVisioDocument.VisioDocumentHelper.GetShapeTypeId(element2);
			if (typeId1 == typeId2)
			{
				if (element1.IsUnnamed())
				{
					return 1;
				}
				else if (element2.IsUnnamed())
				{
					return -1;
				}
				else
				{
					return element1.DisplayText.CompareTo(element2.DisplayText);
				}
			}
			else
			{
				return typeId1.CompareTo(typeId2);
			}
		}
	}
}
