/*
 * Picks an IValidator implementation from a ValidationType value; callers reach the single factory
 * object through Instance, which creates it lazily on first access.
 */
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Validation
{
    public sealed class XPDLValidatorFactory
    {
        private static XPDLValidatorFactory instance;

        private XPDLValidatorFactory()
        {
        }

        public static XPDLValidatorFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new XPDLValidatorFactory();
                }
                return instance;
            }
        }

        /// <summary>
        /// Each call builds a new validator instead of reusing an earlier one.
        /// </summary>
        public IValidator CreateValidator(ValidationType type)
        {
            switch (type)
            {
                case ValidationType.Intra:
                    return new IntraValidator();
                case ValidationType.Inter:
                    return new InterValidator();
                // Any other value, including an undefined integer cast to ValidationType, yields a
                // DeepValidator.
                default:
                    return new DeepValidator();
            }
        }
    }
}
