/*
 * Exports every analysed process of a package as an XLANG/s .odx file and, on request, a BAM
 * definition .xml file. The base constructor fixes the technology to XLANGS, leaves out empty
 * pools, and finishes the flow analysis before any export is called. For each process, Generate
 * reuses or creates its implementation record in the shared collection and writes the file with
 * that record's pre- and post-XML data. ExistingFiles builds the same file names, so callers can
 * look for files that would be overwritten.
 */
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using System.Resources;

using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.XLANGS.BAM;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS
{
	public class XLANGSManager: ImplementationManager
	{
		public XLANGSManager(ImplementationPackage implementationPackage, ImplementationCollection implementationCollection, IReferenceLoader referenceLoader): 
base(implementationPackage, ImplementationTechnologie.XLANGS, false, implementationCollection, referenceLoader)
		{
		}

		public ICollection ExportXLANGSDocuments(string path, Encoding encoding, bool exportBAMDefinition)
		{
			// One meta model per process, in the order GetProcesses yields them.
			ArrayList xlangsMetaModels = new ArrayList();

			foreach (FAProcess faProcess in GetProcesses())
			{
				xlangsMetaModels.Add(this.Generate(faProcess, path, encoding, exportBAMDefinition));
			}

			return xlangsMetaModels;
		}

		private XLANGSMetaModel Generate(FAProcess faProcess, string path, Encoding encoding, bool exportBAMDefinition)
		{
			Implementation implementation = this.ImplementationCollection.GetImplementation(faProcess.ExternalId, ImplementationTechnologie.XLANGS);
			// A null result or a record of another type takes the else branch and adds a new
			// XLANGS record; an existing one is only marked for export.
			if (implementation is XLANGSImplementation)
				implementation.UpdateState(ImplementationState.Export);
			else
			{
				implementation = new XLANGSImplementation(ImplementationState.Export, faProcess.ExternalId);
				this.ImplementationCollection.AddImplementation(implementation);
			}

			XLANGSDocument xlangsDocument = new XLANGSDocument();

			xlangsDocument.Update(faProcess, (XLANGSImplementation)implementation, ExternalImplementations);
			xlangsDocument.Save(CreateProcessFileName(faProcess, path), encoding, ((XLANGSImplementation)implementation).PreXmlData, ((XLANGSImplementation)implementation).PostXmlData);

			// The BAM file is written only when IsProcess holds; other entries get just the .odx
			// file.
			if (exportBAMDefinition && faProcess.IsProcess())
			{
				BAMDocument bamDocument = new BAMDocument();

				bamDocument.Update(faProcess.Process);
				bamDocument.Save(CreateBamDefinitionFileName(faProcess, path), encoding);
			}

			return xlangsDocument.XlangsMetaModel;
		}

		public ICollection ExistingFiles(string path, bool exportBAMDefinition)
		{
			ArrayList files = new ArrayList();

			foreach (FAProcess faProcess in GetProcesses())
			{
				if (File.Exists(CreateProcessFileName(faProcess, path)))
					files.Add(CreateProcessFileName(faProcess, path));

				if (exportBAMDefinition && faProcess.IsProcess() && File.Exists(CreateBamDefinitionFileName(faProcess, path)))
					files.Add(CreateBamDefinitionFileName(faProcess, path));
			}

			return files;
		}

		public static string CreateProcessFileName(FAProcess faProcess, string path)
		{
			// Example: path "C:\out" and a process named Order give "C:\out\Order.odx" on Windows;
			// the BAM name differs only by ".xml".
			return path + Path.DirectorySeparatorChar + ((BPMNObject)faProcess.ProcessOrSubProcess).GetName() + ".odx";
		}

		public static string CreateBamDefinitionFileName(FAProcess faProcess, string path)
		{
			return path + Path.DirectorySeparatorChar + ((BPMNObject)faProcess.ProcessOrSubProcess).GetName() + ".xml";
		}
	};
}
