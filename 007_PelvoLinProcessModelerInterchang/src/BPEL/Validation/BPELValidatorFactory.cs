/*
 * Hands out BPEL validators through one lazily created shared factory. Callers take Instance and
 * ask CreateValidator for a validation kind, and each validator is built around the WSDL suite
 * passed in.
 */
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Interchange.WSDL;

namespace PelvoLin.ProcessModeler.Interchange.BPEL.Validation
{
    public sealed class BPELValidatorFactory
    {
        #region members

        private static BPELValidatorFactory instance = null;

        #endregion

        #region constructor

        private BPELValidatorFactory() { }

        #endregion

        #region properties

        public static BPELValidatorFactory Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new BPELValidatorFactory();
                }

                return instance;
            }
        }

        #endregion

        #region methods

        public IValidator CreateValidator(ValidationType type, WSDLSuite wsdlSuite)
        {
            switch (type)
            {
                case ValidationType.IntraValidation:
                    {
                        return new IntraValidator(wsdlSuite);
                    }
                case ValidationType.InterValidation:
                    {
                        return new InterValidator(wsdlSuite);
                    }
                // Any type other than intra or inter validation falls back to a deep validator,
                // including a value not named in the enum, so a validator is always returned.
                default:
                    {
                        return new DeepValidator(wsdlSuite);
                    }
            }
        }

        #endregion
    }
}
