/*
 * Wraps the export load and the later write-back of implementations behind one object. Make runs a
 * LoadImplementationJob in a modal progress form and keeps its package, implementation collection
 * and WSDL suite. The two registries are created here and handed to both jobs, so
 * UpdateImplementationState works on the diagrams and implementations found by the load and must
 * follow it.
 */
using System.Collections;
using System.Windows.Forms;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Util;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.WSDL;

using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.ObjectData;

using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Util;
 
namespace PelvoLin.ProcessModeler.Addin.Repository.Package
{
 public class RepositoryPackage
 {
  private ImplementationPackage implementationPackage;
  private ImplementationCollection implementationCollection;
  private WSDLSuite wsdlSuite;
  /// <summary>
  /// Passed by reference to both jobs; the load job fills these tables and the update job reads
  /// them.
  /// </summary>
  private Hashtable diagramRegistry = new Hashtable();
  private Hashtable diagramImplementationsRegistry = new Hashtable();
 
  /// <summary>
  /// Runs the load job at once, so the properties are set before the caller sees the package.
  /// </summary>
  public static RepositoryPackage Make(Control callingControl, DocumentData documentData)
  {
   RepositoryPackage repositoryPackage = new RepositoryPackage();
   repositoryPackage.Load(documentData);
   return repositoryPackage;
  }
 
  private void Load(DocumentData documentData)
  {
   // The package and collection fields are still unset here; the job builds its own, and they are
   // copied back after the dialog closes.
   LoadImplementationJob job = new LoadImplementationJob(documentData, implementationPackage, implementationCollection,
                                                         diagramRegistry, diagramImplementationsRegistry);
 
   AdvancedProgessForm progressForm = new AdvancedProgessForm(job,
                                                              CoreResourceHelper.Instance.GetStringValue("pm.export"),
                                                              CoreResourceHelper.Instance.GetStringValue("pm.export"),
                                                              VisioApplication.IsVisio2007OrHigher());
   // Results are read only after ShowDialog returns; after a failed load WsdlSuite is null.
   progressForm.ShowDialog();
   progressForm.Dispose();
   wsdlSuite = job.WsdlSuite;
   implementationPackage = job.ImplementationPackage;
   implementationCollection = job.ImplementationCollection; 
  }

  public PelvoLin.ProcessModeler.Interchange.ImplementationPackage ImplementationPackage
  {
   get { return implementationPackage; }
  }

  public PelvoLin.ProcessModeler.Interchange.ImplementationCollection ImplementationCollection
  {
   get { return implementationCollection; }
  }
 
  public WSDLSuite WsdlSuite
  {
   get { return wsdlSuite; }
  }
 
  /// <summary>
  /// Writes the collected implementations back into the repository documents found by the load;
  /// with empty registries there is nothing to write, so Load must have run first.
  /// </summary>
  public void UpdateImplementationState()
  {
   UpdateImplementationJob job = new UpdateImplementationJob(ref implementationPackage, ref implementationCollection,
                                                             ref diagramRegistry, ref diagramImplementationsRegistry);
 
   AdvancedProgessForm progressForm = new AdvancedProgessForm(job,
                                                             CoreResourceHelper.Instance.GetStringValue("pm.export"),
                                                             CoreResourceHelper.Instance.GetStringValue("pm.export"),
                                                             VisioApplication.IsVisio2007OrHigher());
   progressForm.ShowDialog();
   progressForm.Dispose();
  }
 }
}
