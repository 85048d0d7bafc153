using System;
using System.Collections;
using System.Collections.Generic;

namespace PelvoLin.ProcessModeler.Core.ObjectModel
{
	/// <summary>Kind of type an attribute refers to in the BPMN description.</summary>
	internal enum DefinitionKind
	{
		Basic,
		Supporting,
		Element
	}

	/// <summary>
	/// One attribute of a type as the BPMN description gives it: type, cardinality, defaults,
	/// allowed values and the conditions under which it applies.
	/// </summary>
	internal class AttributeDefinition
	{
		public string Name;
		public string OwnerTypeName;
		public string TypeRefName = "String";
		public DefinitionKind Kind = DefinitionKind.Basic;
		public int Min = 0;
		public int Max = 1;
		public List<string> DefaultValues = new List<string>();
		public List<string> AllowedValues = new List<string>();
		/// <summary>Attribute name and required value; all must hold (a name may be listed with several values, one of which must hold).</summary>
		public List<KeyValuePair<string, string>> Conditions = new List<KeyValuePair<string, string>>();
		public string SpecDescription;
	}

	/// <summary>An element type, supporting type or the diagram with its attributes.</summary>
	internal class TypeDefinition
	{
		public string Name;
		public List<AttributeDefinition> Attributes = new List<AttributeDefinition>();

		public TypeDefinition(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// The types of the BPMN description, read once from 004's description (see
	/// BPMNDefinitionsLoader). Basic types are the plain value types (String, Integer, ...).
	/// </summary>
	internal static class BPMNDefinitions
	{
		private static readonly object sync = new object();
		private static bool loaded;
		private static TypeDefinition diagram;
		private static Dictionary<string, TypeDefinition> elementTypes = new Dictionary<string, TypeDefinition>();
		private static Dictionary<string, TypeDefinition> supportingTypes = new Dictionary<string, TypeDefinition>();
		private static List<string> basicTypes = new List<string>();

		private static void EnsureLoaded()
		{
			lock (sync)
			{
				if (loaded)
					return;
				loaded = true;
				BPMNDefinitionsLoader.Load(out diagram, elementTypes, supportingTypes, basicTypes);
			}
		}

		public static TypeDefinition Diagram
		{
			get { EnsureLoaded(); return diagram ?? new TypeDefinition("Diagram"); }
		}

		public static TypeDefinition GetElementType(string name)
		{
			EnsureLoaded();
			TypeDefinition def;
			return name != null && elementTypes.TryGetValue(name, out def) ? def : null;
		}

		public static TypeDefinition GetSupportingType(string name)
		{
			EnsureLoaded();
			TypeDefinition def;
			return name != null && supportingTypes.TryGetValue(name, out def) ? def : null;
		}

		public static bool IsBasicType(string name)
		{
			EnsureLoaded();
			return basicTypes.Contains(name);
		}

		public static DefinitionKind KindOf(string typeName)
		{
			if (IsBasicType(typeName))
				return DefinitionKind.Basic;
			if (GetSupportingType(typeName) != null)
				return DefinitionKind.Supporting;
			if (GetElementType(typeName) != null)
				return DefinitionKind.Element;
			return DefinitionKind.Basic;
		}
	}
}
