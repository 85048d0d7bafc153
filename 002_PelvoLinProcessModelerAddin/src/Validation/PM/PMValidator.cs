/*
 * DeepValidator checks repository references held by sub-processes, tasks and other BPMN objects,
 * and adds an UNKNOWN_REPOSITORY_REFERENCE violation to the object when the reference cannot be
 * resolved. PMValidator adds nothing to EmptyValidator. Each Validate override reads one attribute
 * and passes its string value to CheckRepositoryReference.
 */
using System;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Database.Configuration;

using PelvoLin.ProcessModeler.Addin.Repository.Code;

namespace PelvoLin.ProcessModeler.Addin.Validation.PM
{
	/// <summary>
	/// Stellt die konkreten Validierungsroutinen bereit.
	/// </summary>
	public class PMValidator : EmptyValidator
	{
		public PMValidator()
		{
		}
	}

	/// <summary>
	/// Stellt die tiefgehenden Validierungsroutinen bereit.
	/// </summary>
	public class DeepValidator : PMValidator
	{
		public DeepValidator()
		{
		}

		public override void Validate(BPMNSubProcess subProcess)
		{
			BPMNAttribute attr = subProcess.GetAttributeByNameIfConditionsFulfilled("DiagramRef");
			if (attr != null)
			{
				CheckRepositoryReference(attr.GetStringAttributeValue(), subProcess);
			}
		}

		public override void Validate(BPMNTask task)
		{
			SystemDefinedAttribute attr = task.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.STEP_REFERENCE);

			if (attr != null)
			{
				CheckRepositoryReference(attr.ValueAsString, task);
			}
		}

		public override void Validate(BPMNObject obj)
		{
			SystemDefinedAttribute attr = obj.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.DIAGRAM_REFERENCE);
			if (attr != null)
			{
				CheckRepositoryReference(attr.ValueAsString, obj);
			}
		}

		private static void CheckRepositoryReference(string reference, BPMNObject bpmnObject)
		{
			// A null or empty reference is skipped, so objects without a reference raise no
			// violation.
			if ((reference != null) && reference != "")
			{
				string[] splitReference = reference.Split(';');
				bool isUnknown;
				// Only references with exactly two ';'-separated parts are checked. For "A;B", "A"
				// goes to GetDocumentData and "B" becomes the Revision. Any other part count
				// passes silently.
				if (splitReference.Length == 2)
				{
					if (Configuration.UseRepository)
					{
						PelvoLin.ProcessModeler.Addin.Repository.Code.Document rep = new PelvoLin.ProcessModeler.Addin.Repository.Code.Document();
						isUnknown = rep.GetDocumentData(splitReference[0], new PelvoLin.ProcessModeler.Database.ObjectData.Revision(splitReference[1]),false) == null;
					}
					else
					{
						// Without a repository, every well-formed reference is reported as
						// unknown.
						isUnknown = true;
					}
					if (isUnknown)
					{
						bpmnObject.AddViolation(TViolationCode.UNKNOWN_REPOSITORY_REFERENCE);
					}
				}
			}
		}
	}
}
