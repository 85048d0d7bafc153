/*
 * Abstract base for a process implementation stored in one of four interchange technologies. It
 * keeps the shared header data (technology, state, modification stamp, version, external process
 * id and revision) and a GUID registry. Make reads an Implementation XML element, picks the
 * subclass from its technologie attribute, then loads the registry. CreateXmlElement writes the
 * same attributes back, followed by the subclass content, the subclass hook and the registry.
 * Every state change goes through UpdateState, which stamps time and user and, on None, clears the
 * registry's used GUIDs. Subclasses supply content, naming, validation, import and element lookup.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using System.Xml;
using System.Collections;
using PelvoLin.ProcessModeler.Interchange.BPEL;
using PelvoLin.ProcessModeler.Interchange.XLANGS;
namespace PelvoLin.ProcessModeler.Interchange {
	
	
	public abstract class Implementation {
		
		/// <summary>
		/// Separates process id from revision in a combined string such as "P1;3"; GetId and
		/// GetRevision split on it.
		/// </summary>
		public const string ID_REVISION_SEPARATOR = ";";
		
		private ImplementationTechnologie technologie;
		
		private ImplementationState state;
		
		private DateTime modifiedOn;
		
		private string modifiedBy;
		
		private string version;
		
		private string externalProcessId;
		
		private string processRevision;
		
		/// <summary>
		/// Starts empty. Make fills it from a GuidRegistry child, the copy constructor takes it
		/// from the other's Clone, and UpdateState(None) clears its used GUIDs.
		/// </summary>
		private ImplementationGuidRegistry implementationGuidRegistry = new ImplementationGuidRegistry();
		
		/// <summary>
		/// The combined id string is split before UpdateState runs. UpdateState also fills
		/// modifiedOn and modifiedBy, so a new implementation is stamped with the current time and
		/// user.
		/// </summary>
		protected Implementation(ImplementationTechnologie technologie, ImplementationState state, string version, string processIdAndRevision) {
			this.technologie = technologie;
			this.version = version;
			this.SetIdAndRevision(processIdAndRevision);
			this.UpdateState(state);
		}
		
		protected Implementation(ImplementationTechnologie technologie, XmlElement implementationElement) {
			this.technologie = technologie;
			// Any status text other than exactly "Export" or "Import" yields None. Unlike
			// UpdateState, this does not touch the GUID registry.
			this.state = Implementation.StringToStatus(implementationElement.GetAttribute("status"));
			// Convert.ToDateTime parses with the current culture, matching the culture-dependent
			// DateTime.ToString used in CreateXmlElement. Text that doesn't parse falls back to
			// the current time instead of failing the load.
			try {
				this.modifiedOn = Convert.ToDateTime(implementationElement.GetAttribute("modifiedOn"));
			}
			catch {
				this.modifiedOn = DateTime.Now;
			}
			this.modifiedBy = implementationElement.GetAttribute("modifiedBy");
			this.version = implementationElement.GetAttribute("version");
			this.externalProcessId = implementationElement.GetAttribute("processId");
			// Revision stays null when the attribute is absent, mirroring CreateXmlElement, which
			// writes it only when non-null.
			if (implementationElement.HasAttribute("processRevision")) {
				this.processRevision = implementationElement.GetAttribute("processRevision");
			}
		}
		
		protected Implementation(Implementation other) {
			this.technologie = other.technologie;
			this.state = other.state;
			this.modifiedOn = other.modifiedOn;
			this.modifiedBy = other.modifiedBy;
			this.version = other.version;
			this.externalProcessId = other.externalProcessId;
			this.processRevision = other.processRevision;
			// The registry is obtained through its Clone method instead of assigning the other
			// instance's reference.
			this.implementationGuidRegistry = other.implementationGuidRegistry.Clone();
		}
		
		/// <summary>
		/// Returns null when the element is null, lacks any of technologie, version or processId,
		/// or names a technology with no subclass here. The subclass constructor parses its own
		/// data first, and the registry is loaded afterwards.
		/// </summary>
		public static Implementation Make(XmlElement implementationElement) {
			Implementation result = null;
			if ((implementationElement != null 
						&& (implementationElement.HasAttribute("technologie") && (implementationElement.HasAttribute("version") && implementationElement.HasAttribute("processId"))))) {
				ImplementationTechnologie implementationTechnologie = Implementation.StringToTechnologie(implementationElement.GetAttribute("technologie"));
				if ((implementationTechnologie == ImplementationTechnologie.BPEL)) {
					result = new BPELImplementation(implementationElement);
				}
				else if ((implementationTechnologie == ImplementationTechnologie.XPDL10)) {
					result = new XPDL.XPDLImplementation(implementationElement);
				}
				else if ((implementationTechnologie == ImplementationTechnologie.XPDL20)) {
					result = new XPDL20.XPDLImplementation(implementationElement);
				}
				else if ((implementationTechnologie == ImplementationTechnologie.XLANGS)) {
					result = new XLANGSImplementation(implementationElement);
				}
				// GetElementsByTagName searches all descendants, so the registry is loaded only
				// when exactly one GuidRegistry element exists anywhere beneath. With none or
				// several, it stays empty.
				XmlNodeList guidRegistryNodes = implementationElement.GetElementsByTagName("GuidRegistry");
				if ((result != null 
							&& ((guidRegistryNodes.Count == 1) 
							&& (guidRegistryNodes[0] is XmlElement)))) {
					result.implementationGuidRegistry.InitializeFromXmlElement(((XmlElement)(guidRegistryNodes[0])));
				}
			}
			return result;
		}
		
		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement implementationElement = xmlDocument.CreateElement("Implementation");
			implementationElement.SetAttribute("technologie", Implementation.TechnologieToString(this.technologie));
			implementationElement.SetAttribute("status", Implementation.StatusToString(this.state));
			implementationElement.SetAttribute("modifiedOn", this.modifiedOn.ToString());
			implementationElement.SetAttribute("modifiedBy", this.modifiedBy);
			implementationElement.SetAttribute("version", this.version);
			implementationElement.SetAttribute("processId", this.externalProcessId);
			if ((this.processRevision != null)) {
				implementationElement.SetAttribute("processRevision", this.processRevision);
			}
			// ImportNode makes a deep copy owned by xmlDocument, since the content may belong to
			// another document.
			if ((this.ImplementationContent != null)) {
				implementationElement.AppendChild(xmlDocument.ImportNode(this.ImplementationContent, true));
			}
			// The subclass hook runs after the content is appended and before the registry, so the
			// registry ends up as the last child appended here.
			this.UpdateXmlElement(implementationElement);
			implementationElement.AppendChild(this.implementationGuidRegistry.CreateXmlElement(xmlDocument));
			return implementationElement;
		}
		
		protected virtual void UpdateXmlElement(XmlElement implementationElement) {
		}
		
		public ImplementationGuidRegistry ImplementationGuidRegistry {
			get {
				return this.implementationGuidRegistry;
			}
			set {
				this.implementationGuidRegistry = value;
			}
		}
		
		public bool HasImplementationContent {
			get {
				return !((this.ImplementationContent == null));
			}
		}
		
		/// <summary>
		/// With content present the implementation goes back to Import. Without content it returns
		/// to None, which also clears the used GUIDs.
		/// </summary>
		public void Unlock() {
			if (this.HasImplementationContent) {
				this.UpdateState(ImplementationState.Import);
			}
			else {
				this.UpdateState(ImplementationState.None);
			}
		}
		
		/// <summary>
		/// State is set to None first, which clears used GUIDs and stamps the change; then the
		/// subclass drops its content.
		/// </summary>
		public void Delete() {
			this.UpdateState(ImplementationState.None);
			this.DeleteContent();
		}
		
		public abstract Implementation Clone();
		
		protected abstract XmlElement ImplementationContent {
			get;
		}
		
		protected abstract void DeleteContent();
		
		/// <summary>
		/// Example: "P1;3" gives id "P1" and revision "3"; "P1" gives revision null; "P1;3;x" keeps
		/// "P1" and "3" and ignores the rest; null sets both to null.
		/// </summary>
		public void SetIdAndRevision(string processIdAndRevision) {
			this.externalProcessId = Implementation.GetId(processIdAndRevision);
			this.processRevision = Implementation.GetRevision(processIdAndRevision);
		}
		
		/// <summary>
		/// Every call, even one that sets the current state again, refreshes modifiedOn with the
		/// local time and modifiedBy with the OS user name.
		/// </summary>
		public void UpdateState(ImplementationState state) {
			this.state = state;
			this.modifiedOn = DateTime.Now;
			this.modifiedBy = Environment.UserName;
			if ((state == ImplementationState.None)) {
				this.implementationGuidRegistry.ClearUsedGuidsRegistry();
			}
		}
		
		public ImplementationTechnologie Technologie {
			get {
				return this.technologie;
			}
		}
		
		public ImplementationState State {
			get {
				return this.state;
			}
		}
		
		public DateTime ModifiedOn {
			get {
				return this.modifiedOn;
			}
		}
		
		public string ModifiedBy {
			get {
				return this.modifiedBy;
			}
		}
		
		public string Version {
			get {
				return this.version;
			}
		}
		
		public string ExternalProcessId {
			get {
				return this.externalProcessId;
			}
		}
		
		public string ProcessRevision {
			get {
				return this.processRevision;
			}
		}
		
		public abstract string Name {
			get;
		}
		
		public abstract bool ImplementationChanged(Implementation implementation);
		
		public abstract ArrayList CheckImportRules(BPMNDiagram bpmnDiagram);
		
		public abstract void Validate(BPMNProcess bpmnProcess);
		
		public abstract bool ImportTo(BPMNDiagram bpmnDiagram);
		
		public abstract Hashtable GetDirectImplementationElements(BPMNDiagram bpmnDiagram);
		
		/// <summary>
		/// Builds a table keyed by element Id from the pre- and post-assignable elements of each
		/// visible direct element, using this instance's GUID registry. The first element seen for
		/// an Id is kept and later ones with the same Id are skipped. Invisible elements contribute
		/// no lookups of their own, but they may still appear when another element returns them.
		/// </summary>
		public Hashtable GetAssignableImplementationElements(Hashtable directImplementationElements) {
			Hashtable assignableImplementationElements = new Hashtable();
			foreach (ImplementationElement implementationElement in directImplementationElements.Values) {
				if (implementationElement.IsVisible) {
					ICollection temporaryAssignableImplementationElements = implementationElement.GetPreAssignableElements(directImplementationElements, this.ImplementationGuidRegistry);
					foreach (ImplementationElement assignableImplementationElement in temporaryAssignableImplementationElements) {
						if (!assignableImplementationElements.Contains(assignableImplementationElement.Id)) {
							assignableImplementationElements.Add(assignableImplementationElement.Id, assignableImplementationElement);
						}
					}
					temporaryAssignableImplementationElements = implementationElement.GetPostAssignableElements(directImplementationElements, this.ImplementationGuidRegistry);
					foreach (ImplementationElement assignableImplementationElement in temporaryAssignableImplementationElements) {
						if (!assignableImplementationElements.Contains(assignableImplementationElement.Id)) {
							assignableImplementationElements.Add(assignableImplementationElement.Id, assignableImplementationElement);
						}
					}
				}
			}
			return assignableImplementationElements;
		}
		
		public abstract ArrayList GetUnassignableImplementationElements(BPMNDiagram bpmnDiagram);
		
		public abstract bool IsImplemented(BPMNElement bpmnElement);
		
		/// <summary>
		/// True only for XPDL10 and XPDL20; None and any other value give false.
		/// </summary>
		public static bool HasDetailInformation(ImplementationTechnologie technologie) {
			switch (technologie) {
				case ImplementationTechnologie.BPEL:
					return false;
				case ImplementationTechnologie.XPDL10:
					return true;
				case ImplementationTechnologie.XPDL20:
					return true;
				case ImplementationTechnologie.XLANGS:
					return false;
			}
			return false;
		}
		
		/// <summary>
		/// True only for XPDL10; every other value gives false.
		/// </summary>
		public static bool CanResetGraphics(ImplementationTechnologie technologie) {
			switch (technologie) {
				case ImplementationTechnologie.BPEL:
					return false;
				case ImplementationTechnologie.XPDL10:
					return true;
				case ImplementationTechnologie.XPDL20:
					return false;
				case ImplementationTechnologie.XLANGS:
					return false;
			}
			return false;
		}
		
		private static string GetId(string idAndRevision) {
			if ((idAndRevision != null)) {
				// Splitting a non-null string always yields at least one part, so the id is the
				// text before the first ';', or the whole string when there is none.
				string[] idAndRevisionSplit = idAndRevision.Split(ID_REVISION_SEPARATOR.ToCharArray());
				if ((idAndRevisionSplit.Length > 0)) {
					return idAndRevisionSplit[0];
				}
			}
			return null;
		}
		
		private static string GetRevision(string idAndRevision) {
			if ((idAndRevision != null)) {
				string[] idAndRevisionSplit = idAndRevision.Split(ID_REVISION_SEPARATOR.ToCharArray());
				if ((idAndRevisionSplit.Length > 1)) {
					return idAndRevisionSplit[1];
				}
			}
			return null;
		}
		
		/// <summary>
		/// XPDL10 is written as "XPDL", not "XPDL10", and StringToTechnologie depends on these
		/// exact texts.
		/// </summary>
		private static string TechnologieToString(ImplementationTechnologie technologie) {
			switch (technologie) {
				case ImplementationTechnologie.BPEL:
					return "BPEL";
				case ImplementationTechnologie.XPDL10:
					return "XPDL";
				case ImplementationTechnologie.XPDL20:
					return "XPDL20";
				case ImplementationTechnologie.XLANGS:
					return "XLANGS";
			}
			return string.Empty;
		}
		
		/// <summary>
		/// Compares case-sensitively against TechnologieToString, so both directions share one set
		/// of texts. Unknown text gives None, which leaves Make's result null. Make calls this only
		/// after checking that the attribute exists.
		/// </summary>
		private static ImplementationTechnologie StringToTechnologie(string technologieAsString) {
			if (technologieAsString.Equals(Implementation.TechnologieToString(ImplementationTechnologie.BPEL))) {
				return ImplementationTechnologie.BPEL;
			}
			else if (technologieAsString.Equals(Implementation.TechnologieToString(ImplementationTechnologie.XPDL10))) {
				return ImplementationTechnologie.XPDL10;
			}
			else if (technologieAsString.Equals(Implementation.TechnologieToString(ImplementationTechnologie.XPDL20))) {
				return ImplementationTechnologie.XPDL20;
			}
			else if (technologieAsString.Equals(Implementation.TechnologieToString(ImplementationTechnologie.XLANGS))) {
				return ImplementationTechnologie.XLANGS;
			}
			return ImplementationTechnologie.None;
		}
		
		/// <summary>
		/// None and any unlisted state are written as "None".
		/// </summary>
		private static string StatusToString(ImplementationState state) {
			switch (state) {
				case ImplementationState.Export:
					return "Export";
				case ImplementationState.Import:
					return "Import";
			}
			return "None";
		}
		
		private static ImplementationState StringToStatus(string statusAsString) {
			if (statusAsString.Equals(Implementation.StatusToString(ImplementationState.Export))) {
				return ImplementationState.Export;
			}
			else if (statusAsString.Equals(Implementation.StatusToString(ImplementationState.Import))) {
				return ImplementationState.Import;
			}
			return ImplementationState.None;
		}
	}
}
