using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Output;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// A business process diagram: its attributes, its element model (pools, lanes, processes'
	/// elements) and the drawing that shows it. Elements that no visible pool holds are in the
	/// process of the invisible main pool.
	/// </summary>
	public class BPMNDiagram : BPMNObject
	{
		private static int lastId;
		private BPMNElementModel elementModel;
		private PMDrawing pmDrawing = new PMDrawing();
		private DiagramEdition edition;
		private int id;

		public BPMNDiagram(DiagramEdition edition) : base("Diagram")
		{
			this.edition = edition;
			this.id = System.Threading.Interlocked.Increment(ref lastId);
			elementModel = new BPMNElementModel(this);
		}

		internal override TypeDefinition LookupDefinition(string typeName)
		{
			return BPMNDefinitions.Diagram;
		}

		public override BPMNElementModel ElementModel
		{
			get { return elementModel; }
		}

		public PMDrawing PMDrawing
		{
			get { return pmDrawing; }
			set { pmDrawing = value; }
		}

		public DiagramEdition Edition
		{
			get { return edition; }
		}

		/// <summary>A diagram not yet made for an edition (Generic) is made for the edition of the templates, Standard.</summary>
		public void EncodeEdition()
		{
			if (edition == DiagramEdition.Generic)
				edition = DiagramEdition.Standard;
		}

		/// <summary>
		/// Takes the edition the diagram is made for (a Generic diagram that comes with a template
		/// version is of the template's edition, Standard) and checks that the licence may open
		/// it: Generic and Standard diagrams always; those made by an XPDL, BPEL or XLANGS import
		/// only when the licence holds that import or export.
		/// </summary>
		public bool DecodeAndCheckEdition(string templateVersion)
		{
			if (edition == DiagramEdition.Generic && templateVersion != null && templateVersion.Length > 0)
				edition = DiagramEdition.Standard;
			LicenseManager licenseManager = LicenseManager.GetInstance();
			switch (edition)
			{
				case DiagramEdition.BusinessProcessModeling:
				case DiagramEdition.Extended:
					return licenseManager.IsExecutable(Feature.XPDLImport) || licenseManager.IsExecutable(Feature.XPDLExport);
				case DiagramEdition.PROCESS:
					return licenseManager.IsExecutable(Feature.BPELImport) || licenseManager.IsExecutable(Feature.BPELExport);
				case DiagramEdition.XLANGS:
					return licenseManager.IsExecutable(Feature.XLANGSImport) || licenseManager.IsExecutable(Feature.XLANGSExport);
				default:
					return true;
			}
		}

		/// <summary>A copy of the diagram (its elements with their relations, attributes and drawing) with the same ids.</summary>
		public BPMNDiagram Copy()
		{
			SimpleXmlOutput output = new SimpleXmlOutput();
			string xml = output.GetXmlDiagramNode(this, true, false).OuterXml;
			string visioXml = output.GetXmlVisioNode(this).OuterXml;
			BPMNDiagram copy = new SimpleXmlInput().GetBPMNDiagram(xml, visioXml);
			copy.edition = edition;
			return copy;
		}

		/// <summary>The reference of the diagram's repository document: "id;revision" (the revision empty when it has none).</summary>
		public string GetRepositoryDiagramRef()
		{
			SystemDefinedAttribute revision = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision);
			return GetId() + ";" + (revision != null ? revision.ValueAsString : string.Empty);
		}

		/// <summary>A number that tells diagrams of this session apart.</summary>
		public int ID
		{
			get { return id; }
		}

		/// <summary>
		/// The pools of the diagram; the invisible main pool only when its process holds flow
		/// objects (drawn outside any pool), so that per-pool work (planning, numbering) covers them.
		/// </summary>
		public ArrayList GetPools()
		{
			ArrayList pools = new ArrayList();
			foreach (BPMNElement element in elementModel.Elements)
				if (element is BPMNPool && (!((BPMNPool)element).MainPool
					|| (((BPMNPool)element).GetProcess() != null && ((BPMNPool)element).GetProcess().ContainsFlowObjects())))
					pools.Add(element);
			return pools;
		}

		/// <summary>The invisible main pool, made with its process on first use.</summary>
		public BPMNPool GetInvisiblePool()
		{
			foreach (BPMNElement element in elementModel.Elements)
				if (element is BPMNPool && ((BPMNPool)element).MainPool)
					return (BPMNPool)element;
			BPMNPool pool = BPMNElementFactory.GetInstance().CreatePool();
			pool.MainPool = true;
			BPMNProcess process = BPMNElementFactory.GetInstance().CreateProcess();
			pool.SetProcess(process);
			pool.AddExternalId();
			process.AddExternalId();
			elementModel.AddElement(pool);
			elementModel.AddElement(process);
			return pool;
		}

		/// <summary>The implementation technology of the diagram (kept in a system-defined attribute).</summary>
		public SystemDefinedAttribute.Implementation UpdateImplementation()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.IMPLEMENTATION);
			if (sda == null)
				sda = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.IMPLEMENTATION, this);
			return (SystemDefinedAttribute.Implementation)sda.Value;
		}

		/// <summary>The currency of the diagram's amounts (kept in a system-defined attribute; the current culture's at first).</summary>
		public SystemDefinedAttribute.Currency UpdateCurrency()
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Currency);
			if (sda == null)
				sda = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Currency, this, System.Globalization.CultureInfo.CurrentCulture.Name);
			return (SystemDefinedAttribute.Currency)sda.Value;
		}

		/// <summary>Sets the revision the diagram has in the repository.</summary>
		public void SetSDARevision(string revision)
		{
			SystemDefinedAttribute sda = GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Revision);
			if (sda == null)
				sda = SystemDefinedAttribute.CreateByType(SystemDefinedAttribute.AttributeType.Revision, this);
			sda.Value = revision;
		}
	}
}
