/*
 * Holds a file name and optional document data, both set once by a constructor and exposed only
 * through read-only properties.
 */
using PelvoLin.ProcessModeler.Database.ObjectData;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
	public class ExportItem
	{
		private readonly DocumentData documentData;
		private readonly string fileName;

		public ExportItem(string fileName, DocumentData documentData)
		{
			this.fileName = fileName;
			this.documentData = documentData;
		}

        /// <summary>
        /// This constructor leaves DocumentData null, so callers reading it must handle a missing
        /// document.
        /// </summary>
        public ExportItem(string pathName)
        {
            this.fileName = pathName;
        }

		public string FileName
		{
			get { return fileName; }
		}

		public DocumentData DocumentData
		{
			get { return documentData; }
		}
	}
}
