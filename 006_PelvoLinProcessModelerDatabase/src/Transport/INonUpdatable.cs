namespace PelvoLin.ProcessModeler.Database.Transport
{
    /// <summary>
    /// Marks a persisted row type that has no audit columns: DBAccess does not stamp ModifiedBy
    /// and ModifiedOn on it.
    /// </summary>
    public interface INonUpdatable
    {
    }
}
