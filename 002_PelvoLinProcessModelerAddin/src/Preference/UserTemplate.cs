using System;
using System.Collections;
using System.Windows.Forms;
using System.Xml;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.Preference
{

	public class UserTemplate
	{
		#region internal attributes

		ArrayList                       userDefinedAttributes;
		Hashtable                       userDefinedAttributesByElementType;

		Hashtable                       xmlElementsByUDAKey;

		VisioDocument                   visioDocument;

		#endregion

		public UserTemplate(VisioDocument visioDocument)
		{
			this.visioDocument                    = visioDocument;

			userDefinedAttributes                 = new ArrayList();
			userDefinedAttributesByElementType    = new Hashtable();

			xmlElementsByUDAKey                   = new Hashtable();
		}

		public VisioDocument VisioDocument
		{
			get
			{
				return visioDocument;
			}
		}

		/// <summary>
		/// Add a user defined attribute to the user template
		/// </summary>
		/// <param name="userDefinedAttribute">the attribute</param>
		public void AddUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute)
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				// Assumes the full name contains a dot. With no dot, IndexOf returns -1 and
				// Substring throws, and Substring never returns null, so the null check below
				// never fails.
				String elementType = userDefinedAttribute.FullQualifiedNameWithElementPrefix.Substring(0, userDefinedAttribute.FullQualifiedNameWithElementPrefix.IndexOf("."));
				if (elementType != null)
				{
					this.AddUserDefinedAttribute(userDefinedAttribute, elementType);
				}
			}
		}

		/// <summary>
		/// Private method to add a user defined attribute
		/// </summary>
		/// <param name="userDefinedAttribute">the attribute</param>
		/// <param name="elementType">the element type</param>
		private void AddUserDefinedAttribute(UserDefinedAttribute userDefinedAttribute, String elementType)
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				if (userDefinedAttributesByElementType.ContainsKey(elementType))
				{
					ArrayList uda = (ArrayList)userDefinedAttributesByElementType[elementType];
					// Only the per-type list skips duplicates. The flat list below gets the
					// attribute again, and GetAttributeAsXmlNode uses that flat list to decide
					// whether the type, format and description are written.
					if (!uda.Contains(userDefinedAttribute))
					{
						uda.Add(userDefinedAttribute);
					}
				}
				else
				{
					ArrayList uda = new ArrayList();
					uda.Add(userDefinedAttribute);
					userDefinedAttributesByElementType.Add(elementType, uda);
				}

				userDefinedAttributes.Add(userDefinedAttribute);
			}
		}

		/// <summary>
		/// Add the user defined attributes to the element depending on its element type
		/// </summary>
		/// <param name="element">the element to add the user defined attributes to</param>
		public void AddUserDefinedAttributesToElement(BPMNElement element)
		{
			if ((element != null) && LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				if (userDefinedAttributesByElementType.ContainsKey(element.Name))
				{
					ArrayList userDefinedAttributes = (ArrayList)userDefinedAttributesByElementType[element.Name];
					foreach (UserDefinedAttribute uda in userDefinedAttributes)
					{
						// Each element gets a clone, so later edits on one element leave the
						// template and other elements unchanged.
						element.AddUserDefinedAttribute(uda.Clone(), true);
					}
				}

				// A pool also receives the attributes defined for its process, so both get their
				// own copies.
				if (element is BPMNPool && ((BPMNPool)element).GetProcess() != null)
				{
					AddUserDefinedAttributesToElement(((BPMNPool)element).GetProcess());
				}
			}
		}

		/// <summary>
		/// Add the user defined attributes to the diagram
		/// </summary>
		/// <param name="diagram">the diagram to add the user defined attributes to</param>
		public void AddUserDefinedAttributesToDiagram(BPMNDiagram diagram)
		{
			if ((diagram != null) && LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				if (userDefinedAttributesByElementType.ContainsKey("Diagram"))
				{
					ArrayList userDefinedAttributes = (ArrayList)userDefinedAttributesByElementType["Diagram"];
					foreach (UserDefinedAttribute uda in userDefinedAttributes)
					{
						diagram.AddUserDefinedAttribute(uda.Clone());
					}
				}

				// The invisible pool is handled as a pool, so it also gets the Pool and Process
				// attributes.
				if (diagram.GetInvisiblePool() != null)
				{
					AddUserDefinedAttributesToElement(diagram.GetInvisiblePool());
				}
			}
		}

		/// <summary>
		/// Load the user defined attributes from the actual user template file
		/// </summary>
		/// <returns>true if the file exists and could be loaded</returns>
		public bool LoadUDAsFromTemplate()
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				String filename = Preferences.Instance.GetUserTemplateFilePath();
				return LoadUDAsFromTemplate(filename);
			}
			return false;
		}

		/// <summary>
		/// Load the user defined attributes from the user template file
		/// </summary>
		/// <param name="filename">the filename of the user template file</param>
		/// <returns>true if the file exists and could be loaded</returns>
		public bool LoadUDAsFromTemplate(String filename)
		{
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				// Check atthe beginning, if file exists and has correct version
				if (! CheckTemplateFile(filename)) 
				{
					return false;
				}

				// The old attributes are discarded only after the file check has passed, so a
				// rejected file leaves the current set in place.
				userDefinedAttributes = new ArrayList();
				userDefinedAttributesByElementType = new Hashtable();

				// A parse error here leaves the set empty or only partly filled, yet the method
				// still returns true because the file itself passed the check.
				try
				{
					XmlDocument xmlDocument = new XmlDocument();
					XmlTextReader xmlTextReader = new XmlTextReader(filename);
					xmlTextReader.XmlResolver = null;
					xmlDocument.Load(xmlTextReader);
					xmlTextReader.Close();

					foreach (XmlNode templateUser in xmlDocument.DocumentElement.GetElementsByTagName("element-type"))
					{
						// Only element-type nodes directly under a user node are read, so
						// element-type nodes found anywhere else in the document are ignored.
						if (templateUser.ParentNode.Name.Equals("user"))
						{
							String elementType = templateUser.Attributes["name"].Value;
							foreach (XmlNode attribute in templateUser.ChildNodes)
							{
								UserDefinedAttribute uda = GetUDAByXmlNode(attribute, elementType);
								if (uda != null)
								{
									AddUserDefinedAttribute(uda, elementType);
								}
							}
						}
					}

					// The user view is read from the same file after the attributes are built,
					// since the visibility set in GetUDAByXmlNode refers to those attributes.
					UserView.Instance.LoadUserViewFromTemplate(filename);
				}
				catch (Exception e)
				{
					PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
					PMLogger.Instance.DebugLog(e);
				}
				return true;
			}

			return false;
		}

		/// <summary>
		/// Creates a uda recursive out of the xml-node
		/// </summary>
		/// <param name="attribute">the xml-node</param>
		/// <param name="elementType">the element-type</param>
		/// <returns>the user defined attribute</returns>
		private static UserDefinedAttribute GetUDAByXmlNode(XmlNode attribute, String elementType)
		{
			// Non-attribute children such as whitespace or comments yield null, and callers skip
			// null, which lets this method be called on every child node.
			if (!attribute.Name.Equals("attribute"))
			{
				return null;
			}

			String name        = attribute.Attributes["name"].Value;
			// A missing or empty type attribute falls back to String.
			String type        = "String";
			String format      = null;
			String description = null;

			if (attribute.Attributes["format"] != null)
			{
				format = attribute.Attributes["format"].Value;
			}

			if (attribute.Attributes["type"] != null && !attribute.Attributes["type"].Value.Equals(""))
			{
				type = attribute.Attributes["type"].Value;
			}

			if (attribute.Attributes["desc"] != null)
			{
				description = attribute.Attributes["desc"].Value;
			}

			UserDefinedAttribute uda = new UserDefinedAttribute(name, null, type, format, description);

			foreach (XmlNode child in attribute.ChildNodes)
			{
				UserDefinedAttribute childUDA = GetUDAByXmlNode(child, elementType);
				if (childUDA != null)
				{
					uda.AddChild(childUDA);
				}
			}

			// A missing userview attribute leaves the user view unchanged. Any value other than
			// true or false makes Convert.ToBoolean throw, which aborts the whole load.
			if (attribute.Attributes["userview"] != null)
			{
				Boolean visible = Convert.ToBoolean(attribute.Attributes["userview"].Value);
				UserView.Instance.SetUserViewForUserDefinedAttribute(uda, elementType, visible);
			}


			return uda;
		}

		/// <summary>
		/// Get the actual user template as an XML document
		/// </summary>
		/// <param name="withUserViewAttribute">whether to set the user view attribute, which is the actual data for the user view</param>
		/// <returns>the user template as an XML document</returns>
		public XmlDocument GetUserTemplateAsXmlDocument(Boolean withUserViewAttribute)
		{
			XmlDocument xmlDocument = new XmlDocument();
			XmlElement  root = xmlDocument.CreateElement("template");

			root.SetAttribute("version",     "5.0.1200");
			root.SetAttribute("bpmn-version", "1.1");

			xmlDocument.AppendChild(root);

			XmlNode userDefinedAttributes = GetUDAsAsXmlNode(withUserViewAttribute);
			// The node was built in a separate document, so it must be imported before it can be
			// appended here.
			userDefinedAttributes = xmlDocument.ImportNode(userDefinedAttributes, true);

			root.AppendChild(userDefinedAttributes);

			return xmlDocument;
		}

		/// <summary>
		/// Get the user defined attributes as an XML node
		/// </summary>
		/// <param name="withUserViewAttribute">whether to set the user view attribute, which is the actual data for the user view</param>
		/// <returns>the user defined attributes as an XML node</returns>
		public XmlNode GetUDAsAsXmlNode(Boolean withUserViewAttribute)
		{
			// reset hashtable to avoid multiple occurences of UDAs with same name
			xmlElementsByUDAKey = new Hashtable();

  			XmlDocument xmlDocument = new XmlDocument();
			XmlElement root = xmlDocument.CreateElement("user");

			root.AppendChild(GetElementTypeAsXmlNode("Diagram",           xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("StartEvent",        xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("IntermediateEvent", xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("EndEvent",          xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Task",              xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Sub-Process",       xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Gateway",           xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("SequenceFlow",      xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("MessageFlow",       xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Association",       xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("TextAnnotation",    xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Group",             xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("DataObject",        xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Pool",              xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Lane",              xmlDocument, withUserViewAttribute));
			root.AppendChild(GetElementTypeAsXmlNode("Process",           xmlDocument, withUserViewAttribute));

			return root;
		}

		private XmlNode GetElementTypeAsXmlNode(String elementType, XmlDocument xmlDocument, Boolean withUserViewAttribute)
		{
			XmlElement elementTypeNode = xmlDocument.CreateElement("element-type");
			elementTypeNode.SetAttribute("name", elementType);

			if (userDefinedAttributesByElementType.ContainsKey(elementType))
			{
				ArrayList userDefinedAttributes = (ArrayList)userDefinedAttributesByElementType[elementType];
				foreach (UserDefinedAttribute uda in userDefinedAttributes)
				{
					XmlNode node = GetAttributeAsXmlNode(uda, xmlDocument, withUserViewAttribute);
					XmlNode iNode = node;
					// Walks up from the returned node to the outermost ancestor not yet under an
					// element-type node. For a child attribute it is the top-level parent, so the
					// whole nested tree is appended once. A parent already placed under an
					// element-type node stops the walk, so the child stays nested there.
					while (iNode.ParentNode != null && ! iNode.ParentNode.Name.Equals("element-type"))
					{
						iNode = iNode.ParentNode;
					}
					elementTypeNode.AppendChild(iNode);
				}
			}

			return elementTypeNode;
		}

		/// <summary>
		/// Convert the UserDefinedAttribute object into XML node recursively
		/// Children of the UserDefinedAttribute object are placed within the node element "attribute"
		/// </summary>
		/// <param name="uda">UserDefinedAttribute to convert</param>
		/// <param name="xmlDocument">target xml document</param>
		/// <param name="withUserViewAttribute">whether to set the user view attribute, which is the actual data for the user view</param>
		/// <returns>The corresponding xml node</returns>
		private XmlNode GetAttributeAsXmlNode(UserDefinedAttribute uda, XmlDocument xmlDocument, Boolean withUserViewAttribute)
		{
			XmlNode parentXmlNode = null;
			if (uda.Parent != null)
			{
				// Parents are built first, so the child can be appended under its parent element.
				parentXmlNode = GetAttributeAsXmlNode(uda.Parent, xmlDocument, withUserViewAttribute);
			}

			XmlElement attributeElem = null;
			// Reuses the element already built for the same full qualified name, so a parent
			// reached through several children yields one XML element. This cache is reset on each
			// call of GetUDAsAsXmlNode, which keeps elements from one document out of the next.
			if (xmlElementsByUDAKey.ContainsKey(uda.FullQualifiedNameWithElementPrefix))
			{
				attributeElem = (XmlElement)xmlElementsByUDAKey[uda.FullQualifiedNameWithElementPrefix];
			}
			else
			{
				attributeElem = xmlDocument.CreateElement("attribute");
				attributeElem.SetAttribute("name", uda.Name);
				xmlElementsByUDAKey.Add(uda.FullQualifiedNameWithElementPrefix, attributeElem);
			}

			// Parents that were never added through AddUserDefinedAttribute are written with the
			// plain type String and no format or description.
			if (userDefinedAttributes.Contains(uda))
			{
				attributeElem.SetAttribute("type",       uda.Type);
				if (uda.Format != null && uda.Format.ToString(true) != "")
				{
					attributeElem.SetAttribute("format",     uda.Format.ToString(true));
				}

				if (uda.Description != null && uda.Description != "")
				{
					attributeElem.SetAttribute("desc", uda.Description);
				}
			}
			else
			{
				attributeElem.SetAttribute("type", "String");
			}

			// Without the license, no userview flags are written at all, and every attribute then
			// counts as visible on the next load.
			if (LicenseManager.GetInstance().IsExecutable(Feature.User))
			{
				if (withUserViewAttribute)
				{
					// only mark uda as not visible
					// otherwise damaged templated might lead to problems
					if (! UserView.Instance.IsUserDefinedAttributeInUserView(uda))
					{
						attributeElem.SetAttribute("userview", "false");
					}
				}
			}

			if (parentXmlNode != null)
			{
				parentXmlNode.AppendChild(attributeElem);
			}

			return attributeElem;
		}

		/// <summary>
		/// Check whether template file is valid
		/// </summary>
		/// <param name="filename">template name</param>
		/// <returns>true if template is compatible</returns>
		public Boolean CheckTemplateFile(String filename)
		{
			String templateFilePath = Preferences.Instance.GetFilePath(filename);

			// A null path means the file could not be located, and this is reported without a
			// message box.
			if (templateFilePath == null)
			{
				return false;
			}

			XmlDocument xmlDocument = new XmlDocument();

			try
			{
				XmlTextReader xmlTextReader = new XmlTextReader(templateFilePath);
				xmlTextReader.XmlResolver = null;
				xmlDocument.Load(xmlTextReader);
				xmlTextReader.Close();

				// Any root element other than template, or a root without a version attribute, is
				// rejected.
				if (xmlDocument.DocumentElement.Name != "template" || ! xmlDocument.DocumentElement.HasAttribute("version"))
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error"), CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"));
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error"), CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			try
			{
				// only 5.0 and 3.8 templates are of interest; older ones contain no user views
				// and are not compatible with the format and are therefore not readable
				String version = xmlDocument.DocumentElement.GetAttribute("version");
				// Only the digits after the last dot are compared, so "5.0.1200" gives 1200. A
				// version without a dot uses the whole string, and a non-numeric part throws and
				// lands in the catch below.
				int templateVersion = Convert.ToInt32(version.Substring(version.LastIndexOf(".") + 1));

				// template is newer than process modeler extension
				if (templateVersion > 1200)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.newerversion"), CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.newerversion.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}

				// template is older than 3.8
				if (templateVersion < 284)
				{
					MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error"), CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
					return false;
				}
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				PMLogger.Instance.InfoLog(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"));
				MessageBox.Show(CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error"), CoreResourceHelper.Instance.GetStringValue("pm.usertemplate.open.template.error.title"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

  		return true;
	}
	}
}
