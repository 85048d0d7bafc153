/*
 * Keeps one shared record of which attributes of each model element type are shown to the user,
 * and of the severity the user picked for each syntax violation code. Attribute visibility lives
 * in three hashtables keyed "ElementType.AttributeName" with bool values. BPMN and user-defined
 * attributes count as shown unless stored as false, while system-defined attributes count as
 * hidden unless stored as true. LoadUserViewFromTemplate fills the tables from an XML template and
 * upgrades version-1.0 templates. GetUserViewAsXmlNode writes out hidden BPMN and shown system
 * attributes, and SaveUserViewToTheTemplate rewrites only the validations section of the user
 * template file. Interactive setters and the version-1.0 upgrade raise a change flag, which
 * ResetUserViewHasChanged clears.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Xml;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Validation.Violations;

namespace PelvoLin.ProcessModeler.Addin.Preference
{
	/// <summary>
	/// Lazily created singleton; the whole program reads and changes the same tables through
	/// Instance, or through a replacement passed to SetUserView.
	/// </summary>
	public class UserView
	{
		#region singleton variables
		/// <summary>
		/// Lock object guarding the null check and creation in Instance, so concurrent first
		/// accesses create just one object.
		/// </summary>
		private static readonly object padlock = new object();

        private static UserView instance = null;
		#endregion

        /// <summary>
        /// Template files write system attributes as "System.Name"; the loader strips this prefix
        /// and GetElementTypeAsXmlNode adds it back, so the tables themselves hold unprefixed keys.
        /// </summary>
        private const string SYSTEM_PREFIX = "System.";             // this is used to distinguish between BPMN attributes and System attributes
        /// <summary>
        /// Key is the owning object's name, a dot and the attribute name (see GetKey), mapped to a
        /// boxed bool; a missing key means the attribute is shown.
        /// </summary>
        private Hashtable bpmnAttributes;
        /// <summary>
        /// Keys come from FullQualifiedNameWithElementPrefix, or from elementType + "." +
        /// FullQualifiedName in the template overload; a missing key means shown.
        /// </summary>
        private Hashtable userDefinedAttributes;
        /// <summary>
        /// Same key forms as the user-defined table, but a missing key means hidden.
        /// </summary>
        private Hashtable systemDefinedAttributes;
        /// <summary>
        /// Maps TViolationCode keys to SyntaxViolation.TSeverity values; left null until
        /// UserViolations first creates it.
        /// </summary>
        private Hashtable userViolations;
        /// <summary>
        /// Set by the interactive setters and by the version-1.0 template upgrade; the
        /// template-reading overloads and violation changes leave it alone.
        /// </summary>
        private bool oneOfTheAttributesHasChanged = false;

		#region constructor
		/// <summary>
		/// The Constructor must not be called because of the singleton pattern.
		/// Instead the accessing of the member variable 'Instance' must be used.
		/// </summary>
		private UserView()
		{
            bpmnAttributes = new Hashtable();
            userDefinedAttributes = new Hashtable();
            systemDefinedAttributes = new Hashtable();
		}
		#endregion

        #region Instance
        /// <summary>
        /// Takes the lock on every access, not just the first, and creates an empty view when none
        /// exists yet.
        /// </summary>
        public static UserView Instance
        {
            get
            {
                lock (padlock)
                {
                    if (instance == null)
                    {
                        instance = new UserView();
                    }
                    return instance;
                }
            }
        }
        #endregion

        /// <summary>
        /// Passing null is allowed: the next Instance access then creates a fresh, empty view.
        /// </summary>
        public void SetUserView(UserView newUserView)
        {
            // This replaces the shared instance with the given one. Callers holding the old
            // reference keep their old state.
            instance = newUserView;
        }

        #region Hashtables und hasChanged
        /// <summary>
        /// Indicates if some props in the config has changed since the user started the last VBA task.
        /// </summary>
        public bool UserViewHasChanged
        {
            get { return oneOfTheAttributesHasChanged; }
        }

        /// <summary>
        /// Creates the table on first use, so callers never see null.
        /// </summary>
        public Hashtable UserViolations
        {
            get 
            {
                if (userViolations == null)
                {
                    userViolations = new Hashtable();
                }
                return userViolations;
            }
        }
        #endregion

        /// <summary>
        /// Clears only the flag; all tables keep their entries.
        /// </summary>
        public void ResetUserViewHasChanged()
        {
            oneOfTheAttributesHasChanged = false;
        }

        /// <summary>
        /// This method retruns the user violations as ICollection of SyntaxViolation
        /// according to the settings in the user view manager. This method is used by the
        /// VBA interface.
        /// </summary>
        /// <returns></returns>
        public ICollection GetUserViolation()
        {
            // Builds a new SyntaxViolation per stored entry, with null as the first argument to
            // Violations.Make. The code is recovered from the key's string form and the severity
            // from the value's string form, so a severity name GetSeverity does not know ends up
            // as Error. Order follows Hashtable enumeration, which is unspecified.
            ArrayList retval = new ArrayList();
            SyntaxViolation tmp;
            foreach (DictionaryEntry table in this.UserViolations)
            {
                tmp = Violations.Make(null, GetViolationCode(table.Key.ToString()));
                tmp.Severity = GetSeverity(table.Value.ToString());
                retval.Add(tmp);
            }
            return retval;
        }

        /// <summary>
        /// This method converts a String to the corresponding violation code string.
        /// </summary>
        /// <param name="violationCode">the violation code as string</param>
        /// <returns>a violation code object</returns>
        private static TViolationCode GetViolationCode(string violationCode)
        {
            // Linear scan comparing each member's name case-sensitively with the text; text
            // matching no member name yields TViolationCode.Unknown, not an exception.
            foreach (TViolationCode code in Enum.GetValues(typeof(TViolationCode)))
            {
                if (code.ToString().Equals(violationCode))
                {
                    return code;
                }
            }
            return TViolationCode.Unknown;
        }

        #region Methods to handle each attribute type
        /// <summary>
        /// Sets the user view for the given bpmn attribute.
        /// </summary>
        /// <param name="attribute"></param>
        /// <param name="userView"></param>
        /// 
        public void SetUserViewForBPMNAttribute(BPMNAttribute attribute, bool userView)
        {
            // Removing and then adding amounts to an overwrite, since Hashtable.Add alone would
            // throw on an existing key.
            string key = GetKey(attribute);
            if (bpmnAttributes.ContainsKey(key))
            {
                bpmnAttributes.Remove(key);
            }
            bpmnAttributes.Add(key, userView);
            oneOfTheAttributesHasChanged = true;
        }

        /// <summary>
        /// Answers per attribute whether the user sees it, falling back to the table's default when
        /// nothing is stored.
        /// </summary>
        public bool IsBPMNAttributeInUserView(BPMNAttribute attribute)
        {
            // Without the User feature licensed, every BPMN attribute reports as shown and the
            // stored choices are ignored.
            if (!LicenseManager.GetInstance().IsExecutable(Feature.User))
            {
                return true;
            }
            else
            {
                string key = GetKey(attribute);
                // Only an explicit false hides: if "Task.LoopType" is absent the result is true,
                // and if it is stored as false the result is false.
                return (!bpmnAttributes.ContainsKey(key) || (bool)bpmnAttributes[key]);
            }
        }


        /// <summary>
        /// Interactive setter: overwrites any earlier choice and raises the change flag.
        /// </summary>
        public void SetUserViewForUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute, bool userView)
        {
            string key = userDefinedAttribute.FullQualifiedNameWithElementPrefix;
            if (userDefinedAttributes.ContainsKey(key))
            {
                userDefinedAttributes.Remove(key);
            }
            userDefinedAttributes.Add(key, userView);
            oneOfTheAttributesHasChanged = true;
        }

        // Used to read templates
        public void SetUserViewForUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute, string elementType, bool userView)
        {
            // Lookups in IsUserDefinedAttributeInUserView key by
            // FullQualifiedNameWithElementPrefix instead, so an entry set here only takes effect
            // when both strings come out equal. Unlike the interactive overload, this one leaves
            // the change flag untouched.
            string key = elementType + "." + userDefinedAttribute.FullQualifiedName;
            if (userDefinedAttributes.ContainsKey(key))
            {
                userDefinedAttributes.Remove(key);
            }
            userDefinedAttributes.Add(key, userView);
        }

        public bool IsUserDefinedAttributeInUserView(UserDefinedAttribute userDefinedAttribute)
        {
            string key = userDefinedAttribute.FullQualifiedNameWithElementPrefix;
            // Same default as BPMN attributes: absent means shown, and only a stored false hides.
            return (!userDefinedAttributes.ContainsKey(key) || (bool)userDefinedAttributes[key]);
        }

        // System Attributes
        public void SetUserViewForSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute, bool userView)
        {
            // Interactive setter: overwrites any earlier choice and raises the change flag.
            string key = systemDefinedAttribute.FullQualifiedNameWithElementPrefix;
            if (systemDefinedAttributes.ContainsKey(key))
            {
                systemDefinedAttributes.Remove(key);
            }
            systemDefinedAttributes.Add(key, userView);
            oneOfTheAttributesHasChanged = true;
        }

        // Used to read templates
        public void SetUserViewForSystemDefinedAttribute(SystemDefinedAttribute systemDefinedAttribute, string elementType, bool userView)
        {
            // Template form of the key, element type plus unprefixed name; the change flag is left
            // untouched.
            string key = elementType + "." + systemDefinedAttribute.FullQualifiedName;
            if (systemDefinedAttributes.ContainsKey(key))
            {
                systemDefinedAttributes.Remove(key);
            }
            systemDefinedAttributes.Add(key, userView);
        }

        public bool IsSystemDefinedAttributeInUserView(SystemDefinedAttribute systemDefinedAttribute)
        {
            string key = systemDefinedAttribute.FullQualifiedNameWithElementPrefix;
            // Opposite default to the other two tables: absent means hidden, so a system attribute
            // shows only after it is stored as true.
            return (systemDefinedAttributes.ContainsKey(key) && (bool)systemDefinedAttributes[key]);
        }
        #endregion

        #region Syntactical inconsistency violations
        /// <summary>
        /// Enables or disables the checking of a user defined syntactical inconsistency violation.
        /// </summary>
        /// <param name="violationCode">The violation which should be added or changed.</param>
        /// <param name="severity">The severity if the violation occurs.</param>
        public void AddUserViolation(TViolationCode violationCode, SyntaxViolation.TSeverity severity)
        {
            // Overwrites the severity for a code already present or adds a new entry; the change
            // flag is not touched here.
            if (UserViolations.Contains(violationCode))
            {
                UserViolations[violationCode] = severity;
            }
            else
            {
                UserViolations.Add(violationCode, severity);
            }
        }

        /// <summary>
        /// Remove a user defined syntactical inconsistency violation.
        /// </summary>
        /// <param name="violationCode">The violation which should be removed.</param>
        public void RemoveUserViolation(TViolationCode violationCode)
        {
            // Hashtable.Remove ignores a missing key, so removing an unknown code does nothing.
            this.UserViolations.Remove(violationCode);
        }
        #endregion

        #region Read/Write-Methods
        /// <summary>
        /// This method loads the template file from the given path.
        /// </summary>
        /// <param name="filename">The absolute file name of the xml template 
        /// file.</param>
        /// <exception cref="ReadingTemplateException">If an error occurs during load the file.</exception>
        public void LoadUserViewFromTemplate(string filename)
        {
            try
            {
                // Only the BPMN table is reset. System attributes and user violations keep their
                // current entries, and loaded system entries are added only when their key is
                // absent.
                this.bpmnAttributes = new Hashtable();

                XmlDocument xmlDocument = new XmlDocument();
                // With no resolver set, external entities and DTDs referenced by the file are not
                // fetched.
                XmlTextReader xmlTextReader = new XmlTextReader(filename);
                xmlTextReader.XmlResolver = null;
                xmlDocument.Load(xmlTextReader);
                xmlTextReader.Close();

                // is it a template file?
                if (!(xmlDocument.DocumentElement.Name == "template" &&
                    xmlDocument.DocumentElement.HasAttribute("version")))
                    return;

                // The BPMN table was already cleared by this point, so a file that is not a
                // template leaves every BPMN attribute shown and the other tables unchanged.
                String bpmn_version = xmlDocument.DocumentElement.GetAttribute("bpmn-version");
                // A missing or empty bpmn-version counts as 1.0. For example, "2.0" gives false
                // and skips the upgrade below.
                bool ver_1 = String.IsNullOrEmpty(bpmn_version) ? true : bpmn_version == "1.0";

                // GetElementsByTagName matches at any depth, so the parent check below keeps only
                // element-type nodes placed directly under a userview element.
                foreach (XmlNode node in xmlDocument.DocumentElement.GetElementsByTagName("element-type"))
                {
                    if (node.ParentNode.Name.Equals("userview"))
                    {
                        // A missing name or userview attribute causes a NullReferenceException,
                        // which the outer catch handles, leaving the tables partly loaded.
                        String elementTypeName = node.Attributes["name"].Value;
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            if (childNode.Name.Equals("attribute"))
                            {
                                string attributeName = childNode.Attributes["name"].Value;
                                // Convert.ToBoolean accepts "true" or "false" in any letter case;
                                // any other text throws a FormatException, which is handled by the
                                // outer catch.
                                bool userview = Convert.ToBoolean(childNode.Attributes["userview"].Value);

                                // For example, "System.Name" under element type "Task" is stored
                                // as "Task.Name" in the system table and skips the BPMN table.
                                if (attributeName.StartsWith(SYSTEM_PREFIX))
                                {
                                    attributeName = attributeName.Substring(SYSTEM_PREFIX.Length);

                                    if (!this.systemDefinedAttributes.ContainsKey(elementTypeName + "." + attributeName))
                                    {
                                        this.systemDefinedAttributes.Add(elementTypeName + "." + attributeName, userview);
                                    }

                                    continue;
                                }

                                // When a key appears twice, the first occurrence wins, because
                                // later duplicates are skipped rather than overwritten.
                                if (!this.bpmnAttributes.ContainsKey(elementTypeName + "." + attributeName))
                                {
                                    this.bpmnAttributes.Add(elementTypeName + "." + attributeName, userview);
                                }
                            }
                        }
                    }
                }

                if (ver_1)
                { // Earlier versions of pm don't have the following elements in the template file and they have to be removed from
                  // the bpmn attributes
                    this.bpmnAttributes.Remove("Diagram.ExpressionLanguage");

                    // StartEvent:
                    this.bpmnAttributes.Remove("StartEvent.Message");
                    this.bpmnAttributes.Remove("StartEvent.Implementation");
                    this.bpmnAttributes.Remove("StartEvent.TimeDate");
                    this.bpmnAttributes.Remove("StartEvent.TimeCycle");
                    this.bpmnAttributes.Remove("StartEvent.RuleName");
                    this.bpmnAttributes.Remove("StartEvent.LinkId");
                    this.bpmnAttributes.Remove("StartEvent.ProcessRef");
                    this.bpmnAttributes.Remove("StartEvent.Triggers");
                    this.bpmnAttributes.Remove("StartEvent.WebService");

                    // IntermediateEvent:
                    this.bpmnAttributes.Remove("IntermediateEvent.Message");
                    this.bpmnAttributes.Remove("IntermediateEvent.Implementation");
                    this.bpmnAttributes.Remove("IntermediateEvent.TimeDate");
                    this.bpmnAttributes.Remove("IntermediateEvent.TimeCycle");
                    this.bpmnAttributes.Remove("IntermediateEvent.ErrorCode");
                    this.bpmnAttributes.Remove("IntermediateEvent.Activity");
                    this.bpmnAttributes.Remove("IntermediateEvent.RuleName");
                    this.bpmnAttributes.Remove("IntermediateEvent.LinkId");
                    this.bpmnAttributes.Remove("IntermediateEvent.ProcessRef");
                    this.bpmnAttributes.Remove("IntermediateEvent.Triggers");
                    this.bpmnAttributes.Remove("IntermediateEvent.WebService");

                    // EndEvent:
                    this.bpmnAttributes.Remove("EndEvent.Message");
                    this.bpmnAttributes.Remove("EndEvent.Implementation");
                    this.bpmnAttributes.Remove("EndEvent.ErrorCode");
                    this.bpmnAttributes.Remove("EndEvent.Activity");
                    this.bpmnAttributes.Remove("EndEvent.LinkId");
                    this.bpmnAttributes.Remove("EndEvent.ProcessRef");
                    this.bpmnAttributes.Remove("EndEvent.Results");
                    this.bpmnAttributes.Remove("EndEvent.WebService");

                    // SubProcess:
                    this.bpmnAttributes.Remove("Sub-Process.LoopType");
                    this.bpmnAttributes.Remove("Sub-Process.MI_Ordering");
                    this.bpmnAttributes.Remove("Sub-Process.IsATransaction");
                    this.bpmnAttributes.Remove("Sub-Process.Transaction");
                    this.bpmnAttributes.Remove("Sub-Process.AdHoc");
                    this.bpmnAttributes.Remove("Sub-Process.InputPropertyMaps");
                    this.bpmnAttributes.Remove("Sub-Process.OutputPropertyMaps");

                    // Task:
                    this.bpmnAttributes.Remove("Task.TaskType");
                    this.bpmnAttributes.Remove("Task.LoopType");
                    this.bpmnAttributes.Remove("Task.MI_Ordering");
                    this.bpmnAttributes.Remove("Task.InMessage");
                    this.bpmnAttributes.Remove("Task.OutMessage");
                    this.bpmnAttributes.Remove("Task.Message");

                    // Gateway:
                    this.bpmnAttributes.Remove("Gateway.XORType");

                    // Pool:
                    this.bpmnAttributes.Remove("Pool.Participant");
                    this.bpmnAttributes.Remove("Pool.Process");

                    // Process:
                    this.bpmnAttributes.Remove("Process.SuppressJoinFailure");
                    this.bpmnAttributes.Remove("Process.EnableInstanceCompensation");

                    // SequenceFlow:
                    this.bpmnAttributes.Remove("SequenceFlow.Quantity");
                    this.bpmnAttributes.Remove("SequenceFlow.Source");
                    this.bpmnAttributes.Remove("SequenceFlow.Target");

                    // MessageFlow:
                    this.bpmnAttributes.Remove("MessageFlow.Source");
                    this.bpmnAttributes.Remove("MessageFlow.Target");
                    this.bpmnAttributes.Remove("MessageFlow.Message");

                    // Association:
                    this.bpmnAttributes.Remove("Association.Source");
                    this.bpmnAttributes.Remove("Association.Target");

                    // add the newer attributes as hidden
                    this.bpmnAttributes.Add("Sub-Process.TransactionRef", false);
                    this.bpmnAttributes.Add("Sub-Process.Performers", false);
                    this.bpmnAttributes.Add("Sub-Process.CompletionQuantity", false);
                    this.bpmnAttributes.Add("Sub-Process.InputMaps", false);
                    this.bpmnAttributes.Add("Sub-Process.OutputMaps", false);

                    this.bpmnAttributes.Add("Task.CompletionQuantity", false);
                    this.bpmnAttributes.Add("Task.InMessageRef", false);
                    this.bpmnAttributes.Add("Task.OutMessageRef", false);
                    this.bpmnAttributes.Add("Task.MessageRef", false);

                    this.bpmnAttributes.Add("Gateway.ExclusiveType", false);

                    this.bpmnAttributes.Add("Pool.MainPool", false);
                    this.bpmnAttributes.Add("Pool.ParticipantRef", false);
                    this.bpmnAttributes.Add("Pool.ProcessRef", false);

                    this.bpmnAttributes.Add("Process.AdHocOrdering", false);
                    this.bpmnAttributes.Add("Process.AdHocCompletionCondition", false);
                    this.bpmnAttributes.Add("Process.Performers", false);
                    this.bpmnAttributes.Add("Process.InputSets", false);
                    this.bpmnAttributes.Add("Process.OutputSets", false);

                    this.bpmnAttributes.Add("Lane.Lanes", false);

                    this.bpmnAttributes.Add("Group.GraphicalElements", false);

                    this.bpmnAttributes.Add("SequenceFlow.SourceRef", false);
                    this.bpmnAttributes.Add("SequenceFlow.TargetRef", false);
                    this.bpmnAttributes.Add("MessageFlow.SourceRef", false);
                    this.bpmnAttributes.Add("MessageFlow.TargetRef", false);
                    this.bpmnAttributes.Add("MessageFlow.MessageRef", false);
                    this.bpmnAttributes.Add("Association.SourceRef", false);
                    this.bpmnAttributes.Add("Association.TargetRef", false);

                    // The upgrade changes the loaded view, so it is reported as a change even
                    // though no setter was called.
                    oneOfTheAttributesHasChanged = true;
                }

                // Like element-type above, validation nodes are found at any depth and only those
                // directly inside a validations element are used.
                XmlNodeList xmlList = xmlDocument.DocumentElement.GetElementsByTagName("validation");
                foreach (XmlNode tmp in xmlList)
                {
                    if (tmp.ParentNode.Name.Equals("validations"))
                    {
                        try
                        {
                            // The number attribute holds the enum member name, as written by
                            // SaveUserViewToTheTemplate; an unrecognised name is stored under
                            // TViolationCode.Unknown.
                            TViolationCode code = GetViolationCode(tmp.Attributes["number"].Value);
                            string severity = tmp.InnerText;
                            AddUserViolation(code, GetSeverity(severity));
                        }
                        catch
                        {
                            // This inner catch lets one bad validation entry be logged and skipped
                            // while the remaining entries are still read.
                            PMLogger.Instance.ErrorLog("Reading the xml element for the " +
                                "custom violations failed");
                            PMLogger.Instance.ErrorLog(tmp.Attributes["number"].ToString());
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any other failure is logged and shown to the user, and the method returns
                // normally with whatever was loaded before the error.
                PMLogger.Instance.Log(e);
                ExceptionUtil.Instance.ShowException(e);
            }
        }

        /// <summary>
        /// Matches exactly and case-sensitively; anything else, including null or "warning", falls
        /// through to Error.
        /// </summary>
        public static SyntaxViolation.TSeverity GetSeverity(string level)
        {
            switch (level)
            {
                case "Error":
                    return SyntaxViolation.TSeverity.Error;
                case "Warning":
                    return SyntaxViolation.TSeverity.Warning;
                case "Info":
                    return SyntaxViolation.TSeverity.Info;

                case "None":
                    return SyntaxViolation.TSeverity.None;
            }

            return SyntaxViolation.TSeverity.Error;
        }

        /// <summary>
        /// This method saves the actual user view to the user configuration file..
        /// </summary>
        public void SaveUserViewToTheTemplate()
        {
            // Reads the user template file, replaces the validations section with the current user
            // violations and writes the file back. Attribute visibility in the file is not changed
            // here.
            string path = Preferences.Instance.GetUserTemplateFilePath();

            XmlDocument xmlDocument = new XmlDocument();
            XmlTextReader xmlTextReader = new XmlTextReader(path);
            xmlTextReader.XmlResolver = null;
            xmlDocument.Load(xmlTextReader);
            xmlTextReader.Close();

            XmlElement validations = null;
            XmlNodeList elements = xmlDocument.GetElementsByTagName("validations");
            // If there is no validations element, one is appended under the document
            // element. If there are several, none is chosen and only the unchanged file is saved
            // again.
            if (elements.Count == 0)
            {
                validations = xmlDocument.CreateElement("validations");
                xmlDocument.DocumentElement.AppendChild(validations);
            }
            else if (elements.Count == 1)
            {
                validations = (XmlElement)elements[0];
            }

            if (validations != null)
            {
                // RemoveAll drops both the child elements and any attributes of validations before
                // the current entries are written.
                validations.RemoveAll();

                foreach (DictionaryEntry table in UserViolations)
                {
                    XmlElement e = xmlDocument.CreateElement("validation");
                    XmlAttribute attribute = xmlDocument.CreateAttribute("number");
                    // The enum key and severity are written by name, which is the form the loader
                    // reads back through GetViolationCode and GetSeverity.
                    attribute.Value = table.Key.ToString();
                    e.InnerText = table.Value.ToString();
                    e.Attributes.Append(attribute);
                    validations.AppendChild(e);
                }
            }
                
            // Saves to the same path it was loaded from. Failures in loading or saving are not
            // caught here and reach the caller.
            xmlDocument.Save(path);
        }

        /// <summary>
        /// The returned element belongs to a private XmlDocument, so a caller must import it before
        /// inserting it into another document. Element types are emitted in this fixed order.
        /// </summary>
        public XmlNode GetUserViewAsXmlNode()
        {
            XmlDocument xmlDocument = new XmlDocument();

            XmlElement userview = xmlDocument.CreateElement("userview");

            // BPMN Model
            // -> Diagram
            userview.AppendChild(GetElementTypeAsXmlNode("Diagram", xmlDocument));

            // -> FlowObject
            userview.AppendChild(GetElementTypeAsXmlNode("StartEvent", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("IntermediateEvent", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("EndEvent", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Task", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Sub-Process", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Gateway", xmlDocument));

            // -> Connection
            userview.AppendChild(GetElementTypeAsXmlNode("SequenceFlow", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("MessageFlow", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Association", xmlDocument));

            // -> Artifact
            userview.AppendChild(GetElementTypeAsXmlNode("TextAnnotation", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Group", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("DataObject", xmlDocument));

            // -> Swimlane
            userview.AppendChild(GetElementTypeAsXmlNode("Pool", xmlDocument));
            userview.AppendChild(GetElementTypeAsXmlNode("Lane", xmlDocument));
            
            // -> Process
            userview.AppendChild(GetElementTypeAsXmlNode("Process", xmlDocument));

            return userview;
        }

        // get the hidden bpmn attributes and the shown system attributes of the given element type
        private XmlNode GetElementTypeAsXmlNode(string elementType, XmlDocument xmlDocument)
        {
            // Emits only the choices that differ from each table's default: hidden BPMN attributes
            // and shown system attributes. User-defined attributes are not written.
            XmlElement node = xmlDocument.CreateElement("element-type");
            node.SetAttribute("name", elementType);

            foreach (string key in bpmnAttributes.Keys)
            {
                // For example, "Task.LoopType" stored as false under element type "Task" produces
                // an attribute named "LoopType" with userview "false".
                if (key.StartsWith(elementType) && 
                    !Convert.ToBoolean(this.bpmnAttributes[key]))
                {
                    XmlElement attribute = xmlDocument.CreateElement("attribute");
                    // Everything after the first dot becomes the attribute name, leaving out the
                    // element type part.
                    attribute.SetAttribute("name", key.Substring(key.IndexOf(".")+1));
                    attribute.SetAttribute("userview", "false");
                    node.AppendChild(attribute);
                }
            }

            {
                // System entries get the "System." prefix back, so a later load routes them into
                // the system table again.
                foreach (string key in systemDefinedAttributes.Keys)
                {
                    if (key.StartsWith(elementType) &&
                        Convert.ToBoolean(this.systemDefinedAttributes[key]))
                    {
                        XmlElement attribute = xmlDocument.CreateElement("attribute");
                        attribute.SetAttribute("name", SYSTEM_PREFIX + key.Substring(key.IndexOf(".") + 1));
                        attribute.SetAttribute("userview", "true");
                        node.AppendChild(attribute);
                    }
                }
            }

            return node;
        }

        /// <summary>
        /// For an attribute named "LoopType" whose handler is a BPMNObject named "Task", the key is
        /// "Task.LoopType", the same form the template loader builds.
        /// </summary>
        private static string GetKey(BPMNAttribute attribute)
        {
            string element = "";
            // When the handler is not a BPMNObject, the key is the bare attribute name, with no
            // element type and no dot.
            if (attribute.AttributeHandler is BPMNObject)
            {
                element = ((BPMNObject)attribute.AttributeHandler).Name + ".";
            }

            return element + attribute.Name;
        }
        #endregion
	}
}
