/*
 * Stores a WSDL location either as a parsed absolute Uri or, when parsing fails, as the raw
 * string; MakeFromString picks which. Every property uses the Uri when it is set. Equality and
 * hashing both go through Location, so two instances made from the same text compare equal.
 */
using System;

namespace PelvoLin.ProcessModeler.Interchange.WSDL
{
	public class WSDLLocation
	{
		private Uri uri;
		private string location;
		
		protected WSDLLocation(Uri uri)
		{
			this.uri = uri;
		}
		
		protected WSDLLocation(string location)
		{
			this.location = location;
		}

		public string DisplayLocation
		{
			get
			{
				// File URIs are shown as local paths, and other URIs as absolute URIs.
				return (this.uri != null) ? (this.uri.IsFile ? this.uri.LocalPath : this.uri.AbsoluteUri) : this.location;
			}
		}
		
		public string Location
		{
			get
			{
				return (this.uri != null) ? this.uri.AbsoluteUri : this.location;
			}
		}
		
		public bool IsFile
		{
			get
			{
				// A raw, unparsed location is treated as a file.
				return (this.uri == null) || this.uri.IsFile;
			}
		}
		
		public string AbsoluteLocation(string basePath)
		{
			if (this.uri != null)
			{
				return this.uri.AbsoluteUri;
			}
			else
			{
				Uri baseUri = new Uri(basePath);
				Uri resultUri = new Uri(baseUri, this.location);
				return resultUri.AbsoluteUri;
			}
		}
		
		public override string ToString()
		{
			return this.Location;
		}
		
		public override bool Equals(Object obj)
		{
			return ((obj is WSDLLocation) && this.Location.Equals(((WSDLLocation)obj).Location));
		}
		
		public override int GetHashCode()
		{
			return this.Location.GetHashCode();
		}
		
		public static WSDLLocation MakeFromString(string location)
		{
			try
			{
				// A relative path such as "a.wsdl" makes this constructor throw, and the location
				// is then kept as the raw string.
				Uri u = new Uri(location);
				return new WSDLLocation(u);
			}
			catch (Exception)
			{
				return new WSDLLocation(location);
			}
		}
	}
}
