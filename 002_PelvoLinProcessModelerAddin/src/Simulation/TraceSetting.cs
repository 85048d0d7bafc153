/*
 * Holds the options for tracing a single process (its id, display time, sub-process simulation,
 * single-stepping, what to draw and a list of breakpoint ids) and converts them to and from a
 * "Trace" XML element. Make reads attributes into a fresh instance and collects breakpoint ids
 * from nested elements. CreateXmlElement writes the attributes plus a "Breakpoints" wrapper
 * holding one "Breakpoint" child per id, which Make can read back.
 */
using System.Collections;
using System.Xml;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class TraceSetting
	{
		public TraceSetting()
		{
		}

		private string processId;
		public string ProcessId
		{
			get { return processId; }
			set { processId = value; }
		}

		/// <summary>
		/// Defaults to 500 until Make reads a DisplayTime attribute. No unit is fixed by this
		/// class.
		/// </summary>
		private int displayTime = 500;
		public int DisplayTime
		{
			get { return displayTime; }
			set { displayTime = value; }
		}

		private bool simulateSubProcesses = true;
		public bool SimulateSubProcesses
		{
			get { return simulateSubProcesses; }
			set { simulateSubProcesses = value; }
		}

		private bool singleStep; // default = false
		public bool SingleStep
		{
			get { return singleStep; }
			set { singleStep = value; }
		}

		private bool displayBreakpoints = true;
		public bool DisplayBreakpoints
		{
			get { return displayBreakpoints; }
			set { displayBreakpoints = value; }
		}

		private bool displayTokens = true;
		public bool DisplayTokens
		{
			get { return displayTokens; }
			set { displayTokens = value; }
		}

		private bool showController = true;
		public bool ShowController
		{
			get { return showController; }
			set { showController = value; }
		}

		private bool displayPath = true;
		public bool DisplayPath
		{
			get { return displayPath; }
			set { displayPath = value; }
		}

		/// <summary>
		/// Holds breakpoint ids. CreateXmlElement casts every entry to string, so a non-string
		/// entry or a null list makes it throw.
		/// </summary>
		private ArrayList breakpoints = new ArrayList();
		public ArrayList Breakpoints
		{
			get { return breakpoints; }
			set { breakpoints = value; }
		}


		public static TraceSetting Make(XmlElement traceElement)
		{
			// A null element yields an instance with all defaults and an empty breakpoint list.
			TraceSetting res = new TraceSetting();
			if(traceElement != null)
			{
				XmlHelper.Instance.ReadStringAttribute(traceElement, "ProcessId", ref res.processId);
				XmlHelper.Instance.ReadIntAttribute(traceElement, "DisplayTime", ref res.displayTime);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "SimulateSubProcesses", ref res.simulateSubProcesses);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "SingleStep", ref res.singleStep);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "DisplayBreakpoints", ref res.displayBreakpoints);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "DisplayTokens", ref res.displayTokens);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "ShowController", ref res.showController);
				XmlHelper.Instance.ReadBoolAttribute(traceElement, "DisplayPath", ref res.displayPath);

				// breakpoints
				XmlNodeList breakpointNodeList = traceElement.GetElementsByTagName("Breakpoint");
				if(breakpointNodeList != null)
				{
					for(int i=0; i<breakpointNodeList.Count; i++)
					{
						if(breakpointNodeList[i] is XmlElement)
						{
							string breakpointId = null;
							// Only elements whose Id is read successfully are added. Ids are
							// appended in document order, and duplicates are kept.
							if (XmlHelper.Instance.ReadStringAttribute((XmlElement)breakpointNodeList[i],"Id",ref breakpointId))
							{
								res.breakpoints.Add(breakpointId);
							}
						}
					}
				}
			}
			return res;
		}

		/// <summary>
		/// The returned element is not attached to the document, so the caller must append it.
		/// </summary>
		public XmlElement CreateXmlElement(XmlDocument xmlDocument)
		{
			XmlElement traceElement = xmlDocument.CreateElement("Trace");

			traceElement.SetAttribute("ProcessId", processId);
			traceElement.SetAttribute("DisplayTime", displayTime.ToString());
			traceElement.SetAttribute("SimulateSubProcesses", simulateSubProcesses.ToString());
			traceElement.SetAttribute("SingleStep", singleStep.ToString());
			traceElement.SetAttribute("DisplayBreakpoints", displayBreakpoints.ToString());
			traceElement.SetAttribute("DisplayTokens", displayTokens.ToString());
			traceElement.SetAttribute("ShowController", showController.ToString());
			traceElement.SetAttribute("DisplayPath", displayPath.ToString());

			// Add breakpoints
			XmlElement breakpointsElement = (XmlElement)traceElement.AppendChild(xmlDocument.CreateElement("Breakpoints"));
			foreach(string breakpoint in breakpoints)
			{
				XmlElement breakpointElement = (XmlElement)breakpointsElement.AppendChild(xmlDocument.CreateElement("Breakpoint"));
				breakpointElement.SetAttribute("Id", breakpoint);
			}

			return traceElement;
		}
	}
}
