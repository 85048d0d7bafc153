/*
 * Wraps an XPDL ExtendedAttribute element, built empty while loading or with a Name and an
 * optional Value attribute. Each MakeOrGet method inspects only the first child node: if it
 * already has the requested Carnot type it is returned, otherwise a new element of that type is
 * created in the same document and appended.
 */
#region

using PelvoLin.ProcessModeler.Interchange.XPDL.Carnot;
using PelvoLin.ProcessModeler.Interchange.XPDL20;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

#endregion

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
	/// <summary>
	/// Summary description for XPDLExtendedAttribute.
	/// </summary>
	public class XPDLExtendedAttribute : XPDLElement
	{
		/// <summary>
		/// The isLoading flag is passed through to the base here; the other two constructors always
		/// pass false.
		/// </summary>
		public XPDLExtendedAttribute(XPDLDocument document, bool isLoading)
			: base("ExtendedAttribute", document, isLoading)
		{
		}

		public XPDLExtendedAttribute(string name, XPDLDocument document)
			: base("ExtendedAttribute", document, false)
		{
			// Only Name is set, so the element has no Value attribute until one is set elsewhere.
			SetAttribute("Name", name);
		}

		public XPDLExtendedAttribute(string name, string value, XPDLDocument document)
			: base("ExtendedAttribute", document, false)
		{
			SetAttribute("Name", name);
			SetAttribute("Value", value);
		}

		public CarnotPackage MakeOrGetCarnotPackage()
		{
			// Only FirstChild is tested, so an existing element of this type is reused only when
			// it is the first child; a match further down is not searched for.
			if (FirstChild is CarnotPackage)
			{
				return (CarnotPackage) FirstChild;
			}
			// AppendChild returns the node it appended, which is cast back to the new
			// CarnotPackage; the same create-append-cast pattern is used by every maker below.
			return (CarnotPackage) AppendChild(new CarnotPackage(XpdlDocument, false));
		}

		public CarnotWorkflowProcess MakeOrGetCarnotWorkflowProcess()
		{
			if (FirstChild is CarnotWorkflowProcess)
			{
				return (CarnotWorkflowProcess) FirstChild;
			}
			return (CarnotWorkflowProcess) AppendChild(new CarnotWorkflowProcess(XpdlDocument, false));
		}

		public CarnotActivity MakeOrGetCarnotActivity()
		{
			if (FirstChild is CarnotActivity)
			{
				return (CarnotActivity) FirstChild;
			}
			return (CarnotActivity) AppendChild(new CarnotActivity(XpdlDocument, false));
		}

		public CarnotTransition MakeOrGetCarnotTransition()
		{
			if (FirstChild is CarnotTransition)
			{
				return (CarnotTransition) FirstChild;
			}
			return (CarnotTransition) AppendChild(new CarnotTransition(XpdlDocument, false));
		}

		public CarnotConditionalPerformer MakeOrGetCarnotConditionalPerformer()
		{
			if (FirstChild is CarnotConditionalPerformer)
			{
				return (CarnotConditionalPerformer) FirstChild;
			}
			return (CarnotConditionalPerformer) AppendChild(new CarnotConditionalPerformer(XpdlDocument, false));
		}

		public CarnotRole MakeOrGetCarnotRole()
		{
			if (FirstChild is CarnotRole)
			{
				return (CarnotRole) FirstChild;
			}
			return (CarnotRole) AppendChild(new CarnotRole(XpdlDocument, false));
		}
	}
}
