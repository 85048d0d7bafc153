using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer
{
	/// <summary>
	/// Represents a collection (one or more) of objects that can be transported to a TransportTargetFolders.
	/// It is use to move or copy objects to another folders.
	/// </summary>
	public class ExplorerTransportItemCollection
	{
        /// <summary>
        /// Clipboard and drag-and-drop format name under which the serialized collection is stored;
        /// MakeFromClipboard only reads data present in this format.
        /// </summary>
        public const string Format = "PelvoLin.ProcessModeler.Addin.Repository.Explorer.ExplorerTransportItemCollection";
		/// <summary>
		/// Separates the operation code from each item in the serialized string, so an item's own
		/// ToString output must never contain this character or it would be split apart on reading.
		/// </summary>
		private const char separator = ';';
		/// <summary>
		/// The operation codes are written as the first field of the string; changing their values
		/// breaks strings already on the clipboard.
		/// </summary>
		private const int opMove = 0;
		private const int opCopy = 1;
		private int operation;
		private readonly ArrayList items = new ArrayList();

		public ExplorerTransportItemCollection(bool isMove)
		{
			this.IsMove = isMove;
		}

		public ExplorerTransportItemCollection(bool isMove, ExplorerTransportItem item)
		{
			this.IsMove = isMove;
			this.AddItem(item);
		}

		/// <summary>
		/// Used only when parsing, so the operation read from the string is kept as is, even a
		/// value other than opMove or opCopy, which IsMove then treats as a copy.
		/// </summary>
		private ExplorerTransportItemCollection(int operation)
		{
			this.operation = operation;
		}

		/// <summary>
		/// Returns a <see cref="System.Collections.ICollection"/> of <see cref="ExplorerTransportItem"/> objects.
		/// </summary>
		/// <value>The <see cref="System.Collections.ICollection"/>.</value>
		public ICollection Items
		{
			get { return this.items; }
		}

		/// <summary>
		/// Add an <see cref="ExplorerTransportItem"/> to the collection.
		/// </summary>
		/// <param name="item">The <see cref="ExplorerTransportItem"/> to add.</param>
		public void AddItem(ExplorerTransportItem item)
		{
			// Null items are silently ignored, so the collection never holds null entries.
			if (item != null)
			{
				this.items.Add(item);
			}
		}

		/// <summary>
		/// Get of set the operation as move action.
		/// </summary>
		/// <value>True if the operation is a move action of false if the operation is a copy action.</value>
		public bool IsMove
		{
			get { return this.operation == opMove; }
			set 
			{ 
				this.operation = value ? opMove : opCopy;
			}
		}

		/// <summary>
		/// Returns a string-representation of this collection.
		/// </summary>
		/// <returns>A separator-based string that represents all <see cref="ExplorerTransportItem"/>s in this collection.</returns>
		public override string ToString()
		{
			// The result is "op;item;item...", for example "0;a;b" for a move of two items; an
			// empty collection gives just "0" or "1".
			string s = this.operation.ToString();

			foreach (ExplorerTransportItem item in this.items)
			{
				s = s + ExplorerTransportItemCollection.separator + item.ToString();
			}

			return s;
		}

		/// <summary>
		/// Make a collection object of a string that was created with <see cref="ExplorerTransportItemCollection.ToString"/>.
		/// </summary>
		/// <param name="transportItemCollectionAsString">The string that represents an object of this type.</param>
		/// <returns>The new <see cref="ExplorerTransportItemCollection"/>.</returns>
		public static ExplorerTransportItemCollection MakeFromString(string transportItemCollectionAsString)
		{
			if (transportItemCollectionAsString != null)
			{
				char[] splitter = new char[1] { ExplorerTransportItemCollection.separator };
				string[] fullItem = transportItemCollectionAsString.Split(splitter);

				if (fullItem.Length > 0)
				{
					try
					{
						// A non-numeric first field throws here and the catch below turns it into
						// a null result; items that fail to parse are skipped rather than failing
						// the whole collection.
						int operation = Convert.ToInt32(fullItem[0]);
						ExplorerTransportItemCollection collection = new ExplorerTransportItemCollection(operation);

						for (int i = 1; i < fullItem.Length; i++)
						{
							ExplorerTransportItem item = ExplorerTransportItem.MakeFromString(fullItem[i]);
							if (item != null)
							{
								collection.items.Add(item);
							}
						}

						return collection;
					}
					catch (Exception exception)
					{
						PMLogger.Instance.ErrorLog(typeof(ExplorerTransportItemCollection), exception.Message);
						PMLogger.Instance.DebugLog(exception);
					}
				}
			}

			// Null is returned for null input and for any parse failure, so callers must check for
			// null.
			return null;
		}

		/// <summary>
		/// Make a collection object of a string and paste transport items to the target folder.
		/// </summary>
		/// <param name="transportItemCollectionAsString">The string as created with <see cref="ExplorerTransportItemCollection.ToString"/>.</param>
		/// <param name="targetFolder">The <see cref="TransportTargetFolder"/> as target folder to paste to.</param>
		/// <returns>True if the operation was successfull or false if not.</returns>
		public static bool MakeFromStringAndPasteTo(string transportItemCollectionAsString, TransportTargetFolder targetFolder)
		{
			ExplorerTransportItemCollection transportItemCollection = ExplorerTransportItemCollection.MakeFromString(transportItemCollectionAsString);

			if (targetFolder != null && transportItemCollection != null)
			{
				bool successful = transportItemCollection.PasteTo(targetFolder);

				// After a move the clipboard is emptied so the same cut cannot be pasted a second
				// time; this happens whether or not the move succeeded.
				if (transportItemCollection.IsMove)
				{
					Clipboard.SetDataObject(string.Empty, true);
				}

				return successful;
			}

			return false;
		}

		/// <summary>
		/// Make a collection object of a string and paste unique copies of transport items to the target folder.
		/// </summary>
		/// <param name="transportItemCollectionAsString">The string as created with <see cref="ExplorerTransportItemCollection.ToString"/>.</param>
		/// <param name="targetFolder">The <see cref="TransportTargetFolder"/> as target folder to paste to.</param>
		/// <returns>True if the operation was successfull or false if not.</returns>
		public static bool MakeFromStringAndPasteUniqueCopyTo(string transportItemCollectionAsString, TransportTargetFolder targetFolder)
		{
			ExplorerTransportItemCollection transportItemCollection = ExplorerTransportItemCollection.MakeFromString(transportItemCollectionAsString);

			return targetFolder != null && transportItemCollection != null && transportItemCollection.UniqueCopyTo(targetFolder);
		}

		/// <summary>
		/// Make a collection object of a string and paste transport items to the target folder.
		/// </summary>
		/// <param name="transportItemCollectionAsString">The string as created with <see cref="ExplorerTransportItemCollection.ToString"/>.</param>
		/// <param name="dragDropEffect">The function that was chosen by the user for paste.</param>
		/// <param name="targetFolder">The <see cref="TransportTargetFolder"/> as target folder to paste to.</param>
		/// <returns>True if the operation was successfull or false if not.</returns>
		public static bool MakeFromStringAndPasteTo(string transportItemCollectionAsString, DragDropEffects dragDropEffect, TransportTargetFolder targetFolder)
		{
			ExplorerTransportItemCollection transportItemCollection = ExplorerTransportItemCollection.MakeFromString(transportItemCollectionAsString);

			if (targetFolder != null && transportItemCollection != null)
			{
				// Drag effects map to operations: Move moves, Copy makes independent duplicates,
				// and Link makes a plain database copy; any other effect returns false.
				if (dragDropEffect == DragDropEffects.Move)
				{
					return transportItemCollection.MoveTo(targetFolder);
				}
				else if (dragDropEffect == DragDropEffects.Copy)
				{
					return transportItemCollection.UniqueCopyTo(targetFolder);
				}
				else if (dragDropEffect == DragDropEffects.Link)
				{
					return transportItemCollection.CopyTo(targetFolder);
				}
			}

			return false;
		}

		/// <summary>
		/// Make a collection object of the clipboard content.
		/// </summary>
		/// <returns>The new <see cref="ExplorerTransportItemCollection"/> or null if cliupboard content is not a transport item collection.</returns>
		public static ExplorerTransportItemCollection MakeFromClipboard()
		{
			return ExplorerTransportItemCollection.MakeFromClipboard(true);
		}

		/// <summary>
		/// One retry is made because reading the clipboard can throw; the second attempt passes
		/// false so the recursion stops after one retry.
		/// </summary>
		private static ExplorerTransportItemCollection MakeFromClipboard(bool retryOnError)
		{
			// While a global database operation is running the clipboard is not read, and null is
			// returned as if no collection were present.
			if (!DBAccess.Instance.GlobalOperationIsRunning)
			{
				try
				{
					IDataObject dataObject = Clipboard.GetDataObject();
					// GetDataObject may return null; the resulting exception is caught and leads
					// to the retry.
					if (dataObject.GetDataPresent(ExplorerTransportItemCollection.Format))
					{
						return ExplorerTransportItemCollection.MakeFromString(dataObject.GetData(ExplorerTransportItemCollection.Format).ToString());
					}
				}
				catch (Exception exception)
				{
					PMLogger.Instance.DebugLog(exception);
					if (retryOnError)
					{
						return ExplorerTransportItemCollection.MakeFromClipboard(false);
					}
				}
			}

			return null;
		}

		/// <summary>
		/// An empty collection returns true from both checks.
		/// </summary>
		public bool CanMove(TransportTargetFolder targetFolder)
		{
			foreach (ExplorerTransportItem item in this.items)
			{
				if (!item.CanMove(targetFolder))
				{
					return false;
				}
			}
			return true;
		}

		public bool CanCopy(TransportTargetFolder targetFolder)
		{
			foreach (ExplorerTransportItem item in this.items)
			{
				if (!item.CanCopy(targetFolder))
				{
					return false;
				}
			}
			return true;
		}

		private bool PasteTo(TransportTargetFolder targetFolder)
		{
			if (this.IsMove)
			{
				return this.MoveTo(targetFolder);
			}
			else
			{
				return this.CopyTo(targetFolder);
			}
		}

		/// <summary>
		/// All items run inside one global operation, so an exception rolls back the work done for
		/// earlier items too; an item that fails CanMove is only skipped and marks the result as
		/// failed.
		/// </summary>
		private bool MoveTo(TransportTargetFolder targetFolder)
		{
			bool successful = true;
			try
			{
				DBAccess.Instance.BeginGlobalOperation();

				foreach (ExplorerTransportItem item in this.items)
				{
					if (item.CanMove(targetFolder))
					{
						Code.Folder folder = new Code.Folder();
						// A DocumentId of int.MaxValue marks a folder item rather than a document.
						if (item.DocumentId == int.MaxValue)
						{
							if (!folder.MoveFolder(item.FolderId, targetFolder.FolderId))
							{
								// A failed folder move is reported as a duplicate name but does
								// not set the result to false or stop the remaining items.
								MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pmr.error.folder.duplicate.name"), CoreResourceHelper.Instance.GetStringValue("pmr.repository"), MessageBoxButtons.OK, MessageBoxIcon.Error);
							}
						}
						else
						{
							folder.MoveDocument(item.FolderId, item.DocumentId, targetFolder.FolderId);
						}
					}
					else
					{
						successful = false;
					}
				}
			}
			catch (Exception exception)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), exception.Message);
				PMLogger.Instance.DebugLog(exception);
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(exception);
				successful = false;
			}
			finally
			{
				// Closing runs even after a rollback, so each Begin is always paired with a Close.
				DBAccess.Instance.CloseGlobalOperation();
			}

			return successful;
		}

		private bool CopyTo(TransportTargetFolder targetFolder)
		{
			bool successful = true;
			try
			{
				DBAccess.Instance.BeginGlobalOperation();

				foreach (ExplorerTransportItem item in this.items)
				{
					if (item.CanCopy(targetFolder))
					{
						if (item.DocumentId == int.MaxValue)
						{
							Code.Folder folder = new Code.Folder();
							folder.CopyFolder(item.FolderId, targetFolder.FolderId);
						}
						else
						{
							Code.Folder folder = new Code.Folder();
							folder.CopyDocument(item.FolderId, item.DocumentId, targetFolder.FolderId);
						}
					}
					else
					{
						successful = false;
					}
				}
			}
			catch (Exception exception)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), exception.Message);
				PMLogger.Instance.DebugLog(exception);
				DBAccess.Instance.RollbackActiveGlobalOperation();
				ExceptionUtil.Instance.ShowException(exception);
				successful = false;
			}
			finally
			{
				DBAccess.Instance.CloseGlobalOperation();
			}

			return successful;
		}

		/// <summary>
		/// ShowDialog blocks until the job ends; the outcome is read from the job afterwards
		/// because the dialog result does not carry it.
		/// </summary>
		private bool UniqueCopyTo(TransportTargetFolder targetFolder)
		{
			UniqueCopyJob uniqueCopyJob = new UniqueCopyJob(targetFolder, this.items);
			AdvancedProgessForm form = new AdvancedProgessForm(uniqueCopyJob, CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.uniquecopy"), CoreResourceHelper.Instance.GetStringValue("pmr.createuniquecopy"), VisioApplication.IsVisio2007OrHigher());
			form.ShowDialog();
			form.Dispose();

			return uniqueCopyJob.Successful;
		}

	}

}
