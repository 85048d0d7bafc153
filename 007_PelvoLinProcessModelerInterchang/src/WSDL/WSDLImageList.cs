/*
 * Builds one shared 16×16 image list from icons embedded next to this type, so tree views and
 * other controls can refer to WSDL node images by index. The private constructor loads each icon
 * through AddIcon in a fixed order and keeps the index AddIcon returns. The image properties then
 * return those stored numbers, and None gives -1 for nodes with no image. Dispose frees the
 * wrapped ImageList only when called directly, not from the finalizer.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLImageList : IDisposable
	{
		#region members

		private static WSDLImageList instance;
		private ImageList imageList = new ImageList();
		private int definitions;
		private int faultMessage;
		private int inputMessage;
		private int message;
		private int operation;
		private int outputMessage;
		private int part;
		private int partnerLinkType;
		private int portType;
		private int role;
		/// <summary>
		/// Stays at -1 so it can never equal an index from AddIcon, which starts at 0.
		/// </summary>
		private int none = -1;
		private bool disposed = false;

		#endregion

		#region constructor

		private WSDLImageList()
		{
			imageList.ImageSize = new Size(16, 16);
			imageList.ColorDepth = ColorDepth.Depth16Bit;

			// Icons load as manifest resources resolved relative to this type's namespace. A
			// resource that can't be found makes the Icon constructor throw, so the singleton is
			// not created.
			definitions = AddIcon(new Icon(GetType(), "Icons.definitions.ico"));
			faultMessage = AddIcon(new Icon(GetType(), "Icons.faultMessage.ico"));
			inputMessage = AddIcon(new Icon(GetType(), "Icons.inputMessage.ico"));
			message = AddIcon(new Icon(GetType(), "Icons.message.ico"));
			operation = AddIcon(new Icon(GetType(), "Icons.operation.ico"));
			outputMessage = AddIcon(new Icon(GetType(), "Icons.outputMessage.ico"));
			part = AddIcon(new Icon(GetType(), "Icons.part.ico"));
			partnerLinkType = AddIcon(new Icon(GetType(), "Icons.partnerLinkType.ico"));
			portType = AddIcon(new Icon(GetType(), "Icons.portType.ico"));
			role = AddIcon(new Icon(GetType(), "Icons.role.ico"));
		}

		#endregion

		#region destructor

		~WSDLImageList()
		{
			Dispose(false);
		}

		#endregion

		#region dispose methods

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// disposing is false on the finalizer path, where the managed ImageList is left alone
		/// because it may already have been finalized.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				if (disposing)
				{
					imageList.Dispose();
				}
			}

			disposed = true;
		}

		#endregion

		#region properties

		public static WSDLImageList Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new WSDLImageList();
				}

				return instance;
			}
		}

		public ImageList ImageList
		{
			get
			{
				return imageList;
			}
		}

		#endregion

		#region icon
		protected int AddIcon(Icon icon)
		{
			// Each icon is redrawn onto a premultiplied 32-bit bitmap filled with Color.Empty,
			// which is fully transparent. The list then stores a bitmap rather than the icon
			// itself.
			Bitmap bitmap = new Bitmap(icon.Width, icon.Height, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);

			Graphics graphics = System.Drawing.Graphics.FromImage(bitmap);
			Brush backBrush = new SolidBrush(Color.Empty);
			graphics.FillRectangle(backBrush, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
			backBrush.Dispose();
			graphics.DrawIcon(icon, 0, 0);
			graphics.Dispose();

			// The count is read before Add, so an empty list gives the first icon 0, the next 1,
			// and so on in constructor order.
			int index = imageList.Images.Count;
			imageList.Images.Add(bitmap);

			return index;
		}
		#endregion

		#region image properties
		public int None
		{
			get
			{
				return none;
			}
		}

		public int Definitions
		{
			get
			{
				return definitions;
			}
		}

		public int FaultMessage
		{
			get
			{
				return faultMessage;
			}
		}

		public int InputMessage
		{
			get
			{
				return inputMessage;
			}
		}

		public int Message
		{
			get
			{
				return message;
			}
		}

		public int Operation
		{
			get
			{
				return operation;
			}
		}

		public int OutputMessage
		{
			get
			{
				return outputMessage;
			}
		}

		public int Part
		{
			get
			{
				return part;
			}
		}

		public int PartnerLinkType
		{
			get
			{
				return partnerLinkType;
			}
		}

		public int PortType
		{
			get
			{
				return portType;
			}
		}

		public int Role
		{
			get
			{
				return role;
			}
		}

		#endregion
	}
}
