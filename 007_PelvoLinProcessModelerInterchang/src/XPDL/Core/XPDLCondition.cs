/*
 * Reads and writes the Condition element of an XPDL transition, which has a Type attribute and the
 * condition text. Writing maps the enum to a Type string and normalizes boolean text, and an empty
 * condition marks the element empty. Reading maps the string back and treats anything missing or
 * unknown as CONDITION.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
  public class XPDLCondition : XPDLElement
  {
    public XPDLCondition(XPDLDocument document, bool isLoading)
      : base("Condition", document, isLoading) { }

    public void Update(ConditionType conditionType , string condition)
    {
      SetConditionType(conditionType);
      // The type is written before this check, so an empty condition still records its Type, as
      // the exception transitions do with null text.
      if (condition == null || condition.Length == 0)
      {
        IsEmpty = true;
        return;
      }
      // Boolean text is matched ignoring case and written in upper case, for example "True" or
      // "false" becomes "TRUE" or "FALSE"; any other text is stored as given.
      if (condition.ToLower().Equals(true.ToString().ToLower()))
      {
        condition = "TRUE";
      }
      else if (condition.ToLower().Equals(false.ToString().ToLower()))
      {
        condition = "FALSE";
      }
      InnerText = condition;
    }

    private void SetConditionType(ConditionType conditionType)
    {
      string strConditionType = "CONDITION";
      switch (conditionType)
      {
        case XPDLCondition.ConditionType.CONDITION:
          strConditionType = "CONDITION";
          break;
        case XPDLCondition.ConditionType.OTHERWISE:
          strConditionType = "OTHERWISE";
          break;
        case XPDLCondition.ConditionType.EXCEPTION:
          strConditionType = "EXCEPTION";
          break;      
        case XPDLCondition.ConditionType.DEFAULTEXCEPTION:
          strConditionType = "DEFAULTEXCEPTION";
          break;
        // NONE and unknown values fall through and keep the preset "CONDITION", so NONE is never
        // written.
        default:
          break;
      }
      SetAttribute("Type", strConditionType);
    }

    public ConditionType GetConditionType()
    {
      if (HasAttribute("Type"))
      {
        string strConditionType = GetAttribute("Type");
        // The comparisons are case-sensitive, so "otherwise" in lower case reads as CONDITION, and
        // NONE is never returned.
        if (strConditionType.Equals("CONDITION"))
        {
          return ConditionType.CONDITION;
        }
        else if (strConditionType.Equals("OTHERWISE"))
        {
          return ConditionType.OTHERWISE;
        }
        else if (strConditionType.Equals("EXCEPTION"))
        {
          return ConditionType.EXCEPTION;
        }
        else if (strConditionType.Equals("DEFAULTEXCEPTION"))
        {
          return ConditionType.DEFAULTEXCEPTION;
        }
      }
      return ConditionType.CONDITION;
    }

    /// <summary>
    /// These properties read the attribute again on each call and hold no state.
    /// </summary>
    public bool IsConditionTypeCondition
    {
      get
      {
        return GetConditionType().Equals(XPDLCondition.ConditionType.CONDITION);
      }
    }
    public bool IsConditionTypeOtherwise
    {
      get
      {
        return GetConditionType().Equals(XPDLCondition.ConditionType.OTHERWISE);
      }
    }
    public bool IsException
    {
      get
      {
        return GetConditionType().Equals(XPDLCondition.ConditionType.EXCEPTION);
      }
    }
    public bool IsDefaultException
    {
      get
      {
        return GetConditionType().Equals(XPDLCondition.ConditionType.DEFAULTEXCEPTION);
      }
    }

    public enum ConditionType
    {
      NONE, CONDITION, OTHERWISE , EXCEPTION , DEFAULTEXCEPTION
    }

  }
}
