/*
 * Shows one implementation element as a framed group with three stacked bands of fixed-height
 * rows: pre-assignable candidates that are not assigned, the rows currently assigned, and
 * post-assignable candidates that are not assigned. Update fills the bands from the element and
 * its registry, and UpdatePanels lays the rows out from three parallel lists. Clicking a row or
 * dragging one of the two splitters moves a contiguous run of rows between bands. Each move
 * assigns or unassigns the underlying elements, reports the change to the element, relays out or
 * rebuilds the rows, then raises AssignmentChanged.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Interchange;

namespace PelvoLin.ProcessModeler.Addin.Interchange {
	public class ElementMappingControl : UserControl, ILocalizableForm {
		/// <summary>
		/// Height in pixels of one row; band layout and splitter arithmetic all count in whole rows
		/// of this size.
		/// </summary>
		private const int ControlHeight = 28;
		/// <summary>
		/// Half a row (14), added before integer division so a dragged height rounds to the nearest
		/// row count.
		/// </summary>
		private const int HalfControlHeight = ControlHeight/2;
		/// <summary>
		/// Thickness of the frame: splitter heights, side label widths, and the left inset of top
		/// and bottom rows.
		/// </summary>
		private const int GroupBorderWidth = 4;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ToolTip toolTip;
		private System.Windows.Forms.ImageList imageListButton;
		private System.Windows.Forms.ImageList imageListState;

		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.Splitter splitterBottom;
		private System.Windows.Forms.Panel panelMiddle;
		private System.Windows.Forms.Splitter splitterTop;
		private System.Windows.Forms.Panel panelTop;
		private System.Windows.Forms.Panel panelBottom;
		private System.Windows.Forms.Label labelLeft;
		private System.Windows.Forms.Label labelRight;
		private System.Windows.Forms.Panel panelAssigned;
		private FormResourceManager formResourceManager;
		private ImplementationElement implementationElement;
		private ImplementationElementRegistry implementationElementRegistry;
		private PictureBox pictureBoxGroup;

		/// <summary>
		/// Frame color while an element is loaded; Clear paints the frame back to the window color
		/// so it disappears.
		/// </summary>
		private static Color BorderColor = Color.Green;

		/// <summary>
		/// Row controls per band, in display order. Middle index 0 is the row next to the top band
		/// and its last index the row next to the bottom band, so moves from the top insert at 0
		/// and moves from the bottom append.
		/// </summary>
		private ArrayList topCtrls = new ArrayList();
		private ArrayList middleCtrls = new ArrayList();
		private ArrayList bottomCtrls = new ArrayList();

		/// <summary>
		/// Frame sizes are set after InitializeComponent and localization so they override whatever
		/// the resources applied.
		/// </summary>
		public ElementMappingControl() {
			InitializeComponent();
			formResourceManager = FormHelper.Instance.LocalizeResources(this, Assembly.GetExecutingAssembly());
			splitterTop.Height = GroupBorderWidth;
			splitterBottom.Height = GroupBorderWidth;
			labelLeft.Width = GroupBorderWidth;
			labelRight.Width = GroupBorderWidth;
		}

		#region ILocalizableForm Members

		public string ResourceManagerBaseName {
			get { return "PelvoLin.ProcessModeler.Addin.Interchange.Resources.ElementMappingControl"; }
		}

		public IContainer Components {
			get { return components; }
		}

		/// <summary>
		/// Looks the key up in the resource manager obtained in the constructor.
		/// </summary>
		public string GetResourceString(string key) {
			return FormResourceManager.GetString(formResourceManager, key);
		}

		#endregion

		/// <summary>
		/// Raised after each move that passes its range check, once the panels have been refreshed.
		/// </summary>
		public event AssignmentChangedEventHandler AssignmentChanged;

		/// <summary>
		/// Clear runs first so stale rows and frame colors go before the new element is shown. A
		/// non-null element needs a non-null registry.
		/// </summary>
		public void Update(ImplementationElement implementationElement, ImplementationElementRegistry implementationElementRegistry) {
			Clear();
			this.implementationElement = implementationElement;
			this.implementationElementRegistry = implementationElementRegistry;
			UpdatePanels(true);
		}

		/// <summary>
		/// True builds fresh row controls and sorts them into bands; false only re-lays out the
		/// existing lists.
		/// </summary>
		private void UpdatePanels(bool recreateControls) {
			if (recreateControls) {
				ClearControls();
				if (implementationElement != null) {
					Size size = new Size(panelTop.Width - 2 * GroupBorderWidth, ControlHeight);
					foreach (ImplementationElement ie in implementationElementRegistry.GetPreAssignableElements(implementationElement)) {
						ImplementationElementControl iec = new ImplementationElementControl(ie);
						iec.Size = size;
						iec.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
						iec.Click += new EventHandler(implementationElementControl_Click);
						// A candidate whose AssignedTo is set is shown in the middle band, ahead
						// of the element's own assigned elements; assigned post-assignable
						// candidates are appended after those.
						if (ie.AssignedTo == null) {
							topCtrls.Add(iec);
						} else {
							middleCtrls.Add(iec);
						}
					}
					{
						Size aSize = new Size(panelAssigned.Width, ControlHeight);
						foreach (ImplementationElement ie in implementationElement.GetAssignedElements()) {
							ImplementationElementControl iec = new ImplementationElementControl(ie);
							iec.Size = aSize;
							iec.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
							iec.Click += new EventHandler(implementationElementControl_Click);
							middleCtrls.Add(iec);
						}
					}
					{
						Size bSize = new Size(panelBottom.Width - 2 * GroupBorderWidth, ControlHeight);
						foreach (ImplementationElement ie in implementationElementRegistry.GetPostAssignableElements(implementationElement)) {
							ImplementationElementControl iec = new ImplementationElementControl(ie);
							iec.Size = bSize;
							iec.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
							iec.Click += new EventHandler(implementationElementControl_Click);
							if (ie.AssignedTo == null) {
								bottomCtrls.Add(iec);
							} else {
								middleCtrls.Add(iec);
							}
						}
					}
					// Fits every row plus the top and bottom frame; e.g. 2 top, 3 middle and 1
					// bottom row give 8 + 28*6 = 176 pixels.
					panelMain.Height = 2 * GroupBorderWidth + ControlHeight * (topCtrls.Count + middleCtrls.Count + bottomCtrls.Count);
					UpdatePanels();
					splitterTop.BackColor = ElementMappingControl.BorderColor;
					splitterBottom.BackColor = ElementMappingControl.BorderColor;
					labelLeft.BackColor = ElementMappingControl.BorderColor;
					labelRight.BackColor = ElementMappingControl.BorderColor;
				}
			} else {
				UpdatePanels();
			}
		}

		/// <summary>
		/// Places each list's rows at successive row offsets and sets top and bottom band heights
		/// to exactly their row counts. Expects implementationElement to be set.
		/// </summary>
		private void UpdatePanels() {
			// do not repaint while updating
			this.SuspendLayout();

			Point point = new Point(GroupBorderWidth, 0);
			panelTop.Controls.Clear();
			foreach (ImplementationElementControl iec in topCtrls) {
				iec.Location = point;
				iec.UpdateColor();
				point.Y += ControlHeight;
				panelTop.Controls.Add(iec);
			}
			panelTop.Height = topCtrls.Count * ControlHeight;

			// Middle rows start at x 0 because panelAssigned already sits between the side labels.
			point = new Point(0, 0);
			panelAssigned.Controls.Clear();
			foreach (ImplementationElementControl iec in middleCtrls) {
				iec.Location = point;
				iec.UpdateColor();
				point.Y += ControlHeight;
				panelAssigned.Controls.Add(iec);
			}

			point = new Point(GroupBorderWidth, 0);
			panelBottom.Controls.Clear();
			foreach (ImplementationElementControl iec in bottomCtrls) {
				iec.Location = point;
				iec.UpdateColor();
				point.Y += ControlHeight;
				panelBottom.Controls.Add(iec);
			}
			panelBottom.Height = bottomCtrls.Count * ControlHeight;

			pictureBoxGroup.Image = implementationElement.Image;
			pictureBoxGroup.Top = splitterTop.Top;
			toolTip.SetToolTip(pictureBoxGroup, implementationElement.ToString());

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Hides the frame and drops the element, image, tooltip and all rows; the registry
		/// reference is kept.
		/// </summary>
		public void Clear() {
			splitterTop.BackColor = SystemColors.Window;
			splitterBottom.BackColor = SystemColors.Window;
			labelLeft.BackColor = SystemColors.Window;
			labelRight.BackColor = SystemColors.Window;
			implementationElement = null;
			pictureBoxGroup.Image = null;
			toolTip.SetToolTip(pictureBoxGroup, string.Empty);
			ClearControls();
		}

		private void ClearControls() {
			panelTop.Controls.Clear();
			panelAssigned.Controls.Clear();
			panelBottom.Controls.Clear();
			topCtrls.Clear();
			middleCtrls.Clear();
			bottomCtrls.Clear();
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElementMappingControl));
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.panelMain = new System.Windows.Forms.Panel();
			this.splitterBottom = new System.Windows.Forms.Splitter();
			this.panelMiddle = new System.Windows.Forms.Panel();
			this.panelAssigned = new System.Windows.Forms.Panel();
			this.labelRight = new System.Windows.Forms.Label();
			this.labelLeft = new System.Windows.Forms.Label();
			this.splitterTop = new System.Windows.Forms.Splitter();
			this.panelTop = new System.Windows.Forms.Panel();
			this.panelBottom = new System.Windows.Forms.Panel();
			this.pictureBoxGroup = new System.Windows.Forms.PictureBox();
			this.imageListButton = new System.Windows.Forms.ImageList(this.components);
			this.imageListState = new System.Windows.Forms.ImageList(this.components);
			this.panelMain.SuspendLayout();
			this.panelMiddle.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroup)).BeginInit();
			this.SuspendLayout();
			// 
			// panelMain
			// 
			this.panelMain.AccessibleDescription = null;
			this.panelMain.AccessibleName = null;
			resources.ApplyResources(this.panelMain, "panelMain");
			this.panelMain.BackgroundImage = null;
			this.panelMain.Controls.Add(this.splitterBottom);
			this.panelMain.Controls.Add(this.panelMiddle);
			this.panelMain.Controls.Add(this.splitterTop);
			this.panelMain.Controls.Add(this.panelTop);
			this.panelMain.Controls.Add(this.panelBottom);
			this.panelMain.Font = null;
			this.panelMain.Name = "panelMain";
			this.toolTip.SetToolTip(this.panelMain, resources.GetString("panelMain.ToolTip"));
			// 
			// splitterBottom
			// 
			this.splitterBottom.AccessibleDescription = null;
			this.splitterBottom.AccessibleName = null;
			resources.ApplyResources(this.splitterBottom, "splitterBottom");
			this.splitterBottom.BackColor = System.Drawing.SystemColors.Window;
			this.splitterBottom.BackgroundImage = null;
			this.splitterBottom.Font = null;
			this.splitterBottom.Name = "splitterBottom";
			this.splitterBottom.TabStop = false;
			this.toolTip.SetToolTip(this.splitterBottom, resources.GetString("splitterBottom.ToolTip"));
			this.splitterBottom.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterBottom_SplitterMoved);
			// 
			// panelMiddle
			// 
			this.panelMiddle.AccessibleDescription = null;
			this.panelMiddle.AccessibleName = null;
			resources.ApplyResources(this.panelMiddle, "panelMiddle");
			this.panelMiddle.BackColor = System.Drawing.SystemColors.Window;
			this.panelMiddle.BackgroundImage = null;
			this.panelMiddle.Controls.Add(this.panelAssigned);
			this.panelMiddle.Controls.Add(this.labelRight);
			this.panelMiddle.Controls.Add(this.labelLeft);
			this.panelMiddle.Font = null;
			this.panelMiddle.Name = "panelMiddle";
			this.toolTip.SetToolTip(this.panelMiddle, resources.GetString("panelMiddle.ToolTip"));
			// 
			// panelAssigned
			// 
			this.panelAssigned.AccessibleDescription = null;
			this.panelAssigned.AccessibleName = null;
			resources.ApplyResources(this.panelAssigned, "panelAssigned");
			this.panelAssigned.BackgroundImage = null;
			this.panelAssigned.Font = null;
			this.panelAssigned.Name = "panelAssigned";
			this.toolTip.SetToolTip(this.panelAssigned, resources.GetString("panelAssigned.ToolTip"));
			// 
			// labelRight
			// 
			this.labelRight.AccessibleDescription = null;
			this.labelRight.AccessibleName = null;
			resources.ApplyResources(this.labelRight, "labelRight");
			this.labelRight.BackColor = System.Drawing.SystemColors.Window;
			this.labelRight.Font = null;
			this.labelRight.Name = "labelRight";
			this.toolTip.SetToolTip(this.labelRight, resources.GetString("labelRight.ToolTip"));
			// 
			// labelLeft
			// 
			this.labelLeft.AccessibleDescription = null;
			this.labelLeft.AccessibleName = null;
			resources.ApplyResources(this.labelLeft, "labelLeft");
			this.labelLeft.BackColor = System.Drawing.SystemColors.Window;
			this.labelLeft.Font = null;
			this.labelLeft.Name = "labelLeft";
			this.toolTip.SetToolTip(this.labelLeft, resources.GetString("labelLeft.ToolTip"));
			// 
			// splitterTop
			// 
			this.splitterTop.AccessibleDescription = null;
			this.splitterTop.AccessibleName = null;
			resources.ApplyResources(this.splitterTop, "splitterTop");
			this.splitterTop.BackColor = System.Drawing.SystemColors.Window;
			this.splitterTop.BackgroundImage = null;
			this.splitterTop.Font = null;
			this.splitterTop.Name = "splitterTop";
			this.splitterTop.TabStop = false;
			this.toolTip.SetToolTip(this.splitterTop, resources.GetString("splitterTop.ToolTip"));
			this.splitterTop.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitterTop_SplitterMoved);
			// 
			// panelTop
			// 
			this.panelTop.AccessibleDescription = null;
			this.panelTop.AccessibleName = null;
			resources.ApplyResources(this.panelTop, "panelTop");
			this.panelTop.BackColor = System.Drawing.SystemColors.Window;
			this.panelTop.BackgroundImage = null;
			this.panelTop.Font = null;
			this.panelTop.Name = "panelTop";
			this.toolTip.SetToolTip(this.panelTop, resources.GetString("panelTop.ToolTip"));
			// 
			// panelBottom
			// 
			this.panelBottom.AccessibleDescription = null;
			this.panelBottom.AccessibleName = null;
			resources.ApplyResources(this.panelBottom, "panelBottom");
			this.panelBottom.BackColor = System.Drawing.SystemColors.Window;
			this.panelBottom.BackgroundImage = null;
			this.panelBottom.Font = null;
			this.panelBottom.Name = "panelBottom";
			this.toolTip.SetToolTip(this.panelBottom, resources.GetString("panelBottom.ToolTip"));
			// 
			// pictureBoxGroup
			// 
			this.pictureBoxGroup.AccessibleDescription = null;
			this.pictureBoxGroup.AccessibleName = null;
			resources.ApplyResources(this.pictureBoxGroup, "pictureBoxGroup");
			this.pictureBoxGroup.BackgroundImage = null;
			this.pictureBoxGroup.Font = null;
			this.pictureBoxGroup.ImageLocation = null;
			this.pictureBoxGroup.Name = "pictureBoxGroup";
			this.pictureBoxGroup.TabStop = false;
			this.toolTip.SetToolTip(this.pictureBoxGroup, resources.GetString("pictureBoxGroup.ToolTip"));
			this.pictureBoxGroup.DoubleClick += new System.EventHandler(this.pictureBoxGroup_DoubleClick);
			// 
			// imageListButton
			// 
			this.imageListButton.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListButton.ImageStream")));
			this.imageListButton.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListButton.Images.SetKeyName(0, "");
			this.imageListButton.Images.SetKeyName(1, "");
			// 
			// imageListState
			// 
			this.imageListState.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListState.ImageStream")));
			this.imageListState.TransparentColor = System.Drawing.Color.Transparent;
			this.imageListState.Images.SetKeyName(0, "");
			this.imageListState.Images.SetKeyName(1, "");
			// 
			// ElementMappingControl
			// 
			this.AccessibleDescription = null;
			this.AccessibleName = null;
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.SystemColors.Window;
			this.BackgroundImage = null;
			this.Controls.Add(this.pictureBoxGroup);
			this.Controls.Add(this.panelMain);
			this.Font = null;
			this.Name = "ElementMappingControl";
			this.toolTip.SetToolTip(this, resources.GetString("$this.ToolTip"));
			this.panelMain.ResumeLayout(false);
			this.panelMiddle.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.pictureBoxGroup)).EndInit();
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Top rows are pulled into the middle together with the rows below them, bottom rows
		/// together with the rows above them; middle rows go to MiddleControlClicked.
		/// </summary>
		private void implementationElementControl_Click(object sender, EventArgs e) {
			if (topCtrls.Contains(sender)) {
				MoveFromTopToMiddle(topCtrls.IndexOf(sender));
			} else if (bottomCtrls.Contains(sender)) {
				MoveFromBottomToMiddle(bottomCtrls.IndexOf(sender));
			} else if (middleCtrls.Contains(sender)) {
				MiddleControlClicked(middleCtrls.IndexOf(sender));
			}
		}

		/// <summary>
		/// Ignores rows that cannot be unassigned. The scan reaches the clicked index only if the
		/// row lies in the first half of the middle list and every row before it can be unassigned;
		/// otherwise the click counts toward the bottom.
		/// </summary>
		private void MiddleControlClicked(int clickedIndex) {
			if (!((ImplementationElementControl)middleCtrls[clickedIndex]).ImplementationElement.CanUnassign) return;
			int pos = 0;
			while ((pos< clickedIndex) && (pos < (middleCtrls.Count/2)) && ((ImplementationElementControl)middleCtrls[pos]).ImplementationElement.CanUnassign) pos++;
			if (pos == clickedIndex) {
				// clicked in first half
				if (clickedIndex > 0) clickedIndex--;
				// The rows above the clicked one go to the top, leaving it first in the middle;
				// e.g. with 5 middle rows a click on index 1 moves only row 0, while a click on
				// row 0 moves row 0.
				MoveFromMiddleToTop(clickedIndex);
			} else {
				// clicked in second half
				if (clickedIndex < middleCtrls.Count - 1) clickedIndex++;
				// Mirror case: with 5 middle rows a click on index 3 moves row 4, and a click on
				// the last row moves that row.
				MoveFromMiddleToBottom(clickedIndex);
			}
		}

		/// <summary>
		/// Compares the height the drag left on panelTop with its rows. Shrinking 3 rows (84) to 40
		/// gives (40+14)/28 = 1, so rows 1 and 2 move down; growing to 100 gives 114/28 - 3 - 1 =
		/// 0, so middle row 0 moves up. An out-of-range index changes nothing.
		/// </summary>
		private void splitterTop_SplitterMoved(object sender, SplitterEventArgs e) {
			if (panelTop.Height < topCtrls.Count*ControlHeight) {
				MoveFromTopToMiddle((panelTop.Height + HalfControlHeight) / ControlHeight);
			} else if (panelTop.Height > topCtrls.Count*ControlHeight) {
				MoveFromMiddleToTop(((panelTop.Height + HalfControlHeight) / ControlHeight) - topCtrls.Count - 1);
			}
		}

		/// <summary>
		/// Same rounding, counted from the bottom band's top edge. Shrinking 3 rows to 30 gives 3 -
		/// 44/28 - 1 = 1, moving bottom rows 0 and 1 up; growing 1 row to 60 with 4 middle rows
		/// gives 4 - (74/28 - 1) = 3, moving middle row 3 down.
		/// </summary>
		private void splitterBottom_SplitterMoved(object sender, SplitterEventArgs e) {
			if (panelBottom.Height < bottomCtrls.Count*ControlHeight) {
				MoveFromBottomToMiddle(bottomCtrls.Count - (panelBottom.Height + HalfControlHeight) / ControlHeight - 1);
			} else if (panelBottom.Height > bottomCtrls.Count*ControlHeight) {
				MoveFromMiddleToBottom(middleCtrls.Count - ((panelBottom.Height + HalfControlHeight)/ControlHeight - bottomCtrls.Count));
			}
		}

		/// <summary>
		/// Assigns rows from topIndex to the end of the top band and moves them to the front of the
		/// middle band. Each row that refuses assignment pushes the block start one place later,
		/// shrinking the block from its front.
		/// </summary>
		private void MoveFromTopToMiddle(int topIndex) {
			if (topIndex < 0 || topIndex >= topCtrls.Count) return;
			ArrayList elements = new ArrayList();
			foreach (ImplementationElementControl ctrl in topCtrls.GetRange(topIndex, topCtrls.Count-topIndex)) {
				if (ctrl.ImplementationElement.CanAssign) {
					ctrl.ImplementationElement.Assign(implementationElement);
					elements.Add(ctrl.ImplementationElement);
				} else {
					topIndex++;
				}
			}
			middleCtrls.InsertRange(0, topCtrls.GetRange(topIndex, topCtrls.Count-topIndex));
			topCtrls.RemoveRange(topIndex, topCtrls.Count-topIndex);
			// The flag returned by AddPreAssignable chooses between rebuilding all rows from the
			// registry and a plain relayout.
			OnAssignmentChanged(implementationElement.AddPreAssignable(elements));
		}

		/// <summary>
		/// Unassigns middle rows 0 through middleIndex and appends them to the top band; each
		/// refusing row shortens the block by one from its end. Always relays out without
		/// rebuilding.
		/// </summary>
		private void MoveFromMiddleToTop(int middleIndex) {
			if (middleIndex < 0 || middleIndex >= middleCtrls.Count) return;
			ArrayList elements = new ArrayList();
			foreach (ImplementationElementControl ctrl in middleCtrls.GetRange(0, middleIndex+1)) {
				if (ctrl.ImplementationElement.CanUnassign) {
					ctrl.ImplementationElement.Unassign();
					elements.Add(ctrl.ImplementationElement);
				} else {
					middleIndex--;
				}
			}
			topCtrls.AddRange(middleCtrls.GetRange(0, middleIndex+1));
			middleCtrls.RemoveRange(0, middleIndex+1);
			implementationElement.MoveToPreAssignable(elements);
			OnAssignmentChanged(false);
		}

		/// <summary>
		/// Assigns bottom rows 0 through bottomIndex and appends them to the middle band,
		/// shortening the block by one from its end per refusing row.
		/// </summary>
		private void MoveFromBottomToMiddle(int bottomIndex) {
			if (bottomIndex < 0 || bottomIndex >= bottomCtrls.Count) return;
			ArrayList elements = new ArrayList();
		    foreach (ImplementationElementControl ctrl in bottomCtrls.GetRange(0, bottomIndex+1)) {
		        if (ctrl.ImplementationElement.CanAssign) {
					ctrl.ImplementationElement.Assign(implementationElement);
					elements.Add(ctrl.ImplementationElement);
				} else {
					bottomIndex--;
				}
			}
			middleCtrls.AddRange(bottomCtrls.GetRange(0, bottomIndex+1));
			bottomCtrls.RemoveRange(0, bottomIndex+1);
			OnAssignmentChanged(implementationElement.AddPostAssignable(elements));
		}

		/// <summary>
		/// Unassigns middle rows from middleIndex to the end and inserts them at the front of the
		/// bottom band; each refusing row moves the block start one place later.
		/// </summary>
		private void MoveFromMiddleToBottom(int middleIndex) {
			if (middleIndex < 0 || middleIndex >= middleCtrls.Count) return;
			ArrayList elements = new ArrayList();
			foreach (ImplementationElementControl ctrl in middleCtrls.GetRange(middleIndex, middleCtrls.Count-middleIndex)) {
		        if (ctrl.ImplementationElement.CanUnassign) {
					ctrl.ImplementationElement.Unassign();
					elements.Add(ctrl.ImplementationElement);
				} else {
					middleIndex++;
				}
			}
			bottomCtrls.InsertRange(0, middleCtrls.GetRange(middleIndex, middleCtrls.Count-middleIndex));
			middleCtrls.RemoveRange(middleIndex, middleCtrls.Count-middleIndex);
			implementationElement.MoveToPostAssignable(elements);
			OnAssignmentChanged(false);
		}

		/// <summary>
		/// Relayout comes before the event so handlers see the panels already updated.
		/// </summary>
		private void OnAssignmentChanged(bool recreateControls) {
			UpdatePanels(recreateControls);
			if (AssignmentChanged != null) {
				AssignmentChanged();
			}
		}

		/// <summary>
		/// Does nothing while no element is loaded; otherwise shows the element's XmlElement in a
		/// modal viewer.
		/// </summary>
		private void pictureBoxGroup_DoubleClick(object sender, EventArgs e) {
			if (implementationElement != null) {
				XmlViewerForm viewer = new XmlViewerForm();
				viewer.Init(implementationElement.XmlElement, implementationElement.ToString());
				viewer.ShowDialog();
			}
		}
	}
}
