/*
 * Runs a deeper check of a process. The flow analyser first analyses the process structure, and
 * its registry is then used to check synchronized join gateways and synchronized merge gateways,
 * each check with its own pair of violation codes.
 */
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Validation
{
    public class DeepValidator : XPDLValidator
    {
        public DeepValidator()
        {
        }

        public override void Validate(BPMNProcess process)
        {
            FlowAnalyser flowAnalyser = new FlowAnalyser();
            // Both checks below read flowAnalyser.Registry after this call, so the analysis has to
            // run before them.
            flowAnalyser.StructureAnalysisForValidation(process);
            ValidationUtil.ValidateSynchronizedJoinGateways(process, flowAnalyser.Registry,
                                                            TViolationCode.CODE_333351, TViolationCode.CODE_335351,
                                                            false);

            ValidationUtil.ValidateSynchronizedMergeGateways(process, flowAnalyser.Registry,
                                                             TViolationCode.CODE_333352, TViolationCode.CODE_335352);

        }
    }
}
