/*
 * Builds and caches the repository explorer's tree icons in one shared ImageList and hands out
 * indices into it. Built-in icons for the repository, folders, trash, known document types and
 * packages are loaded from embedded resources at start and again on Reset. Icons for other
 * document types are fetched by icon id on first use and kept in a registry. For each icon, the
 * variants that combine the cut, shared and checkout flags are drawn from the base image only when
 * first requested, appended to the list and cached by flag combination. Callers reach it through
 * Instance and pair ImageList with the returned indices.
 */
namespace PelvoLin.ProcessModeler.Addin.Repository.Explorer {
	public class RepositoryImageList : System.IDisposable {
		/// <summary>
		/// Maps each ImageType flag combination to the index of its drawn image in imageList. The
		/// Base entry is set on construction, and GetImageIndex adds the other combinations lazily.
		/// </summary>
		private class IconImages {
			private System.Collections.Hashtable imageIndices = new System.Collections.Hashtable();

			public IconImages(int baseImageIndex) {
				SetImage(ImageType.Base, baseImageIndex);
			}

			public bool HasImage(ImageType imageType) {
				return imageIndices.Contains(imageType);
			}

			public void SetImage(ImageType imageType, int baseImageIndex) {
				imageIndices[imageType] = baseImageIndex;
			}

			/// <summary>
			/// Returns 0 when the combination has not been drawn yet. That is the first entry of
			/// imageList, which Init fills with the standard icon.
			/// </summary>
			public int GetImage(ImageType imageType) {
				if (HasImage(imageType)) {
					return (int)imageIndices[imageType];
				}
				return 0;
			}
		}

		/// <summary>
		/// Also keeps the IconData fetched for a document type without a built-in icon, so
		/// GetDocumentTypeAsString can read its DocumentTypeName.
		/// </summary>
		private class IconDataImages : IconImages {
			private PelvoLin.ProcessModeler.Database.ObjectData.IconData iconData;

			public IconDataImages(PelvoLin.ProcessModeler.Database.ObjectData.IconData iconData, int baseImageIndex)
				: base(baseImageIndex) {
				this.iconData = iconData;
			}

			public PelvoLin.ProcessModeler.Database.ObjectData.IconData IconData {
				get {
					return iconData;
				}
			}
		}

		/// <summary>
		/// Bit flags combined with | in GetImageType and tested with &amp;. For example, 3 means
		/// cut and shared, and 5 means cut and checked out; Base is 0 and adds no overlay.
		/// </summary>
		private enum ImageType {
			Base		= 0,
			Cutted		= 1,
			Shared		= 2,
			Checkout	= 4
		}

		private System.Windows.Forms.ImageList imageList = new System.Windows.Forms.ImageList();

		/// <summary>
		/// Fills each new bitmap before drawing. Color.Empty has zero alpha, so uncovered pixels
		/// stay transparent.
		/// </summary>
		private System.Drawing.Brush emptyBrush = new System.Drawing.SolidBrush(System.Drawing.Color.Empty);

		/// <summary>
		/// Keyed by icon id and holding IconDataImages for icons loaded from the database; only
		/// UpdateIconData adds to it.
		/// </summary>
		private System.Collections.Hashtable iconDataImagesRegistry = new System.Collections.Hashtable();

		private IconImages standardIconImages;
		private IconImages repositoryIconImages;
		private IconImages folderIconImages;
		private IconImages folderOpenIconImages;
		private IconImages trashIconImages;
		private IconImages trashOpenIconImages;
		private IconImages documentBPMNIconImages;
		private IconImages documentBPMNTemplateIconImages;
		private IconImages documentVisioIconImages;
		private IconImages documentVisioTemplateIconImages;
		private IconImages documentWordIconImages;
		private IconImages documentWordTemplateIconImages;
		private IconImages documentExcelIconImages;
		private IconImages documentExcelTemplateIconImages;
		private IconImages documentPowerpointIconImages;
		private IconImages documentPowerpointTemplateIconImages;
		private IconImages packageIconImages;

		/// <summary>
		/// Overlay icons that AddImage draws onto variants; they are loaded once in the constructor
		/// and Reset does not reload them.
		/// </summary>
		private System.Drawing.Icon sharedIcon;
		private System.Drawing.Icon checkoutIcon;

		/// <summary>
		/// Created on the first read of Instance.
		/// </summary>
		private static RepositoryImageList instance;

		private bool disposed = false;

		/// <summary>
		/// Private, so the single instance is obtained through Instance.
		/// </summary>
		private RepositoryImageList() {
			sharedIcon = new System.Drawing.Icon(this.GetType(), "Resources.Icons.shared.ico");
			checkoutIcon = new System.Drawing.Icon(this.GetType(), "Resources.Icons.checkout.ico");

			Init();
		}

		~RepositoryImageList() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			System.GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only the managed path frees the brush, the list and the shared overlay; the disposed
		/// flag stops a second call from disposing them again.
		/// </summary>
		protected virtual void Dispose(bool disposing) {
			if (!this.disposed) {
				if (disposing) {
					emptyBrush.Dispose();
					imageList.Dispose();
					sharedIcon.Dispose();
				}
			}
			this.disposed = true;
		}

		public static RepositoryImageList Instance {
			get {
				if (instance == null) {
					instance = new RepositoryImageList();
				}
				return instance;
			}
		}

		public System.Windows.Forms.ImageList ImageList {
			get {
				return imageList;
			}
		}

		/// <summary>
		/// Indices handed out before Reset no longer match. The list is emptied, the registry and
		/// all cached variants are dropped, and Init adds the built-in icons again starting at
		/// index 0.
		/// </summary>
		public void Reset() {
			iconDataImagesRegistry.Clear();
			imageList.Images.Clear();
			Init();
		}

		/// <summary>
		/// standardIconImages is made first so its image lands at index 0, the index that AddIcon,
		/// AddImage and GetImage return on failure or absence.
		/// </summary>
		private void Init() {
			standardIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.standard.ico"));
			repositoryIconImages	= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.repository.ico"));
		 
			folderIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.folder.ico"));	
			folderOpenIconImages	= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.folder_open.ico"));
			trashIconImages			= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.trash.ico"));
			trashOpenIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.trash_open.ico"));

			documentBPMNIconImages				= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.bpmn.ico"));
			documentBPMNTemplateIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.bpmn_template.ico"));
			documentVisioIconImages				= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.visio.ico"));
			documentVisioTemplateIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.visio_template.ico"));
			documentWordIconImages				= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.word.ico"));
			documentWordTemplateIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.word_template.ico"));
			documentExcelIconImages				= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.excel.ico"));
			documentExcelTemplateIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.excel_template.ico"));
			documentPowerpointIconImages		= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.powerpoint.ico"));
			documentPowerpointTemplateIconImages= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.powerpoint_template.ico"));
			packageIconImages					= Make(new System.Drawing.Icon(this.GetType(), "Resources.Icons.package.ico"));
		}

		private IconImages Make(System.Drawing.Icon icon) {
			return new IconImages(AddIcon(icon));
		}

		/// <summary>
		/// Returns the new index, or 0 for a null icon or when drawing throws, so a failed icon
		/// falls back to the first image in the list.
		/// </summary>
		private int AddIcon(System.Drawing.Icon icon) {
			if (icon == null) {
				return 0;
			}

			// Create a 32 bit per pixel image, which can exceed 16x16 pixel.
			int baseWidth	= icon.Width;
			int baseHeight	= icon.Height;

			try {
				System.Drawing.Bitmap baseBitmap = new System.Drawing.Bitmap(baseWidth, baseHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				System.Drawing.Graphics baseGraphics = System.Drawing.Graphics.FromImage(baseBitmap);

				baseGraphics.FillRectangle(emptyBrush, new System.Drawing.Rectangle(0, 0, baseBitmap.Width, baseBitmap.Height));
				baseGraphics.DrawIcon(icon, 0, 0);
				baseGraphics.Dispose();

				// Count is read before Add because the new image's index equals the old count.
				// With all 17 built-ins loaded, the next image gets index 17.
				int baseImageIndex = imageList.Images.Count;
				imageList.Images.Add(baseBitmap);
				return baseImageIndex;
			} catch {
			}
			return 0;
		}

		/// <summary>
		/// Draws a variant of an image already in the list: an optional shared overlay with the
		/// image shrunk over it, an optional checkout overlay on top, then optional lightening for
		/// the cut state. Returns the new index, or 0 if drawing throws.
		/// </summary>
		private int AddImage(System.Drawing.Image baseImage, ImageType imageType) {
			int baseWidth	= baseImage.Width;
			int baseHeight	= baseImage.Height;

			try {
				System.Drawing.Bitmap baseBitmap = new System.Drawing.Bitmap(baseWidth, baseHeight, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
				System.Drawing.Graphics baseGraphics = System.Drawing.Graphics.FromImage(baseBitmap);

				baseGraphics.FillRectangle(emptyBrush, new System.Drawing.Rectangle(0, 0, baseBitmap.Width, baseBitmap.Height));

				// The shared overlay is drawn first, then the base image is scaled into the 14x12
				// rectangle at x=2, y=0, so the overlay stays visible around the shrunk image.
				if ((imageType & ImageType.Shared) == ImageType.Shared) {
					baseGraphics.DrawIcon(sharedIcon, 0, 0);
					baseGraphics.DrawImage(baseImage, new System.Drawing.Rectangle(2, 0, 14, 12));
				} else {
					baseGraphics.DrawImage(baseImage, 0, 0);
				}
				// Drawn after the image, so the checkout mark sits on top of both the image and
				// any shared overlay.
				if ((imageType & ImageType.Checkout) == ImageType.Checkout) {
					baseGraphics.DrawIcon(checkoutIcon, 0, 0);
				}
				baseGraphics.Dispose();

				int baseImageIndex = imageList.Images.Count;
				// The lightening runs on the finished composite, so the overlays are lightened
				// too.
				if ((imageType & ImageType.Cutted) == ImageType.Cutted) {
					imageList.Images.Add(LightImage(baseBitmap));
				} else {
					imageList.Images.Add(baseBitmap);
				}
				return baseImageIndex;
			} catch {
			}
			return 0;
		}

		public int GetRepositoryImageIndex() {
			return GetImageIndex(repositoryIconImages, ImageType.Base);
		}

		/// <summary>
		/// Folders only ever request the Base or the Cutted variant.
		/// </summary>
		public int GetFolderImageIndex(bool open, bool cutted) {
			if (open) {
				return GetImageIndex(folderOpenIconImages, (cutted ? ImageType.Cutted : ImageType.Base));
			} else {
				return GetImageIndex(folderIconImages, (cutted ? ImageType.Cutted : ImageType.Base));
			}
		}

		public int GetTrashImageIndex(bool open) {
			if (open) {
				return GetImageIndex(trashOpenIconImages, ImageType.Base);
			} else {
				return GetImageIndex(trashIconImages, ImageType.Base);
			}
		}

		public int GetStandardDocumentImageIndex() {
			return GetImageIndex(standardIconImages, ImageType.Base);
		}

		/// <summary>
		/// Picks the built-in IconImages for known types. Any other type loads its icon on demand
		/// and returns null when none could be registered, which GetImageIndex turns into the
		/// standard icon.
		/// </summary>
		private IconImages GetDocumentImageIndices(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData) {
			IconImages iconImages = null;

			switch (documentData.Type) {
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument:
					iconImages = documentBPMNIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnTemplate:
					iconImages = documentBPMNTemplateIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioDocument:
					iconImages = documentVisioIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioTemplate:
					iconImages = documentVisioTemplateIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.WordDocument:
					iconImages = documentWordIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.WordTemplate:
					iconImages = documentWordTemplateIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.ExcelDocument:
					iconImages = documentExcelIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.ExcelTemplate:
					iconImages = documentExcelTemplateIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.PowerpointDocument:
					iconImages = documentPowerpointIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.PowerpointTemplate:
					iconImages = documentPowerpointTemplateIconImages;
					break;
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.Package:
					iconImages = packageIconImages;
					break;
				default:
					UpdateIconData(documentData);
					if (iconDataImagesRegistry.Contains(documentData.IconId)) {
						iconImages = (IconImages)iconDataImagesRegistry[documentData.IconId];
					}
					break;
			}
			return iconImages;
		}

		/// <summary>
		/// Example: cutted and checkout give type 5. The first call draws that variant from the
		/// base image and caches it, and later calls return the cached index.
		/// </summary>
		public int GetDocumentImageIndex(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData, bool cutted, bool shared, bool checkout) {
			return GetImageIndex(GetDocumentImageIndices(documentData), GetImageType(cutted, shared, checkout));
		}

		public System.Drawing.Image GetDocumentImage(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData, bool cutted, bool shared, bool checkout) {
			// Goes through the same lookup, so it can append a new variant to the list as a side
			// effect.
			return imageList.Images[GetDocumentImageIndex(documentData, cutted, shared, checkout)];
		}

		/// <summary>
		/// Only a missing combination triggers drawing. Every IconImages gets a Base entry in its
		/// constructor, so the second test holds for all instances made here.
		/// </summary>
		private int GetImageIndex(IconImages iconImages, ImageType imageType) {
			if (iconImages == null) {
				iconImages = standardIconImages;
			}

			if ((!iconImages.HasImage(imageType)) && (iconImages.HasImage(ImageType.Base))) {
				iconImages.SetImage(imageType, AddImage(imageList.Images[iconImages.GetImage(ImageType.Base)], imageType));
			}
			return iconImages.GetImage(imageType);
		}

		/// <summary>
		/// Built-in types read a localized resource string; other types use the registered
		/// IconData's DocumentTypeName, or else the file extension.
		/// </summary>
		public string GetDocumentTypeAsString(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData) {
			switch (documentData.Type) {
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.bpmn");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnTemplate:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.bpmn.template");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioDocument:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.visio");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.VisioTemplate:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.visio.template");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.WordDocument:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.word");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.WordTemplate:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.word.template");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.ExcelDocument:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.excel");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.ExcelTemplate:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.excel.template");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.PowerpointDocument:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.powerpoint");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.PowerpointTemplate:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.powerpoint.template");
				case PelvoLin.ProcessModeler.Common.ObjectType.Document.Package:
					return PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.package");
				default:
					UpdateIconData(documentData);
					if (iconDataImagesRegistry.Contains(documentData.IconId)) {
						// The registry only ever receives IconDataImages from UpdateIconData, so
						// this cast matches what is stored.
						return ((IconDataImages)iconDataImagesRegistry[documentData.IconId]).IconData.DocumentTypeName;
					} else {
						// For a file named report.pdf this yields pdf, a space, and the localized
						// pmr.document.type.file text.
						return System.IO.Path.GetExtension(documentData.Filename).TrimStart(".".ToCharArray()) + " " + PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper.Instance.GetStringValue("pmr.document.type.file");
					}
			}
		}

		/// <summary>
		/// Loads an icon by id at most once. Ids equal to int.MaxValue and ids already registered
		/// are skipped, and nothing is registered when no IconData comes back or AddIcon returns 0.
		/// </summary>
		private void UpdateIconData(PelvoLin.ProcessModeler.Database.ObjectData.DocumentData documentData) {
			if ((documentData.IconId != int.MaxValue) && (!iconDataImagesRegistry.Contains(documentData.IconId))) {
				PelvoLin.ProcessModeler.Database.ObjectData.IconData iconData = (new PelvoLin.ProcessModeler.Database.ObjectData.DocumentIcon()).GetIconData(documentData.IconId);

				if (iconData != null) {
					int baseImageIndex = AddIcon(iconData.Icon);
					if (baseImageIndex != 0) {
						iconDataImagesRegistry.Add(iconData.IconId, new IconDataImages(iconData, baseImageIndex));
					}
				}
			}
		}

		/// <summary>
		/// Works on a copy. Each pixel with nonzero alpha is lightened by ControlPaint.Light at
		/// 0.8, while fully transparent pixels are left as they are.
		/// </summary>
		private static System.Drawing.Image LightImage(System.Drawing.Image originalImage) {
			System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(originalImage);

			for (int x = 0; x < bitmap.Width; x++) {
				for (int y = 0; y < bitmap.Height; y++) {
					System.Drawing.Color color = bitmap.GetPixel(x, y);
					if (color.A != 0) {
						bitmap.SetPixel(x, y, System.Windows.Forms.ControlPaint.Light(color, 0.8f));
					}
				}
			}

			return bitmap;
		}

		/// <summary>
		/// Starts from Base (0) and ORs in one bit per flag; for example, shared and checkout give
		/// 6.
		/// </summary>
		private static ImageType GetImageType(bool cutted, bool shared, bool checkout) {
			ImageType imageType = ImageType.Base;
			if (cutted) {
				imageType |= ImageType.Cutted;
			}
			if (shared) {
				imageType |= ImageType.Shared;
			}
			if (checkout) {
				imageType |= ImageType.Checkout;
			}
			return imageType;
		}
	}
}
