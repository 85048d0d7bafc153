/*
 * A mapping rule made of named rule properties, each holding a set of values, kept in a Hashtable
 * keyed by property id. A Visio shape matches the rule only when every property matches it. The
 * rule is stored as a "rule" XML element with one child per property. Clone makes a copy by
 * writing the rule out and reading it back through CreateFromXml. MasterBaseId is read from the
 * MappingRootEntry, which must be set before that property is used.
 */
using System;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Common.Logger;
using System.Xml;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	#region MappingRuleEntry

	public class MappingRuleEntry : MappingEntry
	{
		#region Member

		private MappingRootEntry mappingRootEntry;
		private Hashtable ruleProperties = new Hashtable();

		#endregion 

		#region Constructors

		#region Constructor: MappingRuleEntry

		/// <summary>
		/// Used only by CreateFromXml, where FromXml fills in the description and properties.
		/// </summary>
		private MappingRuleEntry()
		{
		}

		#endregion 
		
		#region Constructor: MappingRuleEntry

		public MappingRuleEntry(string desc)
		{
			Description = desc;
		}

		#endregion 

		#endregion 

		#region Properties

		#region Property: MasterBaseId

		/// <summary>
		/// Throws a NullReferenceException if MappingRootEntry has not been set.
		/// </summary>
		public override string MasterBaseId
		{
			get { return mappingRootEntry.MasterBaseId; }
		}

		#endregion 

		#region Property: RuleProperties

		public ICollection RuleProperties
		{
			// Hashtable values come back in no defined order, so callers must not rely on property
			// order.
			get { return ruleProperties.Values; }
		}

        #endregion 

		#region Property: MappingRootEntry

		public MappingRootEntry MappingRootEntry
		{
			get { return mappingRootEntry; }
			set { mappingRootEntry = value; }
		}

		#endregion 

		#endregion 

		#region Methods

		#region AddRulePropertyValue

		/// <summary>
		/// Creates the property on first use and then adds the value to it. Example: two calls with
		/// id "a" leave a single property "a" that received AddValue twice.
		/// </summary>
		public void AddRulePropertyValue(string id, object value)
		{
			if (ruleProperties.Contains(id) == false)
			{
				ruleProperties.Add(id, new RuleProperty(id));
			}
			
			((RuleProperty) ruleProperties[id]).AddValue(value);
		}

		#endregion 

		#region AddRuleProperty

		public void AddRuleProperty(string id)
		{
			if (ruleProperties.Contains(id) == false)
			{
				ruleProperties.Add(id, new RuleProperty(id));
			}
		}

		#endregion 

		#region AddRuleProperty

		/// <summary>
		/// Replaces any existing entry with the same id; because FromXml uses this, a later
		/// ruleproperty element with a repeated id overrides an earlier one.
		/// </summary>
		private void AddRuleProperty(RuleProperty ruleProperty)
		{
			if (ruleProperties.Contains(ruleProperty.Id))
			{
				ruleProperties.Remove(ruleProperty.Id);
			}

			ruleProperties[ruleProperty.Id] = ruleProperty;
		}

		#endregion 

		#region HasRuleProperty

		public bool HasRuleProperty(string id, object value)
		{
			// Returns false for an unknown id without calling HasValue.
			return HasRuleProperty(id) && GetRuleProperty(id).HasValue(value);
		}

		#endregion 

		#region HasRuleProperty

		public bool HasRuleProperty(string id)
		{
			return ruleProperties.Contains(id);
		}

		#endregion 

		#region GetRuleProperty

		public RuleProperty GetRuleProperty(string id)
		{
			// Returns null for an unknown id rather than throwing.
			if (HasRuleProperty(id))
				return (RuleProperty) ruleProperties[id];
			return null;
		}

		#endregion 

		#region RemoveProperty

		public void RemoveRuleProperty(string id)
		{
			// Hashtable.Remove ignores ids that are not present.
			ruleProperties.Remove(id);
		}

		#endregion 

		#region RemoveRuleProperty

		public void RemoveRuleProperty(string id, object value)
		{
			if (ruleProperties.Contains(id))
			{
				((RuleProperty) ruleProperties[id]).RemoveValue(value);
				// A property is dropped once its last value is removed, so HasRuleProperty(id)
				// becomes false.
				if (((RuleProperty) ruleProperties[id]).Values.Count == 0)
				{
					ruleProperties.Remove(id);
				}
			}
		}

		#endregion 

		#region ClearRuleProperties

		public void ClearRuleProperties()
		{
			ruleProperties.Clear();
		}

		#endregion 

		#region IsMatch

		public bool IsMatch(Shape shape)
		{
			// Stops at the first property that does not match; a rule with no properties matches
			// every shape.
			foreach (RuleProperty ruleProperty in ruleProperties.Values)
			{
				if (ruleProperty.IsMatch(shape) == false)
					return false;
			}

			return true;
		}

		#endregion 

		#region Clone

		public MappingRuleEntry Clone()
		{
			// The copy holds only what ToXml writes and FromXml reads back.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(this.ToXml(doc));
			return CreateFromXml(doc.DocumentElement);
		}

		#endregion 

		#region ToXml

		public override XmlNode ToXml(XmlDocument xmlDocument)
		{
			XmlElement xmlElement = null;
			// A null document returns null instead of an element.
			if (xmlDocument == null)
				return xmlElement;

			try
			{
				xmlElement = xmlDocument.CreateElement("rule");
				this.StoreToXml(xmlDocument, xmlElement);

				foreach (RuleProperty ruleProperty in ruleProperties.Values)
				{
					ruleProperty.ToXml(xmlDocument, xmlElement);
				}
			}
			catch (Exception e)
			{
				// Errors are logged, and whatever part of the element was built is still returned.
				PMLogger.Instance.DebugLog(e);
			}

			return xmlElement;
		}

		#endregion 

		#region FromXml

		public override void FromXml(XmlNode xmlNode)
		{
			try
			{
				this.LoadFromXml(xmlNode);
				// Clearing first makes loading replace the existing properties rather than add to
				// them. A ruleproperty that fails to parse is skipped while the others still load,
				// and any other failure leaves the rule partly loaded with no error reported.
				ClearRuleProperties();
				foreach (XmlNode childNode in xmlNode.ChildNodes)
				{
					if (childNode.Name == "ruleproperty")
					{
						try
						{
							AddRuleProperty(RuleProperty.CreateFromXml(childNode));
						}
						catch
						{
						}
					}
				}
			}
			catch
			{
			}
		}

		#endregion

		#region CreateFromXml

		public static MappingRuleEntry CreateFromXml(XmlNode xmlNode)
		{
			MappingRuleEntry rule = new MappingRuleEntry();
			rule.FromXml(xmlNode);
			return rule;
		}

		#endregion 

		#endregion
    }

	#endregion 
}
