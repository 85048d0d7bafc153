/*
 * Ties a mapping to one Visio master by storing its BaseID, using the master name as the
 * description, and keeps an ordered list of MappingRuleEntry objects. Rules are added or inserted
 * through methods that set each rule's back-reference to this root. GetMapping walks the rules in
 * list order and returns the first one that matches a shape, falling back to the root itself, so
 * moving a rule up or down changes which rule wins. ToXml writes a mappingentry element holding
 * the baseid, the shared fields and one child per rule. FromXml and CreateFromXml read this
 * element back, and Clone copies an entry by round-tripping it through XML.
 */
using System;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Common.Logger;

using Microsoft.Office.Interop.Visio;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
    public class MappingRootEntry : MappingEntry
    {
        private string masterBaseId = string.Empty;
        private ArrayList mappingRules = new ArrayList();

        /// <summary>
        /// Only CreateFromXml uses this constructor, and masterBaseId stays empty unless the XML
        /// has a baseid attribute.
        /// </summary>
        private MappingRootEntry(){}

        public MappingRootEntry(Microsoft.Office.Interop.Visio.Master master, int shapeTypeId)
            : base(master.Name, shapeTypeId)
        {
            masterBaseId = master.BaseID;
        }

        public static MappingRootEntry CreateEmptyRootEntry(Microsoft.Office.Interop.Visio.Master master)
        {
            // A new root with the leave-as-is type and no rules reports IsEmptyRootEntry as true
            // until a type id or a rule is set.
            return(new MappingRootEntry(master, SHAPE_TYPE_LEAVEASITIS));
        }

        public bool IsEmptyRootEntry
        {
            // A root counts as non-empty if it has a type id other than leave-as-is, or if it has
            // at least one rule.
            get{ return(ShapeTypeId == SHAPE_TYPE_LEAVEASITIS && mappingRules.Count == 0);}
        }
        public override string MasterBaseId
        {
            get{ return(masterBaseId);}
        }
        public ICollection MappingRules
        {
            // This returns the live list typed as ICollection, which has no add or remove members.
            get{ return(mappingRules);}
        }

        public void AddMappingRule(MappingRuleEntry mappingRuleEntry)
        {
            mappingRuleEntry.MappingRootEntry = this;
            mappingRules.Add(mappingRuleEntry);
        }
        private void InsertMappingRule(int index, MappingRuleEntry mappingRuleEntry)
        {
            mappingRuleEntry.MappingRootEntry = this;
            mappingRules.Insert(index, mappingRuleEntry);
        }
        public void ReplaceMappingRule(MappingRuleEntry oldMappingRuleEntry, MappingRuleEntry newMappingRuleEntry)
        {
            // IndexOf matches by serialized XML; if no rule matches, it returns -1 and RemoveAt
            // throws ArgumentOutOfRangeException before anything is inserted.
            int index = mappingRules.IndexOf(oldMappingRuleEntry);
            mappingRules.RemoveAt(index);
            InsertMappingRule(index, newMappingRuleEntry);
        }
        public string GetDefaultRuleEntryDescription()
        {
            // For the description "Task" with rules "Task 1" and "Task 2", this returns "Task 3";
            // with only "Task 2" present, it returns "Task 1".
            int index = 1;
            while (this.HasMappingRuleEntry(Description + " " + index))
                index++;
            return(Description + " " + index);
        }
        private bool HasMappingRuleEntry(string description)
        {
            foreach (MappingRuleEntry mappingRuleEntry in mappingRules)
            {
                if (mappingRuleEntry.Description == description)
                    return(true);
            }
            return(false);
        }
        public void RemoveMappingRule(MappingRuleEntry mappingRuleEntry)
        {
            // The first rule with identical serialized XML is removed; if none matches, the list
            // is left unchanged.
            mappingRules.Remove(mappingRuleEntry);
        }
        public void RemoveAllMappingRules()
        {
            mappingRules.Clear();
        }

        public bool CanMoveMappingRuleUp(MappingRuleEntry mappingRuleEntry)
        {
            return(CanMoveMappingRuleUp(mappingRules.IndexOf(mappingRuleEntry)));
        }
        private bool CanMoveMappingRuleUp(int index)
        {
            // With three rules, index 0 gives false, index 2 gives true, and -1 (a rule not found)
            // gives false.
            return(index-1 >= 0 && index < mappingRules.Count);
        }
        public void MoveMappingRuleUp(MappingRuleEntry mappingRuleEntry)
        {
            int index = mappingRules.IndexOf(mappingRuleEntry);
            if (CanMoveMappingRuleUp(index))
            {
                object o = mappingRules[index];
                mappingRules.RemoveAt(index);
                mappingRules.Insert(index - 1, o);
            }
        }
        public bool CanMoveMappingRuleDown(MappingRuleEntry mappingRuleEntry)
        {
            return(CanMoveMappingRuleDown(mappingRules.IndexOf(mappingRuleEntry)));
        }
        private bool CanMoveMappingRuleDown(int index)
        {
            // With three rules, index 1 gives true, index 2 gives false, and -1 gives false.
            return(index >= 0 && index+1 < mappingRules.Count);
        }
        public void MoveMappingRuleDown(MappingRuleEntry mappingRuleEntry)
        {
            int index = mappingRules.IndexOf(mappingRuleEntry);
            if (CanMoveMappingRuleDown(index))
            {
                object o = mappingRules[index];
                mappingRules.RemoveAt(index);
                mappingRules.Insert(index + 1, o);
            }
        }

        public MappingEntry GetMapping(Microsoft.Office.Interop.Visio.Shape shape)
        {
            // Order matters: the earliest matching rule in the list is returned even if later
            // rules also match.
            foreach (MappingRuleEntry mappingRuleEntry in mappingRules)
            {
                if (mappingRuleEntry.IsMatch(shape))
                    return(mappingRuleEntry);
            }
            // When no rule matches, the root itself is returned, so its shape type id and custom
            // properties apply.
            return(this);
        }

        public MappingRootEntry Clone()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // The copy is built by parsing this XML, so its rules are new objects made by
            // MappingRuleEntry.CreateFromXml and not shared with the original.
            xmlDoc.AppendChild(this.ToXml(xmlDoc));
            
            return MappingRootEntry.CreateFromXml(xmlDoc.DocumentElement);
        }


        public override XmlNode ToXml(XmlDocument xmlDocument)
        {
            XmlElement xmlElementRoot = null;

            // A null document yields null without logging.
            if (xmlDocument == null)
                return(xmlElementRoot);

            try
            {
                xmlElementRoot = xmlDocument.CreateElement("mappingentry");

                xmlElementRoot.SetAttribute("baseid", masterBaseId);
                StoreToXml(xmlDocument, xmlElementRoot);
                foreach (MappingRuleEntry mappingRuleEntry in mappingRules)
                {
                    xmlElementRoot.AppendChild(mappingRuleEntry.ToXml(xmlDocument));
                }
            }
            catch (Exception exc)
            {
                // The error is logged, and the partly built element is still returned.
                PMLogger.Instance.DebugLog(exc);
            }
            return(xmlElementRoot);

        }
        public static XmlNode ToXml(XmlDocument xmlDocument, MappingRootEntry entry)
        {
            return entry.ToXml(xmlDocument);
        }
        public override void FromXml(XmlNode xmlNode)
        {
            try
            {
                // Without a baseid attribute, the current value is kept, which is empty for an
                // entry made by CreateFromXml.
                if (xmlNode.Attributes["baseid"] != null)
                {
                    masterBaseId = xmlNode.Attributes["baseid"].Value;
                }
                // LoadFromXml picks up only the customproperty children and the loop below only
                // the rule children, so each kind of child is read once.
                LoadFromXml(xmlNode);
                // Rules are appended without clearing the list first, so calling FromXml on a root
                // that already has rules adds to them.
                foreach (XmlNode mappingRuleEntryNode in xmlNode.ChildNodes)
                {
                    if (mappingRuleEntryNode.Name == "rule")
                    {
                        try
                        {
                            AddMappingRule(MappingRuleEntry.CreateFromXml(mappingRuleEntryNode));
                        }
                        catch {}
                    }
                }
            }
            catch {}
        }
        public static MappingRootEntry CreateFromXml(XmlNode xmlNode)
        {
            MappingRootEntry mappingRootEntry = new MappingRootEntry();
            mappingRootEntry.FromXml(xmlNode);
            return(mappingRootEntry);
        }


    }
}
