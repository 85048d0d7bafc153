/*
 * Describes problems found while importing XPDL as rule violations. The abstract base stores the
 * rule type and turns it into a localized text that forms the single sub-item. The two concrete
 * subclasses supply the name and XML element of the offending item, one from a generic
 * implementation element and one from an activity. Callers that hold an ImportRuleViolation read
 * Name, XmlElement and SubItems without knowing which subclass they have.
 */
using System;
using System.Xml;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Interchange;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL
{
	/// <summary>
	/// Summary description for XPDLImportRuleViolation.
	/// </summary>
	public abstract class XPDLImportRuleViolation: ImportRuleViolation
	{
		/// <summary>
		/// Fixed at construction; it selects the text that SubItems shows.
		/// </summary>
		private XPDLImportRuleType ruleType;

		#region Constructors
		public XPDLImportRuleViolation(XPDLImportRuleType ruleType)
		{
			this.ruleType = ruleType;
		}
		#endregion Constructors
		
		#region Properties
		public override ArrayList SubItems
		{
			get
			{
				// A new list is built on every read and holds exactly one entry, the localized
				// rule-type text.
				ArrayList l = new ArrayList();
				l.Add(this.RuleTypeAsString);
				return l;
			}
		}

		/// <summary>
		/// Rule Type
		/// </summary>
		private string RuleTypeAsString
		{
			get
			{
				// Only UnassignableElement has its own resource key, and every other rule type
				// falls through to the wrong-task-type text. A new rule type therefore needs its
				// own case here to get a distinct message.
				switch (ruleType)
				{
					case XPDLImportRuleType.UnassignableElement:
						return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.unassignalble.element");
					
					default:
						return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.import.rule.wrong.task.type.activity");
				}
			}
		}
		#endregion Properties
	}

    #region XPDL20ImportRuleViolation
    
    #region XPDLElementImportRuleViolation
    public class XPDLElementImportRuleViolation : XPDLImportRuleViolation
    {
        private XPDLImplementationElement xpdlImplementationElement;
        
        public XPDLElementImportRuleViolation(XPDLImplementationElement xpdlImplementationElement, XPDLImportRuleType ruleType)
            :
            base(ruleType)
        {
            this.xpdlImplementationElement = xpdlImplementationElement;
        }

        public override string Name
        {
            get
            {
                // The name shown is whatever the element's ToString returns.
                return this.xpdlImplementationElement.ToString();
            }
        }

        public override XmlElement XmlElement
        {
            get
            {
                return this.xpdlImplementationElement.XmlElement;
            }
        }
    }
    #endregion //XPDLElementImportRuleViolation

    #region XPDLActivityImportRuleViolation
    /// <summary>
    /// Summary description for XPDLActivityImportRuleViolation.
    /// </summary>
    public class XPDLActivityImportRuleViolation : XPDLImportRuleViolation
    {
		private XPDLActivity xpdlActivity;

		public XPDLActivityImportRuleViolation(XPDLActivity xpdlActivity, XPDLImportRuleType ruleType) : base(ruleType)
		{
			this.xpdlActivity = xpdlActivity;
		}

        public override string Name
        {
            get 
            { 
                return this.xpdlActivity.NameAttr; 
            }
		}

        public override XmlElement XmlElement
        {
            get 
            { 
                // The activity object itself is returned as the XML element of the violation.
                return this.xpdlActivity; 
            }
        }
    }
    #endregion //XPDLActivityImportRuleViolation

    #endregion XPDL20ImportRuleViolation

}
