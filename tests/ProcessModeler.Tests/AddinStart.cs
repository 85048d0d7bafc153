// What the tests that drive the add-in share: the add-in made as Visio makes it, by its ProgId, and
// a protected method of a control called as the user's mouse or keyboard would raise it.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;

namespace ProcessModeler.Tests
{
	internal static class AddinStart
	{
		/// <summary>The add-in as COM makes it for Visio: the class with the given ProgId.</summary>
		public static IDTExtensibility2 CreateByProgId(string progId)
		{
			foreach (Type type in Assembly.Load("PelvoLin.ProcessModeler.VisioConnect").GetTypes())
			{
				ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
				if (attribute != null && attribute.Value == progId)
					return (IDTExtensibility2)Activator.CreateInstance(type);
			}
			throw new InvalidOperationException("no class with ProgId " + progId);
		}

		public static void Call(Control control, string method, EventArgs e)
		{
			control.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(control, new object[] { e });
		}
	}
}
