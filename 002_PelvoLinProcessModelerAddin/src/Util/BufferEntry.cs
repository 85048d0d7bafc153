/*
 * Holds one buffered item as plain settable fields with no checks: a guid key, its BPMNObject, the
 * buffered object and a compression flag. RTFBuffer.AddToBuffer fills the first three and stores
 * the entry under that guid.
 */
namespace PelvoLin.ProcessModeler.Addin.Util
{
	using System;

	using PelvoLin.ProcessModeler.Core.ObjectModel;

	/// <summary>
	/// An entry of the RTFBuffer.
	/// </summary>
	public class BufferEntry
	{
		/// <summary>
		/// Starts as an empty string, not null, so Guid returns an empty string until it is set.
		/// </summary>
		private string guid = string.Empty;
		private BPMNObject bpmnObject = null;
		private object bufferedObject = null;
		private bool isCompressed = false;

		public BufferEntry()
		{
			
		}

		public string Guid
		{
			get { return this.guid; }
			set { this.guid = value; }
		}

		public BPMNObject BPMNObject
		{
			get { return this.bpmnObject; }
			set { this.bpmnObject = value; }
		}

		public object BufferedObject
		{
			get { return this.bufferedObject; }
			set { this.bufferedObject = value; }
		}

		public bool IsCompressed
		{
			get { return this.isCompressed; }
			set { this.isCompressed = value; }
		}

	}
}
