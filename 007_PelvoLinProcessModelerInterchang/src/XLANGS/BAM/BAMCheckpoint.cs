/*
 * Builds a BAM Checkpoint element whose Name and DataType attributes come either from a KPI
 * attribute, typed FLOAT, or from a milestone name, typed DATETIME. It also exposes the DataType
 * and DataLength attributes as properties.
 */
using System;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
    public class BAMCheckpoint : BAMElement
    {
        public BAMCheckpoint(BAMDocument document, Boolean loading)
            : base("Checkpoint", document, loading)
        {
        }

        public BAMCheckpoint(BAMDocument document, KpiAttribute kpiAttribute)
            : base("Checkpoint", document, false)
        {
            // The checkpoint is named by the KPI attribute's fully qualified name.
            this.NameAttr = kpiAttribute.FullQualifiedName;
            this.DataTypeAttr = "FLOAT";
        }

        public BAMCheckpoint(BAMDocument document, String milestoneName)
            : base("Checkpoint", document, false)
        {
            this.NameAttr = milestoneName;
            // Milestone checkpoints store a timestamp, so they are typed DATETIME.
            this.DataTypeAttr = "DATETIME";
        }

        public String DataTypeAttr
        {
            get { return this.GetAttribute("DataType"); }
            set { this.SetAttribute("DataType", value); }
        }

        public String DataLengthAttr
        {
            get { return this.GetAttribute("DataLength"); }
            set { this.SetAttribute("DataLength", value); }
        }
    }
}
