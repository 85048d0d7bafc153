namespace PelvoLin.ProcessModeler.Addin.Util
{
	#region Using directives

	using System;
	using System.Collections;

	using PelvoLin.ProcessModeler.Core;
	using PelvoLin.ProcessModeler.Core.ObjectModel;


	#endregion

	/// <summary>
	/// Provides a temporary location to store descriptions while the 
	/// objects they belong to are being edited.
	/// </summary>
	public class RTFBuffer
	{
		private Hashtable bufferedObjects = null;

		/// <summary>
		/// Creates a new RTFBuffer object.
		/// </summary>
		public RTFBuffer()
		{
			// Keys are guid strings and values are BufferEntry objects.
			this.bufferedObjects = new Hashtable();
		}

		/// <summary>
		/// Puts an object into the buffer, replacing any entry with the same guid.
		/// </summary>
		/// <param name="bpmnObject">The BPMNObject the buffer object represents.</param>
		/// <param name="guid">The guid of the BufferEntry.</param>
		/// <param name="objectToBuffer">The object to buffer (usually description).</param>
		public BufferEntry AddToBuffer(BPMNObject bpmnObject,
			string guid, object objectToBuffer)
		{
			BufferEntry bufferEntry = new BufferEntry();

			bufferEntry.BPMNObject = bpmnObject;
			bufferEntry.BufferedObject = objectToBuffer;
			bufferEntry.Guid = guid;

			// The indexer adds or overwrites, so a repeated guid replaces the earlier entry
			// instead of throwing as Hashtable.Add would; a null guid throws
			// ArgumentNullException.
			bufferedObjects[guid] = bufferEntry;

			return bufferEntry;
		}

		/// <summary>
		/// Gets a buffered object from the buffer.
		/// </summary>
		public object GetFromBuffer(BPMNObject bpmnObject, string guid)
		{
			return GetFromBuffer(bpmnObject, guid, false);
		}

		/// <summary>
		/// Gets a buffered object from the buffer.
		/// </summary>
		/// <param name="bpmnObject">The BPMNObject the buffer object represents.</param>
		/// <param name="guid">The guid of the BufferEntry.</param>
		/// <param name="decompressIfNeeded">Not used.</param>
		/// <returns>The buffered object (the buffered RTF); null if not found.</returns>
		public object GetFromBuffer(BPMNObject bpmnObject, string guid, bool decompressIfNeeded)
		{
			object returnObject = null;

			// Hashtable returns null for a missing key anyway; the check keeps the cast from
			// running on a missing entry. Only the guid selects the entry; bpmnObject is not
			// compared.
			if (bufferedObjects.ContainsKey(guid))
			{
				BufferEntry bufferEntry = (BufferEntry)bufferedObjects[guid];
				returnObject = bufferEntry.BufferedObject;
			}

			return returnObject;
		}

		/// <summary>
		/// Gets the buffer (all buffer entries).
		/// </summary>
		/// <returns>The buffer as a Hashtable.</returns>
		public Hashtable GetBuffer()
		{
			// Returns the live table, not a copy, so callers that add or remove entries change
			// this buffer, and enumerating it while it changes throws.
			return this.bufferedObjects;
		}

		/// <summary>
		/// Removes an item from the buffer.
		/// </summary>
		/// <param name="guid">The guid of the BufferEntry.</param>
		public void RemoveFromBuffer(string guid)
		{
			// Removing a guid that is not present does nothing.
			this.bufferedObjects.Remove(guid);
		}

		/// <summary>
		/// Clears all items from the buffer.
		/// </summary>
		public void ClearBuffer()
		{
			// Drops every entry at once; descriptions not written out beforehand are lost.
			this.bufferedObjects.Clear();
		}
	}

}
