using System.IO;
using System.Reflection;
using System.Xml;

namespace PelvoLin.ProcessModeler.BPMNSpecification
{
	/// <summary>
	/// Loads the BPMN description that is embedded in this assembly.
	/// </summary>
	public class BPMNSpecificationDoc
	{
		/// <summary>
		/// Name of the embedded description of BPMN 1.1 (Schema/BPMN11Specification.xml).
		/// </summary>
		public const string BPMN11_RESOURCE = "PelvoLin.ProcessModeler.BPMNSpecification.Schema.BPMN11Specification.xml";

		/// <summary>
		/// Reads the description of BPMN 1.1 into a new document and returns its root. Each call
		/// gives a document of its own, as SpecBpmn.GetExtendedElementType edits the document it
		/// works on.
		/// </summary>
		public SpecBpmn LoadFromBPMN11()
		{
			XmlDocument doc = new XmlDocument();
			using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(BPMN11_RESOURCE))
			{
				if (stream == null)
				{
					throw new FileNotFoundException("The BPMN description is not embedded in the assembly.", BPMN11_RESOURCE);
				}
				doc.Load(stream);
			}
			return new SpecBpmn(doc);
		}
	}
}
