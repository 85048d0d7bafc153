/*
 * Declares a COM interface with four callbacks for document creation, document opening and
 * main-menu and shape-menu commands, and a COM-registered class whose four public methods of the
 * same names have empty bodies.
 */
using System;
using System.Runtime.InteropServices;

namespace LanteLor.ProcessModeler.Addin
{
	[Guid("EAA4976A-45C3-4BC5-BC0C-E474F1C3C83F")]
	public interface ComClassVisioInterface
	{
		void DocumentCreated();
		void DocumentOpened();
		void CalledFromMainMenu(int id);
		void CalledFromShape(int menuId, string shapeId);
	}

	/// <summary>
	/// ClassInterfaceType.None tells COM interop not to generate a class interface for this type.
	/// </summary>
	[GuidAttribute("0D53A3E7-E51A-49C7-944F-E72A2064F938")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(ComClassVisioEvents))]
	public class VisioDocument
	{
		public void DocumentCreated()
		{
		}

		public void DocumentOpened()
		{
		}

		public void CalledFromMainMenu(int id)
		{
		}

		public void CalledFromShape(int menuId, string shapeId)
		{
		}	

	}
}
