using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Validation
{
	/// <summary>
	/// Makes the validators of the XPDL 1.0 (Carnot) export rules, one for each kind of check.
	/// </summary>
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
		/// A new validator on each call: intra checks for Intra, inter checks for Inter, the deep
		/// (process structure) checks for any other kind.
		/// </summary>
		public IValidator CreateValidator(ValidationType type)
		{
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
