/*
 * Builds the object model's type definitions from the specification that
 * BPMNSpecificationDoc.LoadFromBPMN11 returns, filling collections that the caller owns. Load
 * reads the basic type names first, then the diagram's attributes, then each supporting type and
 * each element type. It hands every attribute to AddAttribute along with its owning definition.
 * AddAttribute merges repeated entries of one name into a single AttributeDefinition, and IsRange
 * keeps numeric ranges out of the allowed values.
 */
using System;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.BPMNSpecification;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>
	/// Reads the BPMN description of 004 into the definitions of the object model: the diagram's
	/// attributes, each element type with the attributes it inherits, the supporting and basic
	/// types. An attribute listed several times under conditions becomes one attribute whose
	/// conditions are alternatives.
	/// </summary>
	internal static class BPMNDefinitionsLoader
	{
		/// <summary>
		/// The three collections are not cleared, so entries already in them stay. basicTypes keeps
		/// duplicates. A supporting or element type whose name repeats replaces the earlier
		/// definition through the indexer instead of throwing.
		/// </summary>
		public static void Load(out TypeDefinition diagram, Dictionary<string, TypeDefinition> elementTypes,
			Dictionary<string, TypeDefinition> supportingTypes, List<string> basicTypes)
		{
			SpecBpmn spec = new BPMNSpecificationDoc().LoadFromBPMN11();
			SpecTypes types = spec.GetTypes();
			for (int i = 0; i < types.GetBasicTypeCount(); i++)
				basicTypes.Add(types.GetBasicTypeAt(i).GetName().Value);

			diagram = new TypeDefinition("Diagram");
			SpecBpd bpd = spec.GetBpd();
			for (int i = 0; i < bpd.GetAttributeCount(); i++)
				AddAttribute(spec, diagram, bpd.GetAttributeAt(i));

			for (int i = 0; i < types.GetSupportingTypeCount(); i++)
			{
				SpecSupportingType supportingType = types.GetSupportingTypeAt(i);
				TypeDefinition definition = new TypeDefinition(supportingType.GetName().Value);
				for (int j = 0; j < supportingType.GetAttributeCount(); j++)
					AddAttribute(spec, definition, supportingType.GetAttributeAt(j));
				supportingTypes[definition.Name] = definition;
			}

			List<string> names = new List<string>();
			for (int i = 0; i < types.GetElementTypeCount(); i++)
				names.Add(types.GetElementTypeAt(i).GetName().Value);
			foreach (string name in names)
			{
				SpecElementType elementType = spec.GetExtendedElementType(name);
				TypeDefinition definition = new TypeDefinition(name);
				for (int j = 0; j < elementType.GetAttributeCount(); j++)
					AddAttribute(spec, definition, elementType.GetAttributeAt(j));
				elementTypes[name] = definition;
			}
		}

		private static void AddAttribute(SpecBpmn spec, TypeDefinition owner, SpecAttribute specAttribute)
		{
			string name = specAttribute.GetSimpleName().Value;
			// Matching is by simple name within this owner only. The first entry fixes type, kind,
			// cardinality, default and description, and later entries only add allowed values.
			AttributeDefinition existing = owner.Attributes.Find(delegate(AttributeDefinition a) { return a.Name == name; });
			AttributeDefinition definition = existing ?? new AttributeDefinition();
			if (existing == null)
			{
				definition.Name = name;
				definition.OwnerTypeName = owner.Name;
				// A missing type reference becomes "String". Any name that GetBPMNType does not
				// report as basic or supporting, including unknown names, gets Kind Element.
				definition.TypeRefName = specAttribute.HasTypeRefName() ? specAttribute.GetTypeRefName().Value : "String";
				switch (spec.GetBPMNType(definition.TypeRefName))
				{
					case BPMNType.BasicType: definition.Kind = DefinitionKind.Basic; break;
					case BPMNType.SupportingType: definition.Kind = DefinitionKind.Supporting; break;
					default: definition.Kind = DefinitionKind.Element; break;
				}
				if (specAttribute.HasCardinality())
				{
					definition.Min = specAttribute.GetCardinality().getMin();
					definition.Max = specAttribute.GetCardinality().getMax();
				}
				if (specAttribute.HasDefaultValue())
					definition.DefaultValues.Add(specAttribute.GetDefaultValue().Value);
				for (int i = 0; i < specAttribute.GetAllowedValueCount(); i++)
				{
					string allowed = specAttribute.GetAllowedValueAt(i).GetValue().Value;
					// Duplicates within the first entry are kept; only the merge branch checks
					// Contains.
					if (!IsRange(allowed))
						definition.AllowedValues.Add(allowed);
				}
				if (specAttribute.HasSpecDescription())
					definition.SpecDescription = specAttribute.GetSpecDescription().Value;
				owner.Attributes.Add(definition);
			}
			else
			{
				// A repeated attribute: its allowed values join the first one's.
				for (int i = 0; i < specAttribute.GetAllowedValueCount(); i++)
				{
					string allowed = specAttribute.GetAllowedValueAt(i).GetValue().Value;
					if (!IsRange(allowed) && !definition.AllowedValues.Contains(allowed))
						definition.AllowedValues.Add(allowed);
				}
			}
			// Conditions are appended for the first entry and for every repeated one. An attribute
			// listed twice, under (A, x) and then (A, y), ends with both pairs, and its
			// AllowedValues hold the union of both lists.
			for (int i = 0; i < specAttribute.GetConditionCount(); i++)
			{
				SpecCondition condition = specAttribute.GetConditionAt(i);
				definition.Conditions.Add(new KeyValuePair<string, string>(condition.GetAttributeName().Value, condition.GetAttributeValue().Value));
			}
		}

		/// <summary>An allowed value like "1-n" is a range of numbers, not a literal.</summary>
		private static bool IsRange(string allowed)
		{
			// "1-n" has its dash at index 1 and a digit first, so it is a range. "-1" (dash at 0)
			// and "Low-High" are literals. An empty string gives -1, and the && stops before
			// allowed[0] is read.
			int dash = allowed.IndexOf('-');
			return dash > 0 && char.IsDigit(allowed[0]);
		}
	}
}
