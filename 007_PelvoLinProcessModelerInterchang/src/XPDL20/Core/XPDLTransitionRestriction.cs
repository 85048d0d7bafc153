/*
 * Wraps an XPDL TransitionRestriction element, giving typed access to its optional Join and Split
 * children and creating either one on demand in the Join-then-Split order reported to the base
 * class.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core
{
   public class XPDLTransitionRestriction : XPDLElement
   {
      public XPDLTransitionRestriction(XPDLDocument document, bool isLoading) : base("TransitionRestriction", document, isLoading)
      {
      }

      public XPDLSplit Split
      {
         get
         {
            return (XPDLSplit)GetChildElement("Split");
         }
      }

      public XPDLJoin Join
      {
         get
         {
            return (XPDLJoin)GetChildElement("Join");
         }
      }

      public bool HasSplit()
      {
         return HasChildElement("Split");
      }

      public bool HasJoin()
      {
         return HasChildElement("Join");
      }

      /// <summary>
      /// An existing Split is returned as is, so repeated calls yield the same element instead of
      /// adding another.
      /// </summary>
      public XPDLSplit MakeOrGetSplit()
      {
         if (HasChildElement("Split"))
         {
            return (XPDLSplit)GetChildElement("Split");
         }
         
         return (XPDLSplit)InsertChildOrdered(new XPDLSplit(XpdlDocument, false));
      }

      public XPDLJoin MakeOrGetJoin()
      {
         if (HasChildElement("Join"))
         {
            return (XPDLJoin)GetChildElement("Join");
         }
         
         return (XPDLJoin)InsertChildOrdered(new XPDLJoin(XpdlDocument, false));
      }

      protected override string[] ChildNameOrder
      {
         get
         {
            return TransitionRestrictionChildNameOrder;
         }
      }

      /// <summary>
      /// Join precedes Split, so a Join made after a Split is still inserted ahead of it.
      /// </summary>
      private static string[] TransitionRestrictionChildNameOrder = new string[] {"Join", "Split"};
   }
}
