using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;

namespace PelvoLin.ProcessModeler.Core.ObjectModel.Artifact
{
	/// <summary>
	/// A group. Its name is the name of the category that it shows (the Category that its
	/// CategoryRef holds, which a new group gets): the group's "Name" is that category's Name.
	/// </summary>
	public class BPMNGroup : BPMNArtifact
	{
		public BPMNGroup() : base("Group")
		{
			BPMNAttribute categoryRef = base.GetAttributeByName("CategoryRef");
			if (categoryRef != null && categoryRef.GetAttributeValue() == null)
			{
				categoryRef.SetAttributeValue(BPMNElementFactory.GetInstance().CreateSupporingType(categoryRef.TypeRefName));
			}
		}

		public override BPMNAttribute GetAttributeByName(string name)
		{
			BPMNAttribute attribute = base.GetAttributeByName(name);
			if (attribute != null || name != "Name")
			{
				return attribute;
			}
			BPMNAttribute categoryRef = base.GetAttributeByName("CategoryRef");
			BPMNSupportingType category = categoryRef != null ? categoryRef.GetAttributeValue() as BPMNSupportingType : null;
			return category != null ? category.GetAttributeByName(name) : null;
		}
	}
}
