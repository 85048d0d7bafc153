/*
 * Checks a diagram by flagging processes that share a name and elements that share an external id.
 * Only processes holding graphical elements take part in the name check, while the id check covers
 * every element. XLANGSValidator adds nothing to EmptyValidator. DeepValidator overrides the
 * diagram check and gives several per-element checks empty bodies.
 */
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Validation
{
	public class XLANGSValidator : EmptyValidator
	{
		public XLANGSValidator() : base()
		{
		}
	}

	public class DeepValidator : XLANGSValidator
	{
		public DeepValidator() : base()
		{
		}

		public override void Validate(BPMNDiagram diagram)
		{
			// Processes without graphical elements are left out, so an empty process may share a
			// name with another.
			ArrayList notEmptyProcesses = new ArrayList();

			foreach (BPMNElement processCandidate in diagram.ElementModel.Elements)
			{
				if ((processCandidate is BPMNProcess) && ((BPMNProcess) processCandidate).GraphicalElementsCount > 0)
				{
					notEmptyProcesses.Add(processCandidate);
				}
			}

			Hashtable hashNonUniqueNames = ValidationUtil.GetDuplicateNamesOfElements(notEmptyProcesses, false);
			ArrayList elementsWithSameName;
			foreach(ArrayList elements in hashNonUniqueNames.Values)
			{
				elementsWithSameName = elements;
				// Each group of more than one gives every member a violation; e.g. three processes
				// named "Main" receive three MUST_BE_UNIQUE_NAME violations.
				if (elementsWithSameName.Count > 1)
				{
					foreach(BPMNElement bpmnElement in elementsWithSameName)
					{
						bpmnElement.AddViolation(TViolationCode.MUST_BE_UNIQUE_NAME);
					}
				}
			}

			// Unlike the name check, this scans every element of the model, not only non-empty
			// processes.
			Hashtable hashNonUniqueExternalIds = ValidationUtil.GetDuplicateExternalIdsOfElements(diagram.ElementModel.Elements);
			ArrayList elementsWithSameExternalId;
			foreach(ArrayList elements in hashNonUniqueExternalIds.Values)
			{
				elementsWithSameExternalId = elements;
				if (elementsWithSameExternalId.Count > 1)
				{
					foreach(BPMNElement bpmnElement in elementsWithSameExternalId)
					{
						bpmnElement.AddViolation(TViolationCode.MUST_BE_UNIQUE_EXTERNAL_ID);
					}
				}
			}
		}

		/// <summary>
		/// These empty overrides give end events, intermediate events, subprocesses, gateways and
		/// message flows no checks, and they do not call the base versions.
		/// </summary>
		public override void Validate(BPMNEndEvent endEvent)
		{
		}

		public override void Validate(BPMNIntermediateEvent intermediateEvent)
		{
		}

		public override void Validate(BPMNSubProcess subProcess)
		{
		}

		public override void Validate(BPMNGateway gateway)
		{
		}

		public override void Validate(BPMNMessageFlow messageFlow)
		{
		}
	}
}
