using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using Extensibility;
using log4net;
using VisioApplication = Microsoft.Office.Interop.Visio.Application;
using VisioDocument = Microsoft.Office.Interop.Visio.Document;

using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using PelvoLin.ProcessModeler.Addin.Menu;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.Repository.Code;
using PelvoLin.ProcessModeler.Addin.Repository.Explorer;
using PelvoLin.ProcessModeler.Addin.Repository.Filehandling;
using PelvoLin.ProcessModeler.Addin.Repository.Transaction;
using PelvoLin.ProcessModeler.Addin.RiskControl;
using PelvoLin.ProcessModeler.Addin.Util;
using RiskControls = PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl.RiskControl;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Exception;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Database.Configuration;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Database.Queries;
using PelvoLin.ProcessModeler.Database.Transport;
using ProcessModeler.Tests.Database;
using static ProcessModeler.Tests.AddinStart;

namespace ProcessModeler.Tests.Addin.Repository
{
	/// <summary>
	/// The repository jobs of the add-in (Repository/Code, which the Repository menu and the explorer
	/// call) against the MariaDB of scripts/database.sh, and the add-in's access rule on it.
	/// </summary>
	[Collection("Repository")]
	public class RepositoryJobTests
	{
		private readonly RepositoryFixture fixture;

		public RepositoryJobTests(RepositoryFixture fixture)
		{
			this.fixture = fixture;
		}

		[Fact]
		public void ClientWithoutTheEnterpriseLicenceLeavesTheRepositoryOffline()
		{
			// the evaluation licence is Professional: no Repository feature, so the client does not connect
			RepositoryAccessPermission.ResetCurrentConnectionId();
			RepositoryAccessPermission permission = null;
			Assert.Empty(CloseMessageBoxes(() => permission = new RepositoryAccessPermission(true)));

			Assert.False(permission.HasPermission(RepositoryFunction.Open));
			Assert.False(permission.HasPermission(RepositoryFunction.ChangeLicense));
			Assert.Equal(CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.offline"), permission.GetConnectionStateAsString());
		}

		[Fact]
		public void AdministratorIsStoppedAtTheMissingRepositoryLicence()
		{
			RepositoryAccessPermission.ResetCurrentConnectionId();
			ConnectionConfigurations.IsAdmin = true;
			try
			{
				// the administrator's connections are kept apart from the client's
				ConnectionConfigurations adminConnections = new ConnectionConfigurations();
				adminConnections.InsertConnectionConfig(fixture.Connection);
				adminConnections.DefaultConnectionConfigId = fixture.Connection.Id;
				adminConnections.StoreToRegistry();

				RepositoryAccessPermission permission = null;
				string[] messages = CloseMessageBoxes(() => permission = new RepositoryAccessPermission(true));

				// server, schema version and administrator rights pass; the repository holds no licence
				Assert.Equal(new[] { CoreResourceHelper.Instance.GetStringValue("repository.error.license.invalid.count") }, messages);
				Assert.False(permission.HasPermission(RepositoryFunction.Open));
				Assert.False(new FolderAccessPermission(NewFolder().FolderId).HasPermission(RepositoryFunction.Open));
				Assert.True(permission.HasPermission(RepositoryFunction.ChangeLicense));
				Assert.Equal(CoreResourceHelper.Instance.GetStringValue("pmr.connection.state.unlicensed"), permission.GetConnectionStateAsString());
			}
			finally
			{
				ConnectionConfigurations.IsAdmin = false;
				RepositoryAccessPermission.ResetCurrentConnectionId();
			}
		}

		[Fact]
		public void ExplorerListsTheChildFoldersOfAFolderBelowTheLicenceGate()
		{
			FolderData parent = NewFolder();
			FolderData child = new FolderQuery().InsertFolderQuery(new TFolder((TFolder)parent, "Orders"));

			// the explorer as the menu opens it: without the repository licence its folder tree stays empty
			RepositoryExplorerForm explorer = RepositoryExplorerFactory.Instance.CreateNew();
			try
			{
				explorer.Show();
				Assert.Empty(Descendants(explorer).OfType<TreeView>().Single(t => t.Name == "treeViewFolders").Nodes);
			}
			finally
			{
				RepositoryExplorerFactory.Instance.CloseAll();
			}

			// below the gate the explorer's folder node reads the child folders from the repository
			RepositoryNode node = new RepositoryNode(RepositoryAccessPermission.RepositoryId, parent, true, new RepositoryFolderTreeControl());
			Assert.Equal("Orders", node.GetChildFolderNode(child.FolderId).Text);
		}

		[Fact]
		public void FolderPastedOntoItsOwnSubfolderIsNotCopiedIntoItself()
		{
			FolderData parent = new FolderQuery().InsertFolderQuery(new TFolder((TFolder)new Folder().GetRootFolderData(), "Orders " + Guid.NewGuid()));
			FolderData child = new FolderQuery().InsertFolderQuery(new TFolder((TFolder)parent, "Open orders"));
			string copied = new ExplorerTransportItemCollection(false, new ExplorerTransportItem(parent.FolderId)).ToString();

			// the explorer's Paste and Paste unique copy of the copied folder on its subfolder, behind
			// their permission checks
			Assert.Empty(CloseMessageBoxes(() => ExplorerTransportItemCollection.MakeFromStringAndPasteTo(copied, new TransportTargetFolder(child.FolderId, null))));
			Assert.Empty(CloseMessageBoxes(() => ExplorerTransportItemCollection.MakeFromStringAndPasteUniqueCopyTo(copied, new TransportTargetFolder(child.FolderId, null))));

			Assert.Empty(new Folder().GetChildFolderDatas(child.FolderId));
		}

		[Fact]
		public void ProcessDocumentSavedToTheRepositoryOpensAgainWithItsShapes()
		{
			WithAddin(application =>
			{
				VisioDocument drawing = NewProcess(application, "Check order");

				// the Repository menu is hidden and its Save entry does nothing without the repository licence
				Assert.False(application.CommandBars.ActiveMenuBar.FindControl(Tag: "3000", Recursive: true).Visible);
				((Microsoft.Office.Core.CommandBarButton)application.CommandBars.ActiveMenuBar.FindControl(Tag: "3102", Recursive: true)).Execute();
				Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), f => f is SaveForm);

				// behind the licence gate: the menu's Save, the new document's first revision
				string revision = SaveThroughTheMenu(true);
				Assert.Equal("1", revision);
				FolderDocumentData saved = RepositoryDocument.Get(drawing).FolderDocumentData;
				Assert.Contains("Task", DocumentData.LoadFromDB(saved.DocumentData.DocumentId).Elements.Cast<ElementData>().Select(e => e.Type));
				Answering(() => { drawing.Close(); return 0; });
				// opened as the explorer opens a document of a folder, read-only
				Assert.Empty(Answering(() => CloseMessageBoxes(() => new Document().OpenDocument(FolderDocumentData.LoadFromDB(saved.DocumentData.DocumentId, saved.FolderId), true))));

				VisioDocument opened = application.ActiveDocument;
				Assert.NotSame(drawing, opened);
				Assert.Contains("Check order", opened.Pages[1].Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Select(s => s.Text));
				// the add-in's open handler takes over the link to the repository document
				Assert.Equal(saved.DocumentData.DocumentId, RepositoryDocument.Get(opened).FolderDocumentData.DocumentData.DocumentId);
			});
		}

		[Fact]
		public void CopyOfAProcessSavedAsANewDocumentGetsAnIdOfItsOwn()
		{
			bool createNew = PelvoLin.ProcessModeler.Database.Configuration.Configuration.AlwaysCreateNewDocument;
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vsd");
			try
			{
				WithAddin(application =>
				{
					// a process kept on disk too, then saved to the repository
					VisioDocument drawing = NewProcess(application, "Check order");
					drawing.SaveAs(file);
					SaveThroughTheMenu(true);
					string first = RepositoryDocument.Get(drawing).FolderDocumentData.DocumentData.Guid;
					Answering(() => { drawing.Close(); return 0; });

					// the copy on disk saved through the menu, where the repository always makes a new document
					PelvoLin.ProcessModeler.Database.Configuration.Configuration.AlwaysCreateNewDocument = true;
					VisioDocument copy = Answering(() => application.Documents.Open(file));
					Idle();
					SaveThroughTheMenu(true);

					Assert.NotEqual(first, RepositoryDocument.Get(copy).FolderDocumentData.DocumentData.Guid);
					Assert.Single(new Document().GetHeadDocumentDatasByGuid(first).Cast<object>());
				});
			}
			finally
			{
				PelvoLin.ProcessModeler.Database.Configuration.Configuration.AlwaysCreateNewDocument = createNew;
				File.Delete(file);
			}
		}

		[Fact]
		public void DocumentOpenedForUpdateIsCheckedOutAndItsNewRevisionChecksItIn()
		{
			WithAddin(application =>
			{
				int id = OpenForUpdate(application, SavedProcess(application));
				DocumentData opened = DocumentData.LoadFromDB(id);
				Assert.True(opened.CheckedOutByCurrentUser);
				Assert.NotNull(opened.RestoreDocumentData);

				Drop(application, "Ship order");
				Assert.Equal("2", SaveThroughTheMenu(true));

				DocumentData saved = DocumentData.LoadFromDB(id);
				Assert.Equal("2", saved.Revision.DisplayRevision);
				Assert.False(saved.CheckedOut);
				Assert.Null(saved.RestoreDocumentData);
				Assert.Contains("Ship order", saved.Elements.Cast<ElementData>().Select(e => e.Name));
			});
		}

		[Fact]
		public void SaveDialogStaysOpenWhenItsFolderWasDeletedMeanwhile()
		{
			WithAddin(application =>
			{
				NewProcess(application, "Check order");
				FolderData folder = new FolderQuery().InsertFolderQuery(new TFolder((TFolder)new Folder().GetRootFolderData(), "Orders " + Guid.NewGuid()));
				List<string> boxes = new List<string>();
				bool open = false;
				// the user types the folder into the menu's Save dialog; another user deletes it, then OK
				Answering(() => { MenuHandler("RepositoryMenu_Save"); return 0; }, dialog =>
				{
					if (!(dialog is SaveForm))
					{
						boxes.Add(MessageText(dialog));
						return false;
					}
					TextBox folderBox = Field<TextBox>(dialog, "textBoxFolder");
					folderBox.Text = folder.FullName;
					Call(folderBox, "OnLeave", EventArgs.Empty);
					new FolderQuery().DeleteFolderQuery(folder);
					bool closed = false;
					dialog.FormClosed += delegate { closed = true; };
					Button ok = Field<Button>(dialog, "buttonOK");
					ok.Enabled = true;
					ok.PerformClick();
					open = !closed;
					dialog.DialogResult = DialogResult.Cancel;
					return true;
				});

				Assert.Equal(new[] { CoreResourceHelper.Instance.GetStringValue("pmr.error.folderNotFound") }, boxes);
				Assert.True(open, "The save dialog closed");
			});
		}

		[Fact]
		public void ReleaseChecksInTheDocumentOpenedForUpdateAsItWas()
		{
			WithAddin(application =>
			{
				int id = OpenForUpdate(application, SavedProcess(application));
				Assert.True(DocumentData.LoadFromDB(id).CheckedOutByCurrentUser);

				// the explorer's "close revision" on the document, behind its permission check
				DBAccess.Instance.BeginGlobalOperation(true);
				DocumentData.LoadFromDB(id).CheckInDocument();
				Commit();

				DocumentData released = DocumentData.LoadFromDB(id);
				Assert.False(released.CheckedOut);
				Assert.Null(released.RestoreDocumentData);
				Assert.Equal("1", released.Revision.DisplayRevision);
			});
		}

		[Fact]
		public void CheckoutIsRefusedToASecondUser()
		{
			DocumentData document = SaveNewDocument(NewFolder(), "first");
			DocumentData.CheckOutDocument(document.DocumentId, "another-user");

			Document code = new Document();
			DocumentData mine = DocumentData.LoadFromDB(document.DocumentId);
			Assert.False(code.CheckoutDocument(mine));
			Assert.Equal("another-user", code.GetCheckoutUser(document.DocumentId));
			Assert.Null(DocumentData.LoadFromDB(document.DocumentId).RestoreDocumentData);
		}

		[Fact]
		public void DocumentFiledInTwoFoldersHasAHeadEntryInEach()
		{
			DocumentData document = SaveNewDocument(NewFolder(), "first");
			DBAccess.Instance.BeginGlobalOperation();
			new DocumentQuery().InsertFolderRelationQuery(document, NewFolder());
			Commit();

			Assert.Equal(2, new Document().GetHeadDocumentDatas(document.DocumentId).Count);
		}

		[Fact]
		public void PackageImportChecksInTheDiagramAndThePackageWithTheirNewRevisions()
		{
			FolderData folder = NewFolder();
			DocumentData diagram = SaveNewDocument(folder, "first");
			DocumentData package = SaveNewPackage(folder);
			Document code = new Document();
			// in the import's operation: the job's check-in of the diagram with its new implementation,
			// then the handler's update of the package
			DBAccess.Instance.BeginGlobalOperation();
			DocumentData imported = DocumentData.LoadFromDB(diagram.DocumentId);
			Assert.True(code.CheckoutDocument(imported));
			code.UpdateBinaryDocumentRevisionForImport(imported, imported.Revision.CreateIncrement(), Encoding.UTF8.GetBytes("Imported"), "<diagram/>", "<backsync/>");
			code.UpdatePackageToHeadRevisions(DocumentData.LoadFromDB(package.DocumentId), true);
			Commit();

			foreach (DocumentData document in new[] { diagram, package })
			{
				DocumentData after = DocumentData.LoadFromDB(document.DocumentId);
				Assert.Equal("2", after.Revision.DisplayRevision);
				Assert.False(after.CheckedOut);
			}
			Assert.Equal("Imported", Encoding.UTF8.GetString(DocumentData.LoadFromDB(diagram.DocumentId).DocumentBinaryData.Content));
		}

		[Fact]
		public void PackageCheckedOutByAnotherUserIsNotUpdatedToTheHeadRevisions()
		{
			DocumentData package = SaveNewPackage(NewFolder());
			// the other user's checkout, with its restore copy
			Assert.True(new Document().CheckoutDocument(DocumentData.LoadFromDB(package.DocumentId)));
			DocumentData.CheckOutDocument(package.DocumentId, "another-user");

			// as the package import ends, in its operation, with a new package revision
			DBAccess.Instance.BeginGlobalOperation();
			RepositoryException refused = Assert.Throws<RepositoryException>(() => new Document().UpdatePackageToHeadRevisions(DocumentData.LoadFromDB(package.DocumentId), true));
			DBAccess.Instance.RollbackActiveGlobalOperation();
			DBAccess.Instance.CloseGlobalOperation();

			Assert.StartsWith("The document is locked by another-user", refused.Message);
			DocumentData after = DocumentData.LoadFromDB(package.DocumentId);
			Assert.Equal("another-user", after.LockedBy);
			Assert.Equal("1", after.Revision.DisplayRevision);
			Assert.NotNull(after.RestoreDocumentData);
		}

		[Fact]
		public void DocumentsWhoseElementsReferenceADocumentAreListed()
		{
			FolderData folder = NewFolder();
			DocumentData referenced = SaveNewDocument(folder, "first");
			DocumentData referencing = SaveNewDocument(folder, "first");
			SaveNewDocument(folder, "first");

			// a task of the second document refers to the subprocess of the first
			XmlOutputQuery output = new XmlOutputQuery();
			DBAccess.Instance.BeginGlobalOperation();
			TElement subProcess = output.SaveElementToDatabaseQuery(referenced, "Approve order", "SubProcess", true, Guid.NewGuid().ToString());
			TElement task = output.SaveElementToDatabaseQuery(referencing, "Check order", "Task", true, Guid.NewGuid().ToString());
			output.InsertDocumentElementReferenceQuery(referencing, task, task.Guid, referenced.Guid, referenced.Revision.ToString(), subProcess.Guid);
			Commit();

			ArrayList referencingDocuments = new Document().GetReferencingDocuments(referenced);

			ReferencingDocumentData listed = Assert.IsType<ReferencingDocumentData>(Assert.Single(referencingDocuments.Cast<object>()));
			Assert.Equal(referencing.Name, listed.Name);
			Assert.Equal("Approve order", listed.ReferencingObjectName);
			Assert.Empty(new Document().GetReferencingDocuments(referencing));
		}

		[Fact]
		public void ProcessWhoseTaskRefersToARelatedDocumentIsListedAmongItsReferencingDocuments()
		{
			DocumentData related = SaveNewDocument(NewFolder(), "first");
			WithAddin(application =>
			{
				VisioDocument drawing = NewProcess(application, "Check order");
				// the task's documentation refers to the document, as the text dialog's related-document tab sets it
				Microsoft.Office.Interop.Visio.Shape task = application.ActivePage.Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Single(s => s.Text == "Check order");
				VisibleVisioDocument.GetInstance(drawing, false).ElementModel.GetElementByShapeId(task.get_UniqueID((short)Microsoft.Office.Interop.Visio.VisUniqueIDArgs.visGetOrMakeGUID))
					.GetAttributeByName("Documentation").SetStringAttributeValue(RelatedDocumentHelper.GetAttributeValueFromGUID(related.Guid, related.Revision));
				SaveThroughTheMenu(true, "Order " + Guid.NewGuid());
			});

			Assert.Single(new Document().GetReferencingDocuments(related).Cast<object>());
		}

		[Fact]
		public void RevertPutsBackTheDocumentAsItWasBeforeTheCheckout()
		{
			WithAddin(application =>
			{
				int id = OpenForUpdate(application, SavedProcess(application));
				Drop(application, "Ship order");
				Assert.Equal("1", SaveThroughTheMenu(false));
				Assert.Contains("Ship order", DocumentData.LoadFromDB(id).Elements.Cast<ElementData>().Select(e => e.Name));

				// the menu's Revert, confirmed
				Answering(() => { MenuHandler("RepositoryMenu_Revert"); return 0; });

				DocumentData reverted = DocumentData.LoadFromDB(id);
				Assert.DoesNotContain("Ship order", reverted.Elements.Cast<ElementData>().Select(e => e.Name));
				Assert.False(reverted.CheckedOut);
				Assert.Equal(string.Empty, new Document().GetCheckoutUser(id));
				// the document is open again as it was
				Assert.Contains("Check order", application.ActiveDocument.Pages[1].Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Select(s => s.Text));
				Assert.DoesNotContain("Ship order", application.ActiveDocument.Pages[1].Shapes.Cast<Microsoft.Office.Interop.Visio.Shape>().Select(s => s.Text));
			});
		}

		[Fact]
		public void RevertOfADocumentWhoseRelatedDocumentRefersBackToItEnds()
		{
			FolderData folder = NewFolder();
			DocumentData first = SaveNewDocument(folder, "first");
			DocumentData second = SaveNewDocument(folder, "first");
			// each refers to the other through a related-document attribute value; the first is checked out
			XmlOutputQuery output = new XmlOutputQuery();
			DBAccess.Instance.BeginGlobalOperation();
			foreach (DocumentData[] pair in new[] { new[] { first, second }, new[] { second, first } })
			{
				TElement process = output.SaveElementToDatabaseQuery(pair[0], "Order", "Process", true, Guid.NewGuid().ToString());
				output.InsertAttributeToDatabaseQuery(pair[0], process, process, null, 0, "Documentation", "String", "", "", 0, RelatedDocumentHelper.GetAttributeValueFromGUID(pair[1].Guid, pair[1].Revision), false, 0, DateTime.Now, 0, 0, 0);
			}
			Commit();
			Document code = new Document();
			Assert.True(code.CheckoutDocument(DocumentData.LoadFromDB(first.DocumentId)));

			// in the operation of the menu's Revert
			DBAccess.Instance.BeginGlobalOperation();
			code.RevertDocument(DocumentData.LoadFromDB(first.DocumentId));
			Commit();

			Assert.False(DocumentData.LoadFromDB(first.DocumentId).CheckedOut);
			Assert.Null(DocumentData.LoadFromDB(first.DocumentId).RestoreDocumentData);
		}

		[Fact]
		public void DeletedDocumentLeavesItsFolderForTheTrash()
		{
			FolderData folder = NewFolder();
			DocumentData document = SaveNewDocument(folder, "first");
			Folder code = new Folder();
			Assert.Contains(document.DocumentId, DocumentIds(code.GetReferencedDocuments(folder)));

			DBAccess.Instance.BeginGlobalOperation();
			code.DeleteFolderDocumentRelation(folder.FolderId, document.DocumentId);
			Commit();

			Assert.DoesNotContain(document.DocumentId, DocumentIds(code.GetReferencedDocuments(folder)));
			DocumentData inTrash = code.GetUnreferencedDocuments().Cast<DocumentData>().Single(d => d.DocumentId == document.DocumentId);
			Assert.Equal(int.MaxValue, inTrash.FolderId);
		}

		[Fact]
		public void OpenDialogFindsSavedProcessDocumentsByPartOfTheirName()
		{
			FolderData folder = NewFolder();
			string mark = Guid.NewGuid().ToString("N");
			DocumentData process = SaveNewDocument(folder, "first", "Order " + mark, PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument);
			DocumentData notes = SaveNewDocument(folder, "first", "Notes on order " + mark, PelvoLin.ProcessModeler.Common.ObjectType.Document.WordDocument);

			using (OpenForm openForm = new OpenForm())
			{
				openForm.Show();
				RepositorySearchControl search = openForm.RepositorySearchControl;
				search.SearchFolderId = folder.FolderId;
				search.Controls.OfType<TextBox>().Single().Text = mark;
				search.Controls.OfType<Button>().Single().PerformClick();

				// process documents only, by default; the first match is selected
				ListView results = search.Controls.OfType<ListView>().Single();
				Assert.Equal(new[] { process.Name }, results.Items.Cast<ListViewItem>().Select(i => i.Text).ToArray());
				Assert.Equal(process.DocumentId, openForm.FolderDocumentData.DocumentData.DocumentId);
				Assert.Equal(folder.FolderId, openForm.FolderDocumentData.FolderId);

				openForm.DisableBpdOnly = true;
				search.Controls.OfType<Button>().Single().PerformClick();
				Assert.Equal(new[] { notes.Name, process.Name }, results.Items.Cast<ListViewItem>().Select(i => i.Text).OrderBy(n => n).ToArray());
			}
		}

		[Fact]
		public void RisksOfAWorkbookAreImportedIntoTheRepositoryAndExportedBack()
		{
			// a workbook of risks: the risk ID column and a description, two rows
			string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
			string idName = CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk.id");
			Interop.Excel.Application excel = new Interop.Excel.ApplicationClass();
			Interop.Excel.Workbook book = excel.Workbooks.Add(Interop.Excel.XlWBATemplate.xlWBATWorksheet);
			Interop.Excel.Worksheet sheet = (Interop.Excel.Worksheet)book.Worksheets[1];
			string[,] cells = { { idName, "Description" }, { "R-1", "Late delivery" }, { "R-2", "Wrong price" } };
			for (int row = 0; row < 3; row++)
				for (int column = 0; column < 2; column++)
					((Interop.Excel.Range)sheet.Cells[row + 1, column + 1]).Value2 = cells[row, column];
			book.SaveAs(file, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Interop.Excel.XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
			excel.Quit();

			// Repository > Risk and Controls > Import, behind the repository and risk/control licences: a backup
			// of the risks there are is declined, the workbook is chosen in the open dialog
			Answering(() =>
			{
				if (new RiskControls(RiskControlData.Type.Risk).GetRiskControlAttributeData().Count > 0)
					Assert.Equal(DialogResult.No, MessageBox.Show(string.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.backup"), CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risks")),
						string.Format(CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.import.caption"), CoreResourceHelper.Instance.GetStringValue("pm.riskcontrol.risk")), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question));
				return new RiskControlImport(RiskControlData.Type.Risk).ImportRiskControlData();
			}, dialog => Choose(dialog, file));
			File.Delete(file);
			Assert.Equal(new[] { "R-1", "R-2" }, new RiskControls(RiskControlData.Type.Risk).GetRiskControlData().Cast<RiskControlData>().Select(r => r.Id).OrderBy(i => i).ToArray());

			// Repository > Risk and Controls > Export shows the risks in a workbook of Excel
			RiskControlExport export = new RiskControlExport(RiskControlData.Type.Risk);
			Answering(() => { export.ExportRiskControlData(); return 0; });
			Interop.Excel.Worksheet shown = (Interop.Excel.Worksheet)((Interop.Excel.Workbook)typeof(RiskControlExport).GetField("workbook", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(export)).ActiveSheet;
			Func<int, int, string> cell = (row, column) => Convert.ToString(((Interop.Excel.Range)shown.Cells[row, column]).Value2);
			Assert.Equal(new[] { idName, "Description", "R-1", "Late delivery", "R-2", "Wrong price" }, new[] { cell(1, 1), cell(1, 2), cell(3, 1), cell(3, 2), cell(4, 1), cell(4, 2) });
		}

		/// <summary>The user answers the open dialog with the file and the backup question with No.</summary>
		private static bool Choose(Form dialog, string file)
		{
			List<Control> controls = Descendants(dialog).ToList();
			Button button = controls.OfType<Button>().FirstOrDefault(b => b.Text == "Open" || b.Text == "&No" || b.Text == "No");
			if (button == null)
				return false;
			FolderListed(dialog);
			if (button.Text == "Open")
				controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = file;
			button.PerformClick();
			return true;
		}

		[Fact]
		public void NewPackageStopsAtTheRepositorysOwnLicence()
		{
			FolderData folder = NewFolder();
			string revision = null;
			bool open = false;
			List<string> messages = new List<string>();
			// the explorer's New package, behind the folder's permission check; the user OKs the dialog
			using (PelvoLin.ProcessModeler.Addin.Repository.Package.PackageDefinitionForm packageForm = new PelvoLin.ProcessModeler.Addin.Repository.Package.PackageDefinitionForm())
			{
				packageForm.New(folder.FolderId);
				Answering(() => packageForm.ShowDialog(), dialog =>
				{
					if (dialog.GetType().Name == "MessageBoxForm")
					{
						messages.Add(MessageText(dialog));
						return false;
					}
					revision = Field<TextBox>(dialog, "textBoxRevision").Text;
					bool closed = false;
					dialog.FormClosed += delegate { closed = true; };
					Field<Button>(dialog, "buttonOK").PerformClick();
					// the dialog stays open after the refusal; the user cancels it
					open = !closed;
					dialog.DialogResult = DialogResult.Cancel;
					return true;
				});
			}

			Assert.Equal("1", revision);
			Assert.True(open, "The package dialog closed");
			Assert.Equal(new[] { string.Format(CoreResourceHelper.Instance.GetStringValue("repository.error.license.max.docs"), AccessQuery.GetMaxDocs()) }, messages);
			Assert.Empty(new Folder().GetReferencedDocuments(folder).Cast<DocumentData>());
		}

		[Fact]
		public void PackageDialogThatSavesNothingStaysOpenAndKeepsNoOperationOpen()
		{
			FolderData folder = NewFolder();
			DocumentData package = SaveNewPackage(folder);
			FolderData other = new FolderQuery().InsertFolderQuery(new TFolder((TFolder)new Folder().GetRootFolderData(), "Orders " + Guid.NewGuid()));
			List<string> states = new List<string>();
			// the explorer's Open of the package (open for update is off); OK passes over the licence's
			// save permission
			Answering(() => { new Document().OpenDocument(FolderDocumentData.LoadFromDB(package.DocumentId, folder.FolderId).DocumentData, true); return 0; }, dialog =>
			{
				if (dialog.GetType().Name == "MessageBoxForm")
				{
					// No to the question whether to overwrite the head revision, OK to the others
					Button no = Descendants(dialog).OfType<Button>().FirstOrDefault(b => b.Text == "&No" || b.Text == "No");
					if (no != null)
						no.PerformClick();
					return no != null;
				}
				bool closed = false;
				dialog.FormClosed += delegate { closed = true; };
				Button ok = Field<Button>(dialog, "buttonOK");
				ok.Enabled = true;
				Func<string> state = () => (closed ? "closed" : "open") + (DBAccess.Instance.GlobalOperationIsRunning ? ", operation running" : "") + (DocumentData.LoadFromDB(package.DocumentId).CheckedOut ? ", checked out" : "");
				// the user types another folder, which another user deletes, then OK
				TextBox folderBox = Field<TextBox>(dialog, "textBoxFolder");
				folderBox.Text = other.FullName;
				Call(folderBox, "OnLeave", EventArgs.Empty);
				new FolderQuery().DeleteFolderQuery(other);
				ok.PerformClick();
				states.Add(state());
				// an operation left running would take in the steps below: the user cancels
				if (states[0] != "open")
				{
					dialog.DialogResult = DialogResult.Cancel;
					return true;
				}
				// a new revision of the package is saved meanwhile; OK, and No to the question
				DBAccess.Instance.BeginGlobalOperation();
				DocumentData again = DocumentData.LoadFromDB(package.DocumentId);
				again.RevisionString = again.Revision.CreateIncrement().ToString();
				again.SavePackageToRepository(true);
				Commit();
				ok.PerformClick();
				states.Add(state());
				dialog.DialogResult = DialogResult.Cancel;
				return true;
			});

			Assert.Equal(new[] { "open", "open" }, states);
			Assert.Equal("2", DocumentData.LoadFromDB(package.DocumentId).Revision.DisplayRevision);
		}

		[Fact]
		public void PackageWhoseProcessDocumentHoldsNoDiagramIsExported()
		{
			// a process document whose binary data holds no BPMN diagram, with a pool and its process,
			// in a package
			FolderData folder = NewFolder();
			DocumentData process = SaveNewDocument(folder, "first");
			XmlOutputQuery output = new XmlOutputQuery();
			DBAccess.Instance.BeginGlobalOperation();
			TElement processElement = output.SaveElementToDatabaseQuery(process, "Order", "Process", true, Guid.NewGuid().ToString());
			TElement pool = output.SaveElementToDatabaseQuery(process, "Sales", "Pool", true, Guid.NewGuid().ToString());
			output.InsertAttributeToDatabaseQuery(process, processElement, pool, null, 0, "Process", "Process", "", processElement.Guid, 0, "", false, 0, DateTime.Now, 0, 0, 0);
			Commit();
			DocumentData package = SaveNewPackage(folder);
			DBAccess.Instance.BeginGlobalOperation();
			DBAccess.Instance.Insert(new TDocumentPackageProcess(package, process.Guid, process.Revision.ToString(), processElement.Guid));
			Commit();

			// in Visio, the explorer's Export of the package, behind its permission check: Simple XML into
			// the chosen folder
			List<string> messages = new List<string>();
			DialogResult result = DialogResult.None;
			WithAddin(application => result = Answering(() =>
			{
				using (ExportForm exportForm = new ExportForm())
					return exportForm.ShowDialog(null, FolderDocumentData.LoadFromDB(package.DocumentId, folder.FolderId).DocumentData);
			}, dialog =>
			{
				if (dialog.GetType().Name == "MessageBoxForm")
					messages.Add(MessageText(dialog));
				if (!(dialog is ExportForm))
					return dialog.GetType().Name == "AdvancedProgessForm";
				ComboBox exports = Field<ComboBox>(dialog, "exportComboBox");
				exports.SelectedItem = exports.Items.Cast<object>().Single(i => i.ToString() == ((ExportForm)dialog).GetFormResourceString(ExportForm.EXPORT_TO_SIMPLE_XML));
				Field<Button>(dialog, "buttonExport").PerformClick();
				return true;
			}));

			Assert.Empty(messages);
			Assert.Equal(DialogResult.OK, result);
		}

		[Fact]
		public void IdenticalDialogStaysOpenWhenNoRepositoryElementIsChosen()
		{
			string name = "Invoice " + Guid.NewGuid();
			DocumentData saved = SaveNewDocument(new FolderQuery().InsertFolderQuery(new TFolder((TFolder)new Folder().GetRootFolderData(), "Orders " + Guid.NewGuid())), "first");
			DBAccess.Instance.BeginGlobalOperation();
			new XmlOutputQuery().SaveElementToDatabaseQuery(saved, name, "DataObject", true, Guid.NewGuid().ToString());
			Commit();
			// the add-in keeps the shape menu bar of the first Visio it met (Visio runs once a process)
			typeof(PelvoLin.ProcessModeler.Addin.VisioApplication).GetField("drawObjSelContextMenuCommandBar", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
			WithAddin(application =>
			{
				NewProcess(application, "Check order");
				Microsoft.Office.Interop.Visio.Shape dataObject = application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.data_object, VisioDocumentHelper.GetStencil(application.Documents)), 6, 3);
				application.ActiveWindow.Select(dataObject, (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visDeselectAll | (short)Microsoft.Office.Interop.Visio.VisSelectArgs.visSelect);
				int rows = 0;
				bool open = false;
				// the data object's shape menu: Is identical with; on the repository tab the user finds the
				// saved data object, chooses its row and takes it back (Ctrl+click), then presses OK
				List<string> messages = new List<string>();
				application.CommandBars.PopupHandler = (bar, x, y) => ((Microsoft.Office.Core.CommandBarButton)bar.FindControl(Tag: "17", Recursive: true)).Execute();
				Answering(() => { application.OnMouseUp((int)Microsoft.Office.Interop.Visio.VisKeyButtonFlags.visMouseRight, 0, 6, 3); return 0; }, dialog =>
				{
					if (dialog.GetType().Name == "MessageBoxForm")
						messages.Add(MessageText(dialog));
					if (dialog.GetType().Name != "AttachSupertwinForm")
						return dialog.GetType().Name == "AdvancedProgessForm";
					// behind the licence gate: the repository tab and its list's handler, as the form sets
					// them up when the repository is in use
					TabControl tabs = Field<TabControl>(dialog, "tabControlScope");
					UserControl search = Field<UserControl>(dialog, "elementSearchControl");
					ListView list = Field<ListView>(search, "listViewRepository");
					tabs.TabPages.Add(Field<TabPage>(dialog, "tabPageRepository"));
					MethodInfo handler = dialog.GetType().GetMethod("listViewRepository_SelectedIndexChanged", BindingFlags.Instance | BindingFlags.NonPublic);
					list.SelectedIndexChanged += (sender, e) => handler.Invoke(dialog, new[] { sender, e });
					tabs.SelectedTab = Field<TabPage>(dialog, "tabPageRepository");
					Field<TextBox>(search, "textBoxSearch").Text = name;
					Field<Button>(search, "buttonSearch").PerformClick();
					rows = list.Items.Count;
					list.Items[0].Selected = true;
					list.Items[0].Selected = false;
					bool closed = false;
					dialog.FormClosed += delegate { closed = true; };
					Field<Button>(dialog, "buttonOK").PerformClick();
					open = !closed;
					dialog.DialogResult = DialogResult.Cancel;
					return true;
				});

				Assert.Empty(messages);
				Assert.Equal(1, rows);
				Assert.True(open, "The dialog closed with nothing linked");
				Assert.False(VisibleVisioDocument.GetInstance(application.ActiveDocument, false).ElementModel.GetElementByShapeId(dataObject.get_UniqueID((short)Microsoft.Office.Interop.Visio.VisUniqueIDArgs.visGetOrMakeGUID)).IsRepositoryIdentical);
			});
		}

		[Fact]
		public void TransactionProgressShowsTheSaveThatRuns()
		{
			string path = Path.Combine(Path.GetTempPath(), "pmlog-" + Guid.NewGuid().ToString("N") + ".txt");
			try
			{
				WithAddin(application =>
				{
					NewProcess(application, "Check order");
					// the add-in's log, to a file of the test's
					PMLogger.Instance.SetLogConfiguration((int)PMLogger.LogLevels.Normal, 0, path, false);
					TransactionProgress progress = TransactionProgress.Instance;
					Form window = null;
					int rows = 0;
					// the save's work waits at its start until the window has been looked at, as a
					// longer save would; a short one may end before the window opens
					ManualResetEvent looked = new ManualResetEvent(false);
					DoWorkEventHandler hold = null;
					hold = delegate { TransactionManager.Instance.TransactionStarted -= hold; looked.WaitOne(30000); };
					TransactionManager.Instance.TransactionStarted += hold;
					// while the save runs: the menu's Transaction progress, behind its licence gate
					SaveThroughTheMenu(true, null, () =>
					{
						typeof(TransactionProgress).GetMethod("InitForm", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(progress, null);
						window = Field<Form>(progress, "transactionProgressStyleForm");
						window.Visible = true;
						progress.AddEvents(TransactionManager.Instance);
						object list = Field<object>(window, "glacialListTransactions");
						object items = list.GetType().GetProperty("Items").GetValue(list, null);
						rows = window.Visible ? (int)items.GetType().GetProperty("Count", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(items, null) : 0;
						looked.Set();
					});

					Assert.Equal(1, rows);
					window.Close();
				});
				Assert.DoesNotContain("EntryPointNotFoundException", ReadLog(path));
			}
			finally
			{
				LogManager.ResetConfiguration();
				File.Delete(path);
			}
		}

		private static string ReadLog(string path)
		{
			using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		private static IEnumerable<Control> Descendants(Control control)
		{
			return control.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(Descendants(c)));
		}

		/// <summary>
		/// Visio with the add-in connected as at Visio's start, for the job; then shut down.
		/// </summary>
		private static void WithAddin(Action<VisioApplication> job)
		{
			VisioApplication application = new VisioApplication();
			IDTExtensibility2 addin = ConnectAtStart(application);
			try
			{
				job(application);
			}
			finally
			{
				ShutDown(addin, application);
			}
		}

		/// <summary>A new BPMN diagram with a task.</summary>
		private static VisioDocument NewProcess(VisioApplication application, string task)
		{
			VisioDocument drawing = Answering(() => application.Documents.Add(VisioDocumentHelper.GetBPMNVisioTemplateName()));
			Idle();
			VisibleVisioDocument.GetInstance(drawing, false);
			Drop(application, task);
			return drawing;
		}

		private static void Drop(VisioApplication application, string task)
		{
			application.ActivePage.Drop(VisioDocumentHelper.GetMaster((int)SHAPE_TYPES.task, VisioDocumentHelper.GetStencil(application.Documents)), 3, 3).Text = task;
		}

		/// <summary>A new process with the task "Check order", saved through the menu and closed; its name.</summary>
		private static string SavedProcess(VisioApplication application)
		{
			VisioDocument drawing = NewProcess(application, "Check order");
			string name = "Order " + Guid.NewGuid();
			SaveThroughTheMenu(true, name);
			Answering(() => { drawing.Close(); return 0; });
			return name;
		}

		/// <summary>
		/// The Open dialog finds the process by its name, and it is opened for update as the menu's
		/// Open opens it, behind the document's permission check; its id.
		/// </summary>
		private static int OpenForUpdate(VisioApplication application, string name)
		{
			FolderDocumentData found;
			using (OpenForm openForm = new OpenForm())
			{
				openForm.Show();
				openForm.RepositorySearchControl.Controls.OfType<TextBox>().Single().Text = name;
				openForm.RepositorySearchControl.Controls.OfType<Button>().Single().PerformClick();
				found = openForm.FolderDocumentData;
			}
			Assert.Empty(Answering(() => CloseMessageBoxes(() => new Document().OpenVisioDocument(found, false))));
			Idle();
			Assert.Equal(found.DocumentData.DocumentId, RepositoryDocument.Get(application.ActiveDocument).FolderDocumentData.DocumentData.DocumentId);
			return found.DocumentData.DocumentId;
		}

		/// <summary>The handler of a Repository menu entry, as the entry calls it behind the licence gate.</summary>
		private static void MenuHandler(string handler)
		{
			typeof(VisioMenu).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(VisioMenu.Instance, null);
		}

		/// <summary>
		/// The menu's Save on the active document; the user answers the save dialog with OK (which
		/// waits on the repository's licence row, passed over), with or without a new revision, and
		/// the save's job runs to its end, as the user sees it end. Gives the revision that the dialog
		/// showed.
		/// </summary>
		private static string SaveThroughTheMenu(bool newRevision, string name = null, Action whileSaving = null)
		{
			string revision = null;
			BackgroundWorker save = null;
			EventHandler added = (transaction, e) => save = ((ITransaction)transaction).GetBackgroundWorker();
			TransactionManager.Instance.TransactionAdded += added;
			Answering(() => { MenuHandler("RepositoryMenu_Save"); return 0; }, dialog =>
			{
				if (!(dialog is SaveForm))
					return false;
				CheckBox newRevisionBox = Field<CheckBox>(dialog, "checkBoxNewRevision");
				if (newRevisionBox.Enabled)
					newRevisionBox.Checked = newRevision;
				if (name != null)
					Field<TextBox>(dialog, "textBoxName").Text = name;
				revision = Field<Label>(dialog, "labelRevisionData").Text;
				Button ok = Field<Button>(dialog, "buttonOK");
				ok.Enabled = true;
				ok.PerformClick();
				if (whileSaving != null)
					whileSaving();
				return true;
			});
			TransactionManager.Instance.TransactionAdded -= added;
			// the job ends with its worker; its completion, on this thread, takes the transaction off the
			// list, resets the monitor and rebuilds the document's menus and attribute explorer
			DateTime end = DateTime.Now.AddSeconds(30);
			while (save.IsBusy && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(20);
			}
			Assert.False(save.IsBusy);
			Assert.False(TransactionManager.Instance.HasTransactions);
			return revision;
		}

		private static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>
		/// Runs the action while a user answers its modal dialogs: the evaluation screen with
		/// "evaluate", a dialog that the answer takes (true) as it says, every other dialog with OK.
		/// </summary>
		private static T Answering<T>(Func<T> action, Func<Form, bool> answer = null)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
			HashSet<Form> answered = new HashSet<Form>();
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
				if (dialog == null)
					return;
				if (dialog.GetType().Name == "StartupForm")
				{
					Call(dialog, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 380, 360, 0));
					Call(dialog, "OnClick", EventArgs.Empty);
				}
				else if (answer == null)
					Accept(dialog);
				else if (answered.Add(dialog))
				{
					// each dialog once, after this tick: as the answer says, otherwise with OK
					dialog.BeginInvoke(new MethodInvoker(() =>
					{
						if (!answer(dialog))
							Accept(dialog);
					}));
				}
			};
			timer.Start();
			try
			{
				return action();
			}
			finally
			{
				timer.Stop();
			}
		}

		private static void Accept(Form dialog)
		{
			if (dialog.AcceptButton != null)
				dialog.AcceptButton.PerformClick();
			else
				dialog.DialogResult = DialogResult.OK;
		}

		private static int[] DocumentIds(ICollection documents)
		{
			return documents.Cast<DocumentData>().Select(d => d.DocumentId).ToArray();
		}

		private static void Commit()
		{
			bool failed = DBAccess.Instance.GlobalOperationErrorOccured;
			DBAccess.Instance.CloseGlobalOperation();
			Assert.False(failed);
		}

		private static FolderData NewFolder()
		{
			return new FolderQuery().InsertFolderQuery(new TFolder(null, "Repository jobs " + Guid.NewGuid()));
		}

		/// <summary>
		/// A process document saved into the folder, as the save of the Repository menu stores it.
		/// </summary>
		private static DocumentData SaveNewDocument(FolderData folder, string description)
		{
			return SaveNewDocument(folder, description, "Order " + Guid.NewGuid(), PelvoLin.ProcessModeler.Common.ObjectType.Document.BpmnDocument);
		}

		private static DocumentData SaveNewDocument(FolderData folder, string description, string name, int type)
		{
			DocumentData document = DocumentData.CreateEmptyDocumentData();
			document.Name = name;
			document.Guid = Guid.NewGuid().ToString();
			document.Type = type;
			document.Filename = "order.vsd";
			document.Description = description;
			document.RevisionString = new Revision().ToString();
			document.DocumentBinaryData = DocumentBinaryData.CreateDocumentBinaryData(null, null, null, Encoding.UTF8.GetBytes("Content"));

			FolderDocumentData folderDocument = FolderDocumentData.CreateEmptyFolderDocumentData();
			folderDocument.DocumentData = document;
			folderDocument.FolderData = folder;

			DBAccess.Instance.BeginGlobalOperation();
			document.SaveFileToRepository(true);
			folderDocument.SaveFolderDocumentData();
			Commit();
			return document;
		}

		/// <summary>
		/// A package (without processes) saved into the folder as the package dialog stores a new one,
		/// checked in.
		/// </summary>
		private static DocumentData SaveNewPackage(FolderData folder)
		{
			DocumentData package = DocumentData.CreateEmptyDocumentData();
			package.Name = "Package " + Guid.NewGuid();
			package.Guid = Guid.NewGuid().ToString();
			package.RevisionString = new Revision().ToString();
			FolderDocumentData folderDocument = FolderDocumentData.CreateEmptyFolderDocumentData();
			folderDocument.DocumentData = package;
			folderDocument.FolderData = folder;
			TDocumentPackage content = new TDocumentPackage();
			content.LnDocument = package;

			DBAccess.Instance.BeginGlobalOperation();
			package.SavePackageToRepository(true);
			folderDocument.SaveFolderDocumentData();
			DBAccess.Instance.Insert(content);
			Commit();
			return package;
		}

		/// <summary>
		/// Runs the action and closes each message box that it shows; gives their texts.
		/// </summary>
		private static string[] CloseMessageBoxes(Action action)
		{
			ArrayList texts = ArrayList.Synchronized(new ArrayList());
			ManualResetEvent done = new ManualResetEvent(false);
			Thread watcher = new Thread(() =>
			{
				while (!done.WaitOne(100))
				{
					try
					{
						foreach (Form form in Application.OpenForms)
						{
							if (form.GetType().Name == "MessageBoxForm" && form.Visible && form.Tag == null)
							{
								form.Tag = "closed";
								texts.Add(MessageText(form));
								form.BeginInvoke(new MethodInvoker(form.Close));
							}
						}
					}
					catch (InvalidOperationException)
					{
						// the list of open forms changed while it was read
					}
				}
			});
			watcher.IsBackground = true;
			watcher.Start();
			try
			{
				action();
			}
			finally
			{
				done.Set();
				watcher.Join();
			}
			return texts.Cast<string>().ToArray();
		}

		private static string MessageText(Form messageBox)
		{
			// Mono's message box keeps its text in a private field
			System.Reflection.FieldInfo field = messageBox.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
			return field != null ? (string)field.GetValue(messageBox) : messageBox.Text;
		}
	}
}
