/*
 * Defines the exception for a document that cannot be saved because another user holds its lock;
 * the message is fixed.
 */
using System;

namespace PelvoLin.ProcessModeler.Database.Exceptions
{
	/// <summary>
	/// Summary description for CheckedOutByAnotherUserException.
	/// </summary>
	public class CheckedOutByAnotherUserException : Exception
	{
		public CheckedOutByAnotherUserException() : base("The document is locked by another user and cannot be saved")
		{}
	}
}
