using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
	/// <summary>
	/// Строка в гриде атрибутов, представляющая секцию атрибутов.
	/// </summary>
	public class SectionRow : AttributeRow
	{
		// Элемент дерева пользователя
		private UserViewButton userViewButton = new UserViewButton();

		/// <summary>
		/// Конструктор
		/// </summary>
		public SectionRow(AttributeGrid grid, int position, BPMNObjectSection attributeSection)
			: base(grid, position, attributeSection, attributeSection, 0, null)
		{
		}

		/// <summary>
		/// Same as the other constructor. A section is both the row's node and its section, at
		/// level 0 with no parent.
		/// </summary>
		public SectionRow(AttributeGrid grid, int position, RiskControl.RiskControlSection attributeSection)
			: base(grid, position, attributeSection, attributeSection, 0, null)
		{
		}


		/// <summary>
		/// The section caption spans the caption and value columns, since a section has no value
		/// cell.
		/// </summary>
		protected override Cell CreateCaptionCell()
		{
			Cell captionCell = base.CreateCaptionCell();
			captionCell.ColumnSpan = ColumnCount - 1;
			return captionCell;
		}

		/// <summary>
		/// The link node gets its own row type. Every other child becomes a top-level attribute
		/// row.
		/// </summary>
		protected override AttributeRow CreateChildRow(int position, AttributeNode childAttributeNode)
		{
			if (childAttributeNode is UserViewButton)
				return new UserViewRow(position, (UserViewButton)childAttributeNode, this);
			
			return new RootAttributeRow(position, childAttributeNode, this);
		}

		/// <summary>
		/// Обновить кнопку пользовательского поддерева. Может вызываться сразу несколькими потомками
		/// одного узла. Поэтому могут смешиваться запросы на добавление-удаление. Нужно следить, чтобы
		/// добавление выполнялось только один раз, а удаление всегда. Если требуется удаление, то
		/// предыдущее добавление было лишним.
		/// </summary>
		protected override void UpdateUserViewButton()
		{
			AttributeRow userRow = null;
			
			// The link row is always the last child, since it is inserted at NextIndex, after all
			// other subtrees.
			if (ChildRows.Count > 0)
			{
				userRow = ChildRows[ChildRows.Count - 1];
			}

			// The link is added only when expanded and the section or a direct child needs it. It
			// is never added twice in a row, and it is removed in every other case.
			if (NodeCell.NodeModel.NodeState == NodeState.Expanded && NeedUserViewButton)
			{
				if (userRow == null || !(userRow is UserViewRow))
					InsertChildNode(NextIndex, userViewButton);
			}
			else if (userRow is UserViewRow)
				userRow.Delete();
		}
	}
}
