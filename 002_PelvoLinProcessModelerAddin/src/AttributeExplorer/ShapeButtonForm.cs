/*
 * Shows a borderless, semi-transparent strip of painted buttons beside the BPMN shape under the
 * mouse in a Visio drawing window, and opens a modal attribute grid or violation list dialog for
 * that shape when a button is clicked. Show(x, y) is the entry point: it picks the shape at the
 * point and either moves the buttons to it at once or defers the switch through timerCloseDelay.
 * activePmShape is the shape the visible buttons belong to, and currentPmShape holds the pending
 * candidate while the timer runs. Hiding the form clears both fields and stops the timer. The
 * attribute grid state is kept between dialogs for the same BPMN object and reset when a different
 * object is opened.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    public partial class ShapeButtonForm : Form
    {
        #region constants

        /// <summary>
        /// Opacity set whenever the buttons are placed or the mouse leaves the form; MouseEnter
        /// raises it to fully opaque.
        /// </summary>
        private const double DefaultOpacity = 0.5;
        /// <summary>
        /// Buttons are stacked vertically, so the form is 16 px high per visible button: 16 with
        /// only the attribute button, 32 with the violation button as well.
        /// </summary>
        private const int ButtonHeight = 16;
        private const int ButtonWidth = 20;
        /// <summary>
        /// Pixels added on every side of the form bounds in CursorCloseToButton, so Show keeps the
        /// form where it is while the cursor stays within this margin.
        /// </summary>
        private const int CursorCloseToButtonTolerance = 8;
        /// <summary>
        /// The tick handler counts from 0 while the counter is at most 6 (seven ticks) and applies
        /// the deferred shape on the eighth tick; with the 50 ms interval that is about 400 ms
        /// after the timer starts.
        /// </summary>
        private const int DelayTimeCounterMax = 6;
        /// <summary>
        /// Gap in pixels kept between a dialog and the right and bottom edges of the working area
        /// in ShowShapeForm.
        /// </summary>
        private const int BottomRightMargin = 10;

        #endregion

        #region ShapeButtonForm

        /// <summary>
        /// The document supplies the page model, coordinate conversion, view and window rectangles,
        /// and the Visio window used as owner for this form and its dialogs.
        /// </summary>
        public ShapeButtonForm(VisibleVisioDocument visibleVisioDocument)
        {
            this.visibleVisioDocument = visibleVisioDocument;

            InitializeComponent();
        }

        #endregion

        #region fields

        private VisibleVisioDocument visibleVisioDocument;
        /// <summary>
        /// Null means no shape owns the buttons; OnVisibleChanged sets it to null whenever the form
        /// is hidden.
        /// </summary>
        private PMShape activePmShape;
        /// <summary>
        /// Latest shape seen while the close delay runs; the timer copies it into activePmShape
        /// when it expires, and it may be null, which hides the form.
        /// </summary>
        private PMShape currentPmShape;
        private ShapeButton buttonAttributeGrid = new ShapeButton();
        private ShapeButton buttonToDoList = new ShapeButton();
        /// <summary>
        /// Remembers which object the last attribute dialog showed and that dialog's grid state, so
        /// reopening it for the same object restores the earlier state.
        /// </summary>
        private ElementAttributeGridState elementAttributeGridState = new ElementAttributeGridState();
        private int delayTimeCounter;

        #endregion

        #region Show

        /// <summary>
        /// x and y are drawing coordinates in the units that Visio's Shape.HitTest uses; the call
        /// does nothing unless the AttributeExplorer feature is licensed.
        /// </summary>
        public void Show(double x, double y)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.AttributeExplorer))
                return;

            PMShape pmShape = GetPMShapeByPosition(x, y);

            // While the form is visible and the cursor is on or near it, the buttons stay put,
            // even though the cursor is no longer over the shape.
            if (this.Visible && CursorCloseToButton())
                return;

            // True for a different shape and also for a null on both sides, so any call with no
            // shape under the cursor reaches the hide path below.
            if (ShapeChanged(pmShape))
            {
                //wenn der vorhergehende shape kein container ist und der neue schon,
                //kurz warten bis der container erkannt wird.
                bool setup = false;
                // Deferring on these two transitions keeps the current buttons reachable while the
                // cursor briefly crosses empty space or the larger container shape around the
                // current one.
                if (activePmShape != null && pmShape == null)
                {
                    setup = true;
                }
                else if (activePmShape != null && pmShape != null &&
                    !IsContainerElement(activePmShape.Element) && IsContainerElement(pmShape.Element))
                {
                    setup = true;
                }

                if (setup)
                {
                    // A running timer is not restarted, so repeated calls during the delay keep
                    // the original deadline; only the latest candidate is remembered.
                    if (!timerCloseDelay.Enabled)
                    {
                        delayTimeCounter = 0;
                        timerCloseDelay.Start();
                    }
                    currentPmShape = pmShape;
                }
                else
                {
                    // Any other change cancels a pending deferral and moves the buttons to the new
                    // shape at once.
                    timerCloseDelay.Stop();
                    activePmShape = pmShape;
                    ShowOnShape();
                }
            }

            if (activePmShape == null)
                this.Hide();
        }

        /// <summary>
        /// Expanded subprocesses, groups and swimlanes enclose other shapes, so the cursor can be
        /// over one of them while moving between the shapes inside it.
        /// </summary>
        private static bool IsContainerElement(BPMNElement bpmnElement)
        {
            return ((bpmnElement is BPMNSubProcess && ((BPMNSubProcess)bpmnElement).IsExpanded)
                || bpmnElement is BPMNGroup
                || bpmnElement is BPMNSwimlane);
        }

        /// <summary>
        /// Returns the smallest-area 2D shape hit at the point if it is an event or gateway;
        /// otherwise the first connector within 5 pixels in page order wins, and failing that the
        /// smallest 2D shape, or null. For example, a 30x20 task inside a 200x50 lane has area 600
        /// against 10000, so the task is chosen.
        /// </summary>
        private PMShape GetPMShapeByPosition(double x, double y)
        {
            PMPage pmPage = visibleVisioDocument.PMDrawing.GetPageByVisioPage(visibleVisioDocument.Application.ActivePage);
            PMShape2D pmShape2DResult = null;
            foreach (PMShape pmShape in pmPage.PMShapes)
            {
                if (pmShape is PMShape2D && HitTest((PMShape2D)pmShape, x, y))
                {
                    PMShape2D pmShape2D = (PMShape2D)pmShape;
                    if (pmShape2DResult != null)
                    {
                        // On equal area the shape found first is kept.
                        if (pmShape2D.Size.Height * pmShape2D.Size.Width >=
                            pmShape2DResult.Size.Height * pmShape2DResult.Size.Width)
                            continue;
                    }

                    pmShape2DResult = pmShape2D;
                }
            }

            if (pmShape2DResult != null && (pmShape2DResult.Element is BPMNEvent || pmShape2DResult.Element is BPMNGateway))
            {
                return pmShape2DResult;
            }
            else
            {
                //resultat wenn keine 2dshapes gefunden
                //resultat wenn keine 2dshape event oder gateway
                double xTolerance = (visibleVisioDocument.PixelToVisioNumber(5));
                // Connectors are tested with a tolerance so that thin lines can be hit; the first
                // match is returned, whatever its size.
                foreach (PMShape pmShape in pmPage.PMShapes)
                {
                    if (pmShape is PMShape1D && (((Shape)pmShape.Shape).HitTest(x, y, xTolerance) != 0))
                    {
                        return pmShape;
                    }
                }
 
                return pmShape2DResult;
            }
       }

        /// <summary>
        /// Text annotations are tested against their bounding box after converting millimetres to
        /// drawing units; y grows upward, so the box runs from Top minus height up to Top, edges
        /// excluded. For Left 10, Top 50 and size 20x10 that is x in (10, 30) and y in (40, 50).
        /// Other shapes use Visio's HitTest with zero tolerance, whose result is non-zero for
        /// inside or on the boundary.
        /// </summary>
        private bool HitTest(PMShape2D pmShape2D, double x, double y)
        {
            if (pmShape2D.Element is BPMNTextAnnotation)
            {
                //eigener hittest, da textannotaton im visio nur eine linie ist.

                double sx = visibleVisioDocument.Application.ConvertResult(pmShape2D.Left, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sy = visibleVisioDocument.Application.ConvertResult(pmShape2D.Top, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sWidth = visibleVisioDocument.Application.ConvertResult(pmShape2D.Size.Width, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sHeight = visibleVisioDocument.Application.ConvertResult(pmShape2D.Size.Height, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);

                return (x > sx && x < sx + sWidth && y < sy && y > sy - sHeight);
            }
            else
            {
                return (0 != ((Shape)pmShape2D.Shape).HitTest(x, y, 0));
            }
        }

        /// <summary>
        /// Buttons are only placed for shapes that are backed by a Visio Shape; anything else hides
        /// the form.
        /// </summary>
        private void ShowOnShape()
        {
            if (activePmShape != null && activePmShape.Shape is Shape)
                ShowButtons();
            else
                Hide();
        }

        #endregion

        #region Paint, Buttons, VisibleChanged

        /// <summary>
        /// Lays the buttons out from the top: the attribute button always sits at y 0, and the
        /// violation button at y 16 only when the Validator feature is licensed and the element's
        /// level is Warning or Error. The form is sized to the stack, then placed next to the
        /// shape's anchor point converted to screen pixels, and shown only if it fits fully inside
        /// the Visio window.
        /// </summary>
        private void ShowButtons()
        {
            RectangleF viewRect = visibleVisioDocument.GetViewRect();
            Rectangle windowRect = visibleVisioDocument.GetWindowRect();

            int itemCount = 0;

            buttonAttributeGrid.Visible = true;
            buttonAttributeGrid.Bounds = new Rectangle(0, itemCount, ButtonWidth, ButtonHeight);
            buttonAttributeGrid.Image = SourceGridExt.VisualElements.Icons.OpenAttributeExplorer;
            itemCount += ButtonHeight;

            buttonToDoList.Visible = false;

            if (LicenseManager.GetInstance().IsExecutable(Feature.Validator))
            {
                // The three ShowErrors, ShowWarnings and ShowInfos preferences are passed negated.
                BPMNObject.ViolationLevel violationLevel = ((BPMNObject)activePmShape.Element).GetViolationLevel(
                    !Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors),
                    !Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings),
                    !Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos));

                if (violationLevel == BPMNObject.ViolationLevel.Warning ||
                    violationLevel == BPMNObject.ViolationLevel.Error)
                {
                    buttonToDoList.Visible = true;
                    buttonToDoList.Bounds = new Rectangle(0, itemCount, ButtonWidth, ButtonHeight);
                    buttonToDoList.Image = (violationLevel == BPMNObject.ViolationLevel.Warning) ?
                        SourceGridExt.VisualElements.Icons.OpenToDoListWarning :
                        SourceGridExt.VisualElements.Icons.OpenToDoListError;
                    itemCount += ButtonHeight;
                }
            }

            Size = new Size(ButtonWidth, itemCount);

            Point buttonPosition;

            // 2D anchors are computed in drawing units from Left and Top, with y measured downward
            // from Top.
            if (activePmShape is PMShape2D)
            {
                double sx = visibleVisioDocument.Application.ConvertResult(
                    ((PMShape2D)activePmShape).Left, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sy = visibleVisioDocument.Application.ConvertResult(
                    ((PMShape2D)activePmShape).Top, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sWidth = visibleVisioDocument.Application.ConvertResult(
                    ((PMShape2D)activePmShape).Size.Width, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);
                double sHeight = visibleVisioDocument.Application.ConvertResult(
                    ((PMShape2D)activePmShape).Size.Height, VisUnitCodes.visMillimeters, VisUnitCodes.visNumber);

                double buttonX;
                double buttonY;
                // < für feinjustieren um 1px
                Point buttonOffset;
                if (activePmShape.Element is BPMNEvent)
                {
                    // Point on an ellipse at 45 degrees toward the lower right: centre plus
                    // half-size divided by the square root of two. For a 10x10 event at Left 0,
                    // Top 10, this gives buttonX about 8.54 and buttonY about 1.46.
                    buttonX = sx + sWidth / 2 + ((sWidth / 2) / Math.Sqrt(2));
                    buttonY = sy - ((sHeight / 2) + ((sHeight / 2) / Math.Sqrt(2)));
                    buttonOffset = new Point(1, 1);
                }
                else if (activePmShape.Element is BPMNGateway)
                {
                    // Three quarters across and down is the midpoint of a diamond's lower-right
                    // edge.
                    buttonX = sx + sWidth * 3 / 4;
                    buttonY = sy - sHeight * 3 / 4;
                    buttonOffset = new Point(1, 1);
                }
                else
                {
                    // The line rounding radius of the Visio shape decides whether the anchor is on
                    // the rounded corner or on the exact bottom-right corner.
                    double cornerRound = ((Cell)((Shape)activePmShape.Shape).get_CellsSRC((short)VisSectionIndices.visSectionObject, (short)VisRowIndices.visRowLine, (short)VisCellIndices.visLineRounding)).get_Result(VisUnitCodes.visNumber);
                    if (cornerRound > 0)
                    {
                        // 45-degree point on the corner arc of radius cornerRound; the negative
                        // form-size offset puts the form's bottom-right corner on that point,
                        // inside the shape.
                        buttonX = sx + sWidth - cornerRound + (cornerRound / Math.Sqrt(2));
                        buttonY = sy - (sHeight - cornerRound + (cornerRound / Math.Sqrt(2)));
                        buttonOffset = new Point(-this.Width, -this.Height);
                    }
                    else
                    {
                        buttonX = sx + sWidth;
                        buttonY = sy - sHeight;
                        // The form ends one pixel inside the bottom-right corner.
                        buttonOffset = new Point(-this.Width - 1, -this.Height - 1);
                    }
                }

                // Linear map from the visible drawing area to window pixels, with y inverted
                // because drawing y grows upward. For example, viewRect X 0 and width 200 with
                // windowRect X 100 and width 800 maps buttonX 50 to 100 + 800 * 0.25 = 300.
                buttonPosition = new Point(
                    (int)Math.Round(windowRect.X + windowRect.Width * ((buttonX - viewRect.X) / viewRect.Width)) + buttonOffset.X,
                    (int)Math.Round(windowRect.Y + windowRect.Height * ((viewRect.Y - buttonY) / viewRect.Height)) + buttonOffset.Y);
            }
            else
            {
                // Connectors have no box to anchor to, so the form appears 4 px below and right of
                // the cursor.
                buttonPosition = Cursor.Position;
                buttonPosition.Offset(4, 4);
            }

            Rectangle bounds = new Rectangle(buttonPosition, this.Size);

            // itemCount is at least 16 at this point, so the window-containment check decides
            // whether the form is shown.
            if (itemCount > 0 && windowRect.Contains(bounds))
            {
                this.Opacity = DefaultOpacity;
                this.Bounds = bounds;
                // Setting Visible to false runs OnVisibleChanged, which clears activePmShape, so
                // the shape is saved and put back before showing again with the Visio window as
                // owner.
                PMShape shownPmShape = activePmShape;
                this.Visible = false;
                activePmShape = shownPmShape;
                Show(new VisioWindowHandle(visibleVisioDocument.Application.Window));
            }
            else
            {
                Hide();
            }
        }
		
        /// <summary>
        /// Hiding through any path resets the shape fields and any pending delay, so the next Show
        /// starts fresh.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
            {
                activePmShape = null;
                currentPmShape = null;
                timerCloseDelay.Stop();
            }
        }

        /// <summary>
        /// Different references count as a change. For the same 1D or 2D reference the ShapeMoved
        /// result is returned, and anything else, including null on both sides, counts as a change.
        /// </summary>
        private bool ShapeChanged(PMShape newPmShape)
        {
            if (newPmShape != activePmShape)
            {
                return true;
            }
            if (activePmShape is PMShape1D)
            {
                return ShapeMoved((PMShape1D)activePmShape, (PMShape1D)newPmShape);
            }
            if (activePmShape is PMShape2D)
            {
                return ShapeMoved((PMShape2D)activePmShape, (PMShape2D)newPmShape);
            }
            return true;
        }

        private static bool ShapeMoved(PMShape1D shapeA, PMShape1D shapeB)
        {
            return shapeA.Start != shapeB.Start || shapeA.End != shapeB.End;
        }

        private static bool ShapeMoved(PMShape2D shapeA, PMShape2D shapeB)
        {
            return shapeA.Location != shapeB.Location || shapeA.Size != shapeB.Size;
        }

        /// <summary>
        /// For bounds of 20x32 at (300, 200) the tested area becomes 36x48 at (292, 192).
        /// </summary>
        private bool CursorCloseToButton()
        {
            Rectangle buttonArea = this.Bounds;
            //Vergrössere um x Punkt, damit leichtes überlappen des alten Fensters mit den Button auch funktioniert
            buttonArea.Inflate(CursorCloseToButtonTolerance, CursorCloseToButtonTolerance);
            return buttonArea.Contains(Cursor.Position);
        }

        /// <summary>
        /// Hides the buttons, opens the dialog 30 px up and left of the cursor, and pulls it left
        /// or up so it stays 10 px inside the working area of this form's screen when there are
        /// several monitors, or inside the primary working area otherwise. Example: right edge
        /// 1920, width 400, cursor x 1800 gives x 1770 and right 2170, so x becomes 1510.
        /// ShowDialog blocks until the dialog closes.
        /// </summary>
        private void ShowShapeForm(ShapeForm form)
        {
            this.Hide();
            Point location = Cursor.Position;
            location.Offset(-30, -30);
            form.Location = location;

            //wenn mehr als ein bildschirm, multimonitor support wird angeschaut
            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                Screen screen = Screen.FromControl(this);
                Rectangle workingArea = screen.WorkingArea;
                if (form.Right > workingArea.Right - BottomRightMargin)
                {
                    form.Location = new Point(workingArea.Right - BottomRightMargin - form.Width, form.Location.Y);
                }
                if (form.Bottom > workingArea.Bottom - BottomRightMargin)
                {
                    form.Location = new Point(form.Location.X, workingArea.Bottom - BottomRightMargin - form.Height);
                }
            }
            else
            {
                if (form.Right > SystemInformation.WorkingArea.Right - BottomRightMargin)
                {
                    form.Location = new Point(SystemInformation.WorkingArea.Right - BottomRightMargin - form.Width, form.Location.Y);
                }
                if (form.Bottom > SystemInformation.WorkingArea.Bottom - BottomRightMargin)
                {
                    form.Location = new Point(form.Location.X, SystemInformation.WorkingArea.Bottom - BottomRightMargin - form.Height);
                }
            }
            
            form.ShowDialog(new VisioWindowHandle(visibleVisioDocument.Application.Window));
        }

        /// <summary>
        /// Painted button, not a control: bounds are in form client coordinates, OnPaint draws it,
        /// and the Click handler hit-tests it against the cursor.
        /// </summary>
        private class ShapeButton
        {
            private Rectangle bounds;
            private Image image;
            private bool visible = true;

            public Rectangle Bounds
            {
                get { return bounds; }
                set { bounds = value; }
            }

            public Image Image
            {
                set { image = value; }
            }

            public bool Visible
            {
                get { return visible; }
                set { visible = value; }
            }

            /// <summary>
            /// Builds a new ButtonElement for each draw, with fixed border and background colours,
            /// and paints it into bounds.
            /// </summary>
            public void Draw(Graphics graphics, DevAge.Drawing.ButtonStyle buttonStyle)
            {
                ButtonElement button = new ButtonElement();
                button.Border = Constants.ItpColor;
                button.Background = GridViewModel.CaptionColor;
                button.Style = buttonStyle;
                button.Image = image;
                button.Draw(new DevAge.Drawing.GraphicsCache(graphics, bounds), bounds);
            }
        }

        /// <summary>
        /// The button under the cursor is drawn in the Pressed style as a hover highlight;
        /// MouseMove repaints to keep it current.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Point pointClient = this.PointToClient(Cursor.Position);

            if (buttonAttributeGrid.Visible)
            {
                buttonAttributeGrid.Draw(e.Graphics,
                    (buttonAttributeGrid.Bounds.Contains(pointClient) ?
                    DevAge.Drawing.ButtonStyle.Pressed : DevAge.Drawing.ButtonStyle.Normal));
            }
            if (buttonToDoList.Visible)
            {
                buttonToDoList.Draw(e.Graphics,
                    (buttonToDoList.Bounds.Contains(pointClient) ?
                    DevAge.Drawing.ButtonStyle.Pressed : DevAge.Drawing.ButtonStyle.Normal));
            }
        }

        #endregion

        #region Show BPMN Attributes (Buttons Click Events)

        /// <summary>
        /// Because the buttons are painted, the cursor position decides which one was clicked; the
        /// attribute button is checked first, and a click beside both does nothing.
        /// </summary>
        private void ShapeButtonForm_Click(object sender, EventArgs e)
        {
            if (buttonAttributeGrid.Visible)
            {
                Rectangle buttonRectangle = buttonAttributeGrid.Bounds;
                if (buttonRectangle.Contains(this.PointToClient(Cursor.Position)))
                {
                    ButtonAttributeGridClick();
                    return;
                }
            }
            if (buttonToDoList.Visible)
            {
                if (buttonToDoList.Bounds.Contains(this.PointToClient(Cursor.Position)))
                {
                    ButtonToDoListClick();
                    return;
                }
            }
       }

        /// <summary>
        /// Sets the active shape without showing the button form, then follows the same path as a
        /// click on the attribute button.
        /// </summary>
        public void ShowAttributeGridForShape(PMShape pmShape)
        {
            activePmShape = pmShape;
            ButtonAttributeGridClick();
        }

        /// <summary>
        /// Used for objects without a shape; the grid state is reset only when the object differs
        /// from the last one shown.
        /// </summary>
        public void ShowAttributeGridForObject(BPMNObject bpmnObject)
        {
            activePmShape = null;
            if (elementAttributeGridState.BpmnObject != bpmnObject)
            {
                elementAttributeGridState.AttributegridState.Reset();
                elementAttributeGridState.BpmnObject = bpmnObject;
            }
            CreateAndShowForm();
        }

        private void ButtonAttributeGridClick()
        {
            if (activePmShape != null && activePmShape.Element != null)
            {
                if (activePmShape.Element != elementAttributeGridState.BpmnObject)
                {
                    elementAttributeGridState.AttributegridState.Reset();
                    elementAttributeGridState.BpmnObject = activePmShape.Element;
                }
                CreateAndShowForm();
            }
        }

        /// <summary>
        /// ShowShapeForm returns only after the modal dialog closes, so the following assignment
        /// stores the dialog's final grid state for the next opening.
        /// </summary>
        private void CreateAndShowForm()
        {
            ShapeAttributeGridForm form = new ShapeAttributeGridForm(
                elementAttributeGridState.BpmnObject, 
                elementAttributeGridState.AttributegridState, 
                visibleVisioDocument);
            ShowShapeForm(form);
            elementAttributeGridState.AttributegridState = form.AttributeGridState;
        }

        /// <summary>
        /// Opens the violation list only when the element has at least one violation, titled with
        /// the element's attribute grid text.
        /// </summary>
        private void ButtonToDoListClick()
        {
            if (activePmShape != null && activePmShape.Element != null &&
                ((BPMNObject)activePmShape.Element).GetViolationsCollection().Count > 0)
            {
                ViolationProvider violationProvider = new ViolationProvider(
                    ViolationProviderType.Shape,
                    VisioViolationList.GetViolations((BPMNObject)activePmShape.Element),
                    ShapeAttributeGridForm.GetAttributGridObjectText(activePmShape.Element),
                    null);

                    ShapeViolationListForm form = new ShapeViolationListForm(violationProvider);
                    ShowShapeForm(form);
            }
        }

        #endregion

        #region Opacity

        private void ShapeButtonForm_MouseEnter(object sender, EventArgs e)
        {
            this.Opacity = 1;
        }

        private void ShapeButtonForm_MouseLeave(object sender, EventArgs e)
        {
            this.Opacity = DefaultOpacity;
        }

        #endregion

        #region ShapeButtonForm_MouseMove

        //buttons show even if cursor only passes
        private void ShapeButtonForm_MouseMove(object sender, MouseEventArgs e)
        {
            // Repaints on every move so the hover highlight follows the cursor even when it only
            // passes over the buttons.
            this.Refresh();
        }

        #endregion

        #region Show without Activation

        /// <summary>
        /// The form appears without taking focus away from the Visio window.
        /// </summary>
        protected override bool ShowWithoutActivation
        {
            get
            {
                return true;
            }
        }

        #endregion

        #region Delay Closing of ShapeButtonForm

        /// <summary>
        /// Once the count passes DelayTimeCounterMax, the last candidate from Show becomes active,
        /// and ShowOnShape places the buttons on it or hides the form if it is null.
        /// </summary>
        private void timerCloseDelay_Tick(object sender, EventArgs e)
        {
            if (delayTimeCounter <= DelayTimeCounterMax)
            {
                delayTimeCounter++;
            }
            else
            {
                timerCloseDelay.Stop();
                activePmShape = currentPmShape;
                ShowOnShape();
            }
        }

        #endregion

        #region VisioWindowHandle

        /// <summary>
        /// Wraps the Visio window's 32-bit handle as IWin32Window so this form and its dialogs are
        /// owned by the Visio window.
        /// </summary>
        private class VisioWindowHandle : IWin32Window
        {
            private IntPtr handle;

            public VisioWindowHandle(Microsoft.Office.Interop.Visio.Window visioWindow)
            {
                handle = new IntPtr(visioWindow.WindowHandle32);
            }

            public IntPtr Handle
            {
                get {return handle;}
            }
        }

        #endregion

        #region GridState

        /// <summary>
        /// Pairs the object shown in the last attribute dialog with that dialog's grid state; the
        /// state starts empty and is replaced after each dialog closes.
        /// </summary>
        private class ElementAttributeGridState
        {
            #region fields

            private BPMNObject bpmnObject;
            private AttributeGridState attributeGridState = new AttributeGridState();

            #endregion

            #region attributegridstate

            public AttributeGridState AttributegridState
            {
                get { return attributeGridState; }
                set { attributeGridState = value; }
            }

            #endregion

            #region BPMNObject

            public BPMNObject BpmnObject
            {
                get { return bpmnObject; }
                set { bpmnObject = value; }
            }

            #endregion
        }

        #endregion
    }
}
