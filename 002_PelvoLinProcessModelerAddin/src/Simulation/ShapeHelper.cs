using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Checks on the shapes that the simulation draws (breakpoint dots, tokens).
	/// </summary>
	public class ShapeHelper
	{
		private static ShapeHelper instance;

		private ShapeHelper()
		{
		}

		public static ShapeHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ShapeHelper();
				}
				return instance;
			}
		}

		/// <summary>
		/// True while the shape can still be used: it exists and lies on a page (a deleted
		/// shape, or one whose document was closed, fails).
		/// </summary>
		public bool CheckShape(Shape shape)
		{
			if (shape == null)
			{
				return false;
			}
			try
			{
				return shape.ContainingPage != null;
			}
			catch (COMException)
			{
				return false;
			}
		}
	}
}
