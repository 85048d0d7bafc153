/*
 * Exports each process returned by GetProcesses as a BPEL file, plus a companion types WSDL when
 * that has content, and can also write a .jpr project file and a bpel.xml suitcase listing all
 * generated processes. ExportBPELDocuments drives the run. It writes the project file in the given
 * folder, redirects all other output into a bpel subfolder when newerOracleSupport is set, calls
 * Generate for each process and finally writes the suitcase. ExistingFiles predicts the same paths
 * so a caller can see which files an export would overwrite. The static name builders keep both
 * methods in step.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL
{
    using System;
    using System.Collections;
    using System.IO;
    using System.Text;
    using System.Xml;
    using PelvoLin.ProcessModeler.Core.FlowAnalyser;
    using PelvoLin.ProcessModeler.Core.Util;
    using PelvoLin.ProcessModeler.Interchange.BPEL.Core;
    using PelvoLin.ProcessModeler.Interchange.BPEL.Oracle;
    using PelvoLin.ProcessModeler.Interchange.WSDL;

    public class BPELManager : ImplementationManager
    {
        public BPELManager(ImplementationPackage implementationPackage, ImplementationCollection implementationCollection, IReferenceLoader referenceLoader): base(implementationPackage, ImplementationTechnologie.BPEL, false, implementationCollection, referenceLoader)
        {
        }

        public ICollection ExportBPELDocuments(String path, Encoding encoding, WSDLSuite wsdlSuite, bool oracleSupport, bool newerOracleSupport, bool exportKPIs)
        {
            ArrayList bpelProcesses = new ArrayList();
         // The project file is written before the path is redirected, so it lands in the given
         // folder while process files go into the bpel subfolder.
         if (newerOracleSupport)
         {
            GenerateJDeveloperProjectFile(path);
         }

         if (newerOracleSupport)
         {
            path = path + Path.DirectorySeparatorChar + "bpel";

            if (!Directory.Exists(path))
            {
               Directory.CreateDirectory(path);
            }
         }
            
            // The returned list holds one BPELProcess per process, in GetProcesses order, and the
            // suitcase step consumes the same list.
            foreach(FAProcess faProcess in GetProcesses())
            {
                bpelProcesses.Add(this.Generate(faProcess, path, encoding, wsdlSuite, oracleSupport, true, exportKPIs));
            }
            if (oracleSupport)
            {
                GenerateOracleSuitcase(bpelProcesses, path, encoding, wsdlSuite);
            }
            return bpelProcesses;
        }

        private BPELProcess Generate(FAProcess faProcess, string path, Encoding encoding, WSDLSuite wsdlSuite, bool oracleSupport, bool oracleNewerVersion, bool exportKPIs)
        {
            // An existing BPEL record for the process is reused and moved to the Export state;
            // otherwise a new one is created and registered so later exports find it. The cast
            // below requires the stored record to be a BPELImplementation.
            Implementation implementation = this.ImplementationCollection.GetImplementation(faProcess.ExternalId, ImplementationTechnologie.BPEL);
            if (implementation != null)
            {
                implementation.UpdateState(ImplementationState.Export);
            }
            else
            {
                implementation = new BPELImplementation(ImplementationState.Export, faProcess.ExternalId);
                this.ImplementationCollection.AddImplementation(implementation);    
            }
            
            
            BPELDocument bpelDocument = new BPELDocument();
            bpelDocument.Update(faProcess, (BPELImplementation)implementation, this.ExternalImplementations, wsdlSuite, oracleSupport, exportKPIs);
            bpelDocument.Save(CreateProcessFileName(faProcess, path), encoding);
            // The types WSDL is written only when it has elements, so processes without internal
            // types produce just the .bpel file.
            if (bpelDocument.BpelProcess.InternalWsdlDocument.HasElements())
            {   
                bpelDocument.BpelProcess.InternalWsdlDocument.Save(CreateInternalWsdlFileName(faProcess, path), encoding);
            }
            
            return bpelDocument.BpelProcess;
        }

        private void GenerateOracleSuitcase(ICollection bpelProcesses, string path, Encoding encoding, WSDLSuite wsdlSuite)
        {
            SuitcaseXmlDocument suitcase = new SuitcaseXmlDocument(bpelProcesses, wsdlSuite);  
            suitcase.Save(CreateOracelSuitcaseFileName(path), encoding);
        }

      private void GenerateJDeveloperProjectFile(string path)
      {
         XmlDocument xmlDocument = new XmlDocument();
         String jPRTemplate = "<?xml version = '1.0' encoding = 'UTF-8'?><jpr:project xmlns:jpr='http://xmlns.oracle.com/ide/project' />";
         xmlDocument.LoadXml(jPRTemplate);

         // ChildNodes[0] is the XML declaration, so index 1 is the project root element that the
         // value entries are appended to.
         XmlElement root = (XmlElement)xmlDocument.ChildNodes[1];

         String processName = CoreResourceHelper.Instance.GetStringValue("pm.bpel.jdeveloper.default.project.name");
         // With exactly one process, its export name replaces the default project name from
         // resources, matching the single-process .jpr file name.
         if (this.GetProcesses().Count == 1)
         {
            processName = ((FAProcess)new ArrayList(this.GetProcesses())[0]).ExportName(false);
         }
         AddValueElementToJDeveloperProjectFile(xmlDocument, root, "defaultPackage", "BusinessProcess");
         AddValueElementToJDeveloperProjectFile(xmlDocument, root, "Namespace", "http://www.modeler-vendor.example/schemas/bpel/pm/");
         AddValueElementToJDeveloperProjectFile(xmlDocument, root, "ProcessName", processName);
         AddValueElementToJDeveloperProjectFile(xmlDocument, root, "Template", "BPEL_SYNC_PROCESS");
         // Save uses the UTF-8 declared in the template, so the encoding chosen for the other
         // files is not applied here.
         xmlDocument.Save(CreateJDeveloperProjectFileName(path, GetProcesses()));
      }

      private static void AddValueElementToJDeveloperProjectFile(XmlDocument xmlDoc, XmlElement root, String name, String value)
      {
         // Each call appends one value element carrying the key in attribute n and the text in v,
         // so entries appear in call order.
         XmlElement element = xmlDoc.CreateElement("value");
         element.SetAttribute("n", name);
         element.SetAttribute("v", value);
         root.AppendChild(element);
      }


      public ICollection ExistingFiles(string path, bool oracleSupport, bool oracleNewerVersion)
        {
            ArrayList existingFiles = new ArrayList();
            // The project file is checked against the unmodified path, mirroring where export
            // writes it.
            if (oracleNewerVersion && File.Exists(CreateJDeveloperProjectFileName(path, this.GetProcesses())))
            {
               existingFiles.Add(CreateJDeveloperProjectFileName(path, this.GetProcesses()));
            }
            if (oracleNewerVersion)
            {
               path = path + Path.DirectorySeparatorChar + "bpel";
            }

            foreach(FAProcess faProcess in GetProcesses())
            {
                if (File.Exists(CreateProcessFileName(faProcess, path)))
                {
                    existingFiles.Add(CreateProcessFileName(faProcess, path));
                }
                if (File.Exists(CreateInternalWsdlFileName(faProcess, path)))
                {
                    existingFiles.Add(CreateInternalWsdlFileName(faProcess, path));
                }
            }
            // The suitcase is checked in the possibly redirected path, the same folder
            // GenerateOracleSuitcase writes to.
            if (oracleSupport && File.Exists(CreateOracelSuitcaseFileName(path)))
            {
                existingFiles.Add(CreateOracelSuitcaseFileName(path));
            }
            return existingFiles;
        }

        public static string CreateProcessFileName(FAProcess faProcess, string path)
        {
            // For a process whose export name is Order and a path of out, this gives
            // out\Order.bpel on Windows.
            return path + Path.DirectorySeparatorChar + faProcess.ExportName(false) + ".bpel";
        }

        public static string CreateInternalWsdlFileName(FAProcess faProcess, string path)
        {
            return path + Path.DirectorySeparatorChar + faProcess.ExportName(false) + "_types.wsdl";
        }

        public static string CreateOracelSuitcaseFileName(string path)
        {
            return path + Path.DirectorySeparatorChar + "bpel.xml";
        }

      public static string CreateJDeveloperProjectFileName(string path, ICollection processes)
      {
         // ICollection has no indexer, so the single process is reached by copying into an
         // ArrayList. Zero or several processes share the fixed name bpel.jpr.
         return processes.Count == 1 ? path + Path.DirectorySeparatorChar + ((FAProcess)new ArrayList(processes)[0]).ExportName(false) + ".jpr" : path + Path.DirectorySeparatorChar + "bpel.jpr";
      }
   }
}
