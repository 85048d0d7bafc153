using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;

using SourceGrid;
using SourceGrid.Cells;
using SourceGrid.Cells.Editors;

using SGRowInfo = SourceGrid.RowInfo;
using SGPosition = SourceGrid.Position;
using SGCellContext = SourceGrid.CellContext;
using SGColumnsBase = SourceGrid.ColumnsBase;
using SGColumnInfo = SourceGrid.ColumnInfo;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows
{
	/// <summary>
	/// Базовый класс строки атрибутов. Произвольное количество колонок, имеющих ширину.
	/// Первая из колонок - колонка для дерева секций и атрибутов. Остальные колонки - 
	/// заголовок атрибута и его значение.
	/// </summary>
	public abstract class AttributeRow : IComparer<AttributeRow>
	{
		#region Constants

		/// <summary>
		/// Width of the tree column; the section row's node cell sits in column 0.
		/// </summary>
		public static int SectionRowWidth = 16;
		/// <summary>
		/// Must match the three cells placed in CreateCells (section, caption, value). SectionRow's
		/// caption spans ColumnCount - 1 = 2 columns.
		/// </summary>
		public static int ColumnCount = 3;
		#endregion

		#region Members

		/// <summary>
		/// Объект атрибута отображаемой строки
		/// </summary>
		private AttributeNode attributeNode;
		
		/// <summary>
		/// Секция, в которую входит строка атрибутов
		/// </summary>
		private IAttributeSection attributeSection;

		/// <summary>
		/// Родительская строка
		/// </summary>
		private AttributeRow parentRow;
		
		/// <summary>
		/// Грид, в котором находится строка
		/// </summary>
		private AttributeGrid grid;
		
		/// <summary>
		/// Ячейка рисующая узел для разворачивания/свертывания
		/// </summary>
		private NodeCell sectionCell;
		
		/// <summary>
		/// Ячейка заголовка
		/// </summary>
		private Cell captionCell;

		/// <summary>
		/// Потомки
		/// </summary>
		private List<AttributeRow> childRows = new List<AttributeRow>();

		/// <summary>
		/// True, если нужна ссылка на дерево атрибутов пользовательского просмотра
		/// </summary>
		private bool needUserViewButton;
		#endregion

		#region Abstract Methods

		/// <summary>
		/// Создает строку на основе атрибута child;
		/// </summary>
		protected abstract AttributeRow CreateChildRow(int position, AttributeNode childAttributeNode);
		#endregion

		#region Constructors

		/// <summary>
		/// CreateCells runs from here, so overrides of CreateSectionCell, CreateCaptionCell,
		/// CreateValueCell, InitNodeCell and AttributeSection run before a derived constructor
		/// body. They may use only base fields and field initializers.
		/// </summary>
		protected AttributeRow(
			AttributeGrid grid, 
			int position,
			AttributeNode attributeNode,
			IAttributeSection attributeSection,
			int level,
			AttributeRow parentRow)
		{
			// Fields must be set before CreateCells, which reads grid, attributeNode and
			// AttributeSection.
			this.grid = grid;
			this.attributeNode = attributeNode;
			this.attributeSection = attributeSection;
			this.parentRow = parentRow;

			CreateCells(position, level);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Создание ячеек
		/// </summary>
		private void CreateCells(int position, int level)
		{
			// Section Cell
			sectionCell = CreateSectionCell();

			// Caption Cell
			captionCell = CreateCaptionCell();

			// The row is inserted at the caller's position, shifting later rows down. The caller
			// must pass the index right after the previous sibling's subtree (see NextIndex).
			grid.Rows.Insert(position);

			// Section Cell
			grid[position, 0] = sectionCell;

			// Caption Cell
			grid[position, 1] = captionCell;

			// Value Cell
			grid[position, 2] = CreateValueCell();

			// This runs last because NodeCell needs the cells already created, and it may attach
			// expand and collapse handlers to them.
			InitNodeCell(level);
		}

		/// <summary>
		/// Создает ячейку секции. А вдруг потомки захотят ее переопределить.
		/// </summary>
		protected virtual NodeCell CreateSectionCell()
		{
			return new SectionCell(this);
		}

		/// <summary>
		/// Создает ячейку заголовка. А вдруг потомки захотят ее переопределить.
		/// </summary>
		protected virtual Cell CreateCaptionCell()
		{
			return new CaptionCell(this);
		}

		/// <summary>
		/// Создает ячейку значения. А вдруг потомки захотят ее переопределить.
		/// </summary>
		protected virtual Cell CreateValueCell()
		{
			return null;
		}
		#endregion

		#region Helpers

		protected Cell CaptionCell
		{
			get { return captionCell; }
		}

		protected NodeCell NodeCell
		{
			get 
			{
				// The caption can carry the expand glyph only when a subclass asks for it and its
				// caption cell is a NodeCell. Otherwise the section cell is used.
				if (IsNodeOnCaption && captionCell is NodeCell)
					return (NodeCell) captionCell; 

				return sectionCell;
			}
		}

		/// <summary>
		/// Переопределяется, если иконка поворота должна быть в колонке заголовка.
		/// </summary>
		public virtual bool IsNodeOnCaption
		{
			get { return false; }
		}

		protected virtual void InitNodeCell(int level)
		{
			bool hasUserViewButton;
			// A null list means the attribute can never have children. Such a row gets no expand
			// or collapse handlers and keeps its default node state.
			List<AttributeNode> childs = AttributeSection.GetVisibleChildAttributes(attributeNode, out hasUserViewButton);

			if (childs != null)
			{
				NodeCell.NodeController.Expanded += new EventHandler(Expand);
				NodeCell.NodeController.Collapsed += new EventHandler(Collapse);
			
				// A section row is expandable even with no visible children when it needs the user
				// view link, because that link becomes its child row.
				if (childs.Count > 0 || (hasUserViewButton && this is SectionRow))
					NodeCell.NodeModel.NodeState = NodeState.Collapsed;
			}

			NodeCell.NodeModel.Level = level;
		}

		/// <summary>
		/// Индекс строки.
		/// </summary>
		public int RowIndex
		{
			// Index is taken from the caption cell's row. Reload treats a negative value as a row
			// no longer in the grid.
			get { return captionCell.Row.Index; }
		}

		/// <summary>
		/// Атрибут атрибутной строки
		/// </summary>
		public AttributeNode AttributeNode
		{
			get { return attributeNode; }
		}

		/// <summary>
		/// Атрибутная секция, в которой находится строка.
		/// </summary>
		public virtual IAttributeSection AttributeSection
		{
			get { return attributeSection; }
		}

		/// <summary>
		/// Грид строки атрибута
		/// </summary>
		public AttributeGrid Grid
		{
			get { return grid; }
		}

		/// <summary>
		/// Родительская строка.
		/// </summary>
		public AttributeRow ParentRow
		{
			get { return parentRow; }
		}

		/// <summary>
		/// Коллекция потомков.
		/// </summary>
		protected List<AttributeRow> ChildRows
		{
			get { return childRows; }
		}

		/// <summary>
		/// Для пользовательского интерфейса
		/// </summary>
		public ICollection<AttributeRow> ChildRowsCollection
		{
			get { return childRows; }
		}

		/// <summary>
		/// Индекс для вставки дочерней строки
		/// </summary>
		public int NextIndex
		{
			get 
			{ 
				// This returns the index just past this row's whole visible subtree. For example,
				// a row at 5 whose only child at 6 has no children gives 7.
				if (childRows.Count > 0)
					return childRows[childRows.Count - 1].NextIndex;
				return RowIndex + 1; 
			}
		}

		private CellContext NodeCellContext
		{
			get { return new CellContext(grid, NodeCell.Range.Start, NodeCell); }
		}

		/// <summary>
		/// True, если овна или дочка требуют кнопку просмотра дерева атрибутов пользователя
		/// </summary>
		public bool NeedUserViewButton
		{
			get
			{
				if (needUserViewButton)
					return true;

				// Only direct children are checked, not deeper descendants.
				foreach (AttributeRow row in childRows)
					if (row.needUserViewButton)
						return true;

				return false;
			}
		}

		/// <summary>
		/// Редактор значения. Для определения необходимости перехвата
		/// нажатия клавиши при переходе на атрибут.
		/// </summary>
		public virtual EditorBase Editor
		{
			get { return null; }
		}
		#endregion

		#region DisplayName

		/// <summary>
		/// Отображаемое имя
		/// </summary>
		public string DisplayName
		{
			get
			{
				string displayName = AttributeNode.ANDisplayName;
				// Items of a collection are numbered from 1 by their position in the parent's
				// ChildRows, which is kept in grid order. The third item shows as "[3] Name". A
				// null name gives "[3] ".
				if (ParentRow != null && ParentRow.AttributeNode.ANIsCollection)
				{
					if (displayName == null)
						displayName = String.Empty;
					int index = 1;

					foreach (AttributeRow r in ParentRow.ChildRows)
					{
						if (r == this)
							break;
						index++;
					}
					
					displayName = "[" + index + "] " + displayName;
				}

				return displayName;
			}
		}

		/// <summary>
		/// Заголовок заметки
		/// </summary>
		public string DescriptionHeader
		{
			// Используем для нестандартных заголовков заметок
			get { return DisplayName; }
		}

		/// <summary>
		/// Описание
		/// </summary>
		public string DescriptionText
		{
			get { return this.AttributeNode.ANDescription; }
		}
		#endregion

		#region Public Methods

		/// <summary>
		/// Перезагружает ячейку, атрибуты для отображения в ячейках. Для того чтобы перезагрузить всю
		/// строку, и ее детей, нужно вызвать иерархический Reload().
		/// </summary>
		public void Reload()
		{
			// Временное отключение возможностей грида по реформатированию. 
			// После перформатирования содержимое прочитывается еще раз, что влечет 
			// пересоздание ячеек, в которых может быть отображен редактор. Попытка редактирования
			// создает исключения.
			grid.SuspendLayout();
			
			// Запомнить текущую ячейку
			ICellVirtual focusCell = grid.GetCell(grid.Selection.ActivePosition);

			// Сбросить выделение и фокус
			grid.Selection.Focus(SGPosition.Empty,true);
			// Focus and selection are cleared before rows are rebuilt, so no editor stays open on
			// a cell being replaced.
			grid.Selection.ResetSelection(false);

			// Перезагрузить строку
			ReloadNode();

			// This runs after ReloadNode, so the user view link reflects the newly read
			// needUserViewButton.
			UpdateUserViewButton();

			// Восстановить фокус. Если снимаем фокус на редактируемой
			// ячейке, то выключается редактор, что приводит к получению бинхндингом
			// изменений - подтверждающих результат редактирования.
			if (focusCell is AttributeCell && ((AttributeCell)focusCell).AttributeRow.RowIndex >= 0)
				grid.Selection.Focus(((AttributeCell)focusCell).Range.Start,true);

			grid.ResumeLayout();
			// The grid is told the row count may have changed, since ReloadNode can insert or
			// delete rows.
			grid.RowsCountChanged();
		}

		/// <summary>
		/// Вызывает Reload родителя. Это бывает нужно, так как ячейки сверрху используют
		/// значения ячеек, расположенных снизу ('Условие' цикла вычисляется из значения дочернего атрибута).
		/// </summary>
		public void ReloadParent()
		{
			if (parentRow != null)
				parentRow.Reload();
		}

		/// <summary>
		/// Перезагружает ячейку заголовка
		/// </summary>
		public void ReloadCaptionNode()
		{
			if (captionCell is CaptionCell)
				((CaptionCell) captionCell).ReloadNode();
		}

		/// <summary>
		/// Перевод ячейки с иконкой и именем в редактируемый вид.
		/// </summary>
		public void EditCaption()
		{
			if (captionCell is CaptionCell)
				((CaptionCell) captionCell).EditCaption();
		}

		/// <summary>
		/// Перезагружает ячейку значения
		/// </summary>
		public virtual void ReloadValue()
		{
		}

		/// <summary>
		/// Запуска редактирования
		/// </summary>
		/// <param name="keyChar">Символ, инициировавший переход в режим редактирования</param>
		public virtual void StartValueEdit(char keyChar)
		{
		}

		/// <summary>
		/// Полностью пересоздает атрибутную строку
		/// </summary>
		public void Reload(AttributeNode changedAttributeNode)
		{
			// The search is depth first over rows that exist. Collapsed subtrees are not searched,
			// and a match reloads only that row and its subtree.
			if (attributeNode == changedAttributeNode)
			{
				Reload();
				return;
			}

			foreach (AttributeRow row in childRows)
				row.Reload(changedAttributeNode);
		}

		/// <summary>
		/// Перезагружает отображаемое состояние строки
		/// </summary>
		private void ReloadNode()
		{
			ReloadCaptionNode();
			ReloadValue();

			List<AttributeNode> childs = 
				AttributeSection.GetVisibleChildAttributes(attributeNode, out needUserViewButton);
		
			// The attribute no longer has children, so its child rows are removed and the glyph is
			// hidden.
			if (childs == null)
			{
				Collapse();
				NodeCell.NodeModel.NodeState = NodeState.Empty;
				return;
			}

			// Rows are merged only when expanded. A collapsed row just gets its node state
			// refreshed below.
			if (childRows.Count > 0)
			{
				List<Mapping> childRowsMap = new List<Mapping>();
				List<AttributeRow> childsToDelete = new List<AttributeRow>();
				childsToDelete.AddRange(childRows);
				
				int next = 0;
				// Rows are matched in order. Each row is searched for only after the previous
				// match, so a row that moved ahead is deleted and recreated. For example, rows
				// A,B,C against nodes C,A: A maps to 1, B and C are deleted, then C is inserted at
				// 0.
				foreach(AttributeRow row in childRows)
				{
					for(int i=next; i<childs.Count; i++)
					{
						AttributeNode child = childs[i];
						if (row.attributeNode == child)
						{
							childRowsMap.Add(new Mapping(row, i));
							next = i + 1;
							childsToDelete.Remove(row);
							break;
						}
					}
				}

				// Deleting first keeps the indices used below consistent with the rows that
				// remain.
				foreach(AttributeRow toDelete in childsToDelete)
					toDelete.Delete();

                // Insertion starts just below this row. After each kept child, it moves past that
                // child's subtree.
                int nextIndex = NodeCell.Row.Index + 1;
				{
					int k = 0;
					for (int i = 0; i < childs.Count; i++)
						if (k < childRowsMap.Count && childRowsMap[k].Index == i)
						{
							childRowsMap[k].AttributeRow.ReloadNode();
							nextIndex = childRowsMap[k].AttributeRow.NextIndex;
							k++;
						}
						else
							nextIndex = InsertChildNode(nextIndex, childs[i]);
				}
			}

			// Expanded while child rows exist (or for a section with a link). Otherwise Collapsed
			// if children exist, else Empty.
			NodeCell.NodeModel.NodeState = 
				(childRows.Count > 0 || (needUserViewButton && this is SectionRow)) ? NodeState.Expanded : 
				(childs.Count > 0 ? NodeState.Collapsed : NodeState.Empty);
		}

		/// <summary>
		/// Вставка атрибута в секцию
		/// </summary>
		public bool AddChildNode(AttributeNode childNode)
		{
			// The row is rebuilt only when the node accepts the child. It is then expanded and the
			// new row is focused.
			if (AttributeNode.ANAddNode(childNode))
			{
				this.Reload();
				this.Expand();
				this.Select(childNode);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Вставляет строку атирибута в грид и создает ее представление. 
		/// Строка добавляется в коллекцию потомков. 
		/// <para>Позиция определяется вызывающей стороной. </para>
		/// <para>Порядок определяется Comparer, устанавливаемым в потомках.</para>
		/// </summary>
		protected int InsertChildNode(int position, AttributeNode childAttributeNode)
		{
			// A subclass may return null to skip a node. The position is then returned unchanged,
			// so the next node goes in the same place.
			AttributeRow row = CreateChildRow(position, childAttributeNode);
			if (row != null)
			{
				childRows.Add(row);
                // The list is sorted by grid row index, so ChildRows order matches on-screen
                // order, which DisplayName numbering relies on.
                childRows.Sort(this);
				return row.NextIndex;
			}
			return position;
		}

		/// <summary>
		/// Свертывает и удаляет строку из грида. Атрибут остается в секции
		/// </summary>
		public void Delete()
		{
			grid.SuspendLayout();
			
			// Children are removed before this row, so RowIndex below still points at this row.
			Collapse();

			int rowIndex = RowIndex;

			try
			{
				// Any exception from removal is ignored. The row is still detached from its parent
				// below.
				grid.Rows.Remove(rowIndex);
			}
			catch
			{
			}

			if (parentRow != null)
				parentRow.childRows.Remove(this);

			grid.ResumeLayout();
		}

		/// <summary>
		/// Можно свернуть строку
		/// </summary>
		public bool CanCollapse
		{
			get 
			{ 
				return NodeCell.NodeController != null && 
					   NodeCell.NodeModel != null &&
					   NodeCell.NodeModel.NodeState == NodeState.Expanded; 
			}
		}

		/// <summary>
		/// Можно развернуть строку
		/// </summary>
		public bool CanExpand
		{
			get 
			{ 
				return NodeCell.NodeController != null && 
					   NodeCell.NodeModel != null &&
					   NodeCell.NodeModel.NodeState == NodeState.Collapsed; 
			}
		}

		/// <summary>
		/// Развернуть строку
		/// </summary>
		public bool Expand()
		{
			if (CanExpand)
			{
				NodeCell.NodeController.Expand(NodeCellContext, null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Развернуть строку и всех ее потомков.
		/// </summary>
		public void ExpandAll()
		{
			Expand();
			foreach(AttributeRow child in childRows)
				child.ExpandAll();
		}

		/// <summary>
		/// Свертывание строки
		/// </summary>
		public bool Collapse()
		{
			if (CanCollapse)
			{
				NodeCell.NodeController.Collapse(NodeCellContext, null);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Разворачивает или сворачивает строку (в зависимости от возможности этого)
		/// </summary>
		public bool Toggle()
		{
			// Expansion is tried first. Collapse runs only when expanding is not possible.
			return Expand() || Collapse();
		}

		/// <summary>
		/// Обработчик разворачивания строк
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		protected void Expand(object sender, EventArgs e)
		{
			// Only events whose sender is a cell context build child rows.
			if(sender is SGCellContext)
			{
				grid.SuspendLayout();
				// This assumes no child rows exist yet, and starts directly under this row.
				int childInd = RowIndex + 1;

				foreach (AttributeNode child in AttributeSection.GetVisibleChildAttributes(attributeNode, out needUserViewButton))
					childInd = InsertChildNode(childInd, child);

				UpdateUserViewButton();

				grid.ResumeLayout();
				grid.RowsCountChanged();
			}
		}

		/// <summary>
		/// Сворачиваем строку
		/// </summary>
		protected void Collapse(object sender, EventArgs e)
		{
			grid.SuspendLayout();

			// The loop runs backwards because Delete removes each row from childRows.
			for (int i = childRows.Count - 1; i >= 0; i--)
				childRows[i].Delete();

			UpdateUserViewButton();

			grid.ResumeLayout();
			grid.RowsCountChanged();
		}

		/// <summary>
		/// Сравнивает две строки по порядку расположения в гриде
		/// </summary>
		public int Compare(AttributeRow x, AttributeRow y)
		{
			// Row order is defined by current grid position, not by attribute order.
			return x.RowIndex.CompareTo(y.RowIndex);
		}

		protected virtual void UpdateUserViewButton()
		{
			if (parentRow != null)
				parentRow.UpdateUserViewButton(); 
		}

		/// <summary>
		/// Находит корневую строку
		/// </summary>
		public AttributeRow RootRow
		{
			get
			{
				// This returns the parent or this row. It climbs only one level.
				return parentRow != null ? parentRow : this;
			}
		}

		/// <summary>
		/// Выделить эту строку. 
		/// </summary>
		/// <remarks>Окно нужно сначала показать
		/// в режиме Normal перед тем как вызвать выделение.</remarks>
		public void Select()
		{
			grid.Selection.Focus(new SGPosition(RowIndex, 0),true);
		}

		/// <summary>
		/// Выделить строку атрибута
		/// </summary>
		public void Select(AttributeNode selectAttributeNode)
		{
			AttributeRow found = this.RootRow.FindRow(selectAttributeNode);
			if (found != null)
				found.Select();
		}

		/// <summary>
		/// Найти строку по указанному атрибуту
		/// </summary>
		private AttributeRow FindRow(AttributeNode selectAttributeNode)
		{
			AttributeRow theRow = null;
			if (attributeNode == selectAttributeNode)
			{
				// The matching row is focused during the search, before Select is called on it
				// again.
				Select();
				theRow = this;
			}
			else
				foreach (AttributeRow child in childRows)
				{
					theRow = child.FindRow(selectAttributeNode);
					if (theRow != null)
						break;
				}
			return theRow;
		}

		/// <summary>
		/// Получить признак редактирования значения
		/// </summary>
		public virtual bool IsEditing
		{
			get { return false; }
		}

		/// <summary>
		/// Обработка стандартных клавиатурных команд грида
		/// </summary>
		/// <param name="e"></param>
		public virtual void ProcessSpecialGridKey(KeyEventArgs e)
		{
			if (e.Handled)
				return;

			if (!IsEditing)
			{
				// Right expands a collapsed row, moves to the first child of an expanded row, or
				// otherwise moves the active cell one column right.
				if (e.KeyCode == Keys.Right)
				{
					if (CanExpand)
					{
						Expand();
						e.Handled = true;
						return;
					}
					if (CanCollapse)
					{
						childRows[0].Select();
						return;
					}
					grid.Selection.MoveActiveCell(1, 0);
					e.Handled = true;
				}
				else
				if (e.KeyCode == Keys.Left)
				{
					// Left collapses an expanded row, moves to the parent, or otherwise moves the
					// active cell one column left.
					if (CanCollapse)
					{
						Collapse();
						e.Handled = true;
						return;
					}
					if (parentRow != null)
					{
						parentRow.Select();
						e.Handled = true;
						return;
					}
					grid.Selection.MoveActiveCell(-1, 0);
					e.Handled = true;
				}
			}
		}

		/// <summary>
		/// Позиционирует фокус
		/// </summary>
		public void UpdateFocus()
		{
			// Переставляем фокус на первую редактируемую ячейку - иначе проблемы с навигацией по клавишам
			if (grid.Selection.ActivePosition.Column == captionCell.Column.Index && AttributeNode.ANCanRename)
				return;

			// Надо определить координату этой строки
			SourceGrid.Position newCell = new SourceGrid.Position(RowIndex, grid.Columns.Count - 1);
			// The last column is focused only if the grid controller allows that cell to receive
			// focus.
			if (grid.Controller.CanReceiveFocus(new SourceGrid.CellContext(grid,newCell),EventArgs.Empty))
				grid.Selection.Focus(newCell,false);
		}
		#endregion

		/// <summary>
		/// Pairs an existing child row with the index of its matching node in the new child list.
		/// </summary>
		private struct Mapping
		{
			public AttributeRow AttributeRow;
			public int Index;
			
			public Mapping(AttributeRow attributeRow, int index)
			{
				AttributeRow = attributeRow;
				Index = index;
			}
		}
	}
}
