/*
 * Shows simulation log entries as rows in a five-column list view (counter, time, action, name,
 * type). Connect subscribes the control to a LogProvider, whose events call AddLog and ClearLog.
 * AddLog turns each token and action into zero or more rows, depending on the action, the license
 * check and the flow object's type. A single right-click offers a copy command that puts every row
 * on the clipboard as text, and column widths are recalculated on each resize.
 */
namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Resources;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using PelvoLin.ProcessModeler.Common.Localization;
	using PelvoLin.ProcessModeler.Core;
	using PelvoLin.ProcessModeler.Core.License;
	using LicenseManager = PelvoLin.ProcessModeler.Core.License.LicenseManager;
	using Core.ObjectModel;
	using Core.ObjectModel.SupportingType;
	using PelvoLin.ProcessModeler.Common.Logger;
	using Core.ObjectModel.FlowObject;
	using Core.Simulation;

	/// <summary>
	/// Zusammenfassung für LogControl.
	/// </summary>
	public class LogControl : UserControl, ILocalizableForm
	{
		/// <summary>
		/// Resource keys resolved through GetResourceString for the context menu text and the
		/// action column.
		/// </summary>
		private const string CONTEXT_COPY           = "context.copy";
		private const string ACTION_ENTER           = "action.enter";
		private const string ACTION_LEAVE           = "action.leave";
		private const string ACTION_EXECUTE         = "action.execute";
		private const string ACTION_OPERATION       = "action.operation";
		private const string ACTION_SENDING_MESSAGE = "action.sending.message";
		private const string ACTION_RECEIVING_MESSAGE = "action.receiving.message";
		/// <summary>
		/// Joins the sub-item texts of one row in the copied clipboard text.
		/// </summary>
		private const char CLIPBOARD_ITEM_SEPARATOR = ';';

		/// <summary> 
		/// Erforderliche Designervariable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.ListView listViewLog;
		private System.Windows.Forms.ColumnHeader columnHeaderTime;
		private System.Windows.Forms.ColumnHeader columnHeadeName;
		private System.Windows.Forms.ColumnHeader columnHeaderType;
		private System.Windows.Forms.ColumnHeader columnHeaderCounter;
		private System.Windows.Forms.ColumnHeader columnHeaderAction;

		/// <summary>
		/// Set once in the constructor; while it is null, GetResourceString returns "" instead of
		/// throwing.
		/// </summary>
		private FormResourceManager formResourceManager;

		public LogControl()
		{
			// Must run first, because localization and UpdateColumnSize both use listViewLog and
			// its columns.
			InitializeComponent();
			formResourceManager = FormHelper.Instance.LocalizeResources(this, System.Reflection.Assembly.GetExecutingAssembly());
			
			// Sets the initial column widths, since the Resize handler only runs on later size
			// changes.
			UpdateColumnSize();
		}

		public string ResourceManagerBaseName
		{
			get { return "PelvoLin.ProcessModeler.Addin.Simulation.Resources.LogControl";}
		}

		public IContainer Components
		{
			get { return this.components; }
		}

		/// <summary>
		/// Callers get an empty string for the action column or menu text when no resource manager
		/// is available.
		/// </summary>
		private string GetResourceString(string key)
		{
			if(formResourceManager != null)
			{
				return formResourceManager.GetStringValueOrEmpty(key);
			}
			return "";
		}

		/// <summary>
		/// Each call adds another subscription, so connecting the same provider twice adds every
		/// entry twice.
		/// </summary>
		public void Connect(LogProvider logProvider)
		{
			logProvider.AddLog   += new AddLogEventHandler(AddLog);
			logProvider.ClearLog += new ClearLogEventHanlder(ClearLog);
		}

		/// <summary>
		/// Die verwendeten Ressourcen bereinigen.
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

		#region Vom Komponenten-Designer generierter Code

		/// <summary> 
		/// Erforderliche Methode für die Designerunterstützung. 
		/// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogControl));
			this.listViewLog = new System.Windows.Forms.ListView();
			this.columnHeaderCounter = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderTime = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderAction = new System.Windows.Forms.ColumnHeader();
			this.columnHeadeName = new System.Windows.Forms.ColumnHeader();
			this.columnHeaderType = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// listViewLog
			// 
			this.listViewLog.AccessibleDescription = null;
			this.listViewLog.AccessibleName = null;
			resources.ApplyResources(this.listViewLog, "listViewLog");
			this.listViewLog.BackgroundImage = null;
			this.listViewLog.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																						   this.columnHeaderCounter,
																						   this.columnHeaderTime,
																						   this.columnHeaderAction,
																						   this.columnHeadeName,
																						   this.columnHeaderType});
			this.listViewLog.Font = null;
			this.listViewLog.FullRowSelect = true;
			this.listViewLog.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.listViewLog.Name = "listViewLog";
			this.listViewLog.UseCompatibleStateImageBehavior = false;
			this.listViewLog.View = System.Windows.Forms.View.Details;
			this.listViewLog.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewLog_MouseUp);
			// 
			// columnHeaderCounter
			// 
			resources.ApplyResources(this.columnHeaderCounter, "columnHeaderCounter");
			// 
			// columnHeaderTime
			// 
			resources.ApplyResources(this.columnHeaderTime, "columnHeaderTime");
			// 
			// columnHeaderAction
			// 
			resources.ApplyResources(this.columnHeaderAction, "columnHeaderAction");
			// 
			// columnHeadeName
			// 
			resources.ApplyResources(this.columnHeadeName, "columnHeadeName");
			// 
			// columnHeaderType
			// 
			resources.ApplyResources(this.columnHeaderType, "columnHeaderType");
			// 
			// LogControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackgroundImage = null;
			this.Controls.Add(this.listViewLog);
			this.Font = null;
			this.Name = "LogControl";
			this.Resize += new System.EventHandler(this.LogControl_Resize);
			this.ResumeLayout(false);

		}
		#endregion

		public void ClearLog()
		{
			listViewLog.Items.Clear();
		}

		/// <summary>
		/// Nothing is logged for a token whose FlowObject is null. Every row's counter is
		/// Items.Count + 1, so numbering restarts at 1 after ClearLog; with three rows present, the
		/// next row gets "4".
		/// </summary>
		public void AddLog(SimulationToken token, LogAction action)
		{
			if(token.FlowObject != null)
			{
				if(action == LogAction.Execute)
				{
                    // Execute rows appear only when the simulation engine feature is licensed and
                    // the flow object is a BPMNTask; any other case adds no row.
                    if (LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine) &&
							token.FlowObject is BPMNTask)
					{
						BPMNTask task = (BPMNTask)token.FlowObject;

						ListViewItem item = listViewLog.Items.Add((listViewLog.Items.Count + 1).ToString());
						item.SubItems.Add(DateTime.Now.ToLongTimeString());
                        
						//process task
						string actionText;
						// Chooses the action text: task type "Send" gives the sending-message
						// text, "Receive" gives the receiving-message text, and any other type
						// gives the plain execute text.
						if (task.GetTaskType() == "Send")
						{
							actionText = GetResourceString(ACTION_SENDING_MESSAGE);
						}
						else if (task.GetTaskType() == "Receive")
						{
							actionText = GetResourceString(ACTION_RECEIVING_MESSAGE);
						}
						else
						{
							actionText = GetResourceString(ACTION_EXECUTE);
						}
						item.SubItems.Add(actionText);
						// Fills the name column with DisplayText and the type column with
						// LocalizedName, matching the column order set up in InitializeComponent.
						item.SubItems.Add(task.DisplayText);
						item.SubItems.Add(task.LocalizedName);
						item.EnsureVisible();
					}
				}
				else if(action == LogAction.Operation)
				{
                    if (LicenseManager.GetInstance().IsExecutable(Feature.SimulationProcessEngine) &&
							token.FlowObject is BPMNTask)
					{
						BPMNTask task = (BPMNTask)token.FlowObject;

						// The operation names come from the task's WebService attribute, whose
						// value must be a BPMNSupportingType, and then from that type's Operation
						// attribute.
						BPMNAttribute webServiceAttribute = task.GetAttributeByNameIfConditionsFulfilled("WebService");
						if(webServiceAttribute != null && webServiceAttribute.GetAttributeValue() is BPMNSupportingType)
						{
							BPMNSupportingType webService = (BPMNSupportingType)webServiceAttribute.GetAttributeValue();
					
							BPMNAttribute operationAttribute = webService.GetAttributeByName("Operation");
							if(operationAttribute != null && operationAttribute.GetAttributeValuesCollection().Count > 0)
							{
								// Adds one row per non-empty operation value; for example, two
								// operations add two rows, each with its own counter.
								foreach (BPMNBasicType item in operationAttribute.GetAttributeValuesCollection())
								{
									string operationValue = (string)item.Value;
									if(!String.IsNullOrEmpty(operationValue))
									{
										ListViewItem lvItem = listViewLog.Items.Add((listViewLog.Items.Count + 1).ToString());
										lvItem.SubItems.Add(DateTime.Now.ToLongTimeString());
										
										lvItem.SubItems.Add(GetResourceString(ACTION_OPERATION));
										lvItem.SubItems.Add(operationValue);
										lvItem.SubItems.Add(task.LocalizedName);
										lvItem.EnsureVisible();
									}
								}
							}
						}
					}
				}
				else
				{
					// Enter, Leave and any other action add exactly one row, with the text from
					// ActionToString.
					ListViewItem item = listViewLog.Items.Add((listViewLog.Items.Count + 1).ToString());
					item.SubItems.Add(DateTime.Now.ToLongTimeString());
					
					//process action
					item.SubItems.Add(ActionToString(action));
					item.SubItems.Add(token.FlowObject.DisplayText);
					item.SubItems.Add(token.FlowObject.LocalizedName);
					item.EnsureVisible();
				}
			}
		}

		private void listViewLog_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Reacts only to a single right-click and builds a new menu each time, shown at the
			// click point.
			if(e.Button == MouseButtons.Right && e.Clicks == 1)
			{
				ContextMenu contextMenu = new ContextMenu();
				MenuItem menuItemCopy   = new MenuItem();
				menuItemCopy.Click += new EventHandler(context_copy);
				menuItemCopy.Text = GetResourceString(CONTEXT_COPY);

				contextMenu.MenuItems.Add(menuItemCopy);
				contextMenu.Show(listViewLog, new System.Drawing.Point(e.X, e.Y));
			}
		}

		/// <summary>
		/// Copies all rows, not just the selected ones, so the clipboard holds the complete log.
		/// </summary>
		private void context_copy(object sender, System.EventArgs e)
		{
			try
			{
				string buffer = String.Empty;
				foreach(ListViewItem item in listViewLog.Items)
				{
					string itemBuffer = String.Empty;
					foreach(ListViewItem.ListViewSubItem subItem in item.SubItems)
					{
						itemBuffer += subItem.Text + CLIPBOARD_ITEM_SEPARATOR;
					}

					// TrimEnd removes every trailing separator, including those of empty final
					// sub-items; for example, "a;b;;" becomes "a;b".
					itemBuffer = itemBuffer.TrimEnd(new char[] {CLIPBOARD_ITEM_SEPARATOR});
					buffer += itemBuffer + Environment.NewLine;
				}

				// Passing true keeps the clipboard data available after the application exits.
				Clipboard.SetDataObject(buffer, true);
			}
			catch(Exception ex)
			{
				// Clipboard failures are logged and not rethrown, so the menu click never fails
				// visibly.
				PMLogger.Instance.ErrorLog(GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
			}
		}

		private void LogControl_Resize(object sender, System.EventArgs e)
		{
			UpdateColumnSize();
		}

		/// <summary>
		/// The counter column is fixed at 50 pixels, and the remaining width is split into six
		/// units: time 1, action 1, name 3, type 1. For example, a width of 650 gives 100 per unit,
		/// so the widths are 50, 100, 100, 300 and 100. The guard checks only for a non-empty
		/// column list, while the index goes up to 4.
		/// </summary>
		private void UpdateColumnSize()
		{
			if(listViewLog.Columns.Count > 0)
			{
				int counterSize = 50;
				int otherSize = (listViewLog.ClientSize.Width - counterSize) / 6;

				listViewLog.Columns[0].Width = counterSize;
				listViewLog.Columns[1].Width = otherSize;
				listViewLog.Columns[2].Width = otherSize;
				listViewLog.Columns[3].Width = otherSize*3;
				listViewLog.Columns[4].Width = otherSize;
			}
		}

		/// <summary>
		/// Maps Enter and Leave to their localized texts for the action column.
		/// </summary>
		private string ActionToString(LogAction action)
		{
			switch(action)
			{
				case LogAction.Enter:
					return GetResourceString(ACTION_ENTER);
				case LogAction.Leave:
					return GetResourceString(ACTION_LEAVE);
				default:
					return GetResourceString(ACTION_LEAVE);
			}
		}
	}
}
