using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	/// <summary>
	/// The ends of a connecting object as a connection of the drawing names them (Connect.FromPart).
	/// </summary>
	public static class BPMNConnection
	{
		/// <summary>
		/// The begin of the connector, glued to its source.
		/// </summary>
		public const short CONNECTION_SOURCE = (short)VisFromParts.visBegin;
	}
}
