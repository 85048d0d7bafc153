/*
 * Root of the attribute tree for one risk or control record, shown as a section in the attribute
 * explorer. The constructor feeds each of the record's values into Add under its attribute name,
 * so dotted names become nested nodes. It passes itself as the section, and every created node
 * takes the section's read-only flag. The section has no value or type, is named by the record's
 * Id and is always read-only. The IAttributeSection user-view members do nothing, so each node's
 * children are shown unfiltered and no user-view button is requested.
 */
using System;
using System.Security;
using System.Windows.Forms;

using System.Collections.Generic;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Input;
using PelvoLin.ProcessModeler.Core.Output;
using PelvoLin.ProcessModeler.BPMNSpecification;
using PelvoLin.ProcessModeler.Common.Util;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Util;
using PelvoLin.ProcessModeler.Database.Queries;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using RiskControlCode = PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
    public class RiskControlSection : RiskControlAttributeNodeList, IAttributeSection
    {
        private RiskControlData riskControlData;

        public RiskControlSection(RiskControlData riskControlData, bool readOnly): base(readOnly)
        {
            this.riskControlData = riskControlData;
            RiskControlData.Type type = riskControlData.RiskControlType;
            RiskControlCode riskControlCode = new RiskControlCode(type);
            // Values are added in the record's order. Two values with the same attribute name end
            // on the same node, and the later one wins.
            foreach (RiskControlValueData riskControlValueData in riskControlData.Values)
            {
                this.Add(riskControlValueData, riskControlValueData.RiskControlAttributeData.Name, this);
            }

        }

        #region AttributeNode

        public override string ANName
        {
            get { return riskControlData.Id; }
        }

        public override string ANDisplayName
        {
            get { return riskControlData.Id; }
        }

        public override object ANValue
        {
            get { return null; }
            // Any assigned value is ignored.
            set {; }
        }

        public override Type ANType
        {
            get { return null; }
        }

        public override bool ANReadOnly
        {
            get { return true; }
        }

        #endregion

        #region IAttributeSection


        public bool IsUserView
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public bool IsInUserView(AttributeNode attributeNode)
        {
            return false;
        }

      


        public void SetUserView(AttributeNode attributeNode, bool userView)
        {

        }

        /// <summary>
        /// Returns the given node's children unfiltered and always sets needUserViewButton to
        /// false.
        /// </summary>
        public List<AttributeNode> GetVisibleChildAttributes(AttributeNode attributeNode, out bool needUserViewButton)
        {
            needUserViewButton = false;
            return attributeNode.ANNodes;
        }

        #endregion

        
    }
}
