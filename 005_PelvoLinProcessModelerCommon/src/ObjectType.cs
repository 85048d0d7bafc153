using System;

namespace PelvoLin.ProcessModeler.Common
{
	/// <summary>
	/// Type codes of the objects that the repository stores.
	/// </summary>
	public sealed class ObjectType
	{
		private ObjectType()
		{
		}

		/// <summary>
		/// Type codes of repository documents: 1000 to 1999 are files (a document and its
		/// template next to each other), 2000 is a package.
		/// </summary>
		public sealed class Document
		{
			private Document()
			{
			}

			public const int BpmnDocument = 1000;
			public const int BpmnTemplate = 1001;
			public const int VisioDocument = 1020;
			public const int VisioTemplate = 1021;
			public const int WordDocument = 1030;
			public const int WordTemplate = 1031;
			public const int ExcelDocument = 1040;
			public const int ExcelTemplate = 1041;
			public const int PowerpointDocument = 1050;
			public const int PowerpointTemplate = 1051;
			public const int Package = 2000;
		}
	}
}
