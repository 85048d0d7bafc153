/*
 * Integration tests against a live repository database, reached through the DBAccess singleton. A
 * collection fixture registers one connection as default and active, then initialises DBAccess
 * once for every test in the "Repository" collection. Writes run between BeginGlobalOperation and
 * Commit, which closes the operation and fails the test if its error flag was set. NewFolder and
 * SaveNewDocument give each test rows with GUID names, so tests share the database without
 * depending on one another's data.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Xunit;

using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.Exceptions;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;

namespace ProcessModeler.Tests.Database
{
	/// <summary>
	/// Stores the MySQL connection of scripts/database.sh (127.0.0.1, database, user and password
	/// from PMREP_* or their defaults) as the default client connection and opens DBAccess on it.
	/// </summary>
	public class RepositoryFixture
	{
		/// <summary>
		/// Kept so tests can clone it or test it again, as WrongPasswordIsRefused does.
		/// </summary>
		public readonly MySqlConnectionConfig Connection;

		public RepositoryFixture()
		{
			// Only the host is fixed here; database, user, password and port come from environment
			// variables through Setting, each with a fallback.
			Connection = new MySqlConnectionConfig("pmrep-tests", "Tests", "127.0.0.1",
				Setting("PMREP_DATABASE", "pmrep"), Setting("PMREP_USER", "pmrep"), Setting("PMREP_PASSWORD", "pmrep"), Setting("PMREP_PORT", "3306"));
			Connection.SchemaName = Connection.Database;
			ConnectionConfigurations configurations = new ConnectionConfigurations();
			configurations.InsertConnectionConfig(Connection);
			configurations.DefaultConnectionConfigId = Connection.Id;
			configurations.StoreToRegistry();
			ConnectionConfigurations.ActiveConnectionConfigId = Connection.Id;
			// Init runs last, after the configuration is stored and made active; the first test
			// checks that DBAccess.Instance reports this host.
			DBAccess.Init();
		}

		private static string Setting(string name, string fallback)
		{
			string value = Environment.GetEnvironmentVariable(name);
			// An empty variable counts as unset, so PMREP_PORT="" still gives "3306".
			return string.IsNullOrEmpty(value) ? fallback : value;
		}
	}

	/// <summary>
	/// xUnit builds the fixture once for the collection and does not run its tests in parallel with
	/// each other, which matters because the global operation lives on one shared DBAccess
	/// instance.
	/// </summary>
	[CollectionDefinition("Repository")]
	public class RepositoryCollection : ICollectionFixture<RepositoryFixture> { }

	[Collection("Repository")]
	public class RepositoryTests
	{
		private readonly RepositoryFixture fixture;

		public RepositoryTests(RepositoryFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void SessionOpensThroughTheStoredConnectionConfiguration()
		{
			Assert.Equal("127.0.0.1", DBAccess.Instance.ConnectionConfiguration.Host);
			Assert.True(DBAccess.CheckServerAvailability());
			Assert.Equal("2.2.1103", new AccessQuery().GetRepositoryVersion());
		}

		[Fact]
		public void WrongPasswordIsRefused()
		{
			// The fixture's connection is cloned so its password stays intact for the other tests.
			MySqlConnectionConfig wrong = (MySqlConnectionConfig)fixture.Connection.Clone();
			wrong.Password = fixture.Connection.Password + "-wrong";
			// TestConnection returns the failure instead of throwing, and returns null on success,
			// as the last line checks.
			Exception refused = DBAccess.TestConnection(wrong);
			Assert.NotNull(refused);
			Assert.Contains("denied", refused.ToString());
			Assert.Null(DBAccess.TestConnection(fixture.Connection));
		}

		[Fact]
		public void FolderAndDocumentWithElementsAreStoredAndReadBack()
		{
			FolderData folder = NewFolder();
			DocumentData document = SaveNewDocument(folder, false);

			XmlOutputQuery output = new XmlOutputQuery();
			string taskGuid = Guid.NewGuid().ToString();
			// Element, attribute and hyperlink are written in one global operation and committed
			// together.
			DBAccess.Instance.BeginGlobalOperation();
			TElement task = output.SaveElementToDatabaseQuery(document, "Check order", "Task", true, taskGuid);
			// The attribute has no parent (null), so it is a root attribute of the task; the last
			// argument ends up in ValueList, as AssertPriorityUnderProperties shows with 2.
			TAttribute attribute = output.InsertAttributeToDatabaseQuery(document, null, task, null, (int)XmlOutputQuery.Category.ElementBPMN,
				"Name", "String", string.Empty, null, (int)XmlOutputQuery.ValueType.String, "Check order", true,
				int.MaxValue, DateTime.MaxValue, 0, decimal.MaxValue, int.MaxValue);
			output.InsertHyperlinkToDatabaseQuery(attribute, (int)XmlOutputQuery.Category.ElementBPMN, "http://example.org/order", "Order");
			Commit();

			DocumentData stored = DocumentData.LoadFromDB(document.DocumentId);
			Assert.Equal(document.Name, stored.Name);
			Assert.Equal("Content", Encoding.UTF8.GetString(stored.DocumentBinaryData.Content));
			ElementData element = Assert.Single(stored.Elements.Cast<ElementData>());
			Assert.Equal(taskGuid, element.Guid);
			Assert.Equal("Task", element.Type);
			AttributeData storedAttribute = Assert.Single(stored.Attributes.Cast<AttributeData>());
			Assert.Equal("Check order", storedAttribute.ValueString);
			// LnRootElement ties the attribute back to the task that was just saved.
			Assert.Equal(element.ElementId, storedAttribute.LnRootElement.ElementId);
			Assert.Equal("http://example.org/order", ((HyperlinkData)Assert.Single(storedAttribute.Hyperlinks.Cast<HyperlinkData>())).Address);

			IList inFolder = new FolderQuery().GetReferencedDocumentsQuery(folder);
			// The query gives one row per document, each row a list whose first item is the
			// TDocument; the new folder holds only this document, so exactly one row comes back.
			TDocument listed = (TDocument)((IList)Assert.Single(inFolder.Cast<IList>()))[0];
			Assert.Equal(document.DocumentId, listed.DocumentId);
		}

		[Fact]
		public void CheckOutRefusesTheSaveOfAnotherUser()
		{
			DocumentData document = SaveNewDocument(NewFolder(), true);
			// The document is locked under another user name, and then a fresh load is checked for
			// that lock.
			DocumentData.CheckOutDocument(document.DocumentId, "another-user");

			DocumentData mine = DocumentData.LoadFromDB(document.DocumentId);
			Assert.True(mine.CheckedOutByAnotherUser);
			Assert.True(mine.ReadOnly);
			Assert.Throws<CheckedOutByAnotherUserException>(() => mine.SaveFileToRepository(true));
		}

		[Fact]
		public void SecondSaveListsTheFirstRevisionInTheHistory()
		{
			DocumentData document = SaveNewDocument(NewFolder(), true);
			// Saving a new document leaves its history empty.
			Assert.Empty(DocumentData.LoadFromDB(document.DocumentId).HistoryDocuments);

			DocumentData second = DocumentData.LoadFromDB(document.DocumentId);
			second.Description = "second";
			DBAccess.Instance.BeginGlobalOperation();
			// A second save with a new revision copies the stored revision, with its description
			// "first" and its Guid, into the history.
			second.SaveFileToRepository(true);
			Commit();

			DocumentData stored = DocumentData.LoadFromDB(document.DocumentId);
			Assert.Equal("second", stored.Description);
			DocumentData history = Assert.Single(stored.HistoryDocuments.Cast<DocumentData>());
			Assert.Equal(DocumentLocation.History, history.Location);
			Assert.Equal("first", history.Description);
			Assert.Equal(document.Guid, history.Guid);
		}

		[Fact]
		public void SaveThatTheRepositoryRefusesAtTheCommitIsReportedAsFailed()
		{
			// keywords longer than the 255 characters that the repository's column holds: the row is
			// written at the end of the operation, where the database refuses it
			DocumentData document = SaveNewDocument(NewFolder(), true);
			// Sixty words of 5 characters plus 59 separators make 60 * 5 + 59 = 359 characters,
			// which is more than the 255 the column holds.
			string keywords = string.Join(";", Enumerable.Repeat("order", 60));
			// the save's operation, and one that writes at the commit (as a check-in's does)
			foreach (bool autoFlush in new[] { false, true })
			{
				DocumentData second = DocumentData.LoadFromDB(document.DocumentId);
				second.Keywords = keywords;
				DBAccess.Instance.BeginGlobalOperation(autoFlush);
				second.SaveFileToRepository(true);
				// No error is flagged yet, because the row is only written at the close.
				Assert.False(DBAccess.Instance.GlobalOperationErrorOccured);
				// This test expects true from closing the refused save; the message treats false
				// as the failure being reported as done.
				Assert.True(DBAccess.Instance.CloseGlobalOperation(), "The failed save was reported as done, flushing " + (autoFlush ? "at the commit" : "before it"));
				DocumentData stored = DocumentData.LoadFromDB(document.DocumentId);
				// Neither the keywords nor the history copy of the failed save is stored, so the
				// next pass starts from the same state.
				Assert.Null(stored.Keywords);
				Assert.Empty(stored.HistoryDocuments);
			}
		}

		[Fact]
		public void CopiesOfADocumentKeepItsAttributeHierarchy()
		{
			DocumentData document = SaveNewDocument(NewFolder(), true);
			XmlOutputQuery output = new XmlOutputQuery();
			DBAccess.Instance.BeginGlobalOperation();
			TElement task = output.SaveElementToDatabaseQuery(document, "Check order", "Task", true, Guid.NewGuid().ToString());
			TAttribute properties = output.InsertAttributeToDatabaseQuery(document, null, task, null, (int)XmlOutputQuery.Category.ElementBPMN,
				"Properties", "String", string.Empty, null, (int)XmlOutputQuery.ValueType.String, string.Empty, true,
				int.MaxValue, DateTime.MaxValue, 0, decimal.MaxValue, int.MaxValue);
			// Priority is written as a child of Properties, with 2 as its last argument.
			output.InsertAttributeToDatabaseQuery(document, null, task, properties, (int)XmlOutputQuery.Category.ElementBPMN,
				"Priority", "String", string.Empty, null, (int)XmlOutputQuery.ValueType.String, "High", true,
				int.MaxValue, DateTime.MaxValue, 0, decimal.MaxValue, 2);
			Commit();

			// A save with a new revision copies the stored revision into the history.
			DocumentData second = DocumentData.LoadFromDB(document.DocumentId);
			DBAccess.Instance.BeginGlobalOperation();
			second.SaveFileToRepository(true);
			Commit();
			AssertPriorityUnderProperties(Assert.Single(DocumentData.LoadFromDB(document.DocumentId).HistoryDocuments.Cast<DocumentData>()));

			// As a new head takes the relations of another revision.
			DocumentData head = SaveNewDocument(NewFolder(), false);
			DBAccess.Instance.BeginGlobalOperation();
			head.RemoveElementRelation();
			output.CopyXmlRelationQuery(DocumentData.LoadFromDB(document.DocumentId), head);
			Commit();
			AssertPriorityUnderProperties(DocumentData.LoadFromDB(head.DocumentId));
		}

		private static void AssertPriorityUnderProperties(DocumentData copy)
		{
			// Single throws if a name appears twice, so a copy that duplicated attributes would
			// fail here too.
			AttributeData[] attributes = copy.Attributes.Cast<AttributeData>().ToArray();
			AttributeData priority = attributes.Single(a => a.Name == "Priority");
			Assert.Equal(attributes.Single(a => a.Name == "Properties").AttributeId, priority.LnParent.AttributeId);
			Assert.Equal(2, priority.ValueList);
		}

		[Fact]
		public void InsertWithoutRepositoryLicenceIsRefused()
		{
			DocumentData document = DocumentData.CreateEmptyDocumentData();
			document.Name = "Unlicensed " + Guid.NewGuid();
			// The insert is called directly, outside a global operation, and is expected to throw
			// while leaving DocumentId at 0.
			Assert.ThrowsAny<Exception>(() => new DocumentQuery().InsertDocumentToRepositoryQuery(document, Encoding.UTF8.GetBytes("x"), null, null, null, int.MaxValue, false, 0));
			Assert.Equal(0, document.DocumentId);
		}

		/// <summary>
		/// Ends the global operation; its error flag is read first, as the add-in's jobs do.
		/// </summary>
		private static void Commit()
		{
			bool failed = DBAccess.Instance.GlobalOperationErrorOccured;
			DBAccess.Instance.CloseGlobalOperation();
			// The assertion comes after the close, so a failed operation is still closed and the
			// next test can begin its own.
			Assert.False(failed);
		}

		private static FolderData NewFolder()
		{
			// The GUID in the name gives each test its own folder, which the single-row check in
			// FolderAndDocumentWithElementsAreStoredAndReadBack relies on.
			return new FolderQuery().InsertFolderQuery(new TFolder(null, "Tests " + Guid.NewGuid()));
		}

		/// <summary>
		/// As the add-in saves a file document into a folder: document fields, binary content, the
		/// folder link, all in one global operation.
		/// </summary>
		private static DocumentData SaveNewDocument(FolderData folder, bool newRevision)
		{
			DocumentData document = DocumentData.CreateEmptyDocumentData();
			document.Name = "Order " + Guid.NewGuid();
			document.Guid = Guid.NewGuid().ToString();
			document.Type = 1000;
			document.Filename = "order.vsd";
			document.Description = "first";
			document.RevisionString = new Revision().ToString();
			document.DocumentBinaryData = DocumentBinaryData.CreateDocumentBinaryData(null, null, null, Encoding.UTF8.GetBytes("Content"));

			FolderDocumentData folderDocument = FolderDocumentData.CreateEmptyFolderDocumentData();
			folderDocument.DocumentData = document;
			folderDocument.FolderData = folder;

			DBAccess.Instance.BeginGlobalOperation();
			// With newRevision false the document is saved without a new revision, as
			// CopiesOfADocumentKeepItsAttributeHierarchy does for its head.
			document.SaveFileToRepository(newRevision);
			folderDocument.SaveFolderDocumentData();
			Commit();
			// An id above 0 shows that the committed save assigned the document its database id.
			Assert.True(document.DocumentId > 0);
			return document;
		}
	}
}
