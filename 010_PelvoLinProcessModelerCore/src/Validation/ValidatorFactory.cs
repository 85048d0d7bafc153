namespace PelvoLin.ProcessModeler.Core.Validation
{
	/// <summary>
	/// Makes the validators of the BPMN rules, and holds the options of all validators.
	/// </summary>
	public sealed class ValidatorFactory
	{
		private static ValidatorFactory instance;
		private ValidationParameter parameter;

		private ValidatorFactory()
		{
		}

		public static ValidatorFactory Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new ValidatorFactory();
				}
				return instance;
			}
		}

		/// <summary>
		/// The options (bit flags) that the validators of all rule sets read.
		/// </summary>
		public ValidationParameter Parameter
		{
			get { return parameter; }
			set { parameter = value; }
		}

		/// <summary>
		/// A new validator of the BPMN rules of the given kind; any kind other than intra and
		/// inter gets the deep validator.
		/// </summary>
		public IValidator CreateValidator(ValidationType type)
		{
			switch (type)
			{
				case ValidationType.Intra:
					return new BPMNIntraValidator();
				case ValidationType.Inter:
					return new BPMNInterValidator();
				default:
					return new BPMNDeepValidator();
			}
		}
	}
}
