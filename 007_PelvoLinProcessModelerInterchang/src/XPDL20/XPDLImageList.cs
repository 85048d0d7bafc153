/*
 * Picks an icon and a localized type label for an XPDL process element so both always describe the
 * same activity kind. The constructor loads eight embedded icons once and keeps the index each one
 * gets. GetImage and GetType both classify the element through GetImageIndex. GetImage turns that
 * index into an image, and GetType(int) turns it into a resource string. Callers reach the shared
 * instance through Instance, which builds it on first use.
 */
using System.Drawing;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20 {
  /// <summary>
  /// Specific XPDL ImageList.
  /// </summary>
  public class XPDLImageList : ImplementataionImageList {
    /// <summary>
    /// Created on the first read of Instance and reused after that.
    /// </summary>
    private static XPDLImageList instance;



    /// <summary>
    /// Each field holds the index that AddIcon returned for one icon. The same values pick the
    /// image and, in GetType(int), map an index back to a label.
    /// </summary>
    private int activityBlock;
    private int activityEvent;
    private int activityNo;
    private int activityReference;
    private int activityRoute;
    private int activitySubFlow;
    private int activityTask;
    private int multiple;
    /// <summary>
    /// Marks that no icon applies. GetImageIndex returns it only for a null activity.
    /// </summary>
    private int none = -1;



    /// <summary>
    /// Private, so callers must go through Instance. Icon(Type, string) reads each .ico from the
    /// embedded resources of this type's assembly, qualified by its namespace, so a renamed or
    /// moved resource makes this constructor throw on first access.
    /// </summary>
    private XPDLImageList() {
      this.activityBlock = AddIcon(new Icon(GetType(), "Icons.activityBlock.ico"));
      this.activityEvent = AddIcon(new Icon(GetType(), "Icons.activityEvent.ico"));
      this.activityNo = AddIcon(new Icon(GetType(), "Icons.activityNo.ico"));
      this.activityReference = AddIcon(new Icon(GetType(), "Icons.activityReference.ico"));
      this.activityRoute = AddIcon(new Icon(GetType(), "Icons.activityRoute.ico"));
      this.activitySubFlow = AddIcon(new Icon(GetType(), "Icons.activitySubFlow.ico"));
      this.activityTask = AddIcon(new Icon(GetType(), "Icons.activityTask.ico"));
      this.multiple = AddIcon(new Icon(GetType(), "Icons.multiple.ico"));
    }

    public static XPDLImageList Instance {
      get {
        if ( instance == null ) {
          instance = new XPDLImageList();
        }
        return instance;
      }
    }

    /// <summary>
    /// An element that is not an XPDLImplementationElement gets null. A multi-element selection
    /// shows the shared multiple icon instead of classifying one activity.
    /// </summary>
    public override Image GetImage(ImplementationElement implementationElement) {
      if ( implementationElement is XPDLImplementationElement ) {
        if ( ( (XPDLImplementationElement)implementationElement ).MultipleElements ) {
          return ImageList.Images[multiple];
        } else {
          return GetImage(( (XPDLImplementationElement)implementationElement ).XpdlActivity);
        }
      }

      return null;
    }

    /// <summary>
    /// Turns the none marker into null so the image list is never indexed with -1.
    /// </summary>
    private Image GetImage(XPDLActivity xpdlActivity) {
      int imageIndex = GetImageIndex(xpdlActivity);
      if ( imageIndex != none ) {
        return ImageList.Images[imageIndex];
      } else {
        return null;
      }
    }

    /// <summary>
    /// The order of checks settles ties. For example, an activity with both Route and
    /// Implementation children gets the route icon. An Implementation with none of No, Task,
    /// SubFlow or Reference falls through to activityNo, as does an activity with no recognised
    /// child.
    /// </summary>
    private int GetImageIndex(XPDLActivity xpdlActivity) {
      if ( xpdlActivity == null ) {
        return none;
      }

      if ( xpdlActivity.HasChildElement("Route") ) {
        return activityRoute;
      } else if ( xpdlActivity.HasChildElement("Implementation") ) {
        // Each branch looks up the Implementation child again and casts it to XPDLImplementation.
        if ( ( (Core.XPDLImplementation)xpdlActivity.GetChildElement("Implementation") ).HasChildElement("No") ) {
          return activityNo;
        } else if ( ( (Core.XPDLImplementation)xpdlActivity.GetChildElement("Implementation") ).HasChildElement("Task") ) {
          return activityTask;
        } else if ( ( (Core.XPDLImplementation)xpdlActivity.GetChildElement("Implementation") ).HasChildElement("SubFlow") ) {
          return activitySubFlow;
        } else if ( ( (Core.XPDLImplementation)xpdlActivity.GetChildElement("Implementation") ).HasChildElement("Reference") ) {
          return activityReference;
        }
      } else {
        if ( xpdlActivity.HasChildElement("BlockActivity") ) {
          return activityBlock;
        } else if ( xpdlActivity.HasChildElement("Event") ) {
          return activityEvent;
        }
      }

      return activityNo;
    }

    /// <summary>
    /// Follows the same steps as GetImage, so the label matches the icon shown. Returns null for
    /// elements that are not XPDL elements.
    /// </summary>
    public override string GetType(ImplementationElement implementationElement) {
      if ( implementationElement is XPDLImplementationElement ) {
        if ( ( (XPDLImplementationElement)implementationElement ).MultipleElements ) {
          return GetType(this.multiple);
        } else {
          return GetType(GetImageIndex(( (XPDLImplementationElement)implementationElement ).XpdlActivity));
        }
      }

      return null;
    }

    /// <summary>
    /// Maps an index back to a localized label, testing the fields in order so the first match
    /// wins. An index that matches no field yields an empty string.
    /// </summary>
    private string GetType(int imageIndex) {
      if ( imageIndex == activityBlock ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.block");
      } else if ( imageIndex == activityEvent ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.event");
      } else if ( imageIndex == activityNo ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.no");
      } else if ( imageIndex == activityReference ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.reference");
      } else if ( imageIndex == activityRoute ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.route");
      } else if ( imageIndex == activitySubFlow ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.subflow");
      } else if ( imageIndex == activityTask ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.task");
      } else if ( imageIndex == this.multiple ) {
        return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.multiple");
      } else {
        return string.Empty;
      }
    }
  }
}
