/*
 * Turns a Simple XML process file, plus an optional layout SVG beside it, into a BPMN diagram,
 * then builds a Visio .vsd from that diagram behind a modal progress dialog. Every public Import
 * overload ends in the private static Import. That method picks an unused .vsd name next to the
 * source file, wraps the work in an ImportJob and shows the progress form until it closes. The
 * overloads that take a file path parse it first and stop quietly if the user declines to go on
 * without layout. The class holds one lazily created instance and no other state.
 */
using System;
using System.Xml;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Common.BackgroundProgress;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.OfficeInterface;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Core.Output;

namespace PelvoLin.ProcessModeler.Addin.Import
{
    /// <summary>
    /// Converts a BPMN diagram to a Visio document and shows it.
    /// </summary>
    public class SimpleXmlToVisioConverter
    {
        #region singleton

        private static SimpleXmlToVisioConverter instance;

        private SimpleXmlToVisioConverter()
        {
        }

        public static SimpleXmlToVisioConverter Instance
        {
            get
            {
                // Created on first access; every later access returns that same object.
                if (instance == null)
                {
                    instance = new SimpleXmlToVisioConverter();
                }
                return instance;
            }
        }
        #endregion

        public void Import(string xmlFileName)
        {
            BPMNDiagram bpmnDiagram = SimpleXmlToVisioConverter.GetDiagramFromSimpleXml(xmlFileName);
            if (bpmnDiagram == null)
            {
                return;
            }
            // Callers with only a file supply no diagram implementations, so null is passed on.
            this.Import(bpmnDiagram, null, xmlFileName);
        }
        public void Import(string xmlFileName, bool batchMode)
        {
            BPMNDiagram bpmnDiagram = SimpleXmlToVisioConverter.GetDiagramFromSimpleXml(xmlFileName);
            if (bpmnDiagram == null)
            {
                return;
            }
            // Same as the single-argument path, except batchMode is forwarded to the ImportJob
            // instead of defaulting to false.
            this.Import(bpmnDiagram, null, xmlFileName, batchMode);
        }

        public void Import(BPMNDiagram bpmnDiagram, DiagramImplementations diagramImplementations, string xmlFileName)
        {
            Import(bpmnDiagram, diagramImplementations, xmlFileName, false);
        }

        public void Import(BPMNDiagram bpmnDiagram, DiagramImplementations diagramImplementations, string xmlFileName, IGraphicsHints graphicsHints)
        {
            SimpleXmlToVisioConverter.Import(bpmnDiagram, diagramImplementations, xmlFileName, false, graphicsHints);
        }

        public void Import(BPMNDiagram bpmnDiagram, DiagramImplementations diagramImplementations, string xmlFileName, bool batchMode)
        {
            SimpleXmlToVisioConverter.Import(bpmnDiagram, diagramImplementations, xmlFileName, batchMode, null);
        }

        /// <summary>
        /// Loads the diagram into a Visio document and shows the document.
        /// </summary>
        /// <param name="xmlFileName">The Simple XML file the Visio file name is derived from</param>
        private static void Import(BPMNDiagram bpmnDiagram, DiagramImplementations diagramImplementations, string xmlFileName, bool batchMode, IGraphicsHints graphicsHints)
        {
            // save .vsd-file as part of the simple-xml file name
            string visioFileName = DiagramVisioFileName(xmlFileName);

            // The ImportJob does the actual Visio work; the progress form below runs it.
            ImportJob importJob = new ImportJob(bpmnDiagram, diagramImplementations, visioFileName, batchMode, graphicsHints);

            // The last argument tells the form whether the running Visio is 2007 or higher.
            AdvancedProgessForm progressForm = new AdvancedProgessForm(importJob, CoreResourceHelper.Instance.GetStringValue("pm.import"), String.Format(OfficeInterfaceResourceHelper.Instance.GetStringValue("import.visio.create.document"), visioFileName), VisioApplication.IsVisio2007OrHigher());
            // ShowDialog blocks, so Import returns only after the job's dialog has closed; the
            // form is disposed right after.
            progressForm.ShowDialog();
            progressForm.Dispose();
        }

        /// <summary>
        /// Get a BPMN diagram from the Simple XML and the laid out SVG
        /// </summary>
        /// <param name="diagramXmlFileName">A Simple XML file</param>
        /// <returns>A laid out diagram</returns>
        private static BPMNDiagram GetDiagramFromSimpleXml(string diagramXmlFileName)
        {
            // For example, C:\p\order.xml gives C:\p\order-visio.xml, which is then loaded as the
            // layout SVG.
            string svgFileName = XmlVisioFileName(diagramXmlFileName);

            XmlDocument xmlDoc = new XmlDocument();
            XmlDocument layoutDoc = new XmlDocument();
            // With no resolver, loading fetches no external DTDs or entities.
            xmlDoc.XmlResolver = null;
            layoutDoc.XmlResolver = null;

            xmlDoc.Load(diagramXmlFileName);
            if (System.IO.File.Exists(svgFileName))
            {
                layoutDoc.Load(svgFileName);
            }
            else if(MessageBox.Show(String.Format(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.no.graphics"),svgFileName), CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import"), MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.No)
            {
                // Both path-based Import overloads treat null as a cancel and return without
                // creating anything.
                return null;
            }

            SimpleXmlInput input = new SimpleXmlInput();
            return input.GetBPMNDiagram(xmlDoc.OuterXml, layoutDoc.OuterXml);
        }

        /// <summary>
        /// add "-visio" to Simple Xml fileName
        /// </summary>
        private static string XmlVisioFileName(string diagramXmlFileName)
        {
            // The suffix goes before the last dot; a name with no dot makes LastIndexOf return -1,
            // and Insert then throws ArgumentOutOfRangeException.
            return diagramXmlFileName.Insert(diagramXmlFileName.LastIndexOf('.'), "-visio");
        }

        private static string DiagramVisioFileName(string xmlFileName)
        {
            // Drops the extension; as above, a name without a dot makes Substring throw.
            string saveBitmapFileName = xmlFileName.Substring(0, xmlFileName.LastIndexOf('.'));

            int i = 1;
            string s = String.Empty;
            // Counts up until a free name is found: if order.vsd exists, order1.vsd is tried, then
            // order2.vsd, and so on, so no existing file is overwritten.
            while (System.IO.File.Exists(saveBitmapFileName + s + ".vsd"))
            {
                s = i.ToString();
                i++;
            }
            return saveBitmapFileName + s + ".vsd";
        }
    }
}
