namespace PelvoLin.ProcessModeler.Addin.Validation.PM
{
	/// <summary>
	/// Erstellt Validierungsobjekte für <code>ProcessModeler</code>.
	/// </summary>
	public sealed class PMValidatorFactory
	{
		#region Fields
		// Instanz des Validator, die von anderen Assemblies verwendet wird
		private static PMValidatorFactory instance;
		#endregion
		
		/// <summary> 
		/// Privater Konstruktor.
		/// </summary>
		private PMValidatorFactory()
		{
		}
		
		/// <summary>
		/// Erstellt im Bedarfsfall eine neue <code>PMValidatorFactory</code>-Instanz.
		/// </summary>
		/// <returns>Neue <code>PMValidatorFactory</code>-Instanz</returns>
		public static PMValidatorFactory Instance
		{
			// Created on first access, and the same instance is returned afterwards.
			get
			{
				if (instance == null)
				{
					instance = new PMValidatorFactory();
				}
				return instance;
			}
		}
		
		/// <summary>
		/// Erstellt einen neuen Validator in Abhängigkeit des Prüfungstyps.
		/// </summary>
		/// <param name="type">Prüfungstyp</param>
		/// <returns>Erstellter Validator</returns>
		public PelvoLin.ProcessModeler.Core.Validation.IValidator CreateValidator(PelvoLin.ProcessModeler.Core.Validation.ValidationType type)
		{
			// Each call creates a new validator.
			switch (type)
			{
				// Intra-Prüfungen
				case PelvoLin.ProcessModeler.Core.Validation.ValidationType.IntraValidation:
					return new IntraValidator();
					
					// Inter-Prüfungen
				case PelvoLin.ProcessModeler.Core.Validation.ValidationType.InterValidation:
					return new InterValidator();
					
					// Deep-Prüfungen
				default:
					// Every type other than Intra and Inter, including values outside the enum,
					// yields a DeepValidator.
					return new DeepValidator();
			}
		}
	}
}
