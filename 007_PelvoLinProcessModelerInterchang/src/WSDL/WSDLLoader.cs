using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public delegate void RunStateChangedEventHandler(bool running);

	public delegate void StartLoadingDocumentEventHandler(string location);

	public delegate void LoadingStoppedEventHandler();

	/// <summary>
	/// Loads the WSDL documents of a suite that are not loaded yet from their locations (files or
	/// web addresses, these through the given proxy), one after the other on a worker thread. The
	/// events are raised on the thread that called StartLoading when it has a synchronization
	/// context (a form's), otherwise on the worker. A document that cannot be loaded stays
	/// unloaded; the failure is logged.
	/// </summary>
	public class WSDLLoader
	{
		private readonly ArrayList wsdlDocuments;
		private readonly string proxy;
		private readonly string basePath;
		private SynchronizationContext context;
		private Thread worker;
		private volatile bool stopped;

		public event RunStateChangedEventHandler RunStateChanged;
		public event StartLoadingDocumentEventHandler StartLoadingDocument;
		public event LoadingStoppedEventHandler LoadingStopped;

		/// <summary>
		/// Relative locations are taken relative to basePath (the folder of the document that
		/// refers to the WSDLs); an empty proxy means a direct connection.
		/// </summary>
		public WSDLLoader(ICollection wsdlDocuments, string proxy, string basePath)
		{
			this.wsdlDocuments = new ArrayList(wsdlDocuments);
			this.proxy = proxy;
			this.basePath = basePath;
		}

		public void StartLoading()
		{
			if (worker != null)
				return;
			stopped = false;
			context = SynchronizationContext.Current;
			worker = new Thread(Run);
			worker.IsBackground = true;
			worker.Start();
		}

		/// <summary>
		/// Loads no further document; LoadingStopped is raised when the current one is done.
		/// </summary>
		public void Abort()
		{
			stopped = true;
		}

		/// <summary>
		/// Like Abort, and forgets the worker, so loading can be started again.
		/// </summary>
		public void StopLoading()
		{
			stopped = true;
			worker = null;
		}

		private void Run()
		{
			Raise(delegate { if (RunStateChanged != null) RunStateChanged(true); });
			foreach (WSDLDocument wsdlDocument in wsdlDocuments)
			{
				if (stopped)
					break;
				if (wsdlDocument.Loaded || wsdlDocument.Location == null)
					continue;
				string location = wsdlDocument.DisplayLocation;
				Raise(delegate { if (StartLoadingDocument != null) StartLoadingDocument(location); });
				try
				{
					Load(wsdlDocument);
				}
				catch (Exception exception)
				{
					PMLogger.Instance.ErrorLog(GetType(), location + ": " + exception.Message);
				}
			}
			Raise(delegate { if (RunStateChanged != null) RunStateChanged(false); });
			Raise(delegate { if (LoadingStopped != null) LoadingStopped(); });
		}

		private void Load(WSDLDocument wsdlDocument)
		{
			WSDLLocation location = wsdlDocument.Location;
			string absoluteLocation;
			Uri uri;
			if (basePath != null && basePath.Length > 0)
				absoluteLocation = location.AbsoluteLocation(basePath + Path.DirectorySeparatorChar);
			else if (Uri.TryCreate(location.Location, UriKind.Absolute, out uri))
				absoluteLocation = uri.AbsoluteUri;
			else
				absoluteLocation = new Uri(Path.GetFullPath(location.Location)).AbsoluteUri;
			WebRequest request = WebRequest.Create(absoluteLocation);
			if (!location.IsFile && proxy != null && proxy.Length > 0)
				request.Proxy = new WebProxy(proxy, true);
			using (WebResponse response = request.GetResponse())
			using (Stream stream = response.GetResponseStream())
			{
				XmlTextReader reader = new XmlTextReader(absoluteLocation, stream);
				// Loaded on the worker, made known to the suite's users with the next event.
				wsdlDocument.Initialize(reader);
				reader.Close();
			}
		}

		private void Raise(SendOrPostCallback callback)
		{
			if (context != null)
				context.Send(callback, null);
			else
				callback(null);
		}
	}
}
