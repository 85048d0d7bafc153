/*
 * Contract for a preferences page: initialize, store, check settings, load.
 */
namespace PelvoLin.ProcessModeler.Addin.Preference
{
	public interface IPreferencesControl
	{
		void Init(VisioDocument visioDocument);

		bool StorePreferences();

		bool ControlSettings();

		void LoadPreferences(bool loadDefault, bool resetAll);
	}
}
