// Stand-in for the Visio collections that hang on a shape or page (Microsoft.Office.Interop.Visio
// IVShapes/Shapes, Connects/Connect, Hyperlinks/Hyperlink, Layers/Layer): views of the shapes of a
// page, master or group, of the connections of glued connectors, and of the Hyperlink and Layer
// rows of the ShapeSheet.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Visio
{
	/// <summary>The shapes of a page, master or group (1-based).</summary>
	public class IVShapes : IEnumerable
	{
		internal readonly IVShape owner;

		internal IVShapes(IVShape owner)
		{
			this.owner = owner;
		}

		public short Count
		{
			get { return (short)owner.children.Count; }
		}

		/// <summary>A shape by its 1-based index or by its name.</summary>
		[IndexerName("ShapeItem")]
		public Shape this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Shape get_Item(object Index)
		{
			if (Index is string)
			{
				foreach (Shape shape in owner.children)
					if (string.Equals(shape.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
						return shape;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > owner.children.Count)
				throw new COMException("Invalid sheet identifier.");
			return owner.children[position - 1];
		}

		public Shape get_ItemU(object Index)
		{
			if (Index is string)
			{
				foreach (Shape shape in owner.children)
					if (string.Equals(shape.NameU, (string)Index, StringComparison.OrdinalIgnoreCase))
						return shape;
				throw new COMException("Object name not found.");
			}
			return get_Item(Index);
		}

		/// <summary>The shape with the ID among all shapes of the page or master, sub-shapes too.</summary>
		public Shape get_ItemFromID(int nID)
		{
			Shape shape = owner.TopSheet.FindById(nID);
			if (shape == null)
				throw new COMException("Invalid sheet identifier.");
			return shape;
		}

		public IEnumerator GetEnumerator()
		{
			return new List<Shape>(owner.children).GetEnumerator();
		}
	}

	public class Shapes : IVShapes
	{
		internal Shapes(IVShape owner)
			: base(owner)
		{
		}
	}

	/// <summary>The connection of one end of a connector to a shape.</summary>
	public class Connect
	{
		internal readonly IVShape from;
		internal readonly Cell fromCell;
		private readonly short fromPart;
		internal readonly IVShape to;
		internal readonly Cell toCell;
		internal readonly short toPart;

		internal Connect(IVShape from, Cell fromCell, short fromPart, IVShape to, Cell toCell, short toPart)
		{
			this.from = from;
			this.fromCell = fromCell;
			this.fromPart = fromPart;
			this.to = to;
			this.toCell = toCell;
			this.toPart = toPart;
		}

		/// <summary>The connector.</summary>
		public Shape FromSheet
		{
			get { return (Shape)from; }
		}

		/// <summary>The shape it is glued to.</summary>
		public Shape ToSheet
		{
			get { return (Shape)to; }
		}

		public Cell FromCell
		{
			get { return fromCell; }
		}

		public Cell ToCell
		{
			get { return toCell; }
		}

		/// <summary>visBegin or visEnd.</summary>
		public short FromPart
		{
			get { return fromPart; }
		}

		public Document Document
		{
			get { return from.Document; }
		}

		public Application Application
		{
			get { return from.Application; }
		}
	}

	/// <summary>A set of connections (1-based).</summary>
	public class IVConnects : IEnumerable
	{
		internal readonly List<Connect> items;

		internal IVConnects(List<Connect> items)
		{
			this.items = items;
		}

		public short Count
		{
			get { return (short)items.Count; }
		}

		[IndexerName("ConnectItem")]
		public Connect this[short Index]
		{
			get { return get_Item(Index); }
		}

		public Connect get_Item(short Index)
		{
			if (Index < 1 || Index > items.Count)
				throw new COMException("Invalid connection index.");
			return items[Index - 1];
		}

		/// <summary>The connector of the first connection.</summary>
		public Shape FromSheet
		{
			get { return items.Count == 0 ? null : items[0].FromSheet; }
		}

		/// <summary>The shape of the first connection.</summary>
		public Shape ToSheet
		{
			get { return items.Count == 0 ? null : items[0].ToSheet; }
		}

		public IEnumerator GetEnumerator()
		{
			return items.GetEnumerator();
		}
	}

	public class Connects : IVConnects
	{
		internal Connects(List<Connect> items)
			: base(items)
		{
		}
	}

	/// <summary>A hyperlink of a shape: a row of its Hyperlink section.</summary>
	public class Hyperlink
	{
		private readonly IVShape shape;
		private readonly SheetRow row;

		internal Hyperlink(IVShape shape, SheetRow row)
		{
			this.shape = shape;
			this.row = row;
		}

		private SheetSection Section
		{
			get { return shape.SectionFor(CellNames.Hyperlink); }
		}

		private string Get(short column)
		{
			return shape.CellOf(Section, row, column, true).Evaluate(0).AsString();
		}

		private void Set(short column, string value)
		{
			shape.CellOf(Section, row, column, true).SetFormula(FormulaEngine.Quote(value), true);
		}

		public string Description
		{
			get { return Get(0); }
			set { Set(0, value); }
		}

		public string Address
		{
			get { return Get(1); }
			set { Set(1, value); }
		}

		public string SubAddress
		{
			get { return Get(2); }
			set { Set(2, value); }
		}

		public string Frame
		{
			get { return Get(4); }
			set { Set(4, value); }
		}

		/// <summary>Non-zero for the shape's default hyperlink (the Default cell of the row).</summary>
		public short IsDefaultLink
		{
			get { return (short)(shape.CellOf(Section, row, 6, true).Evaluate(0).AsBool() ? 1 : 0); }
			set { shape.CellOf(Section, row, 6, true).SetFormula(value != 0 ? "TRUE" : "FALSE", true); }
		}

		public string Name
		{
			get { return row.Name; }
			set { shape.RenameRow(Section, row, value); }
		}

		public string NameU
		{
			get { return row.Name; }
			set { shape.RenameRow(Section, row, value); }
		}

		/// <summary>The index of the hyperlink's row in the Hyperlink section.</summary>
		public short Row
		{
			get { return (short)Section.IndexOf(row); }
		}

		public Shape Shape
		{
			get { return (Shape)shape; }
		}

		public void Delete()
		{
			Section.Rows.Remove(row);
		}
	}

	/// <summary>The hyperlinks of a shape (1-based).</summary>
	public class Hyperlinks : IEnumerable
	{
		private readonly IVShape shape;

		internal Hyperlinks(IVShape shape)
		{
			this.shape = shape;
		}

		private List<Hyperlink> Items()
		{
			List<Hyperlink> items = new List<Hyperlink>();
			SheetSection section;
			if (shape.sections.TryGetValue(CellNames.Hyperlink, out section))
				foreach (SheetRow row in section.Rows)
					items.Add(new Hyperlink(shape, row));
			return items;
		}

		public short Count
		{
			get { return (short)Items().Count; }
		}

		[IndexerName("HyperlinkItem")]
		public Hyperlink this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Hyperlink get_Item(object Index)
		{
			List<Hyperlink> items = Items();
			if (Index is string)
			{
				foreach (Hyperlink hyperlink in items)
					if (string.Equals(hyperlink.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
						return hyperlink;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > items.Count)
				throw new COMException("Invalid hyperlink index.");
			return items[position - 1];
		}

		/// <summary>Adds a hyperlink row (named Row_n).</summary>
		public Hyperlink Add()
		{
			short row = shape.AddRow(CellNames.Hyperlink, (short)VisRowIndices.visRowLast, 0);
			return new Hyperlink(shape, shape.SectionFor(CellNames.Hyperlink).Rows[row]);
		}

		public IEnumerator GetEnumerator()
		{
			return Items().GetEnumerator();
		}
	}

	/// <summary>A layer of a page: a row of the Layers section of its page sheet.</summary>
	public class IVLayer
	{
		internal readonly Page page;
		internal readonly SheetRow row;

		internal IVLayer(Page page, SheetRow row)
		{
			this.page = page;
			this.row = row;
		}

		private SheetSection Section
		{
			get { return page.PageSheet.SectionFor(CellNames.Layer); }
		}

		public string Name
		{
			get { return row.Name; }
			set { page.PageSheet.RenameRow(Section, row, value); }
		}

		public string NameU
		{
			get { return row.Name; }
			set { page.PageSheet.RenameRow(Section, row, value); }
		}

		/// <summary>The 1-based index of the layer.</summary>
		public short Index
		{
			get { return (short)(Section.IndexOf(row) + 1); }
		}

		public short Row
		{
			get { return (short)Section.IndexOf(row); }
		}

		/// <summary>A cell of the layer's row by its index (visLayerVisible, visLayerPrint, visLayerLock ...).</summary>
		public Cell get_CellsC(short Column)
		{
			return page.PageSheet.CellOf(Section, row, Column, true);
		}

		public Page Page
		{
			get { return page; }
		}

		/// <summary>Puts the shape (and with fPresMems its sub-shapes) on the layer.</summary>
		public void Add(Shape SheetObject, short fPresMems)
		{
			int index = Section.IndexOf(row);
			AddTo(SheetObject, index, fPresMems != 0);
		}

		private static void AddTo(IVShape shape, int index, bool members)
		{
			List<int> indices = shape.LayerIndices();
			if (!indices.Contains(index))
			{
				indices.Add(index);
				shape.SetLayerIndices(indices);
			}
			if (members)
				foreach (Shape child in shape.children)
					AddTo(child, index, true);
		}

		public void Remove(Shape SheetObject, short fPresMems)
		{
			int index = Section.IndexOf(row);
			RemoveFrom(SheetObject, index, fPresMems != 0);
		}

		private static void RemoveFrom(IVShape shape, int index, bool members)
		{
			List<int> indices = shape.LayerIndices();
			if (indices.Remove(index))
				shape.SetLayerIndices(indices);
			if (members)
				foreach (Shape child in shape.children)
					RemoveFrom(child, index, true);
		}

		/// <summary>Deletes the layer; with fDeleteShapes its shapes too.</summary>
		public void Delete(short fDeleteShapes)
		{
			int index = Section.IndexOf(row);
			foreach (Shape shape in new List<Shape>(page.PageSheet.AllShapes()))
			{
				if (shape.parentShape == null)
					continue;
				List<int> indices = shape.LayerIndices();
				if (indices.Contains(index) && fDeleteShapes != 0)
				{
					shape.Delete();
					continue;
				}
				List<int> moved = new List<int>();
				foreach (int i in indices)
					if (i != index)
						moved.Add(i > index ? i - 1 : i);
				if (moved.Count != indices.Count || moved.Exists(i => !indices.Contains(i)))
					shape.SetLayerIndices(moved);
			}
			Section.Rows.Remove(row);
		}
	}

	public class Layer : IVLayer
	{
		internal Layer(Page page, SheetRow row)
			: base(page, row)
		{
		}
	}

	/// <summary>The layers of a page (1-based, or by name).</summary>
	public class Layers : IEnumerable
	{
		private readonly Page page;

		internal Layers(Page page)
		{
			this.page = page;
		}

		private List<Layer> Items()
		{
			List<Layer> items = new List<Layer>();
			SheetSection section;
			if (page.PageSheet.sections.TryGetValue(CellNames.Layer, out section))
				foreach (SheetRow row in section.Rows)
					items.Add(new Layer(page, row));
			return items;
		}

		public short Count
		{
			get { return (short)Items().Count; }
		}

		[IndexerName("LayerItem")]
		public Layer this[object Index]
		{
			get { return get_Item(Index); }
		}

		public Layer get_Item(object Index)
		{
			List<Layer> items = Items();
			if (Index is string)
			{
				foreach (Layer layer in items)
					if (string.Equals(layer.Name, (string)Index, StringComparison.OrdinalIgnoreCase))
						return layer;
				throw new COMException("Object name not found.");
			}
			int position = Convert.ToInt32(Index);
			if (position < 1 || position > items.Count)
				throw new COMException("Invalid layer index.");
			return items[position - 1];
		}

		/// <summary>Adds a visible, printed layer (or returns the one with the name).</summary>
		public Layer Add(string LayerName)
		{
			foreach (Layer layer in Items())
				if (string.Equals(layer.Name, LayerName, StringComparison.OrdinalIgnoreCase))
					return layer;
			Shape sheet = page.PageSheet;
			short row = sheet.AddNamedRow(CellNames.Layer, LayerName, 0);
			SheetRow added = sheet.SectionFor(CellNames.Layer).Rows[row];
			Layer result = new Layer(page, added);
			result.get_CellsC(0).SetFormula(FormulaEngine.Quote(LayerName), false);
			return result;
		}

		public IEnumerator GetEnumerator()
		{
			return Items().GetEnumerator();
		}
	}
}
