/*
 * Base form that fades out and then closes once the mouse stays away from it. A timer, set to 50
 * ms in the designer code, checks each tick whether the screen cursor is outside the window
 * rectangle widened by CursorCloseTolerance. Each tick outside lowers Opacity one step until the
 * form closes. Any tick inside, or any tick while the form is moving or resizing, restores full
 * opacity. ExternalDialogOpen and ExternalDialogClose bracket a child dialog: the first saves the
 * cursor and halts the timer, and the second can put the cursor back and starts the timer, the
 * only call in this class that does so.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Util;


namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public class ShapeForm : PMStyleForm
	{
		#region constants

		/// <summary>
		/// Pixels of slack around the window, so a cursor resting just past the edge does not start
		/// the fade.
		/// </summary>
		protected const int CursorCloseTolerance = 10;
		private const int TimerCloseCounterMax = 10;
		private const double TimerCloseOpacityMin = 0.3;
		private const double TimerCloseOpacityMax = 1d;

		#endregion

		#region private members

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Timer timer;
		private int timerCloseCounter;
		private Point backupCursorPos = Point.Empty;

		#endregion

		#region constructor

		public ShapeForm()
		{
			InitializeComponent();
		}

		public ShapeForm(bool canMove, bool canResize, bool showCaption) : base(canMove, canResize, showCaption)
		{
			InitializeComponent();
		}

		#endregion

		#region properties

		/// <summary>
		/// Subclasses override this to veto the timer-driven close; it is read on every tick, so a
		/// change takes effect at once.
		/// </summary>
		protected virtual bool CanClose
		{
			get { return true; }
		}

		#endregion

		#region help methods

		/// <summary>
		/// GetWindowRect gives screen coordinates, the same space as Cursor.Position; with a left
		/// edge at 100 the cursor counts as outside only at X 89 or less.
		/// </summary>
		private bool IsCursorOutsideWindow()
		{
			Point cursorPos = Cursor.Position;
			WinuserHelper.RECT windowRect = new WinuserHelper.RECT();
			WinuserHelper.GetWindowRect(this.Handle, ref windowRect);

			return cursorPos.X < windowRect.left - CursorCloseTolerance
				|| cursorPos.X > windowRect.right + CursorCloseTolerance
				|| cursorPos.Y < windowRect.top - CursorCloseTolerance
				|| cursorPos.Y > windowRect.bottom + CursorCloseTolerance;
		}

		private void ResetTimerCloseCounter()
		{
			timerCloseCounter = 0;
			Opacity = TimerCloseOpacityMax;
		}

		#endregion

		#region public methods

		public void ExternalDialogOpen()
		{
			// Stopping the timer keeps the form open while a child dialog has the cursor somewhere
			// else.
			backupCursorPos = Cursor.Position;
			timer.Stop();
		}

		public void ExternalDialogClose(bool restoreCursorX, bool restoreCursorY)
		{
			// Point.Empty doubles as "nothing saved", so a cursor saved at exactly (0,0) is not
			// restored.
			if(backupCursorPos != Point.Empty)
			{
				Point cursorPos = Cursor.Position;
				if(restoreCursorX)
				{
					cursorPos.X = backupCursorPos.X;
				}
				if(restoreCursorY)
				{
					cursorPos.Y = backupCursorPos.Y;
				}
				Cursor.Position = cursorPos;
				// Clearing the saved position means a later call with no ExternalDialogOpen before
				// it leaves the cursor alone.
				backupCursorPos = Point.Empty;
			}
			timer.Start();
		}

		#endregion

		#region event handlers

		private void timer_Tick(object sender, EventArgs e)
		{
			if(!IsMoving && !IsResizing && IsCursorOutsideWindow())
			{
				if(Control.MouseButtons == MouseButtons.None)
				{
					if(CanClose)
					{
						// The counter reaches 10 after ten fading ticks, so the eleventh tick
						// outside closes the form, about 550 ms at the 50 ms interval.
						if(timerCloseCounter == TimerCloseCounterMax)
						{
							timer.Stop();
							Close();
							return;
						}
						timerCloseCounter++;
						// Opacity falls linearly from 1 toward 0.3: counter 1 gives 9*0.7/10+0.3 =
						// 0.93, and counter 10 gives 0.3.
						Opacity = (TimerCloseCounterMax - timerCloseCounter) * (TimerCloseOpacityMax - TimerCloseOpacityMin) / TimerCloseCounterMax + TimerCloseOpacityMin;
					}
					else
					{
						// A form that refuses to close stays fully opaque instead of fading.
						ResetTimerCloseCounter();
					}
				}
				else if(CanClose)
				{
					// Pressing a mouse button outside the tolerated area closes the form at once,
					// with no fade.
					timer.Stop();
					Close();
				}
			}
			else
			{
				ResetTimerCloseCounter();
			}
		}

		#endregion

		#region overwritten methods

		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.timer = new System.Windows.Forms.Timer(this.components);
			this.SuspendLayout();
			// 
			// timer
			// 
			this.timer.Interval = 50;
			this.timer.Tick += new System.EventHandler(this.timer_Tick);
			// 
			// ShapeForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.BackColor = System.Drawing.Color.White;
			this.ClientSize = new System.Drawing.Size(292, 262);
			this.Name = "ShapeForm";
			this.ShowInTaskbar = true;
			this.Text = "ShapeForm";
			this.TransparencyKey = System.Drawing.Color.White;
			this.ResumeLayout(false);
		}
		#endregion
	}
}
