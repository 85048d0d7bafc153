/*
 * Shows a SimulationForm inside a docked Visio anchor-bar window and keeps it in step with the
 * drawing. The docked window is tracked only by its ID: IsVisible probes for it and resets the ID
 * to -1 once it is gone, while SetVisible creates or closes it. The form and the four event
 * handler delegates are created together on first access of SimulationForm, so AddEvents needs
 * that getter to have run first. Drawing events then refresh the process and scenario lists,
 * breakpoints and tokens, while simulation settings move between the form and a base64 XML string.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	public class VisioSimulator
	{
		/// <summary>
		/// Win32 style values; the form is given only the child and visible styles so SetParent can
		/// hold it inside the Visio window.
		/// </summary>
		private const int GWL_STYLE = -16;
		private const long WS_CHILD = 0x40000000;
		private const long WS_VISIBLE = 0x10000000;

		[DllImport("user32.dll")]
		private static extern int SetParent(IntPtr hwndChild, int hwndNewParent);

		[DllImport("user32.dll")]
		private static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

		[DllImportAttribute("user32.dll")]
		protected static extern int GetWindowLong(IntPtr hWnd, int nIndex);

		[DllImport("user32", EntryPoint = "FindWindow")]
		public static extern int FindWindow(string lpClassName, string lpWindowName);

		private SimulationSettings simulationSettings = new SimulationSettings();

		/// <summary>
		/// visio window id.
		/// -1 if window is hidden
		/// </summary>
		public int windowId = -1;
		/// <summary>
		/// Caption of the docked window, used by WindowClose to recognise it.
		/// </summary>
		private string windowCaption = string.Empty;
		/// <summary>
		/// Initial size of the docked window, also used for the form inside it.
		/// </summary>
		private int width = 640;
		private int height = 240;

		// VisioDocument saving for restoring position after simulation
		private VisibleVisioDocument visibleVisioDocument;
		private SimulationForm simulationForm;
		private Core.Simulation.Simulator simulator;
		private SimulationSetting simulationSetting;
		private ShapeEventHandler shapeAddedEventHandler;
		private ShapeEventHandler shapeRemovedEventHandler;
		private BpmnAttributeEventHandler bpmnAttributeChangedEventHandler;
		private DrawingEventHandler simulationScenariosChangedEventHandler;

		public VisioSimulator(VisibleVisioDocument visibleVisioDocument)
		{
			this.visibleVisioDocument = visibleVisioDocument;
			Init();
		}

		private void Init()
		{
			if (simulator == null)
				this.simulator = new Simulator();
		}

		public bool EqualsWindowId(int windowId)
		{
			return this.windowId == windowId;
		}

		/// <summary>
		/// Only the window this simulator opened, matched by caption, detaches the form.
		/// </summary>
		public void WindowClose(Microsoft.Office.Interop.Visio.Window window)
		{
			if (this.HasSimulationFormLoaded && window.Caption == this.windowCaption)
			{
				this.SimulationForm.FormClosed();
				DetachForm();
			}
		}

		public void Close()
		{
			this.SetVisible(false);
		}

		public bool IsVisible()
		{
			// get_ItemFromID throws when no window has that ID, which covers both a closed window
			// and the -1 ID.
			try
			{
				this.visibleVisioDocument.Window.Windows.get_ItemFromID(this.windowId);
				return true;
			}
			catch
			{
				this.windowId = -1;
				return false;
			}
		}
		
		public void SetVisible(bool visibility)
		{
			// Without a licence for the simulation feature the call does nothing.
			if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation))
			{
				try
				{
					if (visibility)
					{
						// Opening only when no window exists keeps a single docked window per
						// simulator.
						if (!this.IsVisible())
						{
							// if the ViolationList is open, close it to use the whole window
							if(this.visibleVisioDocument.Validator.ViolationList.IsVisible())
								this.visibleVisioDocument.Validator.ViolationList.SetVisible(false);

							// Reading SimulationForm creates the form on first use.
							this.windowCaption = this.SimulationForm.Text;

							// visWIFShow + visWSVisible -> 134217984
							Microsoft.Office.Interop.Visio.Window window = this.visibleVisioDocument.Window.Windows.Add(this.windowCaption, (Microsoft.Office.Interop.Visio.VisWindowStates)134217984, Microsoft.Office.Interop.Visio.VisWinTypes.visAnchorBarAddon, 0, GetTopOffset(), this.width, this.height);
							this.windowId = window.ID;

							int parent = window.WindowHandle32;
							IntPtr child = this.SimulationForm.Handle;
							try
							{
								Common.Util.WinuserHelper.SetWindowLong(child, GWL_STYLE, WS_CHILD | WS_VISIBLE);
								VisioSimulator.SetParent(child, parent);
								// The size really changes between the two moves, so the form gets
								// a resize and lays out even if it already had the full size.
								VisioSimulator.MoveWindow(child, 0, 0, this.width - 1, this.height - 1, true);
								VisioSimulator.MoveWindow(child, 0, 0, this.width, this.height, true);
							}
							catch (EntryPointNotFoundException)
							{
								EmbedForm(parent);
							}
							catch (DllNotFoundException)
							{
								EmbedForm(parent);
							}

							// ShapeAdded and ShapeRemoved refresh the process list only while the
							// window is visible, so the lists are rebuilt here.
							this.SimulationForm.UpdateProcessList();
							this.SimulationForm.UpdateScenarioList();
							this.SimulationForm.UpdateLayerVisibility(true);
							this.SimulationForm.UpdateControllerVisibility(true);
						}
					}
					else
					{
						try
						{
							if (this.HasSimulationFormLoaded)
							{
								this.SimulationForm.FormClosed();
								DetachForm();
							}
							// windowId is not reset here; the next IsVisible call finds no window
							// and sets it to -1.
							this.visibleVisioDocument.Window.Windows.get_ItemFromID(this.windowId).Close();
						}
						catch
						{
							// avoid error if already closed
						}
					}
				}
				catch (Exception ex)
				{
					ExceptionUtil.Instance.ShowException(ex);
				}
			}
		}

		/// <summary>
		/// Where user32 is missing (Mono), the form goes into the docked window's control, found
		/// by its handle, as SetParent would put it there.
		/// </summary>
		private void EmbedForm(int parent)
		{
			// With no control behind the handle, the exception reaches the handler in SetVisible
			// and is shown.
			Control host = Control.FromHandle(new IntPtr(parent));
			if (host == null)
			{
				throw new InvalidOperationException("The docked window has no control to show the simulation in.");
			}
			// A form must stop being top-level before it can be added to another control's
			// Controls.
			this.SimulationForm.TopLevel = false;
			this.SimulationForm.FormBorderStyle = FormBorderStyle.None;
			this.SimulationForm.Dock = DockStyle.Fill;
			host.Controls.Add(this.SimulationForm);
			this.SimulationForm.Show();
		}

		/// <summary>
		/// Takes an embedded form out of the docked window before that closes, so the form is not
		/// disposed with the window's control and can be shown again.
		/// </summary>
		private void DetachForm()
		{
			// After SetParent the form stays top-level, so only a form embedded by EmbedForm is
			// removed.
			if (!this.SimulationForm.TopLevel && this.SimulationForm.Parent != null)
			{
				this.SimulationForm.Parent.Controls.Remove(this.SimulationForm);
			}
		}

		private int GetTopOffset()
		{
			// For example a 3D border height of 2 gives 18 pixels with rulers shown and 2 without,
			// the top position passed to Windows.Add.
			int offset = SystemInformation.Border3DSize.Height;
			if(this.visibleVisioDocument.Window.ShowRulers != 0)
			{
				offset += 16;
			}
			return offset;
		}

		/// <summary>
		/// Checks if the class has inited the simulationform by <code>this.SimulationForm</code>.
		/// <p>
		/// If <code>this.HasSimulationFormLoaded</code> returns false, call of <code>this.SimulationForm</code> initiates the form.
		/// </p>
		/// </summary>
		public bool HasSimulationFormLoaded
		{
			get
			{
				return this.simulationForm != null;
			}
		}
		/// <summary>
		/// Gets the SimulationForm.
		/// <p>
		/// Call <code>this.HasSimulationFormLoaded</code> to check form status.
		/// </p>
		/// </summary>
		public SimulationForm SimulationForm
		{
			get
			{
				if (this.simulationForm == null)
				{
					this.simulationForm = new SimulationForm(this.visibleVisioDocument);
					this.simulationForm.Simulator = this.simulator;
					// A setting loaded before the form existed is applied now.
					if (this.simulationSetting != null)
					{
						this.simulationForm.LoadFrom(this.simulationSetting);
					}
					// initialize event listeners
					this.shapeAddedEventHandler = new ShapeEventHandler(ShapeAdded);
					this.shapeRemovedEventHandler = new ShapeEventHandler(ShapeRemoved);
					this.bpmnAttributeChangedEventHandler = new BpmnAttributeEventHandler(BpmnAttributeValueChanged);
					this.simulationScenariosChangedEventHandler = new DrawingEventHandler(SimulationScenariosChanged);
				}
				return this.simulationForm;
			}
		}

		/// <summary>
		/// Gets the Simulator.
		/// </summary>
		public Simulator Simulator
		{
			get
			{
				return this.simulator;
			}
		}

		public void LoadDefaultSimulationSetting()
		{
			// If the form does not exist yet, the getter already applies this setting and the
			// following LoadFrom applies it again.
			this.simulationSetting = this.simulationSettings.GetDefaultSetting();
			this.SimulationForm.LoadFrom(this.simulationSetting);
		}

		public void LoadSimulationSettings(string simulationSettingsBase64Encoded)
		{
			// Only fills the settings; the form shows them after LoadDefaultSimulationSetting.
			this.simulationSettings.InitializeFromXmlBase64Encoded(simulationSettingsBase64Encoded);
		}

		public string SaveSimulationSettings()
		{
			// The form's current state is written into the default setting before the whole
			// settings set is serialised.
			this.SimulationForm.SaveTo(this.simulationSettings.GetDefaultSetting());
			return this.simulationSettings.GetXmlBase64Encoded();
		}

		public bool CheckForDurationAndCostKPI()
		{
			return true;
		}

		public void ClearSimulationLayers()
		{
			this.SimulationForm.BreakpointControl.Breakpoints.Clear();
			this.SimulationForm.Tokens.Clear();
		}

		public void UpdateLayerVisibility()
		{
			this.SimulationForm.UpdateLayerVisibility(this.IsVisible());
		}

		public void HideLayers()
		{
			this.SimulationForm.UpdateLayerVisibility(false);
		}

		/// <summary>
		/// False while the docked window is closed, whatever the form allows.
		/// </summary>
		public bool CanEditBreakpoints
		{
			get
			{
				return this.IsVisible() && this.SimulationForm.CanEditBreakpoints;
			}
		}

		/// <summary>
		/// Subscribes the delegates created in the SimulationForm getter; those fields are null
		/// before it runs.
		/// </summary>
		public void AddEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeAdded += this.shapeAddedEventHandler;
			eventProvider.ShapeRemoved += this.shapeRemovedEventHandler;
			eventProvider.BpmnAttributeChanged += this.bpmnAttributeChangedEventHandler;
			eventProvider.SimulationScenariosChanged += this.simulationScenariosChangedEventHandler;
		}

		public void RemoveEvents(EventProvider eventProvider)
		{
			eventProvider.ShapeAdded -= this.shapeAddedEventHandler;
			eventProvider.ShapeRemoved -= this.shapeRemovedEventHandler;
			eventProvider.BpmnAttributeChanged -= this.bpmnAttributeChangedEventHandler;
			eventProvider.SimulationScenariosChanged -= this.simulationScenariosChangedEventHandler;
		}

		/// <summary>
		/// Checks for added processes
		/// </summary>
		/// <param name="pmShape">added PMShape</param>
		private void ShapeAdded(PMShape pmShape)
		{
			try
			{
				// Only pools change the process list, and only while the window is open.
				if (this.IsVisible() && pmShape.Element is BPMNPool)
				{
					this.SimulationForm.UpdateProcessList();
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and shown here instead of going back to the event provider.
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		/// <summary>
		/// Checks for removed processes and removed tokens
		/// </summary>
		/// <param name="pmShape">removed PMShape</param>
		private void ShapeRemoved(PMShape pmShape)
		{
			try
			{
				if (this.IsVisible() && pmShape.Element is BPMNPool)
				{
					this.SimulationForm.UpdateProcessList();
				}
				// Token removal is passed on even when the window is closed.
				this.SimulationForm.Tokens.ShapeRemoved(pmShape);
			}
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		private void BpmnAttributeValueChanged(BPMNAttribute bpmnAttriubte)
		{
			try
			{
				// Only renames of BPMN elements matter: every renamed element updates the
				// breakpoints, and pools and processes also refresh the process list.
				if (bpmnAttriubte.Name == "Name" && bpmnAttriubte.AttributeHandler is BPMNElement)
				{
					this.SimulationForm.BreakpointControl.ElementRenamed((BPMNElement)bpmnAttriubte.AttributeHandler);
					if (bpmnAttriubte.AttributeHandler is BPMNPool || bpmnAttriubte.AttributeHandler is BPMNProcess)
					{
						this.SimulationForm.UpdateProcessList();
					}
				}
			} 
			catch (Exception ex)
			{
				PMLogger.Instance.ErrorLog(this.GetType(), ex.Message);
				PMLogger.Instance.DebugLog(ex);
				ExceptionUtil.Instance.ShowException(ex);
			}
		}

		private void SimulationScenariosChanged(PMDrawing pmDrawing)
		{
			this.SimulationForm.UpdateScenarioList();
		}
	}
}
