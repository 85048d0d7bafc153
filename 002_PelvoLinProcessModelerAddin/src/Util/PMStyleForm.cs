/*
 * Gives a borderless Windows Forms window a painted frame and mouse handling in place of the
 * system frame. Each Resize runs ResizeBorders, which rebuilds the outer, inner, client and
 * caption rectangles and the gradient brush from the current client size and moves the close
 * button. OnPaint then fills those rectangles, so nothing is drawn until the first Resize has set
 * them. The background and TransparencyKey share one color, so whatever the painted shapes leave
 * uncovered, such as the area outside the rounded corners, is see-through. A left press on an edge
 * band starts a resize: MouseDown picks the edge and makes the form opaque, MouseMove redraws an
 * inverted frame on screen, and MouseUp applies that frame as the new Bounds; a left drag anywhere
 * else is handed to Windows as a caption drag.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// A simple form that has the PM style applied to it.
    /// </summary>
    public class PMStyleForm : Form
    {
        /// <summary>
        /// Which edge or corner a left press grabbed; None means no resize is running, and any
        /// other value holds from MouseDown until MouseUp.
        /// </summary>
        private enum ResizeType { None, LeftTop, Top, RightTop, Right, RightBottom, Bottom, LeftBottom, Left }
        /// <summary>
        /// Gradient for the inner area; RecalculateBorderRects disposes and rebuilds it on every
        /// call because it spans the current outer rectangle.
        /// </summary>
        private LinearGradientBrush innerBorderBrush;
        /// <summary>
        /// Thickness in pixels of the painted outer ring.
        /// </summary>
        private const int outerBorderWidth = 2;
        private Rectangle outerBorderRect = Rectangle.Empty;
        /// <summary>
        /// The top-left outer corner is a quarter circle of radius 40 and the other three use 7; 7
        /// is also the gap between the outer and inner rectangles, so the inner top-left arc of
        /// radius 33 shares the outer arc's centre: 7 + 33 = 40.
        /// </summary>
        private const int outerBorderTopLeftRadius = 40;
        private const int outerBorderRadius = 7;
        private const int interBorderSpacing = 5;
        /// <summary>
        /// Sentinel width: DrawBorderRect skips the inner contour when given this value, so the
        /// shape is filled solid instead of as a ring.
        /// </summary>
        private const int innerBorderWidth = int.MaxValue;
        private Rectangle innerBorderRect = Rectangle.Empty;
        private const int innerBorderTopLeftRadius = 33;
        /// <summary>
        /// A radius of 0 makes DrawBorderRect add no arcs, so the inner area is square at every
        /// corner but the top left.
        /// </summary>
        private const int innerBorderRadius = 0;
        /// <summary>
        /// Area inside the inner border and below the caption bar, exposed to subclasses through
        /// ClientRect; empty until the first Resize.
        /// </summary>
        private Rectangle clientRect = Rectangle.Empty;
        /// <summary>
        /// Strip left of the close button in which OnPaint draws the caption text.
        /// </summary>
        private Rectangle captionRect = Rectangle.Empty;

        private IContainer components;
        private CloseButton closeButton;
        private static Color itpLightColor = Color.FromArgb(236, 228, 218);
        private static Color transparencyColor = itpLightColor;   /* Note: we can't make this Color.White since LibWeb uses that color as its background and 
                                                            * we also don't want to look like our caption-bar color. */

        /// <summary>
        /// The color of the outerborder. The inner border is a gradiant of this color to the color <see cref="itpLightColor"/>.
        /// Each form has its own brush: a GDI+ brush must not be used by forms on two threads (the
        /// splash screen runs on a thread of its own) at the same time.
        /// </summary>
        private readonly Brush outerBorderBrush = new SolidBrush(Constants.ItpColor);
        
        /// <summary>
        /// Win32 non-client left-button-down message and caption hit-test code; sent together they
        /// make Windows treat a press as one on a title bar.
        /// </summary>
        private const int WM_NCLBUTTONDOWN = 0xA1;
        private const int HT_CAPTION = 0x2;

        private ResizeType resizeType = ResizeType.None;
        /// <summary>
        /// True only while the system move loop started from PMStyleForm_MouseMove runs.
        /// </summary>
        private bool isMoving = false;
        /// <summary>
        /// False unless set by the three-argument constructor; while false OnPaint draws no caption
        /// text.
        /// </summary>
        private bool showCaption;
        private bool canMove = true;
        private bool canResize = true;

        /// <summary>
        /// Screen position of the cursor at the press that started the resize; each MouseMove
        /// measures its offset from here.
        /// </summary>
        private Point resizeLocation = new Point();
        /// <summary>
        /// Screen rectangle of the pending bounds, drawn as an inverted frame during the drag and
        /// applied to Bounds on MouseUp.
        /// </summary>
        private Rectangle resizeRectangle = new Rectangle();

        /// <summary>
        /// Initializes a new instance of the PelvoLin.ProcessModeler.Addin.Util.PMStyleForm class.
        /// </summary>
        public PMStyleForm()
        {
            // Creates the close button and hooks the Resize and mouse handlers; without the other
            // constructor the form can be moved and resized and shows no caption.
            this.InitializeComponent();

            IconHelper.Instance.HandleEditionSensitivity(this);
        }

        /// <summary>
        /// Initializes a new instance of the PelvoLin.ProcessModeler.Addin.Util.PMStyleForm class.
        /// </summary>
        /// <param name="canMove">If true, allows the form to be moved by use of the mouse.</param>
        /// <param name="canResize">If true, allows the form to be resized by use of the mouse.</param>
        /// <param name="showCaption">If true, shows the caption.</param>
        public PMStyleForm(bool canMove, bool canResize, bool showCaption) : this()
        {
            // Runs after the parameterless constructor, so the form is already built; these flags
            // only change how later mouse and paint events behave.
            this.canMove = canMove;
            this.canResize = canResize;
            this.showCaption = showCaption;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            // With background and key the same color, every pixel OnPaint leaves unpainted becomes
            // transparent; SetResizeType turns this off for the length of a resize and back on
            // afterwards.
            TransparencyKey = PMStyleForm.transparencyColor;
            BackColor = PMStyleForm.transparencyColor;

            // The client control receives the mouse moves over its area, so the form's own handler
            // cannot reset the cursor there and this hook does it instead; only the control
            // returned at load time is hooked.
            if (this.GetClientControl() != null)
            {
                this.GetClientControl().MouseMove += new MouseEventHandler(this.ClientControl_MouseMove);
            }

            base.OnLoad(e);
        }

        private void closeButton_Click(object sender, System.EventArgs e)
        {
            // The button is also the form's CancelButton with DialogResult Cancel, so Escape leads
            // here as well.
            this.Close();
        }

        /// <summary>
        /// Gets the client area of the PM style form.
        /// </summary>
        protected Rectangle ClientRect
        {
            get
            {
                return this.clientRect;
            }
        }

        /// <summary>
        /// Gets the control that occupies the whole space of the client area of the PM style form.
        /// This control will occupy the client area exactly and will leave out the capton-bar and close-button 
        /// alone. Null if returning null if you do not want to take part of the before mentioned behavior.
        /// </summary>
        protected virtual Control GetClientControl()
        {
            // Returning null means OnLoad hooks no client control; subclasses override this to
            // supply one.
            return null;
        }

        /// <summary>
        /// Gets the close button on the top right corner.
        /// </summary>
        protected CloseButton CloseButton
        {
            get
            {
                return this.closeButton;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the form is being moved by use of the mouse.
        /// </summary>
        protected bool IsMoving
        {
            get
            {
                return this.isMoving;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the form is being resized by use of the mouse.
        /// </summary>
        protected bool IsResizing
        {
            get
            {
                // True from a left press on a border band until the mouse is released.
                return this.resizeType != ResizeType.None;
            }
        }

        /// <summary>
        /// recalculate Border Rectsangles when size have been changed
        /// </summary>
        private void RecalculateBorderRects()
        {
            // With no system frame the client rectangle covers the whole window and starts at
            // (0,0).
            this.outerBorderRect = this.ClientRectangle;
            // Inset by the outer corner radius, 7: a 292 x 262 client area gives an inner
            // rectangle at (7,7) sized 278 x 248.
            int outerAndInnerBorderSpacing = PMStyleForm.outerBorderRadius;
                this.innerBorderRect = new Rectangle(
                this.outerBorderRect.Top + outerAndInnerBorderSpacing,
                this.outerBorderRect.Left + outerAndInnerBorderSpacing,
                this.outerBorderRect.Width - 2 * outerAndInnerBorderSpacing,
                this.outerBorderRect.Height - 2 * outerAndInnerBorderSpacing);

            // Update the brush
            if(this.innerBorderBrush != null)
            {
                this.innerBorderBrush.Dispose();
            }
            // The gradient runs diagonally across the whole outer rectangle between the light
            // color and the PM color.
            this.innerBorderBrush = new LinearGradientBrush(
                this.outerBorderRect,
                PMStyleForm.itpLightColor,
                Constants.ItpColor,
                LinearGradientMode.BackwardDiagonal);

            // Client rect is Inner border rect moved a little inside, except for caption bar and button: they're excluded..
            Point clientRectLocation = new Point(
                this.innerBorderRect.Left + 8, 
                this.innerBorderRect.Top + this.closeButton.Height + 2);
            // Continuing the example, the inner right and bottom edges are 285 and 255 and the
            // client origin is (7+8, 7+15+2) = (15, 24), so the client area is 268 x 229, two
            // pixels short of the inner border on the right and bottom.
            this.clientRect = new Rectangle(
                clientRectLocation, 
                new Size(this.innerBorderRect.Right - clientRectLocation.X - 2, this.innerBorderRect.Bottom - clientRectLocation.Y - 2));

            // Update caption rect
            this.captionRect = new Rectangle(
                this.innerBorderRect.Left + PMStyleForm.innerBorderTopLeftRadius,
                this.closeButton.Top,
                this.closeButton.Left - this.innerBorderRect.Left - PMStyleForm.innerBorderTopLeftRadius,
                this.closeButton.Height);
        }

        /// <summary>
        /// Resizes the borders of the form.
        /// </summary>
        protected void ResizeBorders()
        {
            // The rectangles are rebuilt before the close button moves, so the caption rectangle
            // is measured against the button's position as it stands at that moment.
            this.RecalculateBorderRects();

            // The button sits 2 pixels in from the inner right edge and 1 below its top: for the
            // 292-wide example, (285 - 15 - 2, 7 + 1) = (268, 8).
            this.closeButton.Location = new Point(this.innerBorderRect.Right - this.closeButton.Width - 2, this.innerBorderRect.Top + 1);
        }

        /// <summary>
        ///  Form Overide to Paint the ITP Borders
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // The rectangles stay empty until the first Resize has run ResizeBorders, so earlier
            // paints show only the background; after that the outer shape is drawn as a 2-pixel
            // anti-aliased ring in the PM color and the inner shape is filled solid with the
            // gradient.
            if (this.outerBorderRect != Rectangle.Empty && this.innerBorderRect != Rectangle.Empty)
            {
                // First Draw Smooth Outer Border Rect
                PMStyleForm.DrawBorderRect(e.Graphics, this.outerBorderRect, PMStyleForm.outerBorderWidth, outerBorderTopLeftRadius, outerBorderRadius, outerBorderBrush, SmoothingMode.AntiAlias);

                // Now color transparent the Inner Rectangle
                PMStyleForm.DrawBorderRect(e.Graphics, this.innerBorderRect, PMStyleForm.innerBorderWidth, PMStyleForm.innerBorderTopLeftRadius, PMStyleForm.innerBorderRadius, this.innerBorderBrush, SmoothingMode.Default);

                // Draw caption text
                if (this.showCaption)
                {
                    // Text is drawn bold and grey on one line, left-aligned and centred vertically
                    // in the caption rectangle; the font and brush are created for each paint and
                    // disposed here.
                    if (this.Text != null && this.Text != string.Empty)
                    {
                        Font textFont = new Font(this.Font, FontStyle.Bold);
                        Brush myBrush = new SolidBrush(Color.FromArgb(100, 100, 100));
                        StringFormat stringFormat = new StringFormat(StringFormatFlags.NoWrap);
                        stringFormat.Alignment = StringAlignment.Near;
                        stringFormat.LineAlignment = StringAlignment.Center;
                        e.Graphics.DrawString(this.Text, textFont, myBrush, this.captionRect, stringFormat);
                        myBrush.Dispose();
                        textFont.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Builds one closed path around rect, with radiusTopLeft at the top-left corner and radius
        /// at the other three, and fills it with b. For a width below innerBorderWidth a second
        /// contour, width pixels further in and running the same direction, is added; under the
        /// path's default alternate fill mode only the band between the contours is filled, giving
        /// a ring. The smoothing mode is set for the fill and then restored, leaving the caller's
        /// Graphics unchanged.
        /// </summary>
        private static void DrawBorderRect(Graphics g, Rectangle rect, int width, int radiusTopLeft, int radius, Brush b, SmoothingMode smoothingMode)
        {
            GraphicsPath gp = new GraphicsPath();

            // 1) Draw Outside Line;
            if (radiusTopLeft > 0)
            {
                // An arc from 180 to 270 degrees in a square of side 2 * radiusTopLeft: for 40
                // that is an 80 x 80 box, so the curve runs from (Left, Top+40) up to (Left+40,
                // Top).
                gp.AddArc(new Rectangle(rect.Left, rect.Top, radiusTopLeft * 2, radiusTopLeft * 2), 180.0F, 90);
            }

            gp.AddLine(rect.Left + radiusTopLeft, rect.Top,
                rect.Right - radius, rect.Top);

            if (radius > 0)
            {
                gp.AddArc(new Rectangle(rect.Right - radius * 2, rect.Top, radius * 2, radius * 2), 270.0F, 90);
            }

            gp.AddLine(rect.Right, rect.Top + radius,
                rect.Right, rect.Bottom - radius);
            if (radius > 0)
            {
                gp.AddArc(new Rectangle(rect.Right - radius * 2, rect.Bottom - radius * 2, radius * 2, radius * 2), 0.0F, 90);
            }
            gp.AddLine(rect.Right - radius, rect.Bottom, rect.Left + radius, rect.Bottom);
            if (radius > 0)
            {
                gp.AddArc(new Rectangle(rect.Left, rect.Bottom - radius * 2, radius * 2, radius * 2), 90.0F, 90);
            }
            gp.AddLine(rect.Left, rect.Bottom - radius, rect.Left, rect.Top + radiusTopLeft);
            // 1) End

            if (width < PMStyleForm.innerBorderWidth) 
            {
                // 2) Draw Inside Line
                gp.AddLine(rect.Left, rect.Top + radiusTopLeft, rect.Left + width, rect.Top + width / 2 + radiusTopLeft);
                // The inner arc's box starts width pixels further in and is width pixels smaller
                // than the outer one, keeping the ring's curve inside the outer curve.
                if (radiusTopLeft > 0)
                {
                    gp.AddArc(new Rectangle(rect.Left + width, rect.Top + width, radiusTopLeft * 2 - width, radiusTopLeft * 2 - width), 180.0F, 90);
                }
                gp.AddLine(rect.Left + width / 2 + radiusTopLeft, rect.Top + width, rect.Right - width / 2 - radius, rect.Top + width);
                if (radius > 0)
                {
                    gp.AddArc(new Rectangle(rect.Right - radius * 2, rect.Top + width, radius * 2 - width, radius * 2 - width), 270.0F, 90);
                }
                gp.AddLine(rect.Right - width, rect.Top + width / 2 + radius, rect.Right - width, rect.Bottom - width / 2 - radius);
                if (radius > 0)
                {
                    gp.AddArc(new Rectangle(rect.Right - radius * 2, rect.Bottom - radius * 2, radius * 2 - width, radius * 2 - width), 0.0F, 90);
                }
                gp.AddLine(rect.Right - width / 2 - radius, rect.Bottom - width, rect.Top + width / 2 + radius, rect.Bottom - width);
                if (radius > 0)
                {
                    gp.AddArc(new Rectangle(rect.Left + width, rect.Bottom - radius * 2, radius * 2 - width, radius * 2 - width), 90.0F, 90);
                }
                gp.AddLine(rect.Left + width, rect.Bottom - width / 2 - radius, rect.Left + width, rect.Top + width / 2 + radiusTopLeft);
                // 2) End
            }
            // 3) // Manipulate Region for Smooth look

            SmoothingMode oldSmoothingMode = g.SmoothingMode;
            g.SmoothingMode = smoothingMode;

            g.FillPath(b, gp);

            g.SmoothingMode = oldSmoothingMode;
        }

        /// <summary>
        /// Take care of Resizing, overiding Resize event
        /// </summary>
        private void PMStyleForm_Resize(object sender, System.EventArgs e)
        {
            // Every size change, including the one MouseUp makes through Bounds, rebuilds the
            // border geometry and repositions the close button.
            this.ResizeBorders();
        }

        private void PMStyleForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Only the left button resizes or moves; with no button down the cursor previews the
            // edge under the mouse, and any other button resets it.
            if (e.Button == MouseButtons.Left)
            {
                if (this.resizeType != ResizeType.None)
                {
                    // Calculate movement & new size
                    Point resizeLocationDelta = Cursor.Position;
                    // The offset is measured from the press point, not from the last move, and the
                    // base rectangle is re-read from the form, which keeps its size until MouseUp;
                    // so each move builds the frame afresh from the starting state.
                    Size movementSize = new Size(resizeLocationDelta.X - resizeLocation.X, Cursor.Position.Y - resizeLocation.Y);

                    // Erase old rect
                    DrawReversibleFrame();

                    // Resize new rect
                    this.resizeRectangle = this.RectangleToScreen(outerBorderRect);

                    // Corner types match one horizontal and one vertical branch below, so both
                    // dimensions change.
                    if (this.resizeType == ResizeType.Left || this.resizeType == ResizeType.LeftTop || this.resizeType == ResizeType.LeftBottom)
                    {
                        // A left edge moves X and shrinks Width by the same amount, keeping the
                        // right edge fixed, with the offset clamped so Width stays at least
                        // MinimumSize. Example: width 300, minimum 50 and a drag of +280 would
                        // leave 20, so the offset becomes 250, giving X + 250 and width 50.
                        if (this.resizeRectangle.Width - movementSize.Width < this.MinimumSize.Width) movementSize.Width = this.resizeRectangle.Width - this.MinimumSize.Width;
                        this.resizeRectangle.X += movementSize.Width;
                        this.resizeRectangle.Width -= movementSize.Width;
                    }
                    if (this.resizeType == ResizeType.Right || this.resizeType == ResizeType.RightTop || this.resizeType == ResizeType.RightBottom)
                    {
                        // A right edge only changes Width; a negative offset is limited to -(width
                        // - minimum), so Width stops at the minimum.
                        if (this.resizeRectangle.Width + movementSize.Width < this.MinimumSize.Width) movementSize.Width = -(this.resizeRectangle.Width - this.MinimumSize.Width);
                        this.resizeRectangle.Width += movementSize.Width;
                    }
                    
                    // Top and bottom edges clamp Y and Height against MinimumSize.Height in the
                    // same way as left and right do with X and Width.
                    if (this.resizeType == ResizeType.Top || this.resizeType == ResizeType.LeftTop || this.resizeType == ResizeType.RightTop)
                    {
                        if (this.resizeRectangle.Height - movementSize.Height < this.MinimumSize.Height) movementSize.Height = this.resizeRectangle.Height - this.MinimumSize.Height;
                        this.resizeRectangle.Y += movementSize.Height;
                        this.resizeRectangle.Height -= movementSize.Height;
                    }
                    if (this.resizeType == ResizeType.Bottom || this.resizeType == ResizeType.LeftBottom || this.resizeType == ResizeType.RightBottom)
                    {
                        if (this.resizeRectangle.Height + movementSize.Height < this.MinimumSize.Height) movementSize.Height = -(this.resizeRectangle.Height - this.MinimumSize.Height);
                        this.resizeRectangle.Height += movementSize.Height;
                    }

                    // Draw new rect
                    DrawReversibleFrame();
                }
                else if(this.canMove)
                {
                    // move the form
                    this.isMoving = true;
                    this.Cursor = Cursors.Arrow;
                    // The press's mouse capture is released and the press is passed to WndProc as
                    // a caption hit, so Windows runs its own move loop; the call returns when that
                    // loop ends, which is why isMoving is cleared right after it.
                    this.Capture = false;
                    Message msg = Message.Create(Handle, WM_NCLBUTTONDOWN,
                        new IntPtr(HT_CAPTION), (IntPtr)0);
                    WndProc(ref msg);
                    this.isMoving = false;
                }
            }
            else if (e.Button == 0) // No Mousebutton
            {
                // No button down: the cursor shows which edge a press would grab, or the default
                // cursor away from the edges.
                Cursor = PMStyleForm.ResizeTypeToCursor(this.GetResizeType());
            }
            else
            {
                Cursor = PMStyleForm.ResizeTypeToCursor(ResizeType.None);
            }
        }

        private void ClientControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Here we set a default cursor. Note that the form's MouseMove event isn't called if the mouse is above the client control.
            // When we don't do this, the control can decide the cursor if it wants to. 
            
            Cursor = PMStyleForm.ResizeTypeToCursor(ResizeType.None);
        }

        private void PMStyleForm_MouseUp(object sender, MouseEventArgs e)
        {
            // A press away from the edges leaves resizeType None, so only a resize is finished
            // here; a move has already ended inside the move loop.
            if (this.resizeType != ResizeType.None)
            {
                // Setting Bounds raises Resize, which rebuilds the border geometry for the new
                // size; drawing the same frame a second time erases it, and SetResizeType restores
                // transparency.
                Bounds = this.resizeRectangle;
                DrawReversibleFrame();
                Invalidate();
                SetResizeType(ResizeType.None);
            }
        }

        private void PMStyleForm_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // The edge is chosen once at the press; moving the mouse during the drag does not
                // change which edge is being dragged.
                ResizeType resizeType = this.GetResizeType();
                this.SetResizeType(resizeType);

                if (resizeType != ResizeType.None)
                {
                    this.resizeLocation = Cursor.Position;

                    // The frame starts at the form's current screen bounds and is drawn once here
                    // so that the first MouseMove can erase it.
                    this.resizeRectangle = Bounds;
                    DrawReversibleFrame();
                }
            }
        }

        /// <summary>
        /// While a resize runs, the key is cleared and the background is white, so the whole window
        /// shows as opaque and not only the painted shapes.
        /// </summary>
        private void SetResizeType(ResizeType resizeType)
        {
            this.resizeType = resizeType;
            this.Cursor = PMStyleForm.ResizeTypeToCursor(this.resizeType);

            // Only make it visible, for the drag symbol to be visible.
            if (this.resizeType == ResizeType.None)
            {
                TransparencyKey = PMStyleForm.transparencyColor;
                BackColor = PMStyleForm.transparencyColor;
            }
            else
            {
                TransparencyKey = Color.Empty;
                BackColor = Color.White;
            }
        }

        /// <summary>
        /// Opposite corners share a cursor: left-top and right-bottom give the NW-SE arrow,
        /// right-top and left-bottom the NE-SW one.
        /// </summary>
        private static Cursor ResizeTypeToCursor(ResizeType resizeType)
        {
            switch (resizeType)
            {
                case ResizeType.None:
                    return Cursors.Default;
                case ResizeType.LeftTop:
                case ResizeType.RightBottom:
                    return Cursors.SizeNWSE;
                case ResizeType.RightTop:
                    case ResizeType.LeftBottom:
                    return Cursors.SizeNESW;
                case ResizeType.Top:
                case ResizeType.Bottom:
                    return Cursors.SizeNS;
                case ResizeType.Right:
                case ResizeType.Left:
                    return Cursors.SizeWE;
                default:
                    return Cursors.Default;
            }
        }

        /// <summary>
        /// Hit-tests the current screen cursor against the form's screen rectangle, testing corners
        /// before edges so that a point near a corner counts as that corner. All comparisons are
        /// strict, so the outermost left column and top row never match. Returns None when resizing
        /// is off.
        /// </summary>
        private ResizeType GetResizeType()
        {
            if (this.canResize)
            {
                Rectangle bounds = this.RectangleToScreen(this.outerBorderRect);

                // Rounded corner left top
                #region Corners/left/right
                if (Control.MousePosition.X > bounds.Left && Control.MousePosition.X < bounds.Left + PMStyleForm.outerBorderTopLeftRadius
                    && Control.MousePosition.Y > bounds.Top && Control.MousePosition.Y < bounds.Top + PMStyleForm.outerBorderTopLeftRadius)
                {
                    // Inside the 40 x 40 top-left square only a band up to 4 pixels inside the arc
                    // counts, and everything else there returns None. Example: 10 right and 20
                    // down from the corner gives a distance of sqrt(30² + 20²) ≈ 36.1, between 36
                    // and 40, so LeftTop; 2 right and 20 down gives about 42.9, so None.
                    double distance = Math.Sqrt(Math.Pow(bounds.Left + PMStyleForm.outerBorderTopLeftRadius - Control.MousePosition.X, 2) + Math.Pow(bounds.Top + PMStyleForm.outerBorderTopLeftRadius - Control.MousePosition.Y, 2));
                    if(distance < PMStyleForm.outerBorderTopLeftRadius && distance > PMStyleForm.outerBorderTopLeftRadius - 4) return ResizeType.LeftTop;
                    return ResizeType.None;
                }
                
                // Rounded corner right top
                if (Control.MousePosition.X < bounds.Right && Control.MousePosition.X > bounds.Right - PMStyleForm.outerBorderRadius
                    && Control.MousePosition.Y > bounds.Top && Control.MousePosition.Y < bounds.Top + PMStyleForm.outerBorderRadius)
                {
                    // The other three corners are plain 7 x 7 squares with no arc test.
                    return ResizeType.RightTop;
                }

                // Rounded corner left bottom
                if (Control.MousePosition.X > bounds.Left && Control.MousePosition.X < bounds.Left + PMStyleForm.outerBorderRadius
                    && Control.MousePosition.Y < bounds.Bottom && Control.MousePosition.Y > bounds.Bottom - PMStyleForm.outerBorderRadius)
                {
                    return ResizeType.LeftBottom;
                }

                // Rounded corner right bottom
                if (Control.MousePosition.X < bounds.Right && Control.MousePosition.X > bounds.Right - PMStyleForm.outerBorderRadius
                    && Control.MousePosition.Y < bounds.Bottom && Control.MousePosition.Y > bounds.Bottom - PMStyleForm.outerBorderRadius)
                {
                    return ResizeType.RightBottom;
                }

                // Left
                if (Control.MousePosition.X > bounds.Left && Control.MousePosition.X < bounds.Left + 4)
                {
                    // Each edge band covers the 3 pixels just inside that side, since both
                    // comparisons are strict: for the left edge, X from Left+1 to Left+3.
                    return ResizeType.Left;
                }

                // Right
                if (Control.MousePosition.X < bounds.Right && Control.MousePosition.X > bounds.Right - 4)
                {
                    return ResizeType.Right;
                }

                // Bottom
                if (Control.MousePosition.Y < bounds.Bottom && Control.MousePosition.Y > bounds.Bottom - 4)
                {
                    return ResizeType.Bottom;
                }

                // Top
                if (Control.MousePosition.Y > bounds.Top && Control.MousePosition.Y < bounds.Top + 4)
                {
                    return ResizeType.Top;
                }
                #endregion
            }

            return ResizeType.None;
        }

        private void DrawReversibleFrame()
        {
            // The frame reaches one pixel beyond resizeRectangle on the left and top and two on
            // the right and bottom. ControlPaint.DrawReversibleFrame inverts screen pixels, so
            // drawing the same rectangle twice removes it, and each draw must be paired with a
            // second one of the same rectangle.
            Rectangle rect = new Rectangle(this.resizeRectangle.X - 1, this.resizeRectangle.Y - 1, this.resizeRectangle.Width + 3, this.resizeRectangle.Height + 3);
            ControlPaint.DrawReversibleFrame(rect, Color.Empty, FrameStyle.Thick);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Method is called by designer
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.closeButton = new CloseButton( this.components );
            this.SuspendLayout();
            // 
            // closeButton
            // 
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.closeButton.Location = new System.Drawing.Point( 272, 8 );
            this.closeButton.MaximumSize = new System.Drawing.Size( 15, 15 );
            this.closeButton.MinimumSize = new System.Drawing.Size( 15, 15 );
            this.closeButton.Name = "closeButton";
            this.closeButton.Size = new System.Drawing.Size( 15, 15 );
            this.closeButton.TabIndex = 1;
            this.closeButton.UseVisualStyleBackColor = true;
            this.closeButton.Click += new System.EventHandler( this.closeButton_Click );
            // 
            // PMStyleForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF( 6F, 13F );
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.closeButton;
            this.ClientSize = new System.Drawing.Size( 292, 262 );
            this.Controls.Add( this.closeButton );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MinimumSize = new System.Drawing.Size( 50, 50 );
            this.Name = "PMStyleForm";
            this.ShowInTaskbar = false;
            this.Resize += new System.EventHandler( this.PMStyleForm_Resize );
            this.MouseUp += new System.Windows.Forms.MouseEventHandler( this.PMStyleForm_MouseUp );
            this.MouseMove += new System.Windows.Forms.MouseEventHandler( this.PMStyleForm_MouseMove );
            this.MouseDown += new System.Windows.Forms.MouseEventHandler( this.PMStyleForm_MouseDown );
            this.ResumeLayout( false );
        }
    }
}
