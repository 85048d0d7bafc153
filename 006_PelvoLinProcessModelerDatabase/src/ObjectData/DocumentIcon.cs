/*
 * Maps file types to icon rows in the database. GetOrMakeIconId looks up an icon by extension and
 * document type with an HQL query. If no row is found, it takes the file's small system icon
 * through SysImageList, stores it as PNG bytes in a new TIcon row and returns that row's id.
 * int.MaxValue (StandardIcon) means that no specific icon applies. The static helpers convert
 * between Icon and PNG byte arrays, and IconData uses the reverse conversion to rebuild stored
 * icons.
 */
using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Util;


namespace PelvoLin.ProcessModeler.Database.ObjectData
{
    public class DocumentIcon
    {
		/// <summary>
		/// This sentinel id is returned whenever no icon row is found or created, and callers then
		/// use the standard icon.
		/// </summary>
		public const int StandardIcon = int.MaxValue;
        
		public int GetOrMakeIconId( string file, int documentType )
		{
			int iconId = DocumentIcon.StandardIcon;

			if( file != null && file != string.Empty )
			{
				// Path.GetExtension("C:\\a\\report.docx") gives ".docx", and the dot is trimmed to
				// give "docx". A file without an extension gives "", and the next check skips it.
				string documentTypeExtension = Path.GetExtension( file ).TrimStart( ".".ToCharArray() );
				// Per-extension icons are looked up or created only when documentType equals 1999.
				// Every other type keeps StandardIcon.
				if( documentTypeExtension != null && documentTypeExtension != string.Empty && documentType == 1999 ) {
					iconId = GetIconId( documentTypeExtension, documentType );
					if( iconId == DocumentIcon.StandardIcon ) {
						iconId = InsertIcon( file, documentTypeExtension, documentType );
					}
				}
			}
			return iconId;
		}

		public int GetIconIdForBPD()
		{
			// This is a fixed lookup for extension "vsd" with type 1000. It never inserts a row,
			// so a missing row yields StandardIcon.
			return GetIconId( "vsd", 1000 );
		}
		
		
		public virtual IconData GetIconData( int iconId )
		{
			IconData iconData = (IconData) DBAccess.Instance.Get( typeof(PelvoLin.ProcessModeler.Database.Transport.TIcon), iconId );
			if( iconData != null )
				return iconData;
			
			return null;
		}
		
		/// <summary>
		/// Returns the IconId of the first matching row, or int.MaxValue when the query returns
		/// null or nothing.
		/// </summary>
		private int GetIconId( string documentTypeExtension, int documentType )
		{
			// Single quotes in the extension are doubled so it stays inside the HQL string
			// literal. documentType is an int and is appended as digits.
			string hql = "from " + typeof(PelvoLin.ProcessModeler.Database.Transport.TIcon) + " as icon where icon.DocumentTypeExtension = '" + documentTypeExtension.Replace( "'", "''" ) + "' and icon.DocumentType = " + documentType;
			System.Collections.ICollection objectList = DBAccess.Instance.ExecuteHibernateQuery( hql );
			if( objectList != null && objectList.Count > 0 )
			{
				foreach( PelvoLin.ProcessModeler.Database.Transport.TIcon iconDataObject in objectList )
				{
					return Convert.ToInt32( iconDataObject.IconId );
				}
			}
			else
				return int.MaxValue;
			
			return int.MaxValue;
		}

        private int InsertIcon(string file, string documentTypeExtension, int documentType)
        {
            int iconId = int.MaxValue;
            try
            {
                // Example: for extension "docx" the name is "docx " followed by the localized
                // "pmr.document.type.file" text.
                string documentTypeName = documentTypeExtension + " " + CoreResourceHelper.Instance.GetStringValue("pmr.document.type.file");

                SysImageList list = new SysImageList(SysImageListSize.smallIcons);
                System.Drawing.Icon icon = list.Icon(list.IconIndex(file));

                iconId = InsertIcon(documentType, documentTypeName, documentTypeExtension, icon);

                icon.Dispose();
                list.Dispose();
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
            // Any failure while fetching or storing the icon is logged, and int.MaxValue is
            // returned, so GetOrMakeIconId falls back to the standard icon.
            return iconId;
        }

		private int InsertIcon( int documentType, string documentTypeName, string documentTypeExtension, System.Drawing.Icon icon )
		{
			IconData tIcon = new PelvoLin.ProcessModeler.Database.Transport.TIcon();
			tIcon.DocumentType = documentType;
			tIcon.DocumentTypeName = documentTypeName;
			tIcon.DocumentTypeExtension = documentTypeExtension;
			tIcon.IconName = ConvertIconToByteArray( icon );
			DBAccess.Instance.Insert( tIcon );
			// The id returned is whatever IconId holds after DBAccess.Insert has run on the new
			// row.
			return tIcon.IconId;
		}
		
        /// <summary>
        /// Renders the icon to a bitmap and encodes it as PNG. It returns null on failure, and that
        /// null would then be stored as IconName.
        /// </summary>
        public static byte[] ConvertIconToByteArray(System.Drawing.Icon Icon)
        {
            byte[] bytes = null;
            try
            {
                MemoryStream memoryStream = new MemoryStream();
                Icon.ToBitmap().Save(memoryStream, System.Drawing.Imaging.ImageFormat.Png);
                bytes = memoryStream.ToArray();
                memoryStream.Close();
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(typeof(DocumentIcon), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
            return bytes;
        }

        /// <summary>
        /// Icon.FromHandle does not take ownership of the handle made by GetHicon, so the handle is
        /// released explicitly with this call.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// Decodes image bytes through Bitmap and turns them into an icon. The result is a clone,
        /// so it stays valid after the handle, the bitmap and the stream are released. It returns
        /// null if decoding fails, including for null bytes, because MemoryStream throws on null.
        /// </summary>
        public static System.Drawing.Icon ConvertByteArrayToIcon(byte[] bytes)
        {
            System.Drawing.Icon icon = null;

            try
            {
                MemoryStream memoryStream = new MemoryStream(bytes);
                Bitmap bitmap = new Bitmap(memoryStream);
                if (bitmap != null)
                {
                    // The bitmap can be disposed afterwards because the icon is an owned copy of
                    // the new handle obtained by GetHicon.
                    IntPtr hIcon = bitmap.GetHicon();
                    System.Drawing.Icon handleIcon = System.Drawing.Icon.FromHandle(hIcon);
                    icon = (System.Drawing.Icon)handleIcon.Clone();
                    handleIcon.Dispose();
                    DestroyIcon(hIcon);
                    bitmap.Dispose();
                }
                memoryStream.Close();
            }
            catch (Exception ex)
            {
                PMLogger.Instance.ErrorLog(typeof(FolderDocumentData), ex.Message);
                PMLogger.Instance.DebugLog(ex);
            }
            return icon;
        }
	}
}
