/*
 * Adds no members, so it behaves exactly like PMValidator.
 */
namespace PelvoLin.ProcessModeler.Addin.Validation.PM
{
    public class InterValidator : PMValidator
    {
    }
}
