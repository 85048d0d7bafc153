/*
 * Exception whose fixed message says the operation has been canceled.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.Exceptions
{
	public class CanceledException : System.Exception
	{
		public CanceledException() 
			: base("The operation has been canceled")
		{
		}
	}
}
