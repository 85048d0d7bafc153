/*
 * Holds one icon row: its id, the document type with its name and extension, and the encoded image
 * bytes. The Icon property decodes those bytes on every read through
 * DocumentIcon.ConvertByteArrayToIcon and returns null when there are no bytes.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.ObjectData
{
	public class IconData : CommonMembers
	{
		private int iconId;
		
		private int documentType;
		
		private string documentTypeName;
		
		private string documentTypeExtension;
		
		private DateTime modifiedOn;
		
		private string modifiedBy;
		
		private byte[] iconname;


		/// <summary>
		/// Despite its name, this property holds the PNG image bytes written by
		/// DocumentIcon.ConvertIconToByteArray.
		/// </summary>
		public virtual byte[] IconName
		{
			get { return iconname; }
			set { iconname = value; }
		}
		
		public virtual int IconId
		{
			get { return iconId; }
			set { iconId = value; }
		}
		
		public virtual int DocumentType
		{
			get { return documentType; }
			set { documentType = value; }
		}
		
		public virtual string DocumentTypeName
		{
			get { return documentTypeName; }
			set { documentTypeName = value; }
		}
		
		public virtual string DocumentTypeExtension
		{
			get { return documentTypeExtension; }
			set { documentTypeExtension = value; }
		}
		
		public virtual System.Drawing.Icon Icon
		{
			get
			{
				if( IconName == null )
					return null;
				// Each read decodes again and returns a new Icon object. Decoding errors also
				// produce null.
				return DocumentIcon.ConvertByteArrayToIcon( IconName );
			}
		}


		public override DateTime ModifiedOn
		{
			get { return modifiedOn; }
			set { modifiedOn = value; }
		}

		public override string ModifiedBy
		{
			get { return modifiedBy; }
			set { modifiedBy = value; }
		}
	}
}
