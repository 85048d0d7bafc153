/*
 * Extends EmptyValidator with one protected flag that derived validators can test; it is read from
 * the global ValidatorFactory parameter on every access rather than stored per instance.
 */
namespace PelvoLin.ProcessModeler.Interchange.XPDL.Validation
{
  #region Using Directives

  using PelvoLin.ProcessModeler.Core;
  using PelvoLin.ProcessModeler.Core.ObjectModel;
  using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
  using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
  using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
  using PelvoLin.ProcessModeler.Core.Validation;
  #endregion // Using Directives

  public class XPDLValidator : EmptyValidator
  {
    #region Constructors

    public XPDLValidator ()
    {
    }

    #endregion // Constructors

    #region Properties

    protected bool CarnotSupport
    {
      get
      {
        // Tests the bit with value 2 in the factory's Parameter cast to int. For example,
        // Parameter 3 gives true and 1 gives false.
        return ((int)ValidatorFactory.Instance.Parameter & 2) != 0;
      }
    }

    #endregion // Properties
  }
}
