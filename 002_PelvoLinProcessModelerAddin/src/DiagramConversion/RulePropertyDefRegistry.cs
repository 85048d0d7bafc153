/*
 * Keeps one lazily created table that maps rule property ids such as "lineColor" to definitions.
 * Each definition ties a localized display name to one Visio ShapeSheet cell, given by section,
 * row and cell index, and to the unit its value is read in. The private constructor fills the
 * table once. Callers reach it through Instance and look up definitions by id with
 * GetRulePropertyDef.
 */
using System;
using System.Collections;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	public class RulePropertyDefRegistry
	{
		/// <summary>
		/// Set on the first read of Instance and reused by every later read.
		/// </summary>
		private static RulePropertyDefRegistry instance = null;

		/// <summary>
		/// Keys are the id strings, compared case-sensitively; values are cast back to
		/// RulePropertyDef on lookup.
		/// </summary>
		Hashtable rulePropertyDefinitions = new Hashtable();

		/// <summary>
		/// Private so that only Instance can build it. Hashtable.Add throws on a duplicate key, so
		/// each id may be added only once. Width and height use centimeters and line weight uses
		/// points, while enum and color cells use visNoCast, which leaves their values unconverted.
		/// </summary>
		private RulePropertyDefRegistry()
		{
			rulePropertyDefinitions.Add("linePattern", new VisioEnumRulePropertyDef("linePattern", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.line.pattern"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowLine, VisCellIndices.visLinePattern, VisUnitCodes.visNoCast));
			rulePropertyDefinitions.Add("lineWeight", new PointRulePropertyDef("lineWeight", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.line.weight"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowLine, VisCellIndices.visLineWeight, VisUnitCodes.visPoints));
			rulePropertyDefinitions.Add("lineColor", new ColorRulePropertyDef("lineColor", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.line.color"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowLine, VisCellIndices.visLineColor, VisUnitCodes.visNoCast));
			// Fill color maps to the foreground fill cell.
			rulePropertyDefinitions.Add("fillColor", new ColorRulePropertyDef("fillColor", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.fill.color"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowFill, VisCellIndices.visFillForegnd, VisUnitCodes.visNoCast));
			rulePropertyDefinitions.Add("fillPattern", new VisioEnumRulePropertyDef("fillPattern", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.fill.pattern"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowFill, VisCellIndices.visFillPattern, VisUnitCodes.visNoCast));
			// Both size entries read the shape's transform width and height cells.
			rulePropertyDefinitions.Add("sizeWidth", new RangeRulePropertyDef("sizeWidth", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.size.width"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowXFormOut, VisCellIndices.visXFormWidth, VisUnitCodes.visCentimeters));
			rulePropertyDefinitions.Add("sizeHeight", new RangeRulePropertyDef("sizeHeight", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.size.height"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowXFormOut, VisCellIndices.visXFormHeight, VisUnitCodes.visCentimeters));
			rulePropertyDefinitions.Add("lineBegin", new VisioEnumRulePropertyDef("lineBegin", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.line.begin"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowLine, VisCellIndices.visLineBeginArrow, VisUnitCodes.visNoCast));
			rulePropertyDefinitions.Add("lineEnd", new VisioEnumRulePropertyDef("lineEnd", CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.rule.property.line.end"),
				VisSectionIndices.visSectionObject, VisRowIndices.visRowLine, VisCellIndices.visLineEndArrow, VisUnitCodes.visNoCast));
		}

		public static RulePropertyDefRegistry Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new RulePropertyDefRegistry();
				}

				return instance;
			}
		}

		public RulePropertyDef GetRulePropertyDef(string id)
		{
			// An id that is not in the table gives null rather than an exception. A null id makes
			// Contains throw.
			if (rulePropertyDefinitions.Contains(id))
			{
				return (RulePropertyDef) rulePropertyDefinitions[id];
			}
			else
			{
				return null;
			}
		}
	}
}
