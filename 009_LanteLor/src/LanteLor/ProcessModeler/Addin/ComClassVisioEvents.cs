using System;
using System.Runtime.InteropServices;

namespace LanteLor.ProcessModeler.Addin
{
	/// <summary>
	/// The event source interface of VisioDocument for COM clients. The class raises no events, so
	/// the interface declares none.
	/// </summary>
	[Guid("5B0E6B47-2F0C-4D8E-9C47-6C1E3F2A9D14")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ComClassVisioEvents
	{
	}
}
