using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.IO;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
	/// <summary>
	/// Represents a user control which allows a user to select
	/// a documentation template either from the template folder
	/// tree or from a single local file.
	/// </summary>
	public class TemplatesControl : System.Windows.Forms.UserControl, ILocalizableForm, INavigation
	{
		#region Member Declarations

		private System.Windows.Forms.RadioButton radioButtonTemplate;
		private System.Windows.Forms.RadioButton radioButtonFile;
		private System.Windows.Forms.TextBox textBoxFilePath;
		private System.Windows.Forms.Button buttonSelect;
		private System.Windows.Forms.PictureBox pictureBoxPreview;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.PictureBox pictureBoxShadow;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.ListView labelPreview;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TreeView treeViewTemplates;
		private System.Windows.Forms.ImageList smallImageList;
		private System.Windows.Forms.Label labelNoPreview;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.TextBox textBoxCompany;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.TextBox textBoxAuthor;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox textBoxSubject;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.TextBox textBoxTitle;
		private System.Windows.Forms.Button buttonSave;
		private System.Windows.Forms.Button buttonChange;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.ComponentModel.IContainer components;
		private readonly string DIR = string.Empty;
		private readonly Preferences preferences;
		private readonly FormResourceManager formResourceManager;
		private readonly System.Windows.Forms.Timer startupTimer = new Timer();
		private readonly System.Windows.Forms.Timer cleanUpTimer = new Timer();
		/// <summary>
		/// Paths queued here are removed by Clean on the cleanup timer.
		/// </summary>
		private readonly Stack dirsToRemove = new Stack();
		/// <summary>
		/// This is the radio button that was checked before the latest switch. It starts on
		/// radioButtonTemplate, matching the designer's initial state.
		/// </summary>
		private System.Windows.Forms.RadioButton last ;
		
		//Copy prefix
		private const string COPYOF				= "copy.text";
		
		//Search Pattern
		private const string SEARCH_PATTERN		= "*.dot*";
		
		//Menu Items
		private const string MENUITEM_NEW		= "menu.new.text";
		/// <summary>
		/// These keys are used both as menu captions and, through their localized text, as the
		/// command identifiers in ContextMenuItemClicked.
		/// </summary>
		private const string MENUITEM_REFRESH	= "menu.refresh.text";
		private const string MENUITEM_COPY		= "menu.copy.text";
		private const string MENUITEM_RENAME	= "menu.rename.text";
		private const string MENUITEM_DELETE	= "menu.delete.text";
		
		//Delete
		private const string TEMPLATE_DELETE_TEXT	= "message.delete.text";
		private const string TEMPLATE_DELETE_CAPTION= "message.caption.text";
		
		//New Template name
		private const string NEW_TEMPLATE		= "newtemplate.text";
		
		//DSO Related
		private const string DSO_AUTHOR			= "author.text";
		private const string DSO_SUBJECT		= "subject.text";
		private const string DSO_TITLE			= "title.text";
		private const string DSO_COMPANY		= "company.text";

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the control with the preferences
		/// of the wizard and sets the template directory
		/// and timers.
		/// </summary>
		/// <param name="preferences">the preferences used</param>
		public TemplatesControl(Preferences preferences)
		{
			this.preferences = preferences;
			
			InitializeComponent();
			formResourceManager = FormHelper.Instance.LocalizeResources( this, System.Reflection.Assembly.GetExecutingAssembly() );

			// No separator is inserted before "Templates", so the path returned by
			// GetApplicationDataPath must already end with one.
			DIR = VisioDocumentHelper.GetApplicationDataPath() + @"Templates\Process Documentation";
			
			// The first tree build is deferred by 500 ms until after construction. Tick stops the
			// timer first, so Init runs only once.
			startupTimer.Interval = 500;
			startupTimer.Tick += new EventHandler(Tick);
			startupTimer.Start();
			
			cleanUpTimer.Interval = 1000;
			cleanUpTimer.Tick += new EventHandler(Clean);
			cleanUpTimer.Start();

			last = radioButtonTemplate ;

			// Tree nodes are kept in order by NodeSorter.
			treeViewTemplates.TreeViewNodeSorter = new NodeSorter();
		}

		#endregion

		/// <summary>
		/// Deletes the directories queued on the stack.
		/// </summary>
		/// <param name="sender">object calling the method</param>
		/// <param name="e">the arguments of the method</param>
		private void Clean(object sender, EventArgs e)
		{
			// The timer is stopped while the stack drains and restarted afterwards, so the next
			// pass comes one interval after this one finishes.
			cleanUpTimer.Stop();

			while(dirsToRemove.Count > 0)
			{
				try
				{
					// Directory.Delete without the recursive flag removes only empty directories.
					// The path is popped before the attempt, so a directory that fails to delete
					// is dropped and never retried.
					Directory.Delete(Convert.ToString(dirsToRemove.Pop()));
				}
				catch
				{}
			}

			cleanUpTimer.Start();
		}

		#region Public Members

		#region Localization

		#region ILocalizableForm Members

		/// <summary>
		/// Base name of the resources holding the localized content
		/// of this control.
		/// </summary>
		public string ResourceManagerBaseName
		{
			get 
			{
				// This must match the embedded resource name exactly for localization to find it.
				return "PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls.Resources.TemplateControl"; 
			}
		}

		#endregion // ILocalizableForm Members

		#endregion // Localization

		public System.ComponentModel.IContainer Components
		{
			get	{ return components; }
		}

		#endregion

		#region First Initialized

		/// <summary>
		/// Initializes with the preferences.
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">the event arguments</param>
		private void Tick(object sender, EventArgs e)
		{
			startupTimer.Stop();
			Init();
		}
		/// <summary>
		/// Places the default templates into the tree view.
		/// </summary>
		private void Init()
		{
			UpdateList();
		}

		#endregion

		#region Local file handling

		/// <summary>
		/// Updates the template control to show the correct status of the
		/// template list or the local file. Also shows the user the current
		/// template file preview.
		/// </summary>
		/// <param name="sender">sender object</param>
		/// <param name="e">the event arguments</param>
		private void radioButtonTemplate_CheckedChanged(object sender, EventArgs e)
		{
			// CheckedChanged is wired only to radioButtonTemplate. It fires on both check and
			// uncheck, so this one handler covers switching in either direction.
			HandleCheckedChanged();
		}

		/// <summary>
		/// Gets called when the radio buttens get checked/unchecked
		/// </summary>
		private void HandleCheckedChanged()
		{
			buttonChange.Enabled = true;
			buttonSave.Enabled = false;
			InitSummaryFields();

			if(radioButtonFile.Checked)
				treeViewTemplates.Nodes.Clear();

			pictureBoxPreview.Visible = !(radioButtonFile.Checked);
			treeViewTemplates.Enabled = !(radioButtonFile.Checked);

			textBoxFilePath.Enabled = radioButtonFile.Checked;
			buttonSelect.Enabled = radioButtonFile.Checked;

			// Leaving file mode cleared the tree, so it has to be rebuilt here.
			if(radioButtonTemplate.Checked && last == radioButtonFile)
			{
				pictureBoxPreview.Visible = false;
				UpdateList();
			}
			else
			{
				if(File.Exists(textBoxFilePath.Text))
				{
					pictureBoxPreview.Visible = true;
					UpdatePreview(textBoxFilePath.Text);
				}
				else if(radioButtonTemplate.Checked)
				{
					last = radioButtonTemplate;
				}
				else
				{
					last = radioButtonFile;
				}
			}
			// ExternalDocument always mirrors the file radio button after every switch.
			preferences.ExternalDocument = radioButtonFile.Checked;
		}

		/// <summary>
		/// Resets the summary fields.
		/// </summary>
		private void InitSummaryFields()
		{
			textBoxTitle.Clear();
			textBoxSubject.Clear();
			textBoxAuthor.Clear();
			textBoxCompany.Clear();

			textBoxTitle.ReadOnly = true;
			textBoxSubject.ReadOnly = true;
			textBoxAuthor.ReadOnly = true;
			textBoxCompany.ReadOnly = true;
		}

		#region Update List

		/// <summary>
		/// Updates the tree view with the files in the basic folders.
		/// </summary>
		private void UpdateList()
		{
			Cursor.Current = Cursors.WaitCursor;

			//Clean up the tree.
			treeViewTemplates.Nodes.Clear();
			
			//Add root folder
			DirectoryNode customNode = new DirectoryNode(new DirectoryInfo(CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.processdoc")), true);

			// The root node's directory comes from a resource string, while its folders and files
			// are read from DIR. DIR must exist, because GetDirectories throws
			// DirectoryNotFoundException otherwise.
			DirectoryInfo dir = new DirectoryInfo(DIR);
			foreach(DirectoryInfo childDir in dir.GetDirectories())
				UpdateNodes(childDir.FullName, customNode);
			// "*.dot*" matches .dot, .dotx and .dotm. Only files whose attributes are exactly
			// Archive|Hidden are skipped, so a hidden file without the archive bit, or with any
			// extra bit, still appears.
			foreach(FileInfo file in dir.GetFiles(SEARCH_PATTERN))
				if(file.Attributes != (FileAttributes.Archive | FileAttributes.Hidden))
					customNode.Nodes.Add(GetNodeFromFile(file, customNode));
			
			treeViewTemplates.Nodes.Add(customNode);
			customNode.Expand();

			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// The workhorse method of UpdateList.  Recursively adds items 
		/// to the tree according to the specified directory.
		/// </summary>
		/// <param name="rootDir">the root of the directory</param>
		/// <param name="parentNode">the node in question of the recursion to the 
		/// method.  Used to create and link up document nodes.</param>
		private void UpdateNodes(string rootDir, TreeNode parentNode)
		{
			DirectoryInfo dir = new DirectoryInfo(rootDir);
			DirectoryNode node = new DirectoryNode(dir, false);
			foreach(DirectoryInfo childDir in dir.GetDirectories())
				UpdateNodes(childDir.FullName, node);

			foreach(FileInfo file in dir.GetFiles(SEARCH_PATTERN))
				if(file.Attributes != (FileAttributes.Archive | FileAttributes.Hidden))
					node.Nodes.Add(GetNodeFromFile(file, node));

			// Empty folders are left out, except the custom folder. The comparison is an exact
			// string match against CustomTemplateDirectory, so both paths must be built the same
			// way.
			if(node.Nodes.Count > 0 || node.DirectoryPath == this.CustomTemplateDirectory)   //don't want to add empty directories, unless it is the custom dir
				parentNode.Nodes.Add(node);
		}

		/// <summary>
		/// Creates a document node for the specified file.
		/// </summary>
		/// <param name="fileInfo">the file to analyze</param>
		/// <param name="parentNode"> a reference to the parent node to indicate the physical location
		/// in the tree.</param>
		/// <returns>a new document node</returns>
		private FileNode GetNodeFromFile(FileSystemInfo fileInfo, DirectoryNode parentNode)
		{
			FileNode node = new FileNode(fileInfo, parentNode);
			node.ToolTipText = GetNodeTooltip(fileInfo);
			return node;
		}

		/// <summary>
		/// From the file, gets the information associated with
		/// DSO (Document Summary Information).  Specifically, it gets
		/// the Title, Author, Subject and Company of the file.
		/// </summary>
		/// <param name="fileInfo">the file to analyze</param>
		/// <returns>the summary information.</returns>
		private string GetNodeTooltip(FileSystemInfo fileInfo)
		{
			DsoFileInfoControl infoControl = new DsoFileInfoControl();
			string info = string.Empty;

			// A failure keeps whatever lines were gathered so far. The tooltip reads "Title: …"
			// followed by CRLF-separated Subject, Author and Company lines, and stops at the first
			// field that throws.
			try
			{
				//Title
				info = info + 
					formResourceManager.GetStringValueOrEmpty(DSO_TITLE) + 
					": " + 
					infoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, fileInfo.FullName);
				
				//Subject
				info = info +
					"\r\n" +
					this.formResourceManager.GetStringValueOrEmpty(DSO_SUBJECT) +
					": " +
					infoControl.GetSummary(DsoFileInfoControl.SummaryName.Subject, fileInfo.FullName);
				
				//Author
				info = info + 
					"\r\n" +
					this.formResourceManager.GetStringValueOrEmpty(DSO_AUTHOR) +
					": " +
					infoControl.GetSummary(DsoFileInfoControl.SummaryName.Author, fileInfo.FullName);

				//Company
				info = info + 
					"\r\n" +
					this.formResourceManager.GetStringValueOrEmpty(DSO_COMPANY) +
					": " +
					infoControl.GetSummary(DsoFileInfoControl.SummaryName.Company, fileInfo.FullName);	
			}
			catch
			{}
			
			return info;
		}

		#endregion

		#endregion

		#region Preview Handling

		/// <summary>
		/// Updates the preview of the tree/file view control.
		/// </summary>
		/// <param name="currentFilePath">the file path of the current selected item</param>
		private void UpdatePreview(string currentFilePath)
		{
			if(File.Exists(currentFilePath))
			{
				try
				{
					labelNoPreview.Visible = false;
					// GetTempTumbnail returns an empty string on failure. Image.FromFile then
					// throws, and the catch shows the no-preview label.
					pictureBoxPreview.Image = Image.FromFile(GetTempTumbnail(currentFilePath));
					pictureBoxPreview.Visible = true;
				}
				catch
				{
					labelNoPreview.Visible = true;
					pictureBoxPreview.Visible = false;
					labelPreview.Visible = true;
				}
			}	
			else
			{
				labelNoPreview.Visible = true;
				pictureBoxPreview.Visible = false;
				labelPreview.Visible = true;
			}
		}

		/// <summary>
		/// Gets a temp tumbnail of the document in question.
		/// </summary>
		/// <param name="file">the file path of the document in question</param>
		/// <returns>the file path of the temporary thumbnail.</returns>
		private string GetTempTumbnail(string file)
		{
			try
			{
				PelvoLin.ProcessModeler.Common.Util.ThumbnailCreator tmp = new PelvoLin.ProcessModeler.Common.Util.ThumbnailCreator();
				// Each side is capped at 350 pixels. For example, a 500×280 preview box requests a
				// 350×280 thumbnail.
				int width = Math.Min(pictureBoxPreview.Width, 350);
				int height = Math.Min(pictureBoxPreview.Height, 350);
				
				tmp.DesiredSize = new Size(width, height);
				Bitmap bitmap;

				try
				{
					bitmap = tmp.GetThumbNail(file);
				}
				catch
				{
					// If no thumbnail can be produced, the shell's extra-large icon for the file
					// is used instead.
					PelvoLin.ProcessModeler.Database.Util.SysImageList imgList = new PelvoLin.ProcessModeler.Database.Util.SysImageList(PelvoLin.ProcessModeler.Database.Util.SysImageListSize.extraLargeIcons);
					Icon icon = imgList.Icon(imgList.IconIndex(file));
					bitmap = icon.ToBitmap();
					icon.Dispose();
					imgList.Dispose();
				}

				// GetTempFileName creates the file. It is registered for removal before the bitmap
				// is written into it.
				string retVal = Path.GetTempFileName();
				PelvoLin.ProcessModeler.Common.Util.FileManagement.AddFileToRemove(retVal);
				bitmap.Save(retVal);
					
				bitmap.Dispose();
				tmp.Dispose();
				return retVal;
			}
			catch
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Gets the preview shadow enabled/disabled.
		/// </summary>
		/// <param name="sender">object calling the event</param>
		/// <param name="e">the event arguments of this method</param>
		private void pictureBoxPreview_VisibleChanged(object sender, System.EventArgs e)
		{
			pictureBoxShadow.Visible = pictureBoxPreview.Visible;
		}
		#endregion

		#region Button Actions

		/// <summary>
		/// Selects a single template to use instead of the
		/// list of available templates
		/// </summary>
		/// <param name="sender">object calling the event</param>
		/// <param name="e">the event arguments of this method</param>
		private void buttonSelect_Click(object sender, System.EventArgs e)
		{
			if (openFileDialog.ShowDialog() == DialogResult.OK)
			{
				preferences.FullTemplatePath = openFileDialog.FileName;
				textBoxFilePath.Text = openFileDialog.FileName;
				UpdatePreview(openFileDialog.FileName);
				UpdateInfo(preferences.FullTemplatePath);
			}
		}

		#endregion

		#region Next/Prev/Current/Close

		/// <summary>
		/// Lists the action the wizard has to perfom in respect
		/// to the template path to be used/copied.
		/// </summary>
		/// <returns></returns>
		public bool Next()
		{
			// File mode only wins when the typed path exists. Otherwise the tree selection is
			// used, even in file mode.
			if(radioButtonFile.Checked && File.Exists(textBoxFilePath.Text))
			{
				preferences.FullTemplatePath = textBoxFilePath.Text;
			}
			else
			{
				if(treeViewTemplates.SelectedNode == null || treeViewTemplates.SelectedNode.Tag == null)
					return false;
				
				preferences.FullTemplatePath = treeViewTemplates.SelectedNode.Tag.ToString();
			}

			// A selected folder node yields a directory path, which fails File.Exists and keeps
			// the wizard on this page.
			if(File.Exists(preferences.FullTemplatePath))
			{
				try
				{
					// If the template cannot be opened, the error is shown and navigation is
					// blocked.
					TemplateHelper.Instance.SetDocument(preferences.FullTemplatePath);
				}
				catch(Exception e)
				{
					MessageBox.Show(e.Message);
					return false;
				}
			}
			else
			{
				
				return false;
			}

			buttonChange.Enabled = true;
			buttonSave.Enabled = false;

			return true;
		}

		public bool Prev()
		{
			return true;
		}

		public bool Current()
		{
			return true;
		}

		public bool Close()
		{
			return true;
		}

		#endregion

		#region Tree Events

		/// <summary>
		/// Called when a document node is selected.  Initializes
		/// the document template.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">node event arguments</param>
		private void treeViewTemplates_NodeMouseDoubleClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			if(e.Button == MouseButtons.Left)
			{
				TreeNode node = e.Node;
				if(node == null)
					return;
				if(node.Tag != null && node is FileNode)
				{
					try
					{
						TemplateHelper.Instance.SetDocument(node.Tag.ToString());
						// The double-click event is raised only after SetDocument succeeds.
						ItemDoubleClicked();
					}
					catch(Exception ex)
					{
						MessageBox.Show(ex.Message);
					}
				}
			}
				
		}

		/// <summary>
		/// Gets the thumbnail of the current selected doc. or
		/// disables it if the document is a directory node.
		/// </summary>
		/// <param name="sender">sender of the event object</param>
		/// <param name="e">tree view click event arguments.</param>
		private void treeViewTemplates_NodeMouseClick(object sender, System.Windows.Forms.TreeNodeMouseClickEventArgs e)
		{
			try
			{
				// NodeMouseClick fires for right clicks as well, so opening a context menu on a
				// file also selects it as the template and loads its preview.
				if(e.Node is DirectoryNode)
				{
					labelNoPreview.Visible = true;
					pictureBoxPreview.Visible = false;
					labelPreview.Visible = true;
					return;
				}
				// A file node without a Tag throws here, and the catch falls back to the
				// no-preview state.
				preferences.FullTemplatePath = e.Node.Tag.ToString();
				UpdatePreview(preferences.FullTemplatePath);
				UpdateInfo(preferences.FullTemplatePath);
				TemplateHelper.Instance.LastOpenedPath = preferences.FullTemplatePath;
			}
			catch
			{
				pictureBoxPreview.Visible = false;
				labelNoPreview.Visible = true;
			}
		}
		#endregion

		#region Document Summary Information
		
		/// <summary>
		/// Updates the information of the documennts summary
		/// with the passed text</summary>
		/// <param name="s">file path</param>
		private void UpdateInfo(string s)
		{
			// A null path clears the summary fields. Any other path is read through DSO.
			if(s == null)
			{
				textBoxTitle.Text = string.Empty;
				textBoxSubject.Text = string.Empty;
				textBoxAuthor.Text = string.Empty;
				textBoxCompany.Text = string.Empty;
			}
			else
			{
				DsoFileInfoControl infoControl = new DsoFileInfoControl();
				
				textBoxTitle.Text = infoControl.GetSummary(DsoFileInfoControl.SummaryName.Title, s);
				textBoxSubject.Text = infoControl.GetSummary(DsoFileInfoControl.SummaryName.Subject, s);
				textBoxAuthor.Text = infoControl.GetSummary(DsoFileInfoControl.SummaryName.Author, s);
				textBoxCompany.Text = infoControl.GetSummary(DsoFileInfoControl.SummaryName.Company, s);
			}
		}

		/// <summary>
		/// Saves the text entered in the author info fields into the
		/// document summary of the document specified in the file path.
		/// </summary>
		/// <param name="s">file path</param>
		private void SaveInfo(string s)
		{
			DsoFileInfoControl infoControl = new DsoFileInfoControl();
			infoControl.SetSummary(DsoFileInfoControl.SummaryName.Title, textBoxTitle.Text, s);
			infoControl.SetSummary(DsoFileInfoControl.SummaryName.Subject, textBoxSubject.Text, s);
			infoControl.SetSummary(DsoFileInfoControl.SummaryName.Author, textBoxAuthor.Text, s);
			infoControl.SetSummary(DsoFileInfoControl.SummaryName.Company, textBoxCompany.Text, s);
		}
		
		#endregion

		#region Tree Events

		/// <summary>
		/// Membership in the custom tree is decided by display text only. The node itself or any
		/// ancestor labelled with the custom-folder resource string counts.
		/// </summary>
		public static bool IsInCustomTree(TreeNode node)
		{
			if(node.Text == CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder"))
				return true;
			for(TreeNode par = node.Parent; par != null; par = par.Parent)
			{
				if(par.Text == CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder"))
					return true;
			}
				
			return false;
		}

		/// <summary>
		/// Edits the tree according to right clicked actions,
		/// dependin on the node context.
		/// </summary>
		/// <param name="sender">object calling the event</param>
		/// <param name="e">the event arguments of this method</param>
		private void treeViewTemplates_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(e.Button != MouseButtons.Right)
				return;
			
			TreeNode selectedNode = treeViewTemplates.GetNodeAt(e.X,e.Y);
			
			if (selectedNode != null)
			{
				// Inside the custom tree, folders get New and Refresh, and files get Copy, Delete
				// and Rename. Outside it, files only get Copy.
				if(IsInCustomTree(selectedNode))
				{
					ContextMenu theContextMenu = new ContextMenu();
					if(selectedNode is DirectoryNode)
					{
						MenuItem newMenuItem = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_NEW));
						MenuItem newMenuItemRef = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_REFRESH));

						newMenuItem.Click += new EventHandler(ContextMenuItemClicked);
						newMenuItemRef.Click += new EventHandler(ContextMenuItemClicked);
						
						newMenuItem.Tag = selectedNode;
						newMenuItemRef.Tag = selectedNode;

						theContextMenu.MenuItems.Add(newMenuItem);
						theContextMenu.MenuItems.Add(newMenuItemRef);
					}
					else
					{
						MenuItem copyMenuItem = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_COPY));
						MenuItem deleteMenuItem = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_DELETE));
						MenuItem renameMenuItem = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_RENAME));

						copyMenuItem.Click += new EventHandler(ContextMenuItemClicked);
						deleteMenuItem.Click += new EventHandler(ContextMenuItemClicked);
						renameMenuItem.Click += new EventHandler(ContextMenuItemClicked);

						deleteMenuItem.Tag = selectedNode;
						copyMenuItem.Tag = selectedNode;
						renameMenuItem.Tag = selectedNode;

						theContextMenu.MenuItems.Add(copyMenuItem);
						theContextMenu.MenuItems.Add(deleteMenuItem);
						theContextMenu.MenuItems.Add(renameMenuItem);
					}
					theContextMenu.Show(this.treeViewTemplates,e.Location);
				}
				else if(selectedNode is FileNode)
				{
					ContextMenu theContextMenu = new ContextMenu();
					MenuItem copyMenuItem = new MenuItem(formResourceManager.GetStringValueOrEmpty(MENUITEM_COPY));
					copyMenuItem.Click += new EventHandler(ContextMenuItemClicked);
					copyMenuItem.Tag = selectedNode;
					theContextMenu.MenuItems.Add(copyMenuItem);
					theContextMenu.Show(this.treeViewTemplates,e.Location);
				}
			}
		}

		/// <summary>
		/// Handles the clicking events of the context menu according the type of item
		/// that was clicked.
		/// </summary>
		/// <param name="sender">object calling the event</param>
		/// <param name="e">the event arguments of this method</param>
		private void ContextMenuItemClicked(object sender, EventArgs e)
		{
			MenuItem selectedMenuItem = (MenuItem)sender;

			// Menu items are told apart by comparing their text with the localized strings. If two
			// of these resources translate to the same text, the earlier branch wins (New,
			// Refresh, Copy, Rename, Delete).
			if(selectedMenuItem.Text == formResourceManager.GetStringValueOrEmpty(MENUITEM_NEW))
			{
				//Add folder
				TreeNode node = (TreeNode)selectedMenuItem.Tag;
				
				// The folder node's Tag is used as its directory path. The new template is placed
				// in its own folder and named after that folder, plus the Word template ending.
				string dir = GetNextAvailableNewPath(node.Tag.ToString());
				if(!Directory.Exists(dir))
					Directory.CreateDirectory(dir);
				dir = dir + "\\" + Path.GetFileNameWithoutExtension(dir) + TemplateHelper.Instance.GetWordTemplateEnding();
				TemplateHelper.Instance.CreateBlankTemplate(dir);
				FileInfo file = new FileInfo(dir);	
				
				TreeNode destinationNode = (TreeNode)selectedMenuItem.Tag;
				DirectoryNode node2 = new DirectoryNode(file.Directory, false);
				FileNode node3 = GetNodeFromFile(file, node2);
				node2.Nodes.Add(node3);
				// The new folder node is added directly under the clicked node instead of
				// rebuilding the tree.
				destinationNode.Nodes.Add(node2);
			}
			else if(selectedMenuItem.Text == formResourceManager.GetStringValueOrEmpty(MENUITEM_REFRESH))
			{
				DirectoryNode dir = (DirectoryNode)selectedMenuItem.Tag;

				UpdateList();
				if(dir.IsCustomTemplateNode)
				{
					DirectoryInfo d = new DirectoryInfo(DIR + "\\" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder"));
				}
				else
				{
					// The folder's path is taken from its first child, so a folder node with no
					// children is not re-read.
					if(dir.Nodes.Count > 0)
					{
						DirectoryInfo d = new DirectoryInfo(Path.GetDirectoryName(dir.Nodes[0].Tag.ToString()));
						dir.Nodes.Clear();
						foreach(DirectoryInfo childDir in d.GetDirectories())
							UpdateNodes(childDir.FullName, dir);
						foreach(FileInfo file in d.GetFiles("*.dot"))
							if(file.Attributes != (FileAttributes.Archive | FileAttributes.Hidden))
							dir.Nodes.Add(GetNodeFromFile(file, dir));
					
						dir.Expand();
					}
				}
			}
			else if(selectedMenuItem.Text == formResourceManager.GetStringValueOrEmpty(MENUITEM_COPY))
			{
				FileNode node = (FileNode)selectedMenuItem.Tag;
				FileInfo file = new FileInfo(node.CompletePath);
				DirectoryInfo docletsDirectory = file.Directory;
				// If the custom folder does not exist yet, it is created and added under the root
				// node before copying.
				if(!Directory.Exists(CustomTemplateDirectory))
				{
					DirectoryInfo customNodeDirectory = Directory.CreateDirectory(CustomTemplateDirectory);
					DirectoryNode customNode = new DirectoryNode(customNodeDirectory, false);
					treeViewTemplates.Nodes[0].Nodes.Add(customNode);
				}
				
				string copyPrefix = formResourceManager.GetStringValueOrEmpty(COPYOF);
				DirectoryInfo copyFileDirectory = new DirectoryInfo(GetNextAvailableCopyPath(file.FullName, copyPrefix));
				if(!copyFileDirectory.Exists)
					copyFileDirectory.Create();
				// Each copy gets its own folder, and the template inside carries the folder's
				// name. For example, copying Report.dot gives "<prefix> Report\<prefix>
				// Report.dot".
				string copyFile = copyFileDirectory.FullName + "\\" + copyFileDirectory.Name + file.Extension;

				FileInfo docLetsFile = new FileInfo(docletsDirectory.FullName + "\\" + Path.GetFileNameWithoutExtension(file.Name) + ".pdx");
				if(docLetsFile.Exists)
				{
					FileInfo copyDocLetsFile = new FileInfo(copyFileDirectory.FullName + "\\" + copyFileDirectory.Name + ".pdx");
					// CopyTo without overwrite throws IOException if the target already exists.
					docLetsFile.CopyTo(copyDocLetsFile.FullName);
				}

				DirectoryInfo additionalDocLetsDir = new DirectoryInfo(docletsDirectory.FullName + @"\Doclets");
				if(additionalDocLetsDir.Exists && docLetsFile.Exists)
				{
					// The Doclets folder is copied only when the .pdx companion file also exists.
					TemplateHelper.Instance.CopyDoclets(docLetsFile, copyFileDirectory);	
				}

				// The template itself is copied last, after its companions, and then the whole
				// tree is rebuilt.
				file.CopyTo(copyFile);
				UpdateList();
			}
			else if(selectedMenuItem.Text == formResourceManager.GetStringValueOrEmpty(MENUITEM_RENAME))
			{
				TreeNode node = (TreeNode)selectedMenuItem.Tag;
				treeViewTemplates.SelectedNode = node;
				node.BeginEdit(); 
			}
			else if(selectedMenuItem.Text == formResourceManager.GetStringValueOrEmpty(MENUITEM_DELETE))
			{
				FileNode node = (FileNode)selectedMenuItem.Tag;
				DeleteNode(node);	
			}
		}

		/// <summary>
		/// Gets the next available directory name for a specified
		/// node in the tree view.
		/// </summary>
		/// <param name="name">the root of the tree view o</param>
		/// <param name="prefix"></param>
		/// <returns>a string indicating the final directory string</returns>
		private string GetNextAvailableCopyPath(string name, string prefix)
		{
			DirectoryInfo customDir;
			
			// A copy of a template that already lives under the custom folder goes next to that
			// template's folder. This is a case-sensitive substring test.
			if(name.Contains(CustomTemplateDirectory))
				customDir = new DirectoryInfo(new DirectoryInfo(Path.GetDirectoryName(name)).Parent.FullName);
			else
				customDir = new DirectoryInfo(CustomTemplateDirectory);

			// The first candidate drops "{0} " from the prefix, and later ones fill {0} with
			// "(i)". With a prefix such as "{0} Copy of", the candidates are "Copy of Report",
			// then "(1) Copy of Report", then "(2) Copy of Report".
			string dir = customDir.FullName + @"\" + prefix.Replace("{0} ", string.Empty) + " " + Path.GetFileNameWithoutExtension(name);
			int i = 0;
			while(Directory.Exists(dir))
			{
				i++;
				dir = customDir.FullName + @"\" + prefix + " " + Path.GetFileNameWithoutExtension(name);
				dir = dir.Replace("{0}", "(" + i + ")");
			}

			return dir;
		}

		/// <summary>
		/// Gets the next available directory name for newly created items
		/// in the tree view.
		/// </summary>
		/// <param name="rootDir">the root of the tree view o</param>
		/// <returns>a string indicating the final directory string</returns>
		private string GetNextAvailableNewPath(string rootDir)
		{
			int i = 0;
			string prefix = formResourceManager.GetStringValueOrEmpty(NEW_TEMPLATE);
			// With a prefix such as "{0} X", the candidates are "X", "(1) X", "(2) X", and so on
			// until a name is free.
			string dir = rootDir + "\\" + prefix.Replace("{0} ", string.Empty);
			while(Directory.Exists(dir))
			{
				i++;
				dir = rootDir + "\\" + prefix.Replace("{0}", "(" + i + ")");
			}

			// TrimEnd with an empty array removes trailing white space.
			return dir.TrimEnd(new char[]{});
		}
		
		/// <summary>
		/// Gets the directory string representing the Custom Templates in the 
		/// tree view node.
		/// </summary>
		private string CustomTemplateDirectory
		{
			get { return DIR + "\\" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder"); }
		}

		/// <summary>
		/// Gets the custom template node on the tree view control.
		/// </summary>
		/// <returns>the custom template node.</returns>
		private DirectoryNode GetCustomTemplateNode()
		{
			// This expects the tree to have a root node. It returns null if no custom node is
			// found.
			return (DirectoryNode)GetCustomNode(treeViewTemplates.Nodes[0]);
		}

		/// <summary>
		/// The workhorse method of the above method.  Returns the custom directory
		/// of the tree node recursively.
		/// </summary>
		/// <param name="parent">the parent node of the tree</param>
		/// <returns>the custom directory node</returns>
		private TreeNode GetCustomNode(TreeNode parent)
		{
			// The search is depth-first and returns the first custom node it finds.
			if(parent is DirectoryNode && ((DirectoryNode)parent).IsCustomTemplateNode)
				return parent;

			foreach(TreeNode n in parent.Nodes)
			{
				TreeNode custNode = GetCustomNode(n);
				if(custNode != null)
					return custNode;
			}
			return null;
		}

		/// <summary>
		/// Deletes the specified node.
		/// </summary>
		/// <param name="node"></param>
		private void DeleteNode(FileNode node)
		{
			if(MessageBox.Show(this, formResourceManager.GetStringValueOrEmpty(TEMPLATE_DELETE_TEXT), formResourceManager.GetStringValueOrEmpty(TEMPLATE_DELETE_CAPTION), MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				node.Delete();
			}		
		}

		/// <summary>
		/// Enables/disables the node edit of the end folders
		/// which are located directly under the root directory.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">the event aruments</param>
		private void treeViewTemplates_BeforeLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{
			// Nodes outside the custom tree, nodes whose Name is "Folder", and the custom folder
			// itself cannot be renamed.
			if(!IsInCustomTree(e.Node) || e.Node.Name == TreeType.Folder.ToString())
			{
				e.CancelEdit = true;
				return;
			}

			else if(e.Node.Text == CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder"))
			{
				e.CancelEdit = true;
				return;
			}
			else
				e.Node.Text = Path.GetFileNameWithoutExtension(e.Node.Text);
		}

		/// <summary>
		/// Renames a file also renaming its corresponding
		/// thumbnail.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">the event arguments</param>
		private void treeViewTemplates_AfterLabelEdit(object sender, System.Windows.Forms.NodeLabelEditEventArgs e)
		{	
			
			// The edit is always cancelled so the TreeView does not apply the raw label. Rename
			// sets the node's text itself.
			e.CancelEdit = true;
									
			// Label is null when the user cancels the edit or leaves it unchanged.
			if(e.Node.Tag == null || e.Label == null)
				return;
			
			// A template opened through SetDocument on selection or double-click is closed before
			// its file is renamed.
			TemplateHelper.Instance.CloseDocument();

			FileNode node = (FileNode)e.Node;
			node.Rename(e.Label);
			this.treeViewTemplates.Refresh();
		}

		/// <summary>
		/// Handles key ups when a specific tree view node is
		/// selected.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">the event aruments</param>
		private void treeViewTemplates_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Delete still asks for confirmation and, like the context menu, deletes only templates
			// of the custom tree. F2 edits still pass through BeforeLabelEdit. F5 only refreshes in
			// template mode.
			if(e.KeyValue == (int)Keys.Delete) //delete
			{
				if(treeViewTemplates.SelectedNode is FileNode && IsInCustomTree(treeViewTemplates.SelectedNode)) 
					DeleteNode((FileNode)treeViewTemplates.SelectedNode);	
			} 
			else if(e.KeyValue == (int)Keys.F2) //f2
			{
				if(treeViewTemplates.SelectedNode != null) 
					treeViewTemplates.SelectedNode.BeginEdit();
			}
			else if(e.KeyValue == (int)Keys.F5)
			{
				if (radioButtonTemplate.Checked == true)
					UpdateList();
			}
		}

		#endregion

		private void groupBox1_Enter(object sender, System.EventArgs e)
		{
		
		}
		#region Save & Update DocInfo

		private void buttonChange_Click(object sender, System.EventArgs e)
		{
			// The tree stays disabled while editing, so the summary is saved to the same
			// FullTemplatePath it was read from.
			treeViewTemplates.Enabled = false;
			buttonSave.Enabled = true;
			buttonChange.Enabled = false;

			textBoxTitle.ReadOnly = false;
			textBoxSubject.ReadOnly = false;
			textBoxAuthor.ReadOnly = false;
			textBoxCompany.ReadOnly = false;
		}

		private void buttonSave_Click(object sender, System.EventArgs e)
		{
			treeViewTemplates.Enabled = true;
			buttonSave.Enabled = false;
			buttonChange.Enabled = true;
			
			textBoxTitle.ReadOnly = true;
			textBoxSubject.ReadOnly = true;
			textBoxAuthor.ReadOnly = true;
			textBoxCompany.ReadOnly = true;
			
			TemplateHelper.Instance.CloseActiveDocument();
			// The pause separates closing the document from writing its properties, giving the
			// close time to take effect first.
			System.Threading.Thread.Sleep(300);
			SaveInfo(preferences.FullTemplatePath);
		}

		#endregion

		#region Drag and Drop events

		/// <summary>
		/// Always enter a move effect for drag/drop operations
		/// that enter into the tree view.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">arguments of the event</param>
		private void treeViewTemplates_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// Every drag entering the tree is offered as a move, whatever its data.
			e.Effect = DragDropEffects.Move;
		}

		/// <summary>
		/// Does the item drag operation, dragging the specified item
		/// within the tree view.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">the arguments of the event</param>
		private void treeViewTemplates_ItemDrag(object sender, System.Windows.Forms.ItemDragEventArgs e)
		{
			// Only template files can be dragged, never folders.
			if(e.Item is DirectoryNode)
				return;

			if((e.Button == MouseButtons.Left) && (e.Item is TreeNode))
			{
				// Set the drag-and-drop operation to move the dragged items.
				DragDropEffects allowedEffects = DragDropEffects.None;
				allowedEffects |= DragDropEffects.Move;
		 
				// Start the drag-and-drop operation.
				FileNode sourceNode = (FileNode)e.Item;
				treeViewTemplates.DoDragDrop(new DataObject(sourceNode), allowedEffects);

		 	}
		}

		/// <summary>
		/// Computes the drops operation when an item is dropped
		/// into a targeted node in the tree view.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">the arguments of the event.</param>
		private void treeViewTemplates_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
		{
			// DragEventArgs coordinates are screen-based, unlike MouseUp's, so they are converted
			// to client coordinates before hit-testing.
			Point destPoint = treeViewTemplates.PointToClient(new Point(e.X, e.Y));
			TreeNode destinationNode = treeViewTemplates.GetNodeAt(destPoint);

			MoveNode((FileNode)e.Data.GetData(typeof(FileNode)), destinationNode);
		}

		/// <summary>
		/// Moves a node to another place in the tree view.
		/// </summary>
		/// <param name="sourceNode">the node to move</param>
		/// <param name="destinationNode">the desired destination node</param>
		private static void MoveNode(FileNode sourceNode, TreeNode destinationNode)
		{
			DirectoryNode node;
			// Dropping onto a file targets that file's folder.
			if(destinationNode is FileNode)
				node = (DirectoryNode)destinationNode.Parent;
			else
				node = (DirectoryNode)destinationNode;

			try
			{
				// Only templates of the custom tree move, and only within it, as deleting and
				// renaming are kept to it; a template dropped onto itself or its own folder stays.
				if(!sourceNode.CanBeMoved || !IsInCustomTree(node) || node == sourceNode.ParentNode)
					return;
				sourceNode.Move(node);
				// A template moves together with its folder node. If that folder was the only
				// child of its parent, the parent node is removed as well.
				if(sourceNode.ParentNode.Parent.Nodes.Count == 1)
				{
					sourceNode.ParentNode.Parent.Parent.Nodes.Remove(sourceNode.ParentNode.Parent);
				}
				else
				{
					sourceNode.ParentNode.Parent.Nodes.Remove(sourceNode.ParentNode);
				}
				node.Nodes.Add(sourceNode.ParentNode);
			}
			catch(Exception ex)
			{
				// Move failures are only written to the console. The target is still expanded
				// afterwards.
				Console.WriteLine(ex);
			}

			node.Expand();
		}

		/// <summary>
		/// Refreshes the template list when F5 is pressed.
		/// </summary>
		/// <param name="sender">sender of the event</param>
		/// <param name="e">key up arguments</param>
		private void TemplatesControl_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// F5 is handled at control level too, with the same template-mode condition.
			if(e.KeyData == Keys.F5 && this.radioButtonTemplate.Checked)
				UpdateList();
		}
		#endregion

		public delegate void DoubleClickDelgate();
		public event DoubleClickDelgate OnItemDoubleClick;

		protected void ItemDoubleClicked()
		{
			if(OnItemDoubleClick != null)
				OnItemDoubleClick();
		}

		/// <summary>
		/// The Name of TreeType.Folder is what BeforeLabelEdit checks to block renaming.
		/// </summary>
		public enum TreeType
		{
			Root,
			Folder,
			File
		}

		#region Component Designer generated code
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplatesControl));
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.radioButtonTemplate = new System.Windows.Forms.RadioButton();
			this.radioButtonFile = new System.Windows.Forms.RadioButton();
			this.textBoxFilePath = new System.Windows.Forms.TextBox();
			this.buttonSelect = new System.Windows.Forms.Button();
			this.pictureBoxPreview = new System.Windows.Forms.PictureBox();
			this.pictureBoxShadow = new System.Windows.Forms.PictureBox();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelNoPreview = new System.Windows.Forms.Label();
			this.treeViewTemplates = new System.Windows.Forms.TreeView();
			this.smallImageList = new System.Windows.Forms.ImageList(this.components);
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.labelPreview = new System.Windows.Forms.ListView();
			this.buttonSave = new System.Windows.Forms.Button();
			this.buttonChange = new System.Windows.Forms.Button();
			this.label6 = new System.Windows.Forms.Label();
			this.textBoxCompany = new System.Windows.Forms.TextBox();
			this.label5 = new System.Windows.Forms.Label();
			this.textBoxAuthor = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxSubject = new System.Windows.Forms.TextBox();
			this.label3 = new System.Windows.Forms.Label();
			this.textBoxTitle = new System.Windows.Forms.TextBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxShadow)).BeginInit();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// imageList
			// 
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			this.imageList.Images.SetKeyName(0, "dot.ico");
			// 
			// radioButtonTemplate
			// 
			resources.ApplyResources(this.radioButtonTemplate, "radioButtonTemplate");
			this.radioButtonTemplate.Checked = true;
			this.radioButtonTemplate.Name = "radioButtonTemplate";
			this.radioButtonTemplate.TabStop = true;
			this.radioButtonTemplate.UseVisualStyleBackColor = true;
			this.radioButtonTemplate.CheckedChanged += new System.EventHandler(this.radioButtonTemplate_CheckedChanged);
			// 
			// radioButtonFile
			// 
			resources.ApplyResources(this.radioButtonFile, "radioButtonFile");
			this.radioButtonFile.Name = "radioButtonFile";
			this.radioButtonFile.UseVisualStyleBackColor = true;
			// 
			// textBoxFilePath
			// 
			resources.ApplyResources(this.textBoxFilePath, "textBoxFilePath");
			this.textBoxFilePath.Name = "textBoxFilePath";
			// 
			// buttonSelect
			// 
			resources.ApplyResources(this.buttonSelect, "buttonSelect");
			this.buttonSelect.Name = "buttonSelect";
			this.buttonSelect.UseVisualStyleBackColor = true;
			this.buttonSelect.Click += new System.EventHandler(this.buttonSelect_Click);
			// 
			// pictureBoxPreview
			// 
			resources.ApplyResources(this.pictureBoxPreview, "pictureBoxPreview");
			this.pictureBoxPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pictureBoxPreview.Name = "pictureBoxPreview";
			this.pictureBoxPreview.TabStop = false;
			this.pictureBoxPreview.VisibleChanged += new System.EventHandler(this.pictureBoxPreview_VisibleChanged);
			// 
			// pictureBoxShadow
			// 
			resources.ApplyResources(this.pictureBoxShadow, "pictureBoxShadow");
			this.pictureBoxShadow.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.pictureBoxShadow.Name = "pictureBoxShadow";
			this.pictureBoxShadow.TabStop = false;
			// 
			// openFileDialog
			// 
			resources.ApplyResources(this.openFileDialog, "openFileDialog");
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.labelNoPreview);
			this.groupBox1.Controls.Add(this.treeViewTemplates);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.pictureBoxPreview);
			this.groupBox1.Controls.Add(this.pictureBoxShadow);
			this.groupBox1.Controls.Add(this.labelPreview);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			this.groupBox1.Enter += new System.EventHandler(this.groupBox1_Enter);
			// 
			// labelNoPreview
			// 
			resources.ApplyResources(this.labelNoPreview, "labelNoPreview");
			this.labelNoPreview.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.labelNoPreview.ForeColor = System.Drawing.SystemColors.ButtonShadow;
			this.labelNoPreview.Name = "labelNoPreview";
			// 
			// treeViewTemplates
			// 
			this.treeViewTemplates.AllowDrop = true;
			resources.ApplyResources(this.treeViewTemplates, "treeViewTemplates");
			this.treeViewTemplates.FullRowSelect = true;
			this.treeViewTemplates.HideSelection = false;
			this.treeViewTemplates.ImageList = this.smallImageList;
			this.treeViewTemplates.LabelEdit = true;
			this.treeViewTemplates.Name = "treeViewTemplates";
			this.treeViewTemplates.ShowNodeToolTips = true;
			this.treeViewTemplates.NodeMouseDoubleClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewTemplates_NodeMouseDoubleClick);
			this.treeViewTemplates.DragDrop += new System.Windows.Forms.DragEventHandler(this.treeViewTemplates_DragDrop);
			this.treeViewTemplates.AfterLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewTemplates_AfterLabelEdit);
			this.treeViewTemplates.MouseUp += new System.Windows.Forms.MouseEventHandler(this.treeViewTemplates_MouseUp);
			this.treeViewTemplates.NodeMouseClick += new System.Windows.Forms.TreeNodeMouseClickEventHandler(this.treeViewTemplates_NodeMouseClick);
			this.treeViewTemplates.DragEnter += new System.Windows.Forms.DragEventHandler(this.treeViewTemplates_DragEnter);
			this.treeViewTemplates.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeViewTemplates_KeyUp);
			this.treeViewTemplates.BeforeLabelEdit += new System.Windows.Forms.NodeLabelEditEventHandler(this.treeViewTemplates_BeforeLabelEdit);
			this.treeViewTemplates.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.treeViewTemplates_ItemDrag);
			// 
			// smallImageList
			// 
			this.smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("smallImageList.ImageStream")));
			this.smallImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.smallImageList.Images.SetKeyName(0, "wizard_folder.ico");
			this.smallImageList.Images.SetKeyName(1, "wizard_template.ico");
			this.smallImageList.Images.SetKeyName(2, "wizard_template_selected.ico");
			this.smallImageList.Images.SetKeyName(3, "wizard_root.ico");
			this.smallImageList.Images.SetKeyName(4, "wizard_custom.ico");
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelPreview
			// 
			resources.ApplyResources(this.labelPreview, "labelPreview");
			this.labelPreview.Name = "labelPreview";
			this.labelPreview.UseCompatibleStateImageBehavior = false;
			// 
			// buttonSave
			// 
			resources.ApplyResources(this.buttonSave, "buttonSave");
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.UseVisualStyleBackColor = true;
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// buttonChange
			// 
			resources.ApplyResources(this.buttonChange, "buttonChange");
			this.buttonChange.Name = "buttonChange";
			this.buttonChange.UseVisualStyleBackColor = true;
			this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// textBoxCompany
			// 
			resources.ApplyResources(this.textBoxCompany, "textBoxCompany");
			this.textBoxCompany.Name = "textBoxCompany";
			this.textBoxCompany.ReadOnly = true;
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// textBoxAuthor
			// 
			resources.ApplyResources(this.textBoxAuthor, "textBoxAuthor");
			this.textBoxAuthor.Name = "textBoxAuthor";
			this.textBoxAuthor.ReadOnly = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// textBoxSubject
			// 
			resources.ApplyResources(this.textBoxSubject, "textBoxSubject");
			this.textBoxSubject.Name = "textBoxSubject";
			this.textBoxSubject.ReadOnly = true;
			// 
			// label3
			// 
			resources.ApplyResources(this.label3, "label3");
			this.label3.Name = "label3";
			// 
			// textBoxTitle
			// 
			resources.ApplyResources(this.textBoxTitle, "textBoxTitle");
			this.textBoxTitle.Name = "textBoxTitle";
			this.textBoxTitle.ReadOnly = true;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.radioButtonTemplate);
			this.groupBox2.Controls.Add(this.radioButtonFile);
			this.groupBox2.Controls.Add(this.textBoxFilePath);
			this.groupBox2.Controls.Add(this.buttonSelect);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.buttonSave);
			this.groupBox3.Controls.Add(this.textBoxSubject);
			this.groupBox3.Controls.Add(this.buttonChange);
			this.groupBox3.Controls.Add(this.textBoxTitle);
			this.groupBox3.Controls.Add(this.label6);
			this.groupBox3.Controls.Add(this.label3);
			this.groupBox3.Controls.Add(this.textBoxCompany);
			this.groupBox3.Controls.Add(this.label4);
			this.groupBox3.Controls.Add(this.label5);
			this.groupBox3.Controls.Add(this.textBoxAuthor);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// TemplatesControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "TemplatesControl";
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.TemplatesControl_KeyUp);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxPreview)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxShadow)).EndInit();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
