/*
 * Keeps a list of named simulation settings with one marked as default, and saves or restores the
 * whole set as an XML document, as bytes or as Base64 text. SimulationSettings owns the list and
 * the default id; each SimulationSetting pairs an AnalysisSetting with a TraceSetting and is
 * stored as a Setting element. Loading checks the Version attribute before replacing the list, so
 * a rejected input leaves the current settings intact.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

using System.Text;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class SimulationSettings {
		/// <summary>
		/// Untyped list of SimulationSetting; every loop and index casts, so any other item type
		/// would throw InvalidCastException.
		/// </summary>
		private ArrayList simulationSettings = new ArrayList();
		private const string NoDefaultId = "";
		/// <summary>
		/// Holds NoDefaultId until some setting becomes default; after loading it can name an id
		/// that matches no setting, which GetDefaultSetting repairs.
		/// </summary>
		private string defaultId = NoDefaultId;

		public SimulationSettings() {
		}

		/// <summary>
		/// Never returns null: an unset or stale default falls back to the first setting and stores
		/// its id, and an empty list gets a fresh setting that NewSetting also makes the default.
		/// </summary>
		public SimulationSetting GetDefaultSetting() {
			SimulationSetting setting = GetSetting(defaultId);
			
			if(setting == null) {
				if(simulationSettings.Count > 0) {
					defaultId = ((SimulationSetting) simulationSettings[0]).Id;
					return (SimulationSetting) simulationSettings[0];
				} else {
					setting = NewSetting();
				}
			}

			return setting;
		}

		public SimulationSetting GetSetting(string id) {
			foreach(SimulationSetting simulationSetting in simulationSettings) {
				if(simulationSetting.Id.Equals(id)) {
					return simulationSetting;
				}
			}

			return null;
		}

		/// <summary>
		/// Unknown ids are ignored. Deleting the default promotes the first remaining setting, or
		/// clears the default once the list is empty.
		/// </summary>
		public void DeleteSetting(string id) {
			SimulationSetting simulationSetting = GetSetting(id);

			if(simulationSetting != null) {
				simulationSettings.Remove(simulationSetting);

				if(defaultId == id) {
					if(simulationSettings.Count > 0) {
						defaultId = ((SimulationSetting) simulationSettings[0]).Id;
					} else {
						defaultId = NoDefaultId;
					}
				}
			}
		}

		/// <summary>
		/// The new setting gets a fresh GUID id and becomes default only when no default is set
		/// yet.
		/// </summary>
		public SimulationSetting NewSetting() {
			SimulationSetting simulationSetting = new SimulationSetting();
			simulationSettings.Add(simulationSetting);
			
			if(defaultId == NoDefaultId) {
				defaultId = simulationSetting.Id;
			}

			return simulationSetting;
		}

		public byte[] GetXmlByteArray() {
			XmlDocument xmlDocument = CreateDocument();

			// MemoryStream.ToArray still returns the written bytes after Close.
			MemoryStream memStream = new MemoryStream();
			xmlDocument.Save(memStream);
			memStream.Close();

			byte[] arrayResult = memStream.ToArray();
			return arrayResult;
		}

		public XmlDocument CreateDocument() {
			XmlDocument xmlDocument = new XmlDocument();

			XmlProcessingInstruction xmlPI = xmlDocument.CreateProcessingInstruction("xml", "version='1.0' encoding='UTF-8'");
			xmlDocument.AppendChild(xmlPI);

			XmlElement xmlResults = xmlDocument.CreateElement("SimulationSettings");
			// "4.0.1005" passes both the prefix check and the build-number check in
			// InitializeFromXmlElement.
			xmlResults.SetAttribute("Version", "4.0.1005");
			xmlResults.SetAttribute("DefaultId", defaultId);

			foreach(SimulationSetting simulationSetting in simulationSettings) {
				xmlResults.AppendChild(simulationSetting.CreateXmlElement(xmlDocument));
			}

			xmlDocument.RemoveAll();
			xmlDocument.AppendChild(xmlResults);

			return xmlDocument;
		}
		
		public string GetXmlBase64Encoded() {
			byte[] arrayResult = GetXmlByteArray();
			return Convert.ToBase64String(arrayResult);
		}

		/// <summary> Initialize from XML.
		/// Parses the input and adds the implementations defined in the XML.
		/// </summary>
		public void InitializeFromXml(string xmlImplementations) {
			if(xmlImplementations != null && xmlImplementations.Length > 0) {
				XmlDocument xmlDocument = new XmlDocument();
				// A null resolver stops LoadXml from fetching external DTDs or entities; malformed
				// text throws XmlException from LoadXml.
				xmlDocument.XmlResolver = null;
				xmlDocument.LoadXml(xmlImplementations);

				InitializeFromXmlElement(xmlDocument.DocumentElement);
			}
		}

		private void InitializeFromXmlElement(XmlElement xmlElement) {
			string versionString = null;
			XmlHelper.Instance.ReadStringAttribute(xmlElement, "Version", ref versionString);

			// The prefix is checked first: "4.0.1005" and "2.2.788" pass, while "3.1.1005" or a
			// missing Version is rejected here.
			if(versionString == null || versionString == "" || (!versionString.StartsWith("4.0") && !versionString.StartsWith("2.2"))) {
				PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
			}


			int version;
			try {
				// Parses the text after the last dot, so "4.0.1005" gives 1005; "4.0.x" throws,
				// which is logged and rethrown as ArgumentException.
				version = System.Int32.Parse(versionString.Substring(versionString.LastIndexOf(@".") + 1));
			}
			catch(Exception ex) {
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
			}

			// The build number is checked apart from the prefix, so "4.0.788" is accepted as well,
			// while "4.0" parses to 0 and fails here.
			if(version != 1005 && version != 788) {
				PMLogger.Instance.ErrorLog(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
				throw new ArgumentException(CoreResourceHelper.Instance.GetStringValue("pm.simulation.settings.input.version.unknown"));
			}


			XmlHelper.Instance.ReadStringAttribute(xmlElement, "DefaultId", ref defaultId);

			// Cleared only after every version check passes. GetElementsByTagName matches Setting
			// elements at any depth below the root, not just direct children.
			simulationSettings.Clear();
			XmlNodeList xmlSettings = xmlElement.GetElementsByTagName("Setting");
			if(xmlSettings != null) {
				for(int i = 0; i < xmlSettings.Count; i++) {
					if(xmlSettings[i] is XmlElement) {
						simulationSettings.Add(SimulationSetting.Make((XmlElement) xmlSettings[i]));
					}
				}
			}
		}

		public void InitializeFromXmlBase64Encoded(string base64EncodedImplementations) {
			// Invalid Base64 throws FormatException; the decoded bytes are read as UTF-8 before
			// parsing.
			InitializeFromXml(new System.Text.UTF8Encoding().GetString(Convert.FromBase64String(base64EncodedImplementations)));
		}
	}

	public class SimulationSetting {
		/// <summary>
		/// Each new setting gets a fresh GUID; Make passes this field by ref to the reader so a
		/// stored id can replace it, keeping ids stable across save and load.
		/// </summary>
		private string id = Guid.NewGuid().ToString();
		private string name = string.Empty;
		private AnalysisSetting analysisSetting = new AnalysisSetting();
		private TraceSetting traceSetting = new TraceSetting();

		public string Id { get { return id; } }
		public string Name { get { return name; } set { name = value; } }
		public AnalysisSetting AnalysisSetting { get { return analysisSetting; } }
		public TraceSetting TraceSetting { get { return traceSetting; } }

		public static SimulationSetting Make(XmlElement element) {
			SimulationSetting setting = new SimulationSetting();

			if(element != null) {
				XmlHelper.Instance.ReadStringAttribute(element, "Id", ref setting.id);
				XmlHelper.Instance.ReadStringAttribute(element, "Name", ref setting.name);

				setting.analysisSetting = AnalysisSetting.Make(XmlHelper.Instance.GetElementByTagName(element, "Analysis"));
				setting.traceSetting = TraceSetting.Make(XmlHelper.Instance.GetElementByTagName(element, "Trace"));
			}

			return setting;
		}
		
		public XmlElement CreateXmlElement(XmlDocument xmlDocument) {
			XmlElement element = xmlDocument.CreateElement("Setting");
			element.SetAttribute("Id", Id);
			element.SetAttribute("Name", Name);

			element.AppendChild(analysisSetting.CreateXmlElement(xmlDocument));
			element.AppendChild(traceSetting.CreateXmlElement(xmlDocument));

			return element;
		}
	}
}
