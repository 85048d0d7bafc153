using System;

namespace PelvoLin.ProcessModeler.Core.Exception
{
	/// <summary>
	/// An error while working with the repository (access, permissions, licence limits,
	/// cancelled transfers).
	/// </summary>
	[Serializable]
	public class RepositoryException : PmException
	{
		public RepositoryException()
			: base(Util.CoreResourceHelper.Instance.GetStringValueOrEmpty("pmr.error.repository", false))
		{
		}

		public RepositoryException(string message)
			: base(message)
		{
		}

		public RepositoryException(string message, string title)
			: base(message, title)
		{
		}

		public RepositoryException(string message, ExceptionLevel level)
			: base(message, level)
		{
		}
	}
}
