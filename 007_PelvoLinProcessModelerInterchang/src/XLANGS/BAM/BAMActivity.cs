/*
 * Builds a BAM activity element from a BPMN element. Update clears the element and copies the
 * element's id and name. It then adds one checkpoint per KPI attribute and one or two per
 * timestamp attribute, and finally makes the checkpoint names unique.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.BAM
{
    public class BAMActivity : BAMElement
    {
        public BAMActivity(BAMDocument document, bool loading) : base(BAMConstants.ELEMENT_ACTIVITY, document, loading)
        {
        }

        public void Update(BPMNElement bpmnElement, ArrayList kpiAttributes, ArrayList timestampSDAs)
        {
            // Earlier children are dropped, so repeated calls do not accumulate checkpoints.
            RemoveAll();
            SetIdAndName(bpmnElement);

            if (kpiAttributes != null)
            {
                foreach (KpiAttribute kpiAttribute in kpiAttributes)
                {
                    AppendChild(new BAMCheckpoint(BamDocument, kpiAttribute));
                }
            }

            if (timestampSDAs != null)
            {
                foreach (SystemDefinedAttribute systemDefinedAttribute in timestampSDAs)
                {
                    // Entries whose value is not a Timestamp are skipped. A holder named Review
                    // with IsBoth set yields both Before_Review and After_Review.
                    if (systemDefinedAttribute.Value is SystemDefinedAttribute.Timestamp)
                    {
                        SystemDefinedAttribute.Timestamp timestamp = (SystemDefinedAttribute.Timestamp)systemDefinedAttribute.Value;
                        if (timestamp.IsBefore || timestamp.IsBoth)
                        {
                            AppendChild(new BAMCheckpoint(BamDocument, "Before_" + systemDefinedAttribute.AttributeHolder.GetName()));
                        }

                        if (timestamp.IsAfter || timestamp.IsBoth)
                        {
                            AppendChild(new BAMCheckpoint(BamDocument, "After_" + systemDefinedAttribute.AttributeHolder.GetName()));
                        }
                    }
                }
            }

            // Runs after all appends because generated names can collide, for instance when two
            // holders share a name.
            base.EnsureUniqueChildNames(BAMConstants.ELEMENT_CHECKPOINT);
        }
    }
}
