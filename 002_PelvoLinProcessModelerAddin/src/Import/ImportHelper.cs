using System;
using System.IO;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.XLANGS;
using PelvoLin.ProcessModeler.Interchange.XPDL;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.Import
{
	/// <summary>
	/// Helper class for import functions.
	/// </summary>
	public class ImportHelper
	{
		public enum ImportType { 
			/// <summary>Import a process.</summary>
			Process, 
			/// <summary>Import a whole document.</summary>
			Package, 
			/// <summary>Import the graphics of a diagram.</summary>
			Diagram}

        /// <summary>
        /// Imports one or more BPEL documents.
        /// </summary>
        /// <param name="importType">Specifies whether the whole document or only the graphics should be imported.</param>
        /// <param name="importImplementations">The ImplementationCollection to which the BPEL implementation(s) should be exported.</param>
        /// <param name="fileNames">File name(s) to open.</param>
        /// <returns>True if the import succeeded.</returns>
        public bool ImportBpel(ImportType importType, ImplementationCollection importImplementations, string[] fileNames)
        {
            // The collection is emptied before anything is read, so it stays empty if loading or
            // conversion fails and never mixes results from two imports.
            importImplementations.DeleteImplementations();

            // Only the first file is drawn in Diagram mode; any further names in fileNames are
            // ignored.
            if (importType == ImportType.Diagram)
            {
                BPELImplementation bpeImplementation = PelvoLin.ProcessModeler.Interchange.BPEL.BPELImplementation.MakeBpelImplementation(fileNames[0]);
                // A null BpelDocument means the file could not be turned into a BPEL document;
                // nothing is drawn and false is returned.
                if (bpeImplementation.BpelDocument != null)
                {
                    PelvoLin.ProcessModeler.Core.ObjectModel.BPMNDiagram bpmnDiagram =
                        bpeImplementation.BpelDocument.ConvertInto(Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));

                    //Workaround -> Id and Revision are required!
                    bpeImplementation.SetIdAndRevision(bpmnDiagram.GetInvisiblePool().GetProcess().GetId());

                    // The converter takes a collection of implementations, so the single
                    // implementation is wrapped in a new DiagramImplementations of its own.
                    DiagramImplementations diagramImplementations = new DiagramImplementations();
                    diagramImplementations.AddImplementation(bpeImplementation);
                    SimpleXmlToVisioConverter.Instance.Import(bpmnDiagram, diagramImplementations, fileNames[0]);
                    return true;
                }
            }
            else
            {
                // Process and Package are handled alike here: every file becomes one
                // implementation, and none is drawn.
                foreach (string fileName in fileNames)
                {
                    importImplementations.AddImplementation(PelvoLin.ProcessModeler.Interchange.BPEL.BPELImplementation.MakeBpelImplementation(fileName));
                }
                // This branch always returns true, also for an empty fileNames, because failures
                // inside the loop are not checked.
                return true;
            }
            // Reached only in Diagram mode when the document could not be built.
            return false;
        }

        /// <summary>
        /// Imports an XPDL 1.0 document.
        /// </summary>
        /// <param name="importType">Specifies whether the whole document or only the graphics should be imported.</param>
        /// <param name="importImplementations">The ImplementationCollection to which the XPDL implementation should be exported.</param>
        /// <param name="fileName">File name to open.</param>
        /// <returns>True if the import succeeded.</returns>
        public bool ImportXpdl10(ImportType importType, ImplementationCollection importImplementations, string fileName)
        {
            importImplementations.DeleteImplementations();

            if (importType == ImportType.Diagram)
            {
                // Unlike the package branch, Diagram mode builds the implementation straight from
                // the file and keeps the whole document as one diagram.
                PelvoLin.ProcessModeler.Interchange.XPDL.XPDLImplementation xpdlImplementation = PelvoLin.ProcessModeler.Interchange.XPDL.XPDLImplementation.MakeXpdlImplementation(fileName);
                if (xpdlImplementation.XpdlDocument != null)
                {

                    PelvoLin.ProcessModeler.Core.ObjectModel.BPMNDiagram bpmnDiagram =
                        xpdlImplementation.XpdlDocument.ConvertInto(Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));

                    //Workaround -> Id and Revision are required!
                    xpdlImplementation.SetIdAndRevision(bpmnDiagram.GetInvisiblePool().GetProcess().GetId());

                    DiagramImplementations diagramImplementations = new DiagramImplementations();
                    diagramImplementations.AddImplementation(xpdlImplementation);
                    SimpleXmlToVisioConverter.Instance.Import(bpmnDiagram, diagramImplementations, fileName);
                    return true;
                }
            }
            else
            {
                PelvoLin.ProcessModeler.Interchange.XPDL.XPDLDocument doc = new PelvoLin.ProcessModeler.Interchange.XPDL.XPDLDocument();
                // In the package branch the file is loaded directly, so a load failure is not
                // turned into a false return.
                doc.Load(fileName);

                // Split breaks one file into several documents, one per package, and each becomes
                // its own abstract implementation; a file with three packages gives three entries.
                ICollection xpdlDocumentList = doc.Split();

                //Insert all XPDL packages as new implementations
                foreach (PelvoLin.ProcessModeler.Interchange.XPDL.XPDLDocument xpdlDocument in xpdlDocumentList)
                {
                    importImplementations.AddImplementation(new PelvoLin.ProcessModeler.Interchange.XPDL.XPDLImplementation(PelvoLin.ProcessModeler.Interchange.ImplementationState.Import, xpdlDocument));
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Imports an XPDL 2.0 document.
        /// </summary>
        /// <param name="importType">Specifies whether the whole document or only the graphics should be imported.</param>
        /// <param name="importImplementations">The ImplementationCollection to which the XPDL implementation should be exported.</param>
        /// <param name="fileName">File name to open.</param>
        /// <returns>True if the import succeeded.</returns>
        public bool ImportXpdl20(ImportType importType, ImplementationCollection importImplementations, string fileName)
        {
            // The extra flag is passed as false, but the four-argument overload never reads it.
            return ImportXpdl20(importType, importImplementations, fileName, false);
        }

        /// <summary>
        /// Imports an XPDL 2.0 document.
        /// </summary>
        /// <param name="importType">Specifies whether the whole document or only the graphics should be imported.</param>
        /// <param name="importImplementations">The ImplementationCollection to which the XPDL implementation should be exported.</param>
        /// <param name="fileName">File name to open.</param>
        /// <param name="importGraphicalInfos">Not evaluated; the graphical informations are always imported.</param>
        /// <returns>True if the import succeeded.</returns>
        public bool ImportXpdl20(ImportType importType, ImplementationCollection importImplementations, string fileName, bool importGraphicalInfos)
        {
            importImplementations.DeleteImplementations();

            if (importType == ImportType.Diagram)
            {
                PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLImplementation xpdlImplementation = PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLImplementation.MakeXpdlImplementation(fileName);
                if (xpdlImplementation.XpdlDocument != null)
                {
                    // XPDL 2.0 returns a converter rather than a diagram, so the diagram is read
                    // from converter.BpmnDiagram, and the converter itself is also passed to the
                    // Visio import.
                    PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLConverter converter = xpdlImplementation.XpdlDocument.ConvertInto(Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));
                    // A null converter means the conversion failed; false is returned and nothing
                    // is drawn.
                    if (converter != null)
                    {
                        //Workaround -> Id and Revision are required!
                        xpdlImplementation.SetIdAndRevision(converter.BpmnDiagram.GetInvisiblePool().GetProcess().GetId());

                        DiagramImplementations diagramImplementations = new DiagramImplementations();
                        diagramImplementations.AddImplementation(xpdlImplementation);

                        SimpleXmlToVisioConverter.Instance.Import(converter.BpmnDiagram, diagramImplementations, fileName, converter);
                        return true;
                    }
                }
            }
            else
            {
                PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLDocument doc = new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLDocument();
                doc.Load(fileName);

                ICollection xpdlDocumentList = doc.Split();

                //Insert all XPDL packages as new implementations
                foreach (PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLDocument xpdlDocument in xpdlDocumentList)
                {
                    // Every split package is added in the Abstract_ state, as in the XPDL 1.0
                    // import.
                    importImplementations.AddImplementation(new PelvoLin.ProcessModeler.Interchange.XPDL20.XPDLImplementation(PelvoLin.ProcessModeler.Interchange.ImplementationState.Import, xpdlDocument));
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Imports one or more XLANGS documents.
        /// </summary>
        /// <param name="importType">Specifies whether the whole document or only the graphics should be imported.</param>
        /// <param name="importImplementations">The ImplementationCollection to which the XLANGS implementation(s) should be exported.</param>
        /// <param name="fileNames">File name(s) to open.</param>
        /// <returns>True if the import succeeded.</returns>
        public bool ImportXlangs(ImportType importType, ImplementationCollection importImplementations, string[] fileNames)
        {
            // As with BPEL, earlier entries are cleared first, and Diagram mode uses only the
            // first file name.
            importImplementations.DeleteImplementations();

            if (importType == ImportType.Diagram)
            {
                XLANGSImplementation xlangsImplementation = PelvoLin.ProcessModeler.Interchange.XLANGS.XLANGSImplementation.MakeXlangsImplementation(fileNames[0]);
                if (xlangsImplementation.XlangsDocument != null)
                {
                    PelvoLin.ProcessModeler.Core.ObjectModel.BPMNDiagram bpmnDiagram =
                        xlangsImplementation.XlangsDocument.ConvertInto(Preferences.Instance.GetBool(Preferences.EntryId.XORDataMarkerVisible));

                    //Workaround -> Id and Revision are required!
                    xlangsImplementation.SetIdAndRevision(bpmnDiagram.GetInvisiblePool().GetProcess().GetId());

                    DiagramImplementations diagramImplementations = new DiagramImplementations();
                    diagramImplementations.AddImplementation(xlangsImplementation);
                    SimpleXmlToVisioConverter.Instance.Import(bpmnDiagram, diagramImplementations, fileNames[0]);
                    return true;
                }
            }
            else
            {
                foreach (string fileName in fileNames)
                {
                    importImplementations.AddImplementation(PelvoLin.ProcessModeler.Interchange.XLANGS.XLANGSImplementation.MakeXlangsImplementation(fileName));
                }
                // Returns true however many files were given, including none.
                return true;
            }
            return false;
        }
	}
}
