/*
 * Shows the distribution of a set of numeric values as a seven-class histogram and lets the user
 * pick a lower and upper bound with two splitters drawn over it. Init fills the histogram and sets
 * the value range, then sets both bounds, which moves the splitters. Values map linearly onto the
 * pixel width of HistogramBounds. Dragging a splitter converts its position back into a bound and
 * raises LowerValueChanged or UpperValueChanged. The splitterUpdateInProgress flag keeps the two
 * directions of that conversion from feeding back into each other.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
	public class SizePropertyRuleControl : System.Windows.Forms.UserControl
	{
		#region Eigene Daten

		private Panel panelHistogram;
		private Panel panelSplitter;
		private Panel panelSplitterUpper;
		private Splitter splitterUpper;
		private Panel panelUpper;
		private Splitter splitterLower;
		private Panel panelLower;
		private Panel panelSelected;
		private System.ComponentModel.Container components = null;
		private const int SplitterMinExtra = 0;
		/// <summary>
		/// One list per class, holding the original values that fall into it; only the list counts
		/// are used for drawing.
		/// </summary>
		private ArrayList[] histogram;
		private const int HistogramClasses = 7;
		private const int HistogramBorderX = 1;
		private const int HistogramBorderY = 1;
		private const int HistogramBorderText = 1;
		private const decimal DefaultMinValue = 0.0m;
		private const decimal DefaultMaxValue = 100.0m;
		decimal minValue;
		decimal maxValue;
		decimal lowerValue;
		decimal upperValue;
		int maxHistogram;
		/// <summary>
		/// Set while code assigns a SplitPosition, so the SplitterMoved handlers do not overwrite
		/// the exact bound with one recomputed from whole pixels.
		/// </summary>
		bool splitterUpdateInProgress;
		int precisionForRounding;

		#endregion

		public event ValueChangedEventHandler LowerValueChanged;
		public event ValueChangedEventHandler UpperValueChanged;

		public SizePropertyRuleControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			splitterUpper.MinExtra = SplitterMinExtra;
			// MinExtra is the minimum size of the area left over beside the lower splitter, so
			// reserving the upper panel plus the splitter itself keeps the lower splitter from
			// being dragged into the upper one.
			splitterLower.MinExtra = panelUpper.Width + splitterLower.Width;

			histogram = new ArrayList[HistogramClasses];
			for (int i = 0; i < HistogramClasses; i++)
			{
				histogram[i] = new ArrayList();
			}
			minValue = decimal.MaxValue;
			maxValue = decimal.MinValue;
			lowerValue = 0.0m;
			upperValue = 0.0m;
			precisionForRounding = 4;
		}

		public void Init(ICollection values, int precision)
		{
			precisionForRounding = precision;
			this.InitHistogram(values);
			if (minValue == maxValue)
			{
				// Both branches select the whole range, from minValue to maxValue.
				this.LowerValue = minValue;
				this.UpperValue = maxValue;
			}
			else
			{
				this.LowerValue = minValue;
				this.UpperValue = maxValue;
			}
			this.Invalidate();
		}

		public void Init(ICollection values, int precision, decimal initialLowerValue, decimal initialUpperValue)
		{
			precisionForRounding = precision;
			this.InitHistogram(values);
			this.LowerValue = initialLowerValue;
			this.UpperValue = initialUpperValue;
			this.Invalidate();
		}

		private void InitHistogram(ICollection values)
		{
			foreach (ArrayList l in histogram)
			{
				l.Clear();
			}
			minValue = decimal.MaxValue;
			maxValue = decimal.MinValue;
			maxHistogram = 0;
			if (values.Count > 0)
			{
				foreach (object o in values)
				{
					minValue = Math.Min(minValue, Convert.ToDecimal(o));
					maxValue = Math.Max(maxValue, Convert.ToDecimal(o));
				}

				// With all values equal the range would be zero, so it becomes 0..value*2, or
				// 0..100 when the value is 0; for example {5, 5} gives 0..10.
				if (minValue == maxValue)
				{
					minValue = DefaultMinValue;
					maxValue = (maxValue == DefaultMinValue) ? DefaultMaxValue : maxValue * 2;
				}
				// Rounds minValue down to the precision step. With precision 2, 1.236 rounds up to
				// 1.24, so 0.01 is subtracted first and 1.226 rounds to 1.23. A value that already
				// rounds down, such as 1.234, is simply rounded to 1.23.
				if (decimal.Round(minValue, precisionForRounding) > minValue)
				{
					minValue = decimal.Round(minValue - Convert.ToDecimal(Math.Pow(10.0, -1*precisionForRounding)), precisionForRounding);
				}
				else
				{
					minValue = decimal.Round(minValue, precisionForRounding);
				}
				// Mirrors the minValue step, so maxValue is rounded up and the largest value still
				// lies inside the range.
				if (decimal.Round(maxValue, precisionForRounding) < maxValue)
				{
					maxValue = decimal.Round(maxValue + Convert.ToDecimal(Math.Pow(10.0, -1*precisionForRounding)), precisionForRounding);
				}
				else
				{
					maxValue = decimal.Round(maxValue, precisionForRounding);
				}

				decimal dist = (maxValue - minValue) / HistogramClasses;
				foreach (object o in values)
				{
					// Class index is the offset divided by the class width, clamped to 6 so that
					// maxValue itself lands in the last class. With range 0..70, dist is 10, so 35
					// goes to class 3 and 70 goes to class 6.
					histogram[Math.Min((int) ((Convert.ToDecimal(o) - minValue) / dist), HistogramClasses - 1)].Add(o);
				}
				foreach (ArrayList l in histogram)
				{
					maxHistogram = Math.Max(maxHistogram, l.Count);
				}
			}
			else
			{
				minValue = DefaultMinValue;
				maxValue = DefaultMaxValue;
			}
		}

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

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SizePropertyRuleControl));
			this.panelSplitter = new System.Windows.Forms.Panel();
			this.panelSplitterUpper = new System.Windows.Forms.Panel();
			this.panelSelected = new System.Windows.Forms.Panel();
			this.splitterUpper = new System.Windows.Forms.Splitter();
			this.panelUpper = new System.Windows.Forms.Panel();
			this.splitterLower = new System.Windows.Forms.Splitter();
			this.panelLower = new System.Windows.Forms.Panel();
			this.panelHistogram = new System.Windows.Forms.Panel();
			this.panelSplitter.SuspendLayout();
			this.panelSplitterUpper.SuspendLayout();
			this.panelHistogram.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelSplitter
			// 
			resources.ApplyResources(this.panelSplitter, "panelSplitter");
			this.panelSplitter.BackColor = System.Drawing.Color.Transparent;
			this.panelSplitter.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                        this.panelSplitterUpper,
                                                                                        this.splitterLower,
                                                                                        this.panelLower});
			this.panelSplitter.Name = "panelSplitter";
			// 
			// panelSplitterUpper
			// 
			resources.ApplyResources(this.panelSplitterUpper, "panelSplitterUpper");
			this.panelSplitterUpper.BackColor = System.Drawing.Color.Transparent;
			this.panelSplitterUpper.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                             this.panelSelected,
                                                                                             this.splitterUpper,
                                                                                             this.panelUpper});
			this.panelSplitterUpper.Name = "panelSplitterUpper";
			// 
			// panelSelected
			// 
			resources.ApplyResources(this.panelSelected, "panelSelected");
			this.panelSelected.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(30)), ((System.Byte)(0)), ((System.Byte)(255)), ((System.Byte)(0)));
			this.panelSelected.Name = "panelSelected";
			// 
			// splitterUpper
			// 
			resources.ApplyResources(this.splitterUpper, "splitterUpper");
			this.splitterUpper.BackColor = System.Drawing.Color.Green;
			this.splitterUpper.Name = "splitterUpper";
			this.splitterUpper.TabStop = false;
			this.splitterUpper.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitterUpper_SplitterMoved);
			// 
			// panelUpper
			// 
			resources.ApplyResources(this.panelUpper, "panelUpper");
			this.panelUpper.Name = "panelUpper";
			// 
			// splitterLower
			// 
			resources.ApplyResources(this.splitterLower, "splitterLower");
			this.splitterLower.BackColor = System.Drawing.Color.Green;
			this.splitterLower.Name = "splitterLower";
			this.splitterLower.TabStop = false;
			this.splitterLower.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.SplitterLower_SplitterMoved);
			// 
			// panelLower
			// 
			resources.ApplyResources(this.panelLower, "panelLower");
			this.panelLower.BackColor = System.Drawing.Color.Transparent;
			this.panelLower.Name = "panelLower";
			// 
			// panelHistogram
			// 
			resources.ApplyResources(this.panelHistogram, "panelHistogram");
			this.panelHistogram.BackColor = System.Drawing.Color.Transparent;
			this.panelHistogram.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.panelHistogram.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                                         this.panelSplitter});
			this.panelHistogram.Name = "panelHistogram";
			// 
			// SizePropertyRuleControl
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                                          this.panelHistogram});
			this.Name = "SizePropertyRuleControl";
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.SizePropertyRuleControl_Paint);
			this.EnabledChanged += new System.EventHandler(this.SizePropertyRuleControl_EnabledChanged);
			this.panelSplitter.ResumeLayout(false);
			this.panelSplitterUpper.ResumeLayout(false);
			this.panelHistogram.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Zeichenfunktionen
		private void SizePropertyRuleControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			// maxHistogram is 0 only when no values were given, which also avoids a division by
			// zero below.
			if (maxHistogram > 0)
			{
				System.Drawing.Brush brushBar = new System.Drawing.SolidBrush(System.Drawing.Color.LightBlue);
				System.Drawing.Brush brushText = new System.Drawing.SolidBrush(System.Drawing.Color.Black);
				System.Drawing.StringFormat format = new System.Drawing.StringFormat();
				format.Alignment = System.Drawing.StringAlignment.Center;
				Rectangle rectHistogram = this.HistogramBounds;
				double intervalWidth = (double) rectHistogram.Width / HistogramClasses;
				double intervalHeigth = (double) rectHistogram.Height / maxHistogram;

				for(int i=0; i<HistogramClasses; ++i)
				{
					// Bar height is count/maxHistogram of the full height, so the fullest class
					// reaches the top. The bar is then shrunk by the border on each side.
					System.Drawing.Rectangle rectBar = new System.Drawing.Rectangle(rectHistogram.Left + (int)(i * intervalWidth), rectHistogram.Top + rectHistogram.Height - (int)(intervalHeigth * histogram[i].Count), (int) intervalWidth, (int) (intervalHeigth * histogram[i].Count));
					rectBar.Inflate(-HistogramBorderX, -HistogramBorderY);
					e.Graphics.FillRectangle(brushBar, rectBar);
					if (histogram[i].Count > 0)
					{
						rectBar.Inflate(-HistogramBorderX, -HistogramBorderY);
						// When a bar is shorter than one line of text, the text box starts one
						// font height above its bottom, so the count still shows.
						System.Drawing.Rectangle rectText = new System.Drawing.Rectangle(rectBar.Left, Math.Min(rectBar.Bottom - this.Font.Height, rectBar.Top), rectBar.Width, Math.Max(this.Font.Height, rectBar.Height));
						e.Graphics.DrawString(histogram[i].Count.ToString(), this.Font, brushText, rectText, format);
					}
				}
				brushText.Dispose();
				brushBar.Dispose();
			}
		}
		#endregion

		private Rectangle HistogramBounds
		{
			get
			{
				Rectangle result = panelHistogram.ClientRectangle;
				// Moves the client rectangle into this control's coordinates, offset by half of
				// the panel's border thickness on each axis, so bars and splitter maths use the
				// inner drawing area.
				result.Location = new Point(panelHistogram.Left + (panelHistogram.Size.Width - panelHistogram.ClientSize.Width) / 2, panelHistogram.Top + (panelHistogram.Size.Height - panelHistogram.ClientSize.Height) / 2);
				return result;
			}
		}

		#region Verschieben der Splitter
		private void SplitterLower_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			this.UpdateLowerValueFromSplitter();
		}
		private void SplitterUpper_SplitterMoved(object sender, System.Windows.Forms.SplitterEventArgs e)
		{
			// The upper splitter's new position changes the space the lower splitter must leave
			// free, so its limit is recomputed before the value is updated.
			splitterLower.MinExtra = panelUpper.Width + splitterLower.Width;
			this.UpdateUpperValueFromSplitter();
		}
		#endregion

		#region LowerValue / UpperValue
		public decimal LowerValue
		{
			get
			{
				return lowerValue;
			}
			set
			{
				// A new value is stored rounded to precisionForRounding, and only then are the
				// splitter moved and the event raised.
				if (lowerValue != value)
				{
					lowerValue = decimal.Round(value, precisionForRounding);
					this.UpdateSplitterFromLowerValue();
					this.OnLowerValueChanged();
				}
			}
		}

		public decimal UpperValue
		{
			get
			{
				return upperValue;
			}
			set
			{
				if (upperValue != value)
				{
					upperValue = decimal.Round(value, precisionForRounding);
					this.UpdateSplitterFromUpperValue();
					this.OnUpperValueChanged();
				}
			}
		}

		private void OnLowerValueChanged()
		{
			if (this.LowerValueChanged != null)
				this.LowerValueChanged(this.LowerValue);
		}
		private void OnUpperValueChanged()
		{
			if (this.UpperValueChanged != null)
				this.UpperValueChanged(this.UpperValue);
		}

		private void UpdateLowerValueFromSplitter()
		{
			if (!splitterUpdateInProgress)
			{
				// SplitPosition of the lower splitter counts from the left. With range 0..100 and
				// width 200, position 50 gives 25.
				this.LowerValue = minValue + (maxValue - minValue) * (decimal) splitterLower.SplitPosition / HistogramBounds.Width;
			}
		}
		private void UpdateUpperValueFromSplitter()
		{
			if (!splitterUpdateInProgress)
			{
				// SplitPosition of the upper splitter counts from the right edge. With range
				// 0..100 and width 200, position 40 gives 100*(160)/200 = 80.
				this.UpperValue = minValue + (maxValue - minValue) * (HistogramBounds.Width - splitterUpper.SplitPosition) / HistogramBounds.Width;
			}
		}
		private void UpdateSplitterFromLowerValue()
		{
			splitterUpdateInProgress = true;
			// Inverse of UpdateLowerValueFromSplitter, truncated to whole pixels. It divides by
			// maxValue - minValue, which InitHistogram sets to a non-zero range for an empty list
			// or equal values.
			splitterLower.SplitPosition = (int) ((lowerValue - minValue) * HistogramBounds.Width / (maxValue - minValue));
			splitterUpdateInProgress = false;
		}
		private void UpdateSplitterFromUpperValue()
		{
			splitterUpdateInProgress = true;
			splitterUpper.SplitPosition = (int) (HistogramBounds.Width - (upperValue - minValue) * HistogramBounds.Width / (maxValue - minValue));
			splitterUpdateInProgress = false;
		}
		#endregion

		private void SizePropertyRuleControl_EnabledChanged(object sender, System.EventArgs e)
		{
			// Hides both splitters and the selection while the control is disabled; the histogram
			// itself is still painted.
			panelSplitter.Visible = this.Enabled;
		}
	}
}
