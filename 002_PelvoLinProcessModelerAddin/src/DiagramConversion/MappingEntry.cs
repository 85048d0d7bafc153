/*
 * Holds the shape type id, the description and a table of custom properties shared by every
 * mapping entry, while subclasses supply a master base id and their own XML element. StoreToXml
 * writes these shared fields onto an element the subclass has created, and LoadFromXml reads them
 * back from such an element. Equals and GetHashCode serialize both entries through ToXml and
 * compare the resulting strings, so two entries are equal when their XML output is identical,
 * whatever their object identity.
 */
using System;
using System.Xml;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Logger;
using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
    public abstract class MappingEntry
    {
        /// <summary>
        /// This is the default type id for new entries, and MappingRootEntry counts a root with
        /// this id and no rules as empty.
        /// </summary>
        public const int SHAPE_TYPE_LEAVEASITIS = -1;
        public const int SHAPE_TYPE_REMOVE = 0;
        /// <summary>
        /// Keys and values are written with ToString on save and always come back as strings on
        /// load.
        /// </summary>
        private Hashtable customProperties = new Hashtable();
        private int shapeTypeId = SHAPE_TYPE_LEAVEASITIS;
        private string desc = string.Empty;

        public MappingEntry(){}

        public MappingEntry(string description, int shapeTypeId)
        {
            this.desc = description;
            this.shapeTypeId = shapeTypeId;
        }

        public Hashtable CustomProperties
        {
            get{ return(customProperties);}
            set{ customProperties = value;}
        }
        public int ShapeTypeId
        {
            get{ return(shapeTypeId);}
            set{ shapeTypeId = value;}
        }
        public string Description
        {
            get{ return(desc);}
            set{ desc = value;}
        }
        public abstract string MasterBaseId
        {
            get;
        }

        public void AddCustomProperty(string prop, string value)
        {
            // The indexer assignment overwrites an existing key, so adding a duplicate name
            // replaces its value instead of throwing.
            customProperties[prop] = value;
        }
        public void RemoveCustomProperty(string prop)
        {
            customProperties.Remove(prop);
        }
        public void ClearCustomProperties()
        {
            customProperties.Clear();
        }

        public abstract XmlNode ToXml(XmlDocument xmlDocument);
        public abstract void FromXml(XmlNode xmlNode);


        /// <summary>
        /// Because the comparison is on serialized XML, ArrayList lookups such as IndexOf and
        /// Remove in MappingRootEntry find the first entry with identical XML, not necessarily the
        /// same instance.
        /// </summary>
        public override bool Equals(object obj)
        {
		    if (!(obj is MappingEntry))
			    return false;
            MappingEntry o = (MappingEntry)obj;
            return (XmlString.Equals(o.XmlString));
        }
        public override int GetHashCode()
        {
            return (XmlString.GetHashCode());
        }
        /// <summary>
        /// A fresh document is built on every access, so each Equals or GetHashCode call serializes
        /// the whole entry, including any child elements the subclass writes.
        /// </summary>
        private string XmlString
        {
            get
            {
                XmlDocument doc = new XmlDocument();
                doc.AppendChild(ToXml(doc));
                return(doc.OuterXml);
            }
        }
        protected XmlNode StoreToXml(XmlDocument xmlDocument, XmlElement xmlElement)
        {
            try
            {
                // A null or empty description leaves out the desc attribute, so loading such XML
                // keeps the description the target already had.
                if (desc != null && !desc.Equals(string.Empty))
                {
                    xmlElement.SetAttribute("desc", desc);
                }
                xmlElement.SetAttribute("shapetypeid", shapeTypeId.ToString());
                foreach (DictionaryEntry customProp in customProperties)
                {
                    XmlElement customPropertyElement = (XmlElement)xmlElement.AppendChild(xmlDocument.CreateElement("customproperty"));
                    customPropertyElement.SetAttribute("name", customProp.Key.ToString());
                    customPropertyElement.SetAttribute("value", customProp.Value.ToString());
                }
            }
            catch (Exception exc)
            {
                // Exceptions are logged and swallowed, and the element is returned with whatever
                // was written before the failure.
                PMLogger.Instance.DebugLog(exc);
            }
            return(xmlElement);
        }
        protected void LoadFromXml(XmlNode xmlNode)
        {
            try
            {
                if (xmlNode.Attributes["shapetypeid"] != null)
                {
                    // A value outside the Int16 range throws and jumps to the outer catch, so desc
                    // and the custom properties are then not read.
                    shapeTypeId = Convert.ToInt16(xmlNode.Attributes["shapetypeid"].Value);
                }
                if (xmlNode.Attributes["desc"] != null)
                {
                    desc = xmlNode.Attributes["desc"].Value;
                }
                // The table is cleared first so loaded properties replace the current ones instead
                // of merging with them.
                ClearCustomProperties();
                foreach (XmlNode customPropertyNode in xmlNode.ChildNodes)
                {
                    if (customPropertyNode.Name == "customproperty")
                    {
                        // A customproperty element without a name or value attribute throws here
                        // and is skipped, and the remaining properties still load.
                        try
                        {
                            string customPropertyName = customPropertyNode.Attributes["name"].Value;
                            string customPropertyValue = customPropertyNode.Attributes["value"].Value;
                            AddCustomProperty(customPropertyName, customPropertyValue);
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
    }
}
