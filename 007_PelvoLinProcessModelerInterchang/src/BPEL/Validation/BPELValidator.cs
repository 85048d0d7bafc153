/*
 * Exposes to subclasses the WSDL suite passed in at construction, and a flag read from the
 * validator factory's shared parameter.
 */
namespace PelvoLin.ProcessModeler.Interchange.BPEL.Validation
{
	using System.Xml.Schema;
	using PelvoLin.ProcessModeler.Core.ObjectModel;
	using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
	using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
	using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
	using PelvoLin.ProcessModeler.Core.Validation;
	using PelvoLin.ProcessModeler.Interchange.WSDL;

	public class BPELValidator : EmptyValidator
	{
		private WSDLSuite wsdlSuite;

		public BPELValidator( WSDLSuite wsdlSuite ) : base ()
		{
			this.wsdlSuite = wsdlSuite;
		}

		protected WSDLSuite WsdlSuite
		{
			get
			{
				return wsdlSuite;
			}
		}

		protected bool OracleSupport
		{
			get 
			{
				// True only when the lowest bit is set; other bits are ignored, so a parameter of
				// 3 gives true and 2 gives false.
				return ( ( ( uint ) ValidatorFactory.Instance.Parameter & 1 ) != ( uint ) 0 );
			}
		}
	}
}
