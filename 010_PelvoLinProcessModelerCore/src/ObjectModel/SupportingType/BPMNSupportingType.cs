using System;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType
{
	/// <summary>
	/// A value of a BPMN attribute that is itself made of attributes (Expression, Assignment,
	/// EventDetail, Gate, Property, ...), as the BPMN description's supporting types give it.
	/// </summary>
	public class BPMNSupportingType : BPMNObject
	{
		private BPMNAttribute ownerBPMNAttribute;

		public BPMNSupportingType(string typeName) : base(typeName)
		{
		}

		internal override TypeDefinition LookupDefinition(string typeName)
		{
			return BPMNDefinitions.GetSupportingType(typeName);
		}

		/// <summary>The attribute whose value this is; null while it is the value of none.</summary>
		public BPMNAttribute OwnerBPMNAttribute
		{
			get { return ownerBPMNAttribute; }
			set { ownerBPMNAttribute = value; }
		}

		public override BPMNElementModel ElementModel
		{
			get
			{
				return ownerBPMNAttribute != null && ownerBPMNAttribute.OwnerBPMNObject != null
					? ownerBPMNAttribute.OwnerBPMNObject.ElementModel : null;
			}
		}

		public override bool ANCanRemove
		{
			get { return true; }
		}
	}
}
