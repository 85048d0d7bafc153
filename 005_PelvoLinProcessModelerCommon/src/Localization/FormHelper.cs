using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Common.Localization
{
	/// <summary>
	/// Helps the forms and controls of the add-in: localizing them and checking their input.
	/// </summary>
	public class FormHelper
	{
		private static FormHelper instance;

		private FormHelper()
		{
		}

		public static FormHelper Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new FormHelper();
				}
				return instance;
			}
		}

		/// <summary>
		/// Replaces the texts of the form (a Control that implements ILocalizableForm) and of its
		/// children by the strings of the form's resources, the texts being the keys. Returns the
		/// manager so the form can look up more strings.
		/// </summary>
		public FormResourceManager LocalizeResources(ILocalizableForm form, Assembly assembly)
		{
			FormResourceManager formResourceManager =
				new FormResourceManager(form.ResourceManagerBaseName, assembly, form.Components);
			Control control = form as Control;
			if (control != null)
			{
				formResourceManager.Localize(control);
			}
			return formResourceManager;
		}

		/// <summary>
		/// Puts the typed text of the box back into its range: a number outside Minimum..Maximum is
		/// set to the nearest bound, a text that is no number gets the last valid value back.
		/// </summary>
		public void ValidateNumericUpDown(NumericUpDown numericUpDown)
		{
			decimal typed;
			if (decimal.TryParse(numericUpDown.Text, NumberStyles.Number, CultureInfo.CurrentCulture, out typed))
			{
				typed = Math.Max(numericUpDown.Minimum, Math.Min(numericUpDown.Maximum, typed));
				numericUpDown.Value = typed;
				numericUpDown.Text = typed.ToString("F" + numericUpDown.DecimalPlaces, CultureInfo.CurrentCulture);
			}
			else
			{
				numericUpDown.Text = numericUpDown.Value.ToString("F" + numericUpDown.DecimalPlaces, CultureInfo.CurrentCulture);
			}
		}
	}
}
