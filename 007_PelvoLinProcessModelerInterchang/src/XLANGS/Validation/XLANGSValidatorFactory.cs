/*
 * Hands out validators for the XLANGS interchange through one lazily created shared factory.
 * Callers read Instance and then ask CreateValidator for a validator that matches a
 * ValidationType.
 */
using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Validation
{
    public sealed class XLANGSValidatorFactory
    {
        private static XLANGSValidatorFactory instance;

        //Singleton
        private XLANGSValidatorFactory()
        {

        }

        public static XLANGSValidatorFactory Instance
        {
            get
            {
                // The factory is built on the first read of Instance, and every later read returns
                // that same object.
                if (instance == null)
                {
                    instance = new XLANGSValidatorFactory();
                }

                return instance;
            }
        }

        /// <summary>
        /// This method creates an IValidator based on the given ValidationType
        /// </summary>
        /// <param name="type">Requested ValidationType</param>
        /// <returns>Created IValidator </returns>
        public IValidator CreateValidator(ValidationType type)
        {
            // Intra and Inter each map to their own validator, and any other ValidationType value
            // falls through to DeepValidator.
            switch (type)
            {
                case ValidationType.Intra:
                    return new IntraValidator();
                case ValidationType.Inter:
                    return new InterValidator();
                default:
                    return new DeepValidator();
            }
        }
    }
}
