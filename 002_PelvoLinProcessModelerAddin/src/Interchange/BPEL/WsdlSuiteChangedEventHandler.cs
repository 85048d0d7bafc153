/*
 * Parameterless callback signature for a change of the WSDL suite.
 */
namespace PelvoLin.ProcessModeler.Addin.Interchange.BPEL
{
	public delegate void WsdlSuiteChangedEventHandler();
}
