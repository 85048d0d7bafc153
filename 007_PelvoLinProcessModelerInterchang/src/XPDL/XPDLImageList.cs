/*
 * Maps XPDL implementation elements to an icon and a localized type label. A single lazily created
 * instance loads six embedded icons into the base image list and stores their indexes. GetImage
 * and GetType both classify an activity through GetImageIndex, so an image and its label agree.
 * Elements marked as multiple get the multiple icon regardless of their activity.
 */
using System.Drawing;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL {
	public class XPDLImageList : ImplementataionImageList {

		private static XPDLImageList instance;

		private int activityNo;
		private int activityTool;
		private int activitySubFlow;
		private int activityBlock;
		private int activityRoute;
		private int multiple;
		/// <summary>
		/// -1 never matches an added image index and marks an activity that has no image.
		/// </summary>
		private int none = -1;

		private XPDLImageList()
		{
			// this.GetType() here is the parameterless object method; its type locates the
			// embedded icon resource by namespace. Indexes follow call order, 0 to 5.
			activityNo = AddIcon(new Icon(this.GetType(), "Icons.activityNo.ico"));
			activityTool = AddIcon(new Icon(this.GetType(), "Icons.activityTool.ico"));
			activitySubFlow = AddIcon(new Icon(this.GetType(), "Icons.activitySubFlow.ico"));
			activityBlock = AddIcon(new Icon(this.GetType(), "Icons.activityBlock.ico"));
			activityRoute = AddIcon(new Icon(this.GetType(), "Icons.activityRoute.ico"));
			multiple = AddIcon(new Icon(this.GetType(), "Icons.multiple.ico"));
		}

		public static XPDLImageList Instance {
			get {
				if (instance == null) {
					instance = new XPDLImageList();
				}
				return instance;
			}
		}

		public override Image GetImage(ImplementationElement implementationElement) 
		{
			if (implementationElement is XPDLImplementationElement) 
			{
				if (((XPDLImplementationElement)implementationElement).MultipleElements) 
				{
					return ImageList.Images[multiple];
				} 
				else 
				{
					return GetImage(((XPDLImplementationElement)implementationElement).XpdlActivity);
				}
			}
			// Elements that are not XPDL elements get no image.
			return null;
		}

		private Image GetImage(XPDLActivity xpdlActivity) 
		{
			int index = GetImageIndex(xpdlActivity);
			if (index != none) 
			{
				return ImageList.Images[index];
			}
			return null;
		}

		/// <summary>
		/// Route wins over everything. An Implementation with Tool or SubFlow picks that icon, but
		/// one with neither falls to activityNo without checking BlockActivity, which is examined
		/// only when Implementation is absent.
		/// </summary>
		private int GetImageIndex(XPDLActivity xpdlActivity) 
		{
			if (xpdlActivity == null) 
			{
				return none;
			}
			if (xpdlActivity.HasChildElement("Route")) 
			{
				return activityRoute;
			}
			if (xpdlActivity.HasChildElement("Implementation")) 
			{
				Core.XPDLImplementation implementation = (Core.XPDLImplementation)xpdlActivity.GetChildElement("Implementation");
				if (implementation.HasChildElement("Tool")) 
				{
					return activityTool;
				}
				else if (implementation.HasChildElement("SubFlow")) 
				{
					return activitySubFlow;
				}
			}
			else if (xpdlActivity.HasChildElement("BlockActivity")) 
			{
				return activityBlock;
			}
			return activityNo;
		}

		public override string GetType(ImplementationElement implementationElement) {
			if (implementationElement is XPDLImplementationElement) {
				if (((XPDLImplementationElement)implementationElement).MultipleElements) {
					return GetType(multiple);
				} else {
					// A null activity gives index -1, which maps to an empty string in
					// GetType(int).
					return GetType(GetImageIndex(((XPDLImplementationElement)implementationElement).XpdlActivity));
				}
			}
			return null;
		}

		/// <summary>
		/// Compares against the stored indexes rather than constants, so the mapping follows
		/// whatever order the constructor added the icons in.
		/// </summary>
		private string GetType(int imageIndex) {
			if (imageIndex == activityNo) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.no");
			} else if (imageIndex == activityTool) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.tool");
			} else if (imageIndex == activitySubFlow) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.subflow");
			} else if (imageIndex == activityBlock) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.block");
			} else if (imageIndex == activityRoute) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.activity.route");
			} else if (imageIndex == multiple) {
				return CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.xpdl.multiple");
			}
			return string.Empty;
		}
	}
}
