using PelvoLin.ProcessModeler.Core.Validation;

namespace PelvoLin.ProcessModeler.Core.Simulation.Validator
{
	/// <summary>
	/// Makes the validators of the simulation rules: one for the checks of an element's own
	/// values (Error/Intra), one for an element and its neighbours (Warning/Inter), one for a
	/// whole process (Syntax/Deep).
	/// </summary>
	public sealed class SimulationValidatorFactory
	{
		private static SimulationValidatorFactory instance;

		private SimulationValidatorFactory()
		{
		}

		public static SimulationValidatorFactory Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new SimulationValidatorFactory();
				}
				return instance;
			}
		}

		/// <summary>
		/// A new validator of the kind; any kind other than Intra and Inter gets the deep one.
		/// </summary>
		public IValidator CreateValidator(ValidationType type)
		{
			switch (type)
			{
				case ValidationType.Intra:
					return new SimulationIntraValidator();
				case ValidationType.Inter:
					return new SimulationInterValidator();
				default:
					return new SimulationDeepValidator();
			}
		}
	}
}
