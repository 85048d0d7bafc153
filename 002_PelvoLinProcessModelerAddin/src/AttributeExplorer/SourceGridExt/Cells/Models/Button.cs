using System.Drawing;
using System.Windows.Forms;
using SourceGrid.Cells.Models;
using DevAge.Drawing;
using DevAge.Drawing.VisualElements;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models
{
	/// <summary>
	/// Model for cells that have a button
	/// </summary>
	public class Button : IButton, IModel
	{

		private bool visible = true;
		private ButtonStyle style = ButtonStyle.ThreeState;
		private Image image;
		private ButtonDock dock = ButtonDock.Fill;
		/// <summary>
		/// Int.MaxValue in both dimensions acts as "no limit"; any real cell area is smaller, so
		/// the button is bounded by the cell unless a smaller size is set.
		/// </summary>
		private Size size = new Size(int.MaxValue, int.MaxValue);
		/// <summary>
		/// Border colour follows the system control colour, so it tracks the Windows theme unless
		/// overridden.
		/// </summary>
		private Color border = SystemColors.Control;

		public Button()
		{}
		/// <summary>
		/// Lets a derived model start with the button hidden while keeping every other default.
		/// </summary>
		public Button(bool visible)
		{
			this.visible = visible;
		}

		/// <summary>
		/// Default true
		/// </summary>
		public bool Visible
		{
			get{return visible;}
			set{visible = value;}
		}

		/// <summary>
		/// Default DevAge.Drawing.ButtonStyle.ThreeState
		/// </summary>
		public ButtonStyle Style
		{
			get{return style;}
			set{style = value;}
		}

		/// <summary>
		/// Default null
		/// </summary>
		public Image Image
		{
			get{return image;}
			set{image = value;}
		}


		/// <summary>
		/// Default ButtonDock.Fill
		/// </summary>
		public ButtonDock Dock
		{
			get{return dock;}
			set{dock = value;}
		}

		/// <summary>
		/// Default (int.MaxValue, int.MaxValue)
		/// </summary>
		public Size Size
		{
			get{return size;}
			set{size = value;}
		}

		/// <summary>
		/// Default SystemColors.Control
		/// </summary>
		public Color Border
		{
			get{return border;}
			set{border = value;}
		}
	}
}
