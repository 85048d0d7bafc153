namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	using Core.Simulation;

	/// <summary>
	/// Der LogProvider ist zum Verwalten und Ausgeben von Log-Einträgen verantwortlich. 
	/// Andere Benutzerkomponenten können sich bei dem LogProvider anmelden um Log-Einträge zu empfangen.
	/// </summary>
	public class LogProvider
	{
		public LogProvider()
		{
		}

		public event AddLogEventHandler AddLog;
		public event ClearLogEventHanlder ClearLog;

		public void OnAddLog(SimulationToken token, LogAction action)
		{
			// Without this check, raising an event with no subscribers would throw a
			// NullReferenceException.
			if(AddLog != null)
			{
				AddLog(token, action);
			}
		}

		public void OnClearLog()
		{
			if(ClearLog != null)
			{
				ClearLog();
			}
		}
	}
}
