namespace PelvoLin.ProcessModeler.OfficeInterface.Import
{
  /// <summary>
  /// A lane is a shape that is drawn as a Visio lane; its bottom is set after the whole page is
  /// read, so it reaches down to the lowest shape.
  /// </summary>
  public interface IOfficeImportLane : IOfficeImportShape
  {
    #region interface

    void SetBottom(double newBottom);

    #endregion
  }
}
