/*
 * A COM add-in entry point that hands each IDTExtensibility2 lifecycle call to one inner
 * VisioConnect object, created in the constructor. The constructor also prepares the log file and
 * logger settings from Preferences, so logging is configured before the host calls OnConnection.
 */
using System;
using Extensibility;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;
using System.IO;

namespace PelvoLin.ProcessModeler.VisioConnect
{
	/// <summary>
	///   Der Befehlsziel für ein externes Add-In. Beachten Sie, dass sich dieses Objekt
	///   dieses Objekt von COM-erstelltem Code aufgerufen werden muss: es kann nicht über ein
	///   Konstruktoraufruf interaktiv erstellt werden.
	/// </summary>
	[GuidAttribute("1C71BB08-0ACE-4EEA-ABD7-603AA99A0B6A"), ProgId("ProcessModelerVisioConnect.Connect")]
	public class Connect : IDTExtensibility2
	{
		private object applicationObject;
		protected object addInInstance;
        /// <summary>
        /// Created once per Connect instance; every lifecycle method below delegates to it.
        /// </summary>
        private PelvoLin.ProcessModeler.Addin.VisioConnect visioConnect;

		public Connect()
		{
			this.visioConnect = new PelvoLin.ProcessModeler.Addin.VisioConnect();
			InitLogger();
		}

		public void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, 
			ref Array custom)
		{
			// Visual styles apply only to controls created afterwards, so this runs before the
			// inner add-in code creates any forms.
			Application.EnableVisualStyles();

			this.applicationObject = application;
			this.addInInstance = addInInst;

            // The host application object is passed on as a plain object.
            this.visioConnect.OnConnection(this.applicationObject);
		}
		public void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom)
		{
            this.visioConnect.OnDisconnection();
		}

		public void OnAddInsUpdate(ref Array custom)
		{
			this.visioConnect.OnAddInsUpdate(ref custom);
		}

		public void OnStartupComplete(ref Array custom)
		{
            this.visioConnect.OnStartupComplete(ref custom);
		}

		public void OnBeginShutdown(ref Array custom)
		{
            this.visioConnect.OnBeginShutdown(ref custom);
		}

		private void InitLogger()
		{
			try
			{
				FileInfo logFile = new FileInfo(Preferences.Instance.GetLogFilePath());
				// A missing file is created with one header line; an existing file is trimmed of
				// old entries instead.
				if (logFile.Exists == false)
				{
					using(StreamWriter writer = logFile.CreateText())
					{
						writer.WriteLine("Log file created: " + logFile.FullName);
					}
				}
				else
				{
					// A failed clean-up is swallowed, so the logger is still configured with the
					// untrimmed file.
					try
					{
						// remove old log entries
						PMLogger.Instance.CleanUpLogFile(logFile.FullName);
					}
					catch
					{
					}
				}
				// Level, hibernate level and exclusive-lock flag come from Preferences; the path
				// is the file just created or checked above.
				PMLogger.Instance.SetLogConfiguration(Preferences.Instance.GetInt(Preferences.EntryId.LogLevel),
					Preferences.Instance.GetInt(Preferences.EntryId.HibernateLevel), 
					logFile.FullName,
					Preferences.Instance.GetBool(Preferences.EntryId.UseExclusiveLock));
				
				PMLogger.Instance.Log(null, "Initializing the Process Modeler plugin for Visio (" + 
					BuildInfo.GetInstance().ToString() + ")");
				PMLogger.Instance.Log(null, "Process Modeler version: " + BuildInfo.GetInstance().ToString());
			}
			catch (Exception ex)
			{
				// Any failure while preparing the file or reading preferences ends here, so the
				// constructor itself does not throw from InitLogger.
				PMLogger.Instance.Log(ex);
			}
		}
	}
}
