using System;
using System.Collections;
using System.Collections.Generic;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
  /// <summary>
  /// A section based on a BPMN object, to shows its attributes in PropertyGrid.
  /// </summary>
  public abstract class BPMNObjectSection : AttributeNode, IAttributeSection
  {
    /// <summary>
    /// The object whose attributes this section lists; the section keeps no copy of the attributes
    /// and reads them through GetAttributes on every access.
    /// </summary>
    private BPMNObject bpmnObject;
    private string sectionName;
    private UserView userView;

    /// <summary>
    /// Checks if an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <returns></returns>
    public abstract bool IsInUserView(AttributeNode attributeNode);

    /// <summary>
    /// Sets whether an attribute is in user view
    /// </summary>
    /// <param name="attributeNode"></param>
    /// <param name="userView"></param>
    public abstract void SetUserView(AttributeNode attributeNode, bool userView);
    
    /// <summary>
    /// Creates new BPMN object section using specified BPMN object and section name.
    /// </summary>
    /// <param name="bpmnObject">BPMN object</param>
    /// <param name="sectionName">section name</param>
    /// <param name="userView">user view</param>
    public BPMNObjectSection(BPMNObject bpmnObject, string sectionName, UserView userView)
    {
      this.bpmnObject = bpmnObject;
      this.sectionName = sectionName;
      this.userView = userView;
    }
    /// <summary>
    /// BPMN object
    /// </summary>
    public BPMNObject BpmnObject
    {
      get
      {
        return bpmnObject;
      }
    }
    /// <summary>
    /// user view
    /// </summary>
    protected UserView UserView
    {
      get
      {
        return userView;
      }
    }

    /// <summary>
    /// Starts as true, so a new section shows only the personal view until the button node turns it
    /// off.
    /// </summary>
    private bool isUserView = true;

    /// <summary>
    /// Whether to show user attributes only
    /// </summary>
    public bool IsUserView
    {
      get
      {
        return isUserView;
      }
      set
      {
        isUserView = value;
      }
    }

    /// <summary>
    /// Name of this section.
    /// </summary>
    public override string ANName
    {
      get
      {
        return sectionName;
      }
    }
    /// <summary>
    /// Display name displayed in PropertyGrid.
    /// </summary>
    public override string ANDisplayName
    {
      get
      {
        return sectionName;
      }
    }
    /// <summary>
    /// Value of this section.
    /// </summary>
    public override object ANValue
    {
      get
      {
        return null;
      }
      set
      {
      }
    }
    /// <summary>
    /// Type of this section.
    /// </summary>
    public override Type ANType
    {
      get
      {
        return null;
      }
    }
    /// <summary>
    /// Visibility of this section, which should be always true.
    /// </summary>
    public override bool ANVisible
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// Readonly of this section, which should be always true.
    /// </summary>
    public override bool ANReadOnly
    {
      get
      {
        return true;
      }
    }
    /// <summary>
    /// Child attributes of this section.
    /// </summary>
    public override List<AttributeNode> ANNodes
    {
      // Built afresh on each read, so repeated calls return different list instances and reflect
      // the object's current attributes; entries that are not AttributeNode are silently dropped.
      get
      {
        List<AttributeNode> attributeNodes = new List<AttributeNode>();
        foreach (object obj in GetAttributes())
        {
          if (obj is AttributeNode)
          {
            attributeNodes.Add((AttributeNode)obj);
          }
        }
        return attributeNodes;
      }
    }

    /// <summary>
    /// Gets child attributes of a specified attribute based on user view status.
    /// </summary>
    /// <param name="attributeNode">attribute node</param>
    /// <param name="needUserViewButton">whether need user view button</param>
    /// <returns>list of child attributes</returns>
    public List<AttributeNode> GetVisibleChildAttributes(
      AttributeNode attributeNode, out bool needUserViewButton)
    {
      needUserViewButton = false;
      // A leaf with no child list yields null rather than an empty list, and the button flag stays
      // false.
      if (attributeNode.ANNodes == null)
      {
        return null;
      }

      List<AttributeNode> attributeNodes = new List<AttributeNode>();
      List<AttributeNode> userViewAttributeNodes = new List<AttributeNode>();
      foreach (AttributeNode attributeNode1 in attributeNode.ANNodes)
      {
        // Hidden children are left out of both lists, so they count neither for the button nor for
        // either view.
        if (attributeNode1.ANVisible)
        {
          attributeNodes.Add(attributeNode1);
          if (IsInUserView(attributeNode1))
          {
            userViewAttributeNodes.Add(attributeNode1);
          }
        }
      }

      // The button is only needed when the personal view would hide something; e.g. 5 visible
      // children with 5 in the view gives false, 5 with 3 gives true, and 0 visible always gives
      // false.
      needUserViewButton = (attributeNodes.Count > 0 &&
        attributeNodes.Count != userViewAttributeNodes.Count);

      // The flag is set before this point, so callers get it whichever list is returned.
      if (!isUserView)
      {
        return attributeNodes;
      }
      return userViewAttributeNodes;
    }

    /// <summary>
    /// Gets attributes contained by this section
    /// </summary>
    /// <returns></returns>
    protected abstract ICollection GetAttributes();
  }
}
