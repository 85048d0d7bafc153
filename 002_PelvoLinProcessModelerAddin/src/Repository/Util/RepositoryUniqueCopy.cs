/*
 * Turns a stored Visio process diagram into a new repository copy. The document's bytes are
 * written to a temporary file and opened in an invisible Visio instance. There the copy gets new
 * creation and modification dates, the author and name, unique element IDs and revision "1"; it is
 * then saved and inserted into the repository as a new document. The diagram XML is rendered three
 * ways (data, Visio and implementations), and a Base64 copy of the data XML is written into the
 * first page's "Prop.data" custom property before the save. The order matters: IDs and metadata
 * are set before any XML is produced, and the file is saved and closed before its bytes are read
 * back.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Addin.Util;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Addin.Repository.Code;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Repository.Util
{
    public class RepositoryUniqueCopy
    {
        /// <summary>
        /// Returns -1 when the file yields no diagram. Otherwise it returns
        /// documentData.DocumentId, read after the repository insert. documentData is changed in
        /// place: its Guid is set to the copy's diagram ID.
        /// </summary>
        public int UniqueCopyBPD(InvisibleAppClass visApp, DocumentData documentData)
        {
            Microsoft.Office.Interop.Visio.Document document = null;
            try
            {
                Code.Document code = new Code.Document();
                byte[] fileBytes = documentData.DocumentBinaryData.Content;
                string tempFilePath = FileManagement.GetTemporaryFile(documentData.Filename, true);
                FileInfo fileInfo = new FileInfo(tempFilePath);
                Stream stream = fileInfo.Open(FileMode.OpenOrCreate);
                BinaryWriter binaryWriter = new BinaryWriter(stream);
                // Closing the writer and the stream here releases the temporary file before Visio
                // opens it.
                binaryWriter.Write(fileBytes);
                binaryWriter.Close();
                stream.Close();
                document = visApp.Documents.OpenEx(tempFilePath, 224);
              
                InvisibleVisioDocument invisibleVisioDocument = InvisibleVisioDocument.Make(document);

                // A file that Visio cannot turn into a diagram returns -1; the finally block still
                // closes the opened document.
                if (document == null || invisibleVisioDocument.Diagram == null)
                {
                    return -1;
                }

                invisibleVisioDocument.Diagram.GetAttributeByName("CreationDate").SetBasicTypeAttributeValue(DateTime.Now);
                invisibleVisioDocument.Diagram.GetAttributeByName("ModificationDate").SetBasicTypeAttributeValue(DateTime.Now);

                invisibleVisioDocument.Diagram.GetAttributeByName("Author").SetBasicTypeAttributeValue(documentData.Author);
                invisibleVisioDocument.Diagram.GetAttributeByName("Name").SetStringAttributeValue(documentData.Name);
                // This runs before the revision, GUID and XML steps, so all of them see the
                // regenerated IDs.
                UniqueCopyHelper.Instance.CreateUniqueIDsForAllElements(invisibleVisioDocument);

                // The copy starts at display revision "1" whatever the source's revision was.
                Revision revision = Revision.MakeFromDisplayRevision("1");
                invisibleVisioDocument.Diagram.SetSDARevision(revision.DisplayRevision);

                string guid = invisibleVisioDocument.Diagram.GetId();
                documentData.Guid = guid;

                SimpleXmlOutput xmlOutput = new SimpleXmlOutput();
                // These three formatted strings are stored with the file bytes by the insert
                // below.
                string formatedXmlData = code.GetFormatedXmlString(xmlOutput.GetXmlDiagramNode(invisibleVisioDocument.Diagram, true, true));
                string formatedXmlVisio = code.GetFormatedXmlString(xmlOutput.GetXmlVisioNode(invisibleVisioDocument.Diagram));
                string formatedXmlImp = code.GetFormatedXmlString(invisibleVisioDocument.DiagramImplementations.CreateDocument().DocumentElement);

                // Visio page collections are 1-based, so Pages[1] is the first page.
                Shape shape = document.Pages[1].PageSheet;
                string xmlBase64Encoded = xmlOutput.GetXmlDiagramBase64Encoded(invisibleVisioDocument.Diagram, true, false);
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.data",xmlBase64Encoded);
                
                // document is set to null after closing, so the finally block does not close it a
                // second time.
                document.Save();
                document.Close();
                document = null;

                // The bytes are read only after Save and Close, so they include the properties
                // written above.
                byte[] docBytesULC = VisioDocumentHelper.ReadFileToByteArray(tempFilePath);
                code.GetDocumentQuery().InsertDocumentToRepositoryQuery(documentData, docBytesULC, formatedXmlData, formatedXmlVisio, formatedXmlImp, documentData.IconId, false, -1);

                if (invisibleVisioDocument.Diagram != null)
                {
                    XmlOutputHelper xmlDatabaseHelper = new XmlOutputHelper();
                    xmlDatabaseHelper.SaveXmlOutput(documentData, invisibleVisioDocument.Diagram);
                }

            }
            catch (Exception ex)
            {
                // Errors are logged and rethrown, so callers see the failure. The finally block
                // still closes any open document.
                PMLogger.Instance.ErrorLog(GetType(), ex.Message);
                PMLogger.Instance.DebugLog(ex);
                throw ex;
            }
            finally
            {
                if (document != null)
                {
                    document.Close();
                }
            }

            return documentData.DocumentId;
        }
    }
}
