using System;
using System.Collections;
using System.Drawing;

namespace PelvoLin.ProcessModeler.Database.Util
{
	/// <summary>
	/// The icons that the system associates with files, at one size: IconIndex reads a file's
	/// icon into the list, Icon hands out a copy of it.
	/// </summary>
	public sealed class SysImageList : IDisposable
	{
		private readonly Size size;
		private readonly ArrayList icons = new ArrayList();
		private readonly Hashtable indexByFile = new Hashtable();

		public SysImageList(SysImageListSize size)
		{
			switch (size)
			{
				case SysImageListSize.smallIcons:
					this.size = new Size(16, 16);
					break;
				case SysImageListSize.extraLargeIcons:
					this.size = new Size(48, 48);
					break;
				default:
					this.size = new Size(32, 32);
					break;
			}
		}

		/// <summary>
		/// The index of the icon associated with the file; a file already read keeps its index.
		/// </summary>
		public int IconIndex(string fileName)
		{
			if (indexByFile.Contains(fileName))
			{
				return (int)indexByFile[fileName];
			}
			using (System.Drawing.Icon associated = System.Drawing.Icon.ExtractAssociatedIcon(fileName))
			{
				icons.Add(new System.Drawing.Icon(associated, size));
			}
			indexByFile[fileName] = icons.Count - 1;
			return icons.Count - 1;
		}

		/// <summary>
		/// A copy of the icon at index, which the caller disposes.
		/// </summary>
		public System.Drawing.Icon Icon(int index)
		{
			return (System.Drawing.Icon)((System.Drawing.Icon)icons[index]).Clone();
		}

		public void Dispose()
		{
			foreach (System.Drawing.Icon icon in icons)
			{
				icon.Dispose();
			}
			icons.Clear();
			indexByFile.Clear();
		}
	}
}
