using System;


using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
  /// <summary>
  /// An attribute node that stands for the user view button in PropertyGrid.
  /// </summary>
  public class UserViewButton : AttributeNode
  {
    /// <summary>
    /// Creates new attribute node.
    /// </summary>
    public UserViewButton(): base()
    {
    }

    /// <summary>
    /// Name of this attribute.
    /// </summary>
    public override string ANName
    {
      get
      {
        // Has no name; it is told apart from real attributes by its type, not by a name.
        return null;
      }
    }
    /// <summary>
    /// Display name displayed in PropertyGrid.
    /// </summary>
    public override string ANDisplayName
    {
      get
      {
        return null;
      }
    }
    /// <summary>
    /// Value of this attribute.
    /// </summary>
    public override object ANValue
    {
      get
      {
        // Carries no value and the setter discards writes, since the node is only a button.
        return null;
      }
      set
      {
      }
    }
    /// <summary>
    /// Type of this attribute.
    /// </summary>
    public override Type ANType
    {
      get
      {
        return null;
      }
    }
    /// <summary>
    /// Visibility of this attribute.
    /// </summary>
    public override bool ANVisible
    {
      get
      {
        // Always visible, so ANVisible filtering never hides the button.
        return true;
      }
    }
    /// <summary>
    /// Readonly status of this attribute.
    /// </summary>
    public override bool ANReadOnly
    {
      get
      {
        // Read-only, so the grid offers no editing for this node.
        return true;
      }
    }
  }
}
