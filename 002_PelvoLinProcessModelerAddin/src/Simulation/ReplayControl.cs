using System;
using System.Collections;
using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.Simulation;
using PelvoLin.ProcessModeler.Core.Simulation.Replay;
using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
	/// <summary>
	/// Replays a finished analysis on the drawing: the tokens of its steps enter and leave the
	/// original elements as the replay time runs from the analysis' start to its end. The track
	/// bar shows (and sets) the replay time, markers set at a replay time can be skipped to, and
	/// with DisplayData the steps passed are listed.
	/// </summary>
	public class ReplayControl : UserControl
	{
		/// <summary>
		/// Steps of the replay time from start to end (one a timer tick).
		/// </summary>
		private const int REPLAY_TICKS = 1000;

		private readonly Timer timer = new Timer();
		private readonly ListBox listBoxMarkers = new ListBox();
		private readonly ListView listViewSteps = new ListView();
		private readonly Splitter splitter = new Splitter();

		private ReplayData replayData;
		private VisibleVisioDocument visibleVisioDocument;
		private Tokens tokens;
		private Label labelPIs;
		private Label labelSimulationDate;
		private TrackBar trackBar;
		private bool displayData;
		private bool running;
		private bool suspended;
		private bool updatingTrackBar;

		private DateTime currentDateTime;
		// index of the first step not yet replayed
		private int nextStep;
		// the last step of each token: a token leaving there is taken off the drawing
		private readonly Hashtable lastStepOfToken = new Hashtable();
		private readonly Hashtable startedPIs = new Hashtable();
		private readonly ArrayList markers = new ArrayList();

		public ReplayControl()
		{
			listBoxMarkers.Dock = DockStyle.Left;
			listBoxMarkers.Width = 140;
			listBoxMarkers.DoubleClick += new EventHandler(listBoxMarkers_DoubleClick);
			splitter.Dock = DockStyle.Left;
			listViewSteps.Dock = DockStyle.Fill;
			listViewSteps.View = View.Details;
			listViewSteps.FullRowSelect = true;
			listViewSteps.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.replay.column.time"), 130, HorizontalAlignment.Left);
			listViewSteps.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.replay.column.token"), 80, HorizontalAlignment.Left);
			listViewSteps.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.replay.column.element"), 160, HorizontalAlignment.Left);
			listViewSteps.Columns.Add(CoreResourceHelper.Instance.GetStringValue("pm.simulation.replay.column.action"), 80, HorizontalAlignment.Left);
			listViewSteps.Visible = false;
			Controls.Add(listViewSteps);
			Controls.Add(splitter);
			Controls.Add(listBoxMarkers);
			timer.Interval = 50;
			timer.Tick += new EventHandler(timer_Tick);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				timer.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Properties

		public ReplayData ReplayData
		{
			get { return replayData; }
			set { replayData = value; }
		}

		public VisibleVisioDocument VisibleVisioDocument
		{
			get { return visibleVisioDocument; }
			set
			{
				visibleVisioDocument = value;
				tokens = value == null ? null : new Tokens(value);
			}
		}

		public Label LabelPIs
		{
			get { return labelPIs; }
			set { labelPIs = value; }
		}

		public Label LabelSimulationDate
		{
			get { return labelSimulationDate; }
			set { labelSimulationDate = value; }
		}

		/// <summary>
		/// The track bar that shows the replay time; moving it moves the replay.
		/// </summary>
		public TrackBar TrackBar
		{
			get { return trackBar; }
			set
			{
				if (trackBar != null)
				{
					trackBar.ValueChanged -= new EventHandler(trackBar_ValueChanged);
				}
				trackBar = value;
				if (trackBar != null)
				{
					trackBar.ValueChanged += new EventHandler(trackBar_ValueChanged);
				}
			}
		}

		/// <summary>
		/// True lists every step replayed (time, token, element, enter or leave).
		/// </summary>
		public bool DisplayData
		{
			get { return displayData; }
			set
			{
				displayData = value;
				listViewSteps.Visible = value;
			}
		}

		public bool IsRunning
		{
			get { return running; }
		}

		public bool IsSuspended
		{
			get { return suspended; }
		}

		#endregion

		#region Replay

		/// <summary>
		/// Takes the data of a finished analysis; the replay stands at its start.
		/// </summary>
		public void InitReplayData(ReplayData replayData, bool displayData)
		{
			Stop();
			this.replayData = replayData;
			DisplayData = displayData;
			lastStepOfToken.Clear();
			for (int i = 0; i < replayData.Steps.Count; i++)
			{
				lastStepOfToken[((ReplayStep) replayData.Steps[i]).Token] = i;
			}
			markers.Clear();
			listBoxMarkers.Items.Clear();
			MoveTo(replayData.StartDateTime);
		}

		/// <summary>
		/// Forgets the replay data (a new analysis starts).
		/// </summary>
		public void ResetData()
		{
			Stop();
			replayData = null;
			lastStepOfToken.Clear();
			markers.Clear();
			listBoxMarkers.Items.Clear();
			listViewSteps.Items.Clear();
		}

		public void Start()
		{
			if (replayData == null)
			{
				return;
			}
			if (!running && currentDateTime >= replayData.EndDateTime)
			{
				MoveTo(replayData.StartDateTime);
			}
			running = true;
			suspended = false;
			timer.Start();
		}

		public void Pause()
		{
			if (running)
			{
				timer.Stop();
				suspended = true;
			}
		}

		/// <summary>
		/// Ends the replay and sets it back to the start.
		/// </summary>
		public void Stop()
		{
			timer.Stop();
			running = false;
			suspended = false;
			if (replayData != null)
			{
				MoveTo(replayData.StartDateTime);
			}
			else if (tokens != null)
			{
				tokens.RemoveAll();
			}
		}

		/// <summary>
		/// Keeps the replay time in hand as a marker.
		/// </summary>
		public void SetMarker()
		{
			if (replayData == null || markers.Contains(currentDateTime))
			{
				return;
			}
			markers.Add(currentDateTime);
			markers.Sort();
			listBoxMarkers.Items.Clear();
			foreach (DateTime marker in markers)
			{
				listBoxMarkers.Items.Add(marker.ToString());
			}
		}

		/// <summary>
		/// Goes back to the last marker before the replay time, or to the start.
		/// </summary>
		public void SkipBackward()
		{
			if (replayData == null)
			{
				return;
			}
			DateTime target = replayData.StartDateTime;
			foreach (DateTime marker in markers)
			{
				if (marker < currentDateTime)
				{
					target = marker;
				}
			}
			MoveTo(target);
		}

		/// <summary>
		/// Goes on to the first marker after the replay time, or to the end.
		/// </summary>
		public void SkipForward()
		{
			if (replayData == null)
			{
				return;
			}
			DateTime target = replayData.EndDateTime;
			foreach (DateTime marker in markers)
			{
				if (marker > currentDateTime)
				{
					target = marker;
					break;
				}
			}
			MoveTo(target);
		}

		private void timer_Tick(object sender, EventArgs e)
		{
			if (replayData == null)
			{
				timer.Stop();
				return;
			}
			DateTime next = currentDateTime.AddTicks(Math.Max(1, (replayData.EndDateTime - replayData.StartDateTime).Ticks / REPLAY_TICKS));
			if (next >= replayData.EndDateTime)
			{
				MoveTo(replayData.EndDateTime);
				timer.Stop();
				running = false;
				suspended = false;
				return;
			}
			MoveTo(next);
		}

		/// <summary>
		/// Sets the replay to a time: the steps up to it are replayed (from the start when the
		/// time lies before the replay time in hand).
		/// </summary>
		private void MoveTo(DateTime dateTime)
		{
			if (replayData == null)
			{
				return;
			}
			if (dateTime < replayData.StartDateTime)
			{
				dateTime = replayData.StartDateTime;
			}
			if (dateTime > replayData.EndDateTime)
			{
				dateTime = replayData.EndDateTime;
			}
			if (dateTime < currentDateTime || nextStep == 0)
			{
				if (tokens != null)
				{
					tokens.RemoveAll();
				}
				nextStep = 0;
				startedPIs.Clear();
				listViewSteps.Items.Clear();
			}
			currentDateTime = dateTime;

			listViewSteps.BeginUpdate();
			try
			{
				while (nextStep < replayData.Steps.Count && ((ReplayStep) replayData.Steps[nextStep]).Time <= dateTime)
				{
					ReplayStepAt(nextStep);
					nextStep++;
				}
			}
			finally
			{
				listViewSteps.EndUpdate();
			}
			UpdateDisplay();
		}

		private void ReplayStepAt(int index)
		{
			ReplayStep step = (ReplayStep) replayData.Steps[index];
			if (step.Token != null && step.Token.PI != null)
			{
				startedPIs[step.Token.PI] = true;
			}
			if (tokens != null && step.Token != null)
			{
				if (step.Enter)
				{
					if (step.OriginalElement is BPMNFlowObject)
					{
						tokens.Enter(step.Token, (BPMNFlowObject) step.OriginalElement, true);
					}
				}
				else if (lastStepOfToken.Contains(step.Token) && (int) lastStepOfToken[step.Token] == index)
				{
					tokens.Remove(step.Token);
				}
			}
			if (displayData)
			{
				ListViewItem item = listViewSteps.Items.Add(step.Time.ToString());
				item.SubItems.Add(step.Token == null ? string.Empty : step.Token.Label);
				item.SubItems.Add(step.OriginalElement != null ? Convert.ToString(step.OriginalElement.GetAttributeByName("Name")) : string.Empty);
				item.SubItems.Add(CoreResourceHelper.Instance.GetStringValue(step.Enter ? "pm.simulation.replay.enter" : "pm.simulation.replay.leave"));
				item.EnsureVisible();
			}
		}

		private void UpdateDisplay()
		{
			if (labelSimulationDate != null)
			{
				labelSimulationDate.Text = currentDateTime.ToString();
			}
			if (labelPIs != null)
			{
				labelPIs.Text = startedPIs.Count.ToString();
			}
			if (trackBar != null)
			{
				long total = (replayData.EndDateTime - replayData.StartDateTime).Ticks;
				int value = total <= 0 ? trackBar.Maximum : (int) ((currentDateTime - replayData.StartDateTime).Ticks * (trackBar.Maximum - trackBar.Minimum) / total) + trackBar.Minimum;
				updatingTrackBar = true;
				try
				{
					trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, value));
				}
				finally
				{
					updatingTrackBar = false;
				}
			}
		}

		private void trackBar_ValueChanged(object sender, EventArgs e)
		{
			if (updatingTrackBar || replayData == null || trackBar.Maximum == trackBar.Minimum)
			{
				return;
			}
			long total = (replayData.EndDateTime - replayData.StartDateTime).Ticks;
			MoveTo(replayData.StartDateTime.AddTicks(total * (trackBar.Value - trackBar.Minimum) / (trackBar.Maximum - trackBar.Minimum)));
		}

		private void listBoxMarkers_DoubleClick(object sender, EventArgs e)
		{
			if (listBoxMarkers.SelectedIndex >= 0 && listBoxMarkers.SelectedIndex < markers.Count)
			{
				MoveTo((DateTime) markers[listBoxMarkers.SelectedIndex]);
			}
		}

		#endregion
	}
}
