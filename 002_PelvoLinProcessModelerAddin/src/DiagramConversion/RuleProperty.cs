using System;
using System.Collections;
using System.Xml;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion {

    /// <summary>
    /// The rule property.
    /// </summary>
    public class RuleProperty {
        #region Attributes

        /// <summary>
        /// Null when the id is not known to the registry; every member then falls back to raw
        /// values, and IsMatch never matches.
        /// </summary>
        private RulePropertyDef rulePropertyDef;
        private ArrayList values = new ArrayList();

        #endregion

        #region Constructors

        /// <summary>
        /// Used only by CreateFromXml, which sets the definition from the "name" attribute in
        /// FromXml.
        /// </summary>
        private RuleProperty() {}
        public RuleProperty(string id) {
            rulePropertyDef = RulePropertyDefRegistry.Instance.GetRulePropertyDef(id);
        }

        #endregion

        #region public members

        #region properties

        public string Id {
            get {
                if (rulePropertyDef == null) {
                    return null;
                }
                return rulePropertyDef.Id;
            }
        }        
        public string Name {
            get {
                if (rulePropertyDef == null) {
                    return null;
                }
                return rulePropertyDef.Name; 
            }
        }

        /// <summary>
        /// Human readable presentation of property and its values.
        /// </summary>
        public string DisplayText {
            get {
                // With no values this yields "Name {  }", and a null Name gives " {  }".
                string retVal = Name + " { ";

                bool first = true;
                foreach (object value in values) {
                    if (first) {
                        first = false;
                    } else {
                        retVal += ", ";
                    }

                    if (rulePropertyDef == null) {
                        retVal += value.ToString();
                    } else {
                        retVal += rulePropertyDef.DisplayText(value);
                    }
                }
                
                retVal += " }";

                return retVal;
            }
        }

        /// <summary>
        /// Returns the live list rather than a copy, so callers see later changes.
        /// </summary>
        public ICollection Values {
            get {
                return values;
            }
        }

        #endregion

        /// <summary>
        /// Gets the first value in values list.
        /// </summary>
        public object GetValue() {
            if (values.Count > 0) {
                return values[0];
            }
            return null;
        }
        /// <summary>
        /// Add a value.
        /// </summary>
        /// <param name="value">Value.</param>
        public void AddValue(object value) {
            // Duplicates are dropped by Equals. A Range equals only a double inside it, never
            // another Range, so equal ranges can both be added.
            if (!HasValue(value)) {
                values.Add(value);
            }
        }
        /// <summary>
        /// Is value in values list?
        /// </summary>
        /// <param name="value">Value.</param>
        /// <returns></returns>
        public bool HasValue(object value) {
            // ArrayList.Contains calls Equals on the argument against each stored item, so a Range
            // argument never matches a stored Range.
            return values.Contains(value);
        }
        /// <summary>
        /// Remove value.
        /// </summary>
        /// <param name="value">Value.</param>
        public void RemoveValue(object value) {
            if (HasValue(value)) {
                values.Remove(value);
            }
        }
        /// <summary>
        /// Remove all values.
        /// </summary>
        public void RemoveValues() {
            values.Clear();
        }


        /// <summary>
        /// Is shape having the same property key and value
        /// as this rule property?
        /// </summary>
        /// <param name="shape">Visio shape.</param>
        /// <returns></returns>
        public bool IsMatch(Shape shape) {
            // Without a definition there is no cell to read, so no shape can match.
            if (rulePropertyDef == null) {
                return false;
            }

            // The stored value's Equals is called with the shape's value, not the other way round.
            // For a Range this is a containment test, e.g. "1;3" matches a shape value of 2.5.
            object value = rulePropertyDef.GetValue(shape);
            foreach (object prop in values) {
                // A null value in the list would throw here.
                if (prop.Equals(value)) {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Create property node and append it into parent node.
        /// </summary>
        /// <param name="xmlDocument">Xml document.</param>
        /// <param name="xmlParentElement">Xml parent element.</param>
        /// <returns>Property node.</returns>
        public XmlNode ToXml(XmlDocument xmlDocument, XmlElement xmlParentElement) {
            
            // A null parent element is not checked; the resulting exception is caught and logged,
            // and the detached node is still returned.
            if (xmlDocument == null) {
                return null;
            }

            XmlElement xmlNode = null;

            try {
                // Create property node.
                xmlNode = xmlDocument.CreateElement("ruleproperty");
                // Set name attribute.
                xmlNode.SetAttribute("name", Id);

                // Create child nodes for values.
                foreach(object value in values) {
                    XmlElement valueNode = xmlDocument.CreateElement("value");

                    if (rulePropertyDef == null) {
                        valueNode.InnerText = value.ToString();
                    } else {
                        // ValueFromXmlText must be able to read back whatever this writes, or the
                        // value is lost on the next load.
                        valueNode.InnerText = rulePropertyDef.ValueToXmlText(value);
                    }

                    xmlNode.AppendChild(valueNode);
                }

                // Append property node into parent node.
                xmlParentElement.AppendChild(xmlNode);

            } catch (Exception e) {
                PMLogger.Instance.DebugLog(e);
            }

            return xmlNode;
        }


        /// <summary>
        /// Initialize this property from Xml node.
        /// </summary>
        /// <param name="xmlNode">Xml node.</param>
        public void FromXml(XmlNode xmlNode) {

            try {
                // Get property definition and create value objects
                // compatible with it.
                if (xmlNode.Attributes["name"] != null) {
                    // Without a "name" attribute the definition set in the constructor is kept.
                    rulePropertyDef = RulePropertyDefRegistry.Instance.GetRulePropertyDef(xmlNode.Attributes["name"].Value);
                }

                // Clear values.
                values.Clear();

                // Add values.
                foreach (XmlNode childNode in xmlNode.ChildNodes) {
                    if (!childNode.Name.Equals("value")) {
                        continue;
                    }

                    try {
                        if (rulePropertyDef == null) {
                            // With no definition the raw text is kept as a string, so it never
                            // equals a typed shape value.
                            values.Add(childNode.InnerText);
                        } else {
                            // A value that fails to parse is logged and skipped, while the other
                            // values are still loaded.
                            values.Add(rulePropertyDef.ValueFromXmlText(childNode.InnerText));
                        }
                    } catch (Exception e) {
                        PMLogger.Instance.DebugLog(e);
                    }
                }

            } catch (Exception e) {
                PMLogger.Instance.DebugLog(e);
            }
        }

        #endregion


        #region Static Methods

        public static RuleProperty CreateFromXml(XmlNode xmlNode) {
            RuleProperty ruleProperty = new RuleProperty();
            ruleProperty.FromXml(xmlNode);
            return ruleProperty;
        }

        #endregion

    }

}
