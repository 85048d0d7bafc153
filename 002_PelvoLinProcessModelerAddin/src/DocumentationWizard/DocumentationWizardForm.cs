/*
 * Runs a step-by-step documentation wizard. The form shows the current state's control in
 * panelControls, and Prev and Next ask that control, through INavigation, whether to leave before
 * asking the shared StateMachine for the neighbouring state. The constructor subscribes to
 * StateMachine and TemplateHelper singleton events, and FormClosing removes them again, closes
 * each state's control and resets the machine. Template readout events turn the navigation buttons
 * off and on again, marshalled to the UI thread. Finish can first copy the chosen template, its
 * .pdx file and its doclets into a folder the user picks, then saves changes and closes the form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Security.AccessControl;

using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Documentation;
using PelvoLin.ProcessModeler.Addin.Documentation.Patterns;
using PelvoLin.ProcessModeler.Addin.DocumentationWizard.States;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
	public partial class DocumentationWizardForm: Form, ILocalizableForm
	{
		/// <summary>
		/// Lets HandlePatternReadout be queued onto the UI thread with BeginInvoke from event
		/// callbacks.
		/// </summary>
		private delegate void InvokeDelegate(bool visible);
		private const string DOCLETS = "Doclets";
		/// <summary>
		/// Resource keys for the prompts shown by buttonFinish_Click, read through
		/// formResourceManager.
		/// </summary>
		private const string MESSAGE_CAPTION = "caption.text";
		private const string MESSAGE_TEXT	 = "message.text";
		private const string MESSAGE_EXISTS	 = "exists.text";
		private FormResourceManager formResourceManager;
		/// <summary>
		/// Base folder for custom template copies; although readonly, it is assigned once in the
		/// constructor.
		/// </summary>
		private readonly string DIR					 = String.Empty;

		public DocumentationWizardForm()
		{
			InitializeComponent();
			IconHelper.Instance.HandleEditionSensitivity(this);
			this.formResourceManager							= FormHelper.Instance.LocalizeResources(this,System.Reflection.Assembly.GetExecutingAssembly());					
			this.DIR											= VisioDocumentHelper.GetApplicationDataPath() + "\\Templates\\Process Documentation";
			StateMachine.Instance.OnStateNext					+= new StateMachine.StateNextDelegate(this.StateMachine_OnStateNext);
			TemplateHelper.Instance.OnTemplateClicked			+= new TemplateHelper.WordTemplateClicked(this.TemplateClicked);
			TemplateHelper.Instance.OnPatternReadoutStarted		+= new TemplateHelper.PatternReadoutStartedEvent(this.PatternReadoutStarted);
			TemplateHelper.Instance.OnPatternReadoutFinished	+= new TemplateHelper.PatternReadoutFinishedEvent(this.PatternReadoutFinished);	
			TemplateHelper.Instance.OnVisibilityChanged			+= new TemplateHelper.WordVisibilityChanged(this.WordVisibilityChanged);
			// The current state's control must be in the panel before the first Next or Prev reads
			// it back.
			SetVisibleControl(StateMachine.Instance.CurrentState.StateControl);
			RPTargetRegistry.Instance.Reset();
			// Starts with an empty selection for the Visio system after clearing the registry.
			RPTargetRegistry.Instance.SetSelectedObjects(new ArrayList(), RPTargetRegistry.SystemList.VISIO);
		}

		/// <summary>
		/// Goes through buttonNext_Click, so a request from the state machine is still subject to
		/// the control's Next() check.
		/// </summary>
		private void StateMachine_OnStateNext()
		{
			this.buttonNext_Click(null,null);
		}

		private void WordVisibilityChanged(bool visible)
		{
			try
			{
				// If BeginInvoke throws, the fallback calls directly with true, so the buttons are
				// disabled whatever the visible flag was.
				this.BeginInvoke(new InvokeDelegate(this.HandlePatternReadout), new object[]{visible});
			}
				catch
			{
				this.HandlePatternReadout(true);
			}
		}

		private void PatternReadoutStarted()
		{
			try
			{
				this.BeginInvoke(new InvokeDelegate(this.HandlePatternReadout), new object[]{true});
			}
				catch
			{
				this.HandlePatternReadout(true);
			}
		}
	
		private void PatternReadoutFinished(DocumentPattern[] pattern)
		{		
			try
			{
				// Readout done, so the buttons are re-enabled; the pattern array is not used here.
				this.BeginInvoke(new InvokeDelegate(this.HandlePatternReadout), new object[]{false});
			}
				catch
			{
				this.HandlePatternReadout(false);
			}
		}

		/// <summary>
		/// visible true means work is running: Cancel, Prev, Next and Finish are all disabled,
		/// while Help stays usable.
		/// </summary>
		private void HandlePatternReadout(bool visible)
		{
			this.buttonCancel.Enabled = !visible;
			this.buttonPrev.Enabled   = !visible;
			this.buttonNext.Enabled   = !visible;
			this.buttonFinish.Enabled = !visible;
		}
		
		/// <summary>
		/// Clicking a template acts like pressing Next.
		/// </summary>
		private void TemplateClicked(string path)
		{
			this.buttonNext_Click(null,null);
		}

		#region Resource Management

		public string ResourceManagerBaseName
		{
			get {return "PelvoLin.ProcessModeler.Addin.DocumentationWizard.Resources.DocumentationWizardForm";}
		}

		public IContainer Components 
		{
			get{return this.components;}
		}

		#endregion

		#region StateControl Management
		/// <summary>
		/// The buttons follow the new state's HasNext and HasPrev, and Current() is called only
		/// after the control is shown and the cursor restored.
		/// </summary>
		private void HandleStateChange(IState state)
		{
			Cursor.Current = Cursors.WaitCursor;
			this.SetVisibleControl(state.StateControl);
			this.buttonNext.Enabled = state.HasNext;
			this.buttonPrev.Enabled = state.HasPrev;
			Cursor.Current = Cursors.Default;
			((INavigation)state.StateControl).Current();
		}

		private void SetVisibleControl(Control c)
		{		
			// Controls.Clear removes the old control without disposing it; the states keep their
			// controls and they are closed in FormClosing.
			this.panelControls.Controls.Clear();
			this.panelControls.Controls.Add(c);
			c.Anchor								= AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			c.Dock									= System.Windows.Forms.DockStyle.Fill;			
		}
		
		private void buttonPrev_Click(object sender, System.EventArgs e)
		{
			// Prev() returning false keeps the wizard on the current state.
			if(((INavigation)StateMachine.Instance.CurrentState.StateControl).Prev())
			{
				this.HandleStateChange(StateMachine.Instance.PreviousState);
			}
		}
		private void buttonNext_Click(object sender, System.EventArgs e)
		{
			if(((INavigation)StateMachine.Instance.CurrentState.StateControl).Next())
			{
				this.HandleStateChange(StateMachine.Instance.NextState);
			}
		}
		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The singletons outlive the form, so the handlers must be removed here or later events
		/// would still reach this closed form.
		/// </summary>
		private void DocumentationWizardForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			StateMachine.Instance.OnStateNext					-= new StateMachine.StateNextDelegate(this.StateMachine_OnStateNext);
			TemplateHelper.Instance.OnTemplateClicked			-= new TemplateHelper.WordTemplateClicked(this.TemplateClicked);
			TemplateHelper.Instance.OnPatternReadoutStarted		-= new TemplateHelper.PatternReadoutStartedEvent(this.PatternReadoutStarted);
			TemplateHelper.Instance.OnPatternReadoutFinished	-= new TemplateHelper.PatternReadoutFinishedEvent(this.PatternReadoutFinished);
			TemplateHelper.Instance.OnVisibilityChanged			-= new TemplateHelper.WordVisibilityChanged(this.WordVisibilityChanged);
			foreach(IState state in StateMachine.Instance.States)
			{
				((INavigation)state.StateControl).Close();
			}
			StateMachine.Instance.Reset();
			TemplateHelper.Instance.StopWorker();			
			TemplateHelper.Instance.CloseActiveDocument();						
		}

		private void buttonFinish_Click(object sender, System.EventArgs e)
		{				
			// The copy step runs only when the ExternalDocument preference is set.
			if(StateMachine.Instance.Preferences.ExternalDocument)
			{
				try
				{
					if(MessageBox.Show(this,this.formResourceManager.GetStringValueOrEmpty(MESSAGE_TEXT),
					this.formResourceManager.GetStringValueOrEmpty(MESSAGE_CAPTION),
					 MessageBoxButtons.YesNo) == DialogResult.Yes)
					{										
						string pathname										= this.DIR + @"\" + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.processdoc.custom.folder");
						if(!Directory.Exists(pathname))
						{
							Directory.CreateDirectory(pathname);					
						}
						// Changes the process-wide current directory as well as the dialog's start
						// folder.
						Directory.SetCurrentDirectory(pathname);
						FolderBrowserDialog dlg				= new FolderBrowserDialog();
						dlg.ShowNewFolderButton				= true;
						dlg.SelectedPath					= pathname;
						if(dlg.ShowDialog()== DialogResult.OK)
						{
							pathname						= dlg.SelectedPath;
							FileInfo fileinfo				= new FileInfo(StateMachine.Instance.Preferences.FullTemplatePath);
							// Example: selected folder C:\Out and template Report.dot give
							// C:\Out\Report, with the copy at C:\Out\Report\Report.dot.
							DirectoryInfo dirinfo			= new DirectoryInfo(pathname + @"\" + Path.GetFileNameWithoutExtension(fileinfo.Name));
							// Answering No to the overwrite prompt returns at once, skipping
							// SaveChanges and leaving the form open.
							if(File.Exists(dirinfo.FullName + @"\" + fileinfo.Name))
							{
								if(MessageBox.Show(this,this.formResourceManager.GetStringValueOrEmpty(MESSAGE_EXISTS),
									this.formResourceManager.GetStringValueOrEmpty(MESSAGE_CAPTION),
									MessageBoxButtons.YesNo) == DialogResult.No)
								{
									return;
								}
							}
							if(!dirinfo.Exists)
							{						
								dirinfo						= Directory.CreateDirectory(dirinfo.FullName);						
							}							
							fileinfo.CopyTo(dirinfo.FullName + @"\" + fileinfo.Name,true);
							// The .pdx file is looked for beside the template with the same base
							// name.
							FileInfo pdx						= new FileInfo(fileinfo.DirectoryName + @"\" + Path.GetFileNameWithoutExtension(fileinfo.Name) + ".pdx");
							if(pdx.Exists)
							{
								pdx.CopyTo(dirinfo.FullName + @"\" + pdx.Name,true);
							}							
							DirectoryInfo doclets		= new DirectoryInfo(fileinfo.DirectoryName + @"\Doclets");
							// Doclets are copied only when both the Doclets folder and the .pdx
							// file exist.
							if(doclets.Exists && pdx.Exists)
							{								
								TemplateHelper.Instance.CopyDoclets(pdx,dirinfo);		
							}
						}
					}
				}
				catch (Exception ex)
				{
					// Any failure in the copy steps is only reported; execution still falls
					// through to save and close.
					MessageBox.Show(this.formResourceManager.GetStringValueOrEmpty(MESSAGE_TEXT),ex.Message);
				}
			}			
			// Runs whether the user declined the copy, cancelled the folder dialog or hit an
			// error.
			TemplateHelper.Instance.SaveChanges();			
			this.Close();			
		}

		private void buttonHelp_Click(object sender, System.EventArgs e)
		{
			// Help opens the topic of whichever state is current.
			VisioDocumentHelper.ShowHelpTopic(StateMachine.Instance.CurrentState.HelpIndex);
		}
		#endregion
	}
}
