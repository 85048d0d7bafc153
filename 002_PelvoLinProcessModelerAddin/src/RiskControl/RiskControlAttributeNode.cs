/*
 * A named node in the attribute tree built for a risk or control record, exposing one stored value
 * to the attribute explorer through the AttributeNode members. A node may hold a
 * RiskControlValueData (a leaf), or it may only group children added through the base list. A node
 * without a value reads as null, is read-only and reports string as its type. The value's
 * attribute format decides the type shown and, for list formats, the values offered.
 */
using System;
using System.Security;
using System.Windows.Forms;

using System.Collections;
using System.Collections.Generic;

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

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
    public class RiskControlAttributeNode : RiskControlAttributeNodeList
    {
        /// <summary>
        /// Null for nodes that only group children. It is set by the base class Add when a dotted
        /// name ends at this node.
        /// </summary>
        private RiskControlValueData riskControlValueData = null;
        private string name;

        public RiskControlAttributeNode(string name, bool readOnly) : base(readOnly)
        {
            this.name = name;
        }

        public RiskControlValueData RiskControlValueData
        {
            get { return riskControlValueData; }
            set { this.riskControlValueData = value; }
        }

        public string Name
        {
            get { return this.name; }
        }

        #region AttributeNode

        public override string ANName
        {
            get { return name; }
     
        }

        public override string ANDisplayName
        {
            get { return name; }
        }

        /// <summary>
        /// Reads and writes go through ConvertedVal; a set on a node without value data is ignored.
        /// </summary>
        public override object ANValue
        {
            get 
            {
                return riskControlValueData == null ? null : riskControlValueData.ConvertedVal;
            }
            set
            {
                if (riskControlValueData != null)
                    riskControlValueData.ConvertedVal = value;
            }
        }

        /// <summary>
        /// Maps the attribute format to the editor type. Number becomes double and hyperlink
        /// becomes Hyperlink; string, list, any other format and a missing value all give string.
        /// </summary>
        public override Type ANType
        {
            get
            {
                RiskControlAttributeFormat attributeFormat = riskControlValueData == null ? null : riskControlValueData.RiskControlAttributeData.RiskControlAttributeFormat;
                if (attributeFormat is AttributeFormatString)
                    return typeof(string);
                else if (attributeFormat is AttributeFormatBoolean)
                    return typeof(bool);
                else if (attributeFormat is AttributeFormatNumber)
                    return typeof(double);
                else if (attributeFormat is AttributeFormatHyperlink)
                    return typeof(Hyperlink);
                else if (attributeFormat is AttributeFormatList)
                    return typeof(string);

                return typeof(string);
            }
        }

        /// <summary>
        /// True when the node was created read-only or has no value to edit, such as a node that
        /// only groups children.
        /// </summary>
        public override bool ANReadOnly
        {
            get { return this.ReadOnly || riskControlValueData == null; }
        }

        /// <summary>
        /// Only list formats return a list: a new ArrayList filled from AllowedValues, so changes
        /// to it do not touch the format. Every other case returns null.
        /// </summary>
        public override IList ANAllowedValues
        {
            get
            {
                RiskControlAttributeFormat attributeFormat = riskControlValueData == null ? null : riskControlValueData.RiskControlAttributeData.RiskControlAttributeFormat;
                if (attributeFormat is AttributeFormatList)
                {
                    ArrayList allowedValues = new ArrayList();
                    foreach (string allowedValue in ((AttributeFormatList)attributeFormat).AllowedValues)
                    {
                        allowedValues.Add(allowedValue);
                    }

                    return allowedValues;
                }

                return null;
            }
        }

        /// <summary>
        /// Sets the flag inherited from RiskControlAttributeNodeList, which ANReadOnly reads.
        /// </summary>
        public void SetReadOnly(bool readOnly)
        {
            this.readOnly = readOnly;
        }

        #endregion

    }
}
