using System.Collections.Generic;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Core.Reporting.Target
{
	/// <summary>
	/// The object that stands for any element in a report path ("*"): it has the BPMN attributes
	/// that every element type of a report has.
	/// </summary>
	public class RPCommonBPMNObject : BPMNObject
	{
		private static RPCommonBPMNObject instance;

		private RPCommonBPMNObject() : base(RPRootTarget.AnyType)
		{
		}

		public static RPCommonBPMNObject Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RPCommonBPMNObject();
				}
				return instance;
			}
		}

		/// <summary>
		/// The attributes (of the first type) whose names all element types of a report have.
		/// </summary>
		internal override TypeDefinition LookupDefinition(string typeName)
		{
			TypeDefinition common = new TypeDefinition(typeName);
			List<TypeDefinition> types = new List<TypeDefinition>();
			foreach (string name in RPElement.ElementTypeNames)
			{
				TypeDefinition type = BPMNDefinitions.GetElementType(name);
				if (type != null)
				{
					types.Add(type);
				}
			}
			if (types.Count == 0)
			{
				return common;
			}
			foreach (AttributeDefinition attribute in types[0].Attributes)
			{
				bool everywhere = true;
				foreach (TypeDefinition type in types)
				{
					if (!type.Attributes.Exists(delegate(AttributeDefinition other) { return other.Name == attribute.Name; }))
					{
						everywhere = false;
						break;
					}
				}
				if (everywhere)
				{
					common.Attributes.Add(attribute);
				}
			}
			return common;
		}
	}
}
