/*
 * Upgrades the shapes of an existing Visio diagram in place to the current shape layout.
 * MigrateShape reads a shape's type id and hands the shape to one per-type routine; it then turns
 * an old separate number shape into a subshape and, for some documents, updates the numbering
 * subshapes. Each per-type routine reads the shape's stored version once and runs guarded steps
 * (below 101, 102, 500 and 501) in ascending order. Each step edits connection points, geometry
 * sections, ShapeSheet formulas, subshapes or custom properties, then writes its version into
 * Prop.shapeVersion. Because the stored version is read only once per call, a shape that starts
 * low passes through every later step in the same call. The migrateThemeGuard flag, fixed in the
 * constructor, is the only state shared between calls; helpers on the VisioDocument remove
 * properties and rebuild markers.
 */
using System;
using System.Windows;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Addin.ElementNumbering;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Migration
{
    /// <summary>
    /// Shape migrator which adds new cells and rows to the old shape.
    /// </summary>
    public class PMShapeMigrator
    {
        #region private fields

        /// <summary>
        /// The document whose helpers (VisioDocumentHelper, ShapeUpdater, BPMNMarkerHelper) the
        /// routines use to look up versions, remove properties and rebuild markers. It is set once
        /// in the constructor.
        /// </summary>
        private readonly VisioDocument visioDocument;
        /// <summary>
        /// True only when the running Visio passes IsVisio2007OrHigher and the document's version
        /// reads 0 or 11. It gates the numbering-subshape loop in MigrateShape, the theme step in
        /// MigrateNumberShape and the first step of MigrateSimpleTitleBlock. Because it is
        /// readonly, every shape migrated by one instance sees the same value.
        /// </summary>
        private readonly bool migrateThemeGuard = false;

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="PMShapeMigrator"/> class.
        /// </summary>
        /// <param name="visioDocument">The visio document.</param>
        public PMShapeMigrator(VisioDocument visioDocument)
        {
            // Stored first so the per-type routines can reach the document's helpers. The theme
            // flag below is derived from this document, so shapes from any other document would be
            // migrated with this document's flag.
            this.visioDocument = visioDocument;

            // The helper returns the document's version as a double. The check below compares it
            // exactly with 0 and 11, so any other value, for example 12, leaves the flag false.
            double documentVersion = VisioDocumentHelper.GetVisioVersionOfDocument(visioDocument.Document);

            // Both conditions must hold. An older running Visio leaves the flag false whatever the
            // document version, and a newer one still needs the document version to be 0 or 11.
            if (VisioApplication.IsVisio2007OrHigher() && 
                (documentVersion == 0 || documentVersion == 11))
            {
                migrateThemeGuard = true;
            }
        }

        #region public methods

        /// <summary>
        /// Migrates Missing cells and rows of a certain shape type.
        /// </summary>
        /// <param name="shape">The Visio Shape.</param>
        public void MigrateShape(Shape shape)
        {
            // Starts at -1 so that the log entry in the catch block still shows a value if
            // GetShapeTypeId throws.
            int shapeTypeId = -1;

            // Everything that touches the shape runs inside this block. An exception from a helper
            // or a COM call ends the migration of this shape, is logged and is not rethrown, so
            // the caller can go on with the next shape. Changes already made to the shape before
            // the failure are not undone here.
            try
            {
                // A result of -1 means the shape is not handled here and is left untouched,
                // including the number-shape steps after the switch.
                shapeTypeId = VisioDocumentHelper.GetShapeTypeId(shape);

                if (shapeTypeId == -1) return;

                // Each supported type id goes to exactly one routine. Activity, Goal and Role
                // share the default branch: they get no type-specific changes but still pass
                // through the number-shape steps below. Risks inside tasks and controls inside
                // risks are also reached through their parents' routines.
                switch (shapeTypeId)
                {
                    case (int)ProcessModelerShapeId.StartEvent:
                        this.MigrateStart(shape);
                        break;
                    case (int)ProcessModelerShapeId.IntermediateEvent:
                        this.MigrateIntermediate(shape);
                        break;
                    case (int)ProcessModelerShapeId.EndEvent:
                        this.MigrateEnd(shape);
                        break;
                    case (int)ProcessModelerShapeId.Task:
                        this.MigrateTask(shape);
                        break;
                    case (int)ProcessModelerShapeId.CollapsedSubProcess:
                        this.MigrateCollSubProcess(shape);
                        break;
                    case (int)ProcessModelerShapeId.ExpandedSubProcess:
                        this.MigrateExpSubProcess(shape);
                        break;
                    case (int)ProcessModelerShapeId.Gateway:
                        this.MigrateGateway(shape);
                        break;
                    case (int)ProcessModelerShapeId.SequenceFlow:
                        this.MigrateSequenceFlow(shape);
                        break;
                    case (int)ProcessModelerShapeId.MessageFlow:
                        this.MigrateMessageFlow(shape);
                        break;
                    case (int)ProcessModelerShapeId.DataObject:
                        this.MigrateDataObject(shape);
                        break;
                    case (int)ProcessModelerShapeId.Association:
                        this.MigrateAssociation(shape);
                        break;
                    case (int)ProcessModelerShapeId.TextAnnotation:
                        this.MigrateTextAnnotation(shape);
                        break;
                    case (int)ProcessModelerShapeId.Group:
                        this.MigrateGroup(shape);
                        break;
                    case (int)ProcessModelerShapeId.Pool:
                        this.MigratePool(shape);
                        break;
                    case (int)ProcessModelerShapeId.Lane:
                        this.MigrateLane(shape);
                        break;
                    case (int)ProcessModelerShapeId.SimpleTitleBlock:
                        this.MigrateSimpleTitleBlock(shape);
                        break;
                    case (int)ProcessModelerShapeId.Risk:
                        this.MigrateRisk(shape);
                        break;
                    case (int)ProcessModelerShapeId.Control:
                        this.MigrateControl(shape);
                        break;
                    case (int)ProcessModelerShapeId.Activity:
                    case (int)ProcessModelerShapeId.Goal:
                    case (int)ProcessModelerShapeId.Role:
                    default:
                        break;
                }

                // Runs after the type-specific migration for every type id other than -1. If the
                // element still points to a separate number shape on the page through
                // Prop.numberShapeId, that shape is copied into the element as a subshape named
                // ElementNumber and the original is deleted.
                MigrateOldNumberShape(shape);

                // Migrate theme guard to numbering shapes within the element shapes to deal with theme switching
                if (migrateThemeGuard)
                {
                    // Only direct subshapes are inspected, and only those whose universal name is
                    // exactly ElementNumber are updated. This includes a copy just created by
                    // MigrateOldNumberShape, which gives its copy that name.
                    foreach (Shape subShape in shape.Shapes)
                    {
                        if (subShape.NameU == "ElementNumber")
                        {
                            MigrateNumberShape(subShape);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logs the shape text and the type id reached so far. If the failure happened
                // before the id was read, the message shows -1.
                PMLogger.Instance.ErrorLog("[Migration] There was an error migrating the shape '" + shape.Text + "' (shapeTypeId: " + shapeTypeId + ") " + ex);
            }
        }

        #endregion

        #region private methods

        /// <summary>
        /// Migrates the start event.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateStart(Shape shape)
        {
            // Read once. Every later check compares against this original value, so a shape stored
            // as 100 runs the 101, 102 and 500 steps in that order, while one stored as 102 runs
            // only the 500 step. The Prop.shapeVersion writes inside the steps do not change this
            // local value.
            int shapeTypeVersion = visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: makes sure there are at least four connection points and repositions
            // them. It then moves glued connectors to the point numbers that now sit where their
            // old points were.
            if (shapeTypeVersion < 101)
            {
                // The current row count of the connection points section; it decides how many rows
                // are missing.
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 4)
                {
                    // Inserts only the missing rows, after the existing ones. Example: with 1 row,
                    // 3 rows are added at index 1, so the section ends with 4; with 4 or more rows
                    // nothing is added.
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven, 
                                    0,
                                    (short)(4 - rowsInSectionSeven));  // add the remaining rows so that there will be 4 row after the operation
                }

                // The four points get formulas relative to Width and Height, so they follow the
                // shape when it is resized: X1 at the middle of the left edge, X2 at the middle of
                // the right edge, and X3 and X4 at the horizontal middle at full and zero height.
                // Example: on a 20 mm by 20 mm event, X2 evaluates to 20 mm and Y2 to 10 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X1", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y1", "Height*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X2", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y2", "Height*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X3", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y3", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X4", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y4", "Height*0");

                // as the cell references are different, the sequence flows have to be reconnected to the right connection points manually
                foreach (Connect fromConnect in shape.FromConnects)
                {
                    // Only connections whose target sheet is this shape itself are re-glued; all
                    // others are skipped.
                    if (fromConnect.ToSheet == shape)
                    {
                        // The name of the target cell, such as Connections.X1, tells which old
                        // point the connector was glued to.
                        string oldSheet = ((Cell)fromConnect.ToCell).Name;

                        switch (oldSheet)
                        {
                            case "Connections.X1":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X2"));
                                break;
                            case "Connections.X2":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X3"));
                                break;
                            case "Connections.X3":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X1"));
                                break;
                        }
                    }
                }

                // Written at the end of the step, so if anything earlier in the step throws, the
                // stored version stays below 101 and the step runs again on a later migration. The
                // row check at its start keeps the repeat from adding rows twice.
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // Step to 102: repeats the four-row check so that shapes stored as 101 also start with
            // four rows. It then inserts four more rows at index 4 for points 5 to 8.
            if (shapeTypeVersion < 102)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 4)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven, 
                                    0,
                                    (short)(4 - rowsInSectionSeven));  // add the remaining rows so that there will be 4 row after the operation
                }

                // Unconditional: four rows are inserted starting at row index 4. A shape coming
                // straight from the 101 step has exactly four rows at this point, so the new rows
                // become Connections.X5 to X8.
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)4, 0, (short)4);

                // Points 5 to 8 use the fractions 0.14644660940672 and 0.85355339059322, which add
                // up to 1, so the four points mirror each other across both centre lines. Example:
                // on a 10 mm by 10 mm event, X5 is about 8.54 mm and Y5 about 1.46 mm, while X7 is
                // about 1.46 mm and Y7 about 8.54 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*0.14644660940672");

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "102");
            }

            // Step to 500: replaces the old trigger drawing with the new marker system. The
            // trigger type is read before its property is removed, because the marker helper needs
            // it at the end of this step.
            if (shapeTypeVersion < 500)
            {
                int triggerType =
                    VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.trigger");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.trigger");

                // Deleting the section at index visSectionFirstComponent + 1 six times removes six
                // geometry sections after the first one. Each deletion lets the following sections
                // close up, so the same index reaches the next section, and the first geometry
                // section is kept.
                for (int i = 0; i < 6; i++)
                {
                    shape.DeleteSection((short)(VisSectionIndices.visSectionFirstComponent + 1));
                }

                // SetFormulas reads this array as consecutive section, row and cell triples, and
                // the nth triple receives the nth entry of the formula array. Both arrays must
                // therefore stay in the same order, with nine triples for nine formulas. Example:
                // the last triple, 1, 1, 9, receives "0", and the eighth, 10, 0, 0, receives
                // False.
                short[] formulaIx = new short[] { 
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2, 
                    10, 0, 0,
                    1, 1, 9 };

                // All values are formula strings parsed with universal syntax; bool.FalseString
                // supplies the text False.
                object[] formula = new object[] { 
                    bool.FalseString, 
                    "1", 
                    "1",
                    bool.FalseString, 
                    "1", 
                    "RGB(204, 236, 255)", 
                    "35", 
                    bool.FalseString, 
                    "0" };

                // set the cell formulas to new Start Event
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the trigger symbol. not needed any more
                Shape internalShape = shape.Shapes[1];
                // Shapes[1] is the first subshape of the group, since Visio collections start at
                // 1. It is deleted before the marker helper rebuilds the trigger marker from
                // triggerType.
                internalShape.Delete();

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForStartEvent(shape, triggerType);
                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
        }

        /// <summary>
        /// Migrates the intermediate event.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateIntermediate(Shape shape)
        {
            // Read once, as in the other routines, so a shape stored below 101 runs every step
            // here, up to 501, in one call.
            int shapeTypeVersion = visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101 for intermediate events. Unlike the start event, points 1 to 4 keep
            // their formulas and no connector is re-glued; the step only ensures four rows and
            // adds points 5 to 8.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 4)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(4 - rowsInSectionSeven));  // add the remaining rows so that there will be 4 row after the operation 
                }

                // Inserts four rows at index 4 without a check, so after the top-up above the new
                // rows are the fifth to eighth points. The version write at the end of the step
                // keeps later runs from reaching this insertion again.
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)4, 0, (short)4);

                // adding the new rows to cells X-Y 5-8
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*0.14644660940672");
                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // End Shape Version 101...

            if (shapeTypeVersion < 500)
            {
                // read old custom properties
                int triggerType =
                    VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.trigger");
                // The trigger value was read just above, before this removal; in the other order
                // it would be lost.
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.trigger");

                // Nine deletions at index visSectionFirstComponent + 1 remove the nine geometry
                // sections that follow the first one, and the first stays. The index stays valid
                // because the later sections close up after each deletion.
                for (int i = 0; i < 9; i++)
                {
                    shape.DeleteSection((short)(VisSectionIndices.visSectionFirstComponent + 1));
                }

                // create a new double boarded section for the new shape
                short newFormsSection = shape.AddSection((short)VisSectionIndices.visSectionFirstComponent);
                // The new section gets a component row at 0 and an ellipse row at 1. AddSection
                // returned its index in newFormsSection, which these calls use instead of a fixed
                // number.
                shape.AddRow(newFormsSection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(newFormsSection, 1, (short)VisRowTags.visTagEllipse);

                // Seven triples matched one to one with the seven formulas below. These pairs are
                // the same as the first seven in the start event's step to 500.
                short[] formulaIx = new short[] { 
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2 };

                object[] formula = new object[] { 
                    bool.FalseString, 
                    "1", 
                    "1",
                    bool.FalseString, 
                    "1", 
                    "RGB(204, 236, 255)", 
                    "35" };

                // set the cell formulas to new Intermediate Event
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the trigger symbol. not needed any more
                Shape internalShape = shape.Shapes[1];
                // Deleted before UpdateMarkersForIntermediateEvent runs, as in the start event.
                internalShape.Delete();

                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForIntermediateEvent(shape, triggerType);

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // Step to 501: sets the single cell at section 1, row 23, cell 20 to True. Shapes
            // already stored as 500 run only this step.
            if (shapeTypeVersion < 501)
            {
                short[] formulaIx = new short[] { 1, 23, 20 };

                object[] formula = new object[] {
                    "True"
                };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the end event.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateEnd(Shape shape)
        {
            // Read once; a shape stored below 101 runs both steps of this routine.
            int shapeTypeVersion = visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: the same row top-up and points 5 to 8 as for intermediate events.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                if (rowsInSectionSeven < 4)
                {
                    // Example: with 3 existing rows, one row is inserted at index 3, and the
                    // insertion that follows at index 4 appends the four new points.
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven, 0, 
                                    (short)(4 - rowsInSectionSeven));
                }

                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)4, 0, (short)4);

                // adding the new rows to cells X-Y 5-8
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "Height*0.85355339059322");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*0.14644660940672");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*0.14644660940672");

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // End Shape Version 101...

            if (shapeTypeVersion < 500)
            {
                // read old custom properties
                int resultType =
                    VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.result");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.result");

                // Unlike the start and intermediate events, these deletions target
                // visSectionFirstComponent itself, so eight geometry sections are removed starting
                // with the first. The section added next receives the new ellipse.
                for (int i = 0; i < 8; i++)
                {
                    shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                }

                // create a new double boarded section for the new shape
                short newFormsSection = shape.AddSection((short)VisSectionIndices.visSectionFirstComponent);
                shape.AddRow(newFormsSection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(newFormsSection, 1, (short)VisRowTags.visTagEllipse);

                // Eleven triples, two of which use newFormsSection, so the ellipse row of the
                // section just created is sized by this same call. The first seven pairs match the
                // other event steps.
                short[] formulaIx = new short[] { 
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2, 
                    1, 2, 0,
                    newFormsSection, 1, 2,
                    newFormsSection, 1, 5,
                    1, 1, 9 };

                // The ellipse row receives Width*0.96 and Height*0.96. Another cell receives
                // GUARD(Width*(0.48/6)); GUARD keeps edits in the drawing from replacing the
                // formula. Example: for a 12 mm wide shape these evaluate to 11.52 mm and 0.96 mm,
                // since 0.48/6 is 0.08.
                object[] formula = new object[] { 
                    bool.FalseString, 
                    "1", 
                    "1",
                    bool.FalseString, 
                    "1", 
                    "RGB(204, 236, 255)", 
                    "35", 
                    "GUARD(Width*(0.48/6))",
                    "Width*0.96",
                    "Height*0.96",
                    "0" };

                // set the cell formulas to new End Event
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the trigger symbol. not needed any more
                Shape internalShape = shape.Shapes[1];
                // Removed before UpdateMarkersForEndEvent rebuilds the result marker from the
                // resultType read earlier.
                internalShape.Delete();
                
                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForEndEvent(shape, resultType);

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                // End events have no 501 step, so 500 is the last version this routine writes.
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
        }

        /// <summary>
        /// Migrates the task.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateTask(Shape shape)
        {
            // Read once; the steps below each compare against this original value.
            var shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // These flags are filled only by the step to 101, which reads and then removes the old
            // show-marker properties. The step to 500 uses hasBPMNTaskMarkerData to choose how the
            // markers are rebuilt.
            var hasBPMNTaskMarkerData = false;
            var isMIVisible = false;
            var isLoopVisible = false;
            var isCompensationVisible = false;

            // Step to 101: reads the three marker flags, removes seven old marker properties, and
            // replaces three geometry sections with a new four-sided section.
            if (shapeTypeVersion < 101)
            {
                hasBPMNTaskMarkerData = true;
                // A flag counts as set only when its property reads exactly 1; any other value,
                // including 0, leaves it false.
                isMIVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showMIMarker") == 1;
                isLoopVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showLoopMarker") == 1;
                isCompensationVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showCompensationMarker") == 1;

                // Remove all not needed properties
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showCompensationMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.numberOfMarkers");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionCompensationMarker");

                // Delete old geometry sections
                shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);

                // The new section is added with visSectionLastComponent. Its index comes back in
                // geometrySection and is used in the row and formula calls below.
                short geometrySection = shape.AddSection((short)VisSectionIndices.visSectionLastComponent);

                // The rows are a component row, one move-to row and four line-to rows. Only rows 2
                // to 5 receive formulas below, and row 5 points back to Geometry1.X1 and
                // Geometry1.Y1.
                shape.AddRow(geometrySection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(geometrySection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(geometrySection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 3, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 4, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 5, (short)VisRowTags.visTagLineTo);

                // Sixteen triples paired with sixteen formulas. The first eight trace the outline
                // (Width, 0), (Width, Height), (0, Height) and back to Geometry1's first point.
                // Example: for a 30 mm by 20 mm task the line-to points are (30, 0), (30, 20) and
                // (0, 20) in mm.
                short[] formulaIx = new short[] { 
                    geometrySection, 2, 0, 
                    geometrySection, 2, 1,
                    geometrySection, 3, 0, 
                    geometrySection, 3, 1,
                    geometrySection, 4, 0, 
                    geometrySection, 4, 1,
                    geometrySection, 5, 0, 
                    geometrySection, 5, 1,
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2,
                    1, 2, 3 };

                // "2mm" carries a unit, so the parser stores it as a length, not as a plain
                // number.
                object[] formula = new object[] { 
                    "Width*1",
                    "Height*0", 
                    "Width*1",
                    "Height*1", 
                    "Width*0",
                    "Height*1",
                    "Geometry1.X1",
                    "Geometry1.Y1", 
                    "True",
                    "2",
                    "1",
                    "True",
                    "1",
                    "RGB(204, 236, 255)",
                    "35",
                    "2mm"} ;

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // The first subshape loses its first geometry section and gets five new formulas
                // here. For shapes that also run the step to 500, that step deletes the subshape
                // at index 1 afterwards in the same call.
                Shape internalShape = shape.Shapes[1];
                internalShape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);

                // formulas for new sub shape.
                formulaIx = new short[] { 
                    1, 15, 13,
                    1, 15, 15,
                    1, 15, 12,
                    1, 15, 11,
                    1, 3, 2 };

                // Five values matched in order to the five triples above: 0 for the first, 1 for
                // the other four.
                formula = new object[] { "0", "1", "1", "1", "1" };

                // Called on internalShape, not on the task, so the triples address the subshape's
                // own ShapeSheet.
                internalShape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // Step to 500: moves point 5 to one sixth of the width, resets three cells, removes
            // the scratch section, deletes the old subshape and rebuilds the task's markers.
            if (shapeTypeVersion < 500)
            {
                // Example: for a task 60 mm wide, Connections.X5 evaluates to about 10 mm, 0.1667
                // of the width.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.1667");

                short[] formulaIx2 = new short[] {
                    1, 22, 3,
                    1, 22, 0,
                    1, 1, 9 };

                object[] formula2 = new object[] { "0", "1", "0" };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                // Deleting the scratch section removes all of its rows at once.
                shape.DeleteSection((short)VisSectionIndices.visSectionScratch);

                // delete old sub-shape
                Shape internalShape = shape.Shapes[1];
                internalShape.Delete();

                // Example: a task stored as 100 read its flags above and passes them to
                // UpdateMarkersForTask. A task stored as 101 or 102 never read flags, so
                // ExchangeExistingMarkersForTask works from the markers already on the shape.
                if (hasBPMNTaskMarkerData)
                {
                    // update internalShape marker to the new system
                    this.visioDocument.BPMNMarkerHelper.UpdateMarkersForTask(shape, isMIVisible, isLoopVisible, isCompensationVisible);
                }
                else
                {
                    // has the old 3 markers
                    this.visioDocument.BPMNMarkerHelper.ExchangeExistingMarkersForTask(shape);
                }

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: the same single True value at section 1, row 23, cell 20 as the
                // other node shapes.
                short[] formulaIx2 = new short[] { 1, 23, 20 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }

            // migrate risk objects
            foreach (Shape risk in shape.Shapes)
            {
                if (risk.NameU == "Risk")
                {
                    this.MigrateRisk(risk);
                }
            }
        }

        /// <summary>
        /// Migrates the collapsed sub process.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateCollSubProcess(Shape shape)
        {
            // Read once. Collapsed sub-processes have no 101 or 102 step, so this routine starts
            // at 500.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 500: the five flags are read before the eleven old properties are removed,
            // because the marker helper needs them at the end.
            if (shapeTypeVersion < 500)
            {
                // Each flag is true only when its property reads exactly 1.
                var isMIVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showMIMarker") == 1;
                var isLoopVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showLoopMarker") == 1;
                var isCompensationVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showCompensationMarker") == 1;
                var isAdHocVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showAdHocMarker") == 1;
                var isTransaction = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.isATransaction") == 1;

                // Remove all not needed properties
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showCompensationMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showAdHocMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.numberOfMarkers");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionCompensationMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionAdHocMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionCollapsedMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionTransaction");

                // Delete old sections
                for (int i = 0; i < 6; i++)
                {
                    // Six deletions at the same index remove the first six geometry sections,
                    // because the later sections close up each time.
                    shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                }

                // The scratch section is removed as a whole.
                shape.DeleteSection((short)VisSectionIndices.visSectionScratch);

                // The new section's index is kept in geometrySection and used for its rows and
                // formulas.
                short geometrySection = shape.AddSection((short)VisSectionIndices.visSectionFirstComponent);

                shape.AddRow(geometrySection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(geometrySection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(geometrySection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 3, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 4, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 5, (short)VisRowTags.visTagLineTo);

                // Example: on a 60 mm wide sub-process, point 5 sits at about 10 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.1667");

                // Seventeen triples, one for each formula below. The outline pairs match the
                // task's. In the remaining pairs, two cells receive False instead of the task's
                // True and one receives 1 instead of 2, and a seventeenth pair sets section 1, row
                // 1, cell 9 to 0.
                short[] formulaIx = new short[] { 
                    geometrySection, 2, 0, 
                    geometrySection, 2, 1,
                    geometrySection, 3, 0, 
                    geometrySection, 3, 1,
                    geometrySection, 4, 0, 
                    geometrySection, 4, 1,
                    geometrySection, 5, 0, 
                    geometrySection, 5, 1,
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2,
                    1, 2, 3,
                    1, 1, 9
                };

                object[] formula = new object[] { 
                    "Width*1",
                    "Height*0", 
                    "Width*1",
                    "Height*1", 
                    "Width*0",
                    "Height*1",
                    "Geometry1.X1",
                    "Geometry1.Y1",
                    "False",
                    "1",
                    "1",
                    "False",
                    "1",
                    "RGB(204, 236, 255)",
                    "35",
                    "2mm",
                    "0" };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the boarding. not needed any more
                Shape internalShape = shape.Shapes[1];
                // The subshape at index 1 is removed before the marker helper runs. The helper is
                // then called with true as its second argument, while the expanded sub-process
                // passes false.
                internalShape.Delete();

                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForSubProcess(shape, true, isMIVisible, isLoopVisible, isCompensationVisible, isAdHocVisible, isTransaction);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
            
            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: the same single True value as the other node shapes.
                short[] formulaIx2 = new short[] { 1, 23, 20 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the expanded sub process.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateExpSubProcess(Shape shape)
        {
            // Read once; a shape stored below 101 runs all four steps of this routine.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: tops the connection points up to 12, sets all 12, adds points 13 to 16,
            // and re-glues connectors to the points that now sit at their old positions.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // Example: a shape with 8 rows gets 4 rows inserted at index 8; one with 12 or
                // more gets none.
                if (rowsInSectionSeven < 12)
                {
                    // add the remaining rows so that there will be 12 rows after the operation
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(12 - rowsInSectionSeven));
                }

                // Points 1 to 4 sit at the edge midpoints. Points 5 to 12 lie on the bottom, top
                // and left edges at fractions close to sixths and thirds of the width or height.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X1", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y1", "Height*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X2", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y2", "Height*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X3", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y3", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X4", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y4", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.175");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*0.3333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*0.1667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*0.8333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X9", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y9", "Height*0.1667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X10", "Width*0.3333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y10", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X11", "Width*0.6666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y11", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X12", "Width*0.8333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y12", "Height*0");

                // Add four additional connection points
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)12, 0, (short)4);
                // Four rows were just inserted at index 12, so with exactly 12 rows before they
                // become points 13 to 16: two on the right edge at one and five sixths of the
                // height, and two on the top edge.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X13", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y13", "Height*0.1667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X14", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y14", "Height*0.8333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X15", "Width*0.8333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y15", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X16", "Width*0.6667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y16", "Height*1");

                // as the cell references are different, the sequence flows have to be reconnected to the right connection points manually
                foreach (Connect fromConnect in shape.FromConnects)
                {
                    // Only connections whose target sheet is this shape itself are re-glued.
                    if (fromConnect.ToSheet == shape)
                    {
                        string oldSheet = ((Cell)fromConnect.ToCell).Name;

                        switch (oldSheet)
                        {
                            case "Connections.X1":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X3"));
                                break;
                            case "Connections.X2":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X1"));
                                break;
                            case "Connections.X3":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X2"));
                                break;
                            case "Connections.X5":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X14"));
                                break;
                            case "Connections.X6":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X13"));
                                break;
                            case "Connections.X7":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X11"));
                                break;
                            case "Connections.X8":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X10"));
                                break;
                            case "Connections.X9":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X9"));
                                break;
                            case "Connections.X10":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X8"));
                                break;
                            case "Connections.X11":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X6"));
                                break;
                            case "Connections.X12":
                                ((Cell)fromConnect.FromCell).GlueTo(
                                    shape.get_Cells("Connections.X16"));
                                break;
                        }
                    }
                }

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // Step to 102: tops the section up to 16 rows so shapes stored as 101 are covered,
            // moves point 5 to Width*0.16667, and appends points 17 to 32.
            if (shapeTypeVersion < 102)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);
                if (rowsInSectionSeven < 16)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(16 - rowsInSectionSeven));  // add the remaining rows so that there will be 16 row after the operation
                }

                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.16667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*0");

                // Inserts 16 rows at index 16 without a check. With exactly 16 rows beforehand
                // these are points 17 to 32, and the section ends with 32 rows.
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)16, 0, (short)16);

                // Points 17 to 22 lie on the bottom edge and 23 to 28 on the top edge at the odd
                // twelfths of the width (1/12, 3/12, 5/12, 7/12, 9/12, 11/12). Points 29 and 30
                // sit on the left edge and 31 and 32 on the right edge at one and two thirds of
                // the height. Example: for a 120 mm wide shape, X17 is 10 mm and X22 is 110 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X17", "Width*0.08333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y17", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X18", "Width*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y18", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X19", "Width*0.41666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y19", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X20", "Width*0.58333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y20", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X21", "Width*0.75");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y21", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X22", "Width*0.91666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y22", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X23", "Width*0.08333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y23", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X24", "Width*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y24", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X25", "Width*0.41666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y25", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X26", "Width*0.58333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y26", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X27", "Width*0.75");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y27", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X28", "Width*0.91666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y28", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X29", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y29", "Height*0.33333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X30", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y30", "Height*0.66666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X31", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y31", "Height*0.33333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X32", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y32", "Height*0.66666666666667");

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "102");
            }

            // Step to 500: reads the same flags as the collapsed sub-process. Unlike it,
            // positionCollapsedMarker is not among the removed properties and only four geometry
            // sections are deleted.
            if (shapeTypeVersion < 500)
            {
                var isMIVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showMIMarker") == 1;
                var isLoopVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showLoopMarker") == 1;
                var isCompensationVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showCompensationMarker") == 1;
                var isAdHocVisible = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.showAdHocMarker") == 1;
                var isTransaction = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.isATransaction") == 1;

                // Remove all not needed properties
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showCompensationMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.showAdHocMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.numberOfMarkers");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionMIMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionLoopMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionCompensationMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionAdHocMarker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.positionTransaction");

                // Delete all not needed sections
                for (int i = 0; i < 4; i++)
                {
                    // Four deletions at the same index remove the first four geometry sections,
                    // because the next one closes up each time.
                    shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                }
                
                short geometrySection = shape.AddSection((short)VisSectionIndices.visSectionFirstComponent);

                shape.AddRow(geometrySection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(geometrySection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(geometrySection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 3, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 4, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 5, (short)VisRowTags.visTagLineTo);

                // Point 5 is set again here, from the 102 step's Width*0.16667 to Width*0.1667.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*0.1667");

                // Eighteen triples: the same seventeen pairs as the collapsed sub-process plus
                // section 1, row 17, cell 9, which receives 8.
                short[] formulaIx = new short[] { 
                    geometrySection, 2, 0, 
                    geometrySection, 2, 1,
                    geometrySection, 3, 0, 
                    geometrySection, 3, 1,
                    geometrySection, 4, 0, 
                    geometrySection, 4, 1,
                    geometrySection, 5, 0, 
                    geometrySection, 5, 1,
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2,
                    1, 2, 3,
                    1, 1, 9,
                    1, 17, 9 };

                object[] formula = new object[] { 
                    "Width*1",
                    "Height*0", 
                    "Width*1",
                    "Height*1", 
                    "Width*0",
                    "Height*1",
                    "Geometry1.X1",
                    "Geometry1.Y1", 
                    "False",
                    "1",
                    "1",
                    "False",
                    "1",
                    "RGB(204, 236, 255)",
                    "35",
                    "2mm",
                    "0",
                    "8" };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the boarding. not needed any more
                Shape internalShape = shape.Shapes[1];
                // Removed before UpdateMarkersForSubProcess runs with false as its second
                // argument.
                internalShape.Delete();

                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForSubProcess(shape, false, isMIVisible, isLoopVisible, isCompensationVisible, isAdHocVisible, isTransaction);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: the same single True value as the other node shapes.
                short[] formulaIx2 = new short[] { 1, 23, 20 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the gateway.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateGateway(Shape shape)
        {
            // Read once; a shape stored below 101 runs all three steps.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: tops the section up to 22 points, sets all of them in twelfths of the
            // width and height, and adds points 23 and 24. No connector is re-glued here.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 22)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(22 - rowsInSectionSeven));  // add the remaining rows so that there will be 22 row after the operation
                }

                // The first four points are the edge midpoints. For every other point the two
                // twelfths either add up to 6 or 18 or differ by 6, so each lies on one of the
                // four lines that join those midpoints. Example: on a 24 mm by 24 mm gateway, X5
                // and Y5 give 14 mm and 22 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X1", "Width*(6/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y1", "Height*(12/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X2", "Width*(6/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y2", "Height*(0/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X3", "Width*(12/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y3", "Height*(6/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X4", "Width*(0/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y4", "Height*(6/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*(7/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "Height*(11/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*(8/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "Height*(10/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*(10/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "Height*(8/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*(11/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*(7/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X9", "Width*(11/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y9", "Height*(5/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X10", "Width*(10/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y10", "Height*(4/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X11", "Width*(8/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y11", "Height*(2/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X12", "Width*(7/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y12", "Height*(1/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X13", "Width*(3/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y13", "Height*(3/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X14", "Width*(3/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y14", "Height*(9/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X15", "Width*(5/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y15", "Height*(11/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X16", "Width*(4/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y16", "Height*(10/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X17", "Width*(2/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y17", "Height*(8/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X18", "Width*(1/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y18", "Height*(7/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X19", "Width*(4/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y19", "Height*(2/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X20", "Width*(5/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y20", "Height*(1/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X21", "Width*(2/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y21", "Height*(4/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X22", "Width*(1/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y22", "Height*(5/12)");

                // Add two additional connection points
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)22, 0, (short)2);
                // The two rows inserted at index 22 become points 23 and 24, at (9/12, 3/12) and
                // (9/12, 9/12) of width and height.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X23", "Width*(9/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y23", "Height*(3/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X24", "Width*(9/12)");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y24", "Height*(9/12)");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // End Shape Version 101...
            if (shapeTypeVersion < 500)
            {
                // The marker type is read before its property is removed, because
                // UpdateMarkersForGateway needs it at the end of this step.
                int markerType = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.marker");
                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.marker");

                // Six deletions at visSectionFirstComponent remove the first six geometry
                // sections, because each later section closes up into that index.
                for (int i = 0; i < 6; i++)
                {
                    shape.DeleteSection((short)VisSectionIndices.visSectionFirstComponent);
                }

                // The new section's index is kept in geometrySection for its rows and formulas.
                short geometrySection = shape.AddSection((short)VisSectionIndices.visSectionFirstComponent);

                shape.AddRow(geometrySection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(geometrySection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(geometrySection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 3, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 4, (short)VisRowTags.visTagLineTo);
                shape.AddRow(geometrySection, 5, (short)VisRowTags.visTagLineTo);

                // Nineteen triples. Unlike the task, the move-to row 1 is set too, so the outline
                // is (0, 0.5), (0.5, 1), (1, 0.5), (0.5, 0) in fractions of width and height,
                // closed by returning to Geometry1's first point. Example: a 20 mm square gateway
                // gets corners at (0, 10), (10, 20), (20, 10) and (10, 0) mm.
                short[] formulaIx = new short[] { 
                    geometrySection, 1, 0, 
                    geometrySection, 1, 1,
                    geometrySection, 2, 0, 
                    geometrySection, 2, 1,
                    geometrySection, 3, 0, 
                    geometrySection, 3, 1,
                    geometrySection, 4, 0, 
                    geometrySection, 4, 1,
                    geometrySection, 5, 0, 
                    geometrySection, 5, 1,
                    1, 22, 2, 
                    1, 22, 0,
                    1, 22, 1, 
                    1, 22, 3, 
                    1, 3, 0, 
                    1, 3, 1, 
                    1, 3, 2,
                    1, 2, 0,
                    1, 1, 9 };

                // "0.24pt" is a length in points, so the unit is stored with the value.
                object[] formula = new object[] { 
                    "Width*0",
                    "Height*0.5", 
                    "Width*0.5",
                    "Height*1", 
                    "Width*1",
                    "Height*0.5",
                    "Width*0.5",
                    "Height*0", 
                    "Geometry1.X1",
                    "Geometry1.Y1", 
                    "False",
                    "1",
                    "1",
                    "False",
                    "1",
                    "RGB(204, 236, 255)",
                    "35",
                    "0.24pt",
                    "0" };

                // set the cell formulas to new Gateway
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape at the trigger symbol. not needed any more
                Shape internalShape = shape.Shapes[1];
                // Deleted before UpdateMarkersForGateway rebuilds the marker from markerType.
                internalShape.Delete();

                // update trigger markers to new system
                this.visioDocument.BPMNMarkerHelper.UpdateMarkersForGateway(shape, markerType);

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
            
            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: the same single True value as the other node shapes.
                short[] formulaIx2 = new short[] { 1, 23, 20 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the sequence flow.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateSequenceFlow(Shape shape)
        {
            // Read once; a connector stored below 101 runs all three steps.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            if (shapeTypeVersion < 101)
            {
                // The step to 101 writes a result, not a formula: set_Result with visNoCast stores
                // the number 0 in section visSectionObject, row 23, cell 12.
                shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, 23, 12).set_Result(VisUnitCodes.visNoCast, 0);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // Step to 500: converts the connector to a group, then sets five cells. GUARD(1) here
            // is the only difference from the message flow's formula arrays, which put GUARD(16)
            // in the same cell.
            if (shapeTypeVersion < 500)
            {
                // AlertResponse is saved and set to 1 so that ConvertToGroup runs without Visio
                // showing an alert; while the value is non-zero, Visio answers its alerts with it.
                // The saved value is put back right after the conversion.
                var oldAR = shape.Application.AlertResponse;
                shape.Application.AlertResponse = (short)1;
                shape.ConvertToGroup();
                shape.Application.AlertResponse = oldAR;

                short[] formulaIx2 = new short[] { 
                    1, 11, 11,
                    1, 22, 0,
                    1, 22, 1,
                    1, 22, 3,
                    1, 2, 2
                };

                object[] formula2 = new object[] { 
                    "0",
                    "1", 
                    "1", 
                    "False", 
                    "GUARD(1)"
                };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // On connectors the 501 step sets section 1, row 23, cell 21 to True, one cell
                // past the cell 20 that the node shapes set.
                short[] formulaIx2 = new short[] { 1, 23, 21 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the message flow.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateMessageFlow(Shape shape)
        {
            // Read once; the steps mirror MigrateSequenceFlow.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            if (shapeTypeVersion < 101)
            {
                // Same step to 101 as for sequence flows: the result 0 is stored directly with
                // visNoCast.
                shape.get_CellsSRC((short)VisSectionIndices.visSectionObject, 23, 12).set_Result(VisUnitCodes.visNoCast, 0);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            if (shapeTypeVersion < 500)
            {
                // Alerts are answered with 1 during the conversion, and the previous AlertResponse
                // is restored afterwards.
                var oldAR = shape.Application.AlertResponse;
                shape.Application.AlertResponse = (short)1;
                shape.ConvertToGroup();
                shape.Application.AlertResponse = oldAR;

                short[] formulaIx2 = new short[] { 
                    1, 11, 11,
                    1, 22, 0,
                    1, 22, 1,
                    1, 22, 3,
                    1, 2, 2
                };

                // Identical to the sequence flow's values except for GUARD(16) in the last cell.
                object[] formula2 = new object[] { 
                    "0",
                    "1", 
                    "1", 
                    "False", 
                    "GUARD(16)"
                };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Same 501 step as sequence flows: section 1, row 23, cell 21 set to True.
                short[] formulaIx2 = new short[] { 1, 23, 21 };

                object[] formula2 = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx2, ref formula2, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the data object.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateDataObject(Shape shape)
        {
            // Read once; a shape stored below 101 runs all three steps.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: tops the section up to 10 rows, then inserts 16 more at index 10 for
            // points 11 to 26.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 10)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(10 - rowsInSectionSeven));  // add the remaining rows so that there will be 10 row after the operation
                }
                
                // Sixteen rows at index 10: with 10 rows before, the section ends with 26, and the
                // new rows are Connections.X11 to X26.
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)10, 0, (short)16);

                // Points 11 to 13 lie on the bottom edge and 14 and 15 on the top edge at sixths
                // of the width, with 16 at 0.875 of the height. Points 17 to 22 lie on the left
                // edge and 23 to 26 on the right edge at eighths of the height.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X11", "Width*0.166666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y11", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X12", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y12", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X13", "Width*0.833333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y13", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X14", "Width*0.166666666666666");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y14", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X15", "Width*0.5");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y15", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X16", "Width*0.833333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y16", "Height*0.875");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X17", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y17", "Height*0.125");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X18", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y18", "Height*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X19", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y19", "Height*0.375");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X20", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y20", "Height*0.625");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X21", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y21", "Height*0.75");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X22", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y22", "Height*0.875");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X23", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y23", "Height*0.125");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X24", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y24", "Height*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X25", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y25", "Height*0.375");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X26", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y26", "Height*0.625");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // End Shape Version 101...
            if (shapeTypeVersion < 500)
            {
                // Step to 500: adds two new geometry sections at the end without deleting the old
                // ones. Each AddSection call returns its own index, kept in firstSection and
                // secondSection.
                short firstSection = shape.AddSection((short)VisSectionIndices.visSectionLastComponent);
                shape.AddRow(firstSection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(firstSection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(firstSection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(firstSection, 3, (short)VisRowTags.visTagLineTo);
                shape.AddRow(firstSection, 4, (short)VisRowTags.visTagLineTo);
                shape.AddRow(firstSection, 5, (short)VisRowTags.visTagLineTo);
                shape.AddRow(firstSection, 6, (short)VisRowTags.visTagLineTo);

                // The second section has a component row, one move-to row and two line-to rows.
                short secondSection = shape.AddSection((short)VisSectionIndices.visSectionLastComponent);
                shape.AddRow(secondSection, 0, (short)VisRowTags.visTagComponent);
                shape.AddRow(secondSection, 1, (short)VisRowTags.visTagMoveTo);
                shape.AddRow(secondSection, 2, (short)VisRowTags.visTagLineTo);
                shape.AddRow(secondSection, 3, (short)VisRowTags.visTagLineTo);

                // Twenty-four triples. The first section traces (2/3 W, H), (0, H), (0, 0), (W,
                // 0), (W, 0.75 H) and back to Geometry1's first point; the second traces (2/3 W,
                // H), (2/3 W, 0.75 H), (W, 0.75 H). Example: on a 30 mm by 40 mm object both
                // sections meet at (20, 40) and (30, 30) mm. The second section's row 0, cell 0
                // receives True.
                short[] formulaIx = new short[] { 
                    firstSection, 1, 0,
                    firstSection, 1, 1,
                    firstSection, 2, 0,
                    firstSection, 2, 1,
                    firstSection, 3, 0,
                    firstSection, 3, 1,
                    firstSection, 4, 0,
                    firstSection, 4, 1,
                    firstSection, 5, 0,
                    firstSection, 5, 1,
                    firstSection, 6, 0,
                    firstSection, 6, 1,
                
                    secondSection, 1, 0,
                    secondSection, 1, 1,
                    secondSection, 2, 0,
                    secondSection, 2, 1,
                    secondSection, 3, 0,
                    secondSection, 3, 1,
                    secondSection, 0, 0,
                    1, 22, 2, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 1, 9
                };

                object[] formula = new object[] { 
                    "Width*0.66666666666667",
                    "Height*1",
                    "Width*0",
                    "Height*1",
                    "Width*0",
                    "Height*0",
                    "Width*1",
                    "Height*0",
                    "Width*1",
                    "Height*0.75",
                    "Geometry1.X1",
                    "Geometry1.Y1",
                    "Width*0.66666666666667",
                    "Height*1",
                    "Width*0.66666666666667",
                    "Height*0.75",
                    "Width*1",
                    "Height*0.75",
                    "True",
                    "False",
                    "1",
                    "1",
                    "False",
                    "0" }; 

                // set the cell formulas to new Data Object
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // delete the internal shape's size. not needed any more
                Shape internalShape = shape.Shapes[2];
                // Shapes[2] is deleted before Shapes[1]. Removing index 1 first would shift the
                // second subshape down to index 1, and this call would then target a different
                // shape or fail.
                internalShape.Delete();

                // delete the internal Line. not needed any more
                Shape internalShapeLine = shape.Shapes[1];
                // Once the later subshape is gone, the remaining one is still at index 1.
                internalShapeLine.Delete();

                // update shape version
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
            
            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: the same single True value as the other node shapes.
                short[] formulaIx = new short[] { 1, 23, 20 };

                object[] formula = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the association.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateAssociation(Shape shape)
        {
            // Read once. Associations have only the 500 and 501 steps.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 500: reads and removes the stored direction, turns the connector into a
            // group, sets twelve cells, and creates a new section with seven connection points.
            if (shapeTypeVersion < 500)
            {
                int direction =
                    VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.direction");

                this.visioDocument.ShapeUpdater.RemoveCustomProperty(shape, "Prop.direction");

                // Alerts are answered with 1 during ConvertToGroup, and the previous AlertResponse
                // is restored afterwards.
                var oldAR = shape.Application.AlertResponse;
                shape.Application.AlertResponse = (short)1;
                shape.ConvertToGroup();
                shape.Application.AlertResponse = oldAR;

                // Twelve triples; the last two receive values derived from direction.
                short[] formulaIx = new short[] { 
                    1, 17, 13, 
                    1, 23, 10,
                    1, 12, 2, 
                    1, 12, 3, 
                    1, 12, 6,
                    1, 11, 11, 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3,
                    1, 2, 2,
                    1, 2, 5,
                    1, 2, 6
                };

                // The text-width formula never falls below five times Char.Size. Direction mapping
                // for the last two cells: 1 gives "3" and "0", 2 gives "0" and "3", 3 gives "3"
                // for both, and any other value, including 0, gives "0" for both.
                object[] formula = new object[] { 
                    "2",
                    "16",
                    "MAX(TEXTWIDTH(TheText),5*Char.Size)",
                    "TEXTHEIGHT(TheText,TxtWidth)",
                    "0",
                    "0",
                    "1",
                    "1" ,
                    bool.FalseString,
                    "GUARD(3)",
                    (direction == 1 || direction == 3) ? "3" : "0",
                    (direction == 2 || direction == 3) ? "3" : "0"
                 };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // A connection points section is added and seven rows are inserted at index 0,
                // giving points 1 to 7.
                shape.AddSection((short)VisSectionIndices.visSectionConnectionPts);
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)0, 0, (short)7);
                // The seven points split the width into eighths at zero height. Example: for an 80
                // mm wide association, X1 is 10 mm, X4 40 mm and X7 70 mm.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X1", "Width*1/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y1", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X2", "Width*2/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y2", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X3", "Width*3/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y3", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X4", "Width*4/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y4", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X5", "Width*5/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y5", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X6", "Width*6/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y6", "0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X7", "Width*7/8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y7", "0");

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            if (shapeTypeVersion < 501)
            {
                // Same 501 step as the other connectors: section 1, row 23, cell 21 set to True.
                short[] formulaIx = new short[] { 1, 23, 21 };

                object[] formula = new object[] { bool.TrueString };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the text annotation.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateTextAnnotation(Shape shape)
        {
            // Read once; a shape stored below 101 runs all three steps.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: makes sure a first connection point exists at the middle of the left
            // edge, then adds two more on the left edge at zero and full height.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 1)
                {
                    // Runs only for an empty section: 1 - 0 gives one row inserted at index 0.
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(1 - rowsInSectionSeven));  // add the remaining rows so that there will be 1 Connections.Xn after the operation
                }

                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X1", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y1", "Height*0.5");

                // Two rows are inserted at index 1 only when the section holds exactly one row.
                // With more rows, the existing second and third rows are set by the updates below.
                if (shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts) == 1)
                {
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)1, 0, (short)2);
                }

                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X2", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y2", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X3", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y3", "Height*1");

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            if (shapeTypeVersion < 102)
            {
                // The step to 102 only removes the scratch section.
                shape.DeleteSection((short)VisSectionIndices.visSectionScratch);
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "102");
            }

            // End Shape Version 102...
            if (shapeTypeVersion < 500)
            {
                // Step to 500: converts the annotation to a group with alerts answered by 1, then
                // restores the previous AlertResponse. Text annotations have no 501 step.
                short alertsRBefore = shape.Application.AlertResponse;
                shape.Application.AlertResponse = 1;
                shape.ConvertToGroup();
                shape.Application.AlertResponse = alertsRBefore;

                // Three triples for the three formulas below.
                short[] formulaIx = new short[] { 
                    1, 22, 0,
                    1, 22, 1,
                    1, 22, 3
                };

                object[] formula = new object[] { 
                    "1",
                    "1", 
                    "False"
                };
                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
        }

        /// <summary>
        /// Migrates the group.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateGroup(Shape shape)
        {
            // Read once. Groups have only the 500 and 501 steps, followed by the theme step.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            if (shapeTypeVersion < 500)
            {
                // Alerts are answered with 1 during the conversion, and the saved value is
                // restored right after.
                short alertsRBefore = shape.Application.AlertResponse;
                shape.Application.AlertResponse = 1;
                shape.ConvertToGroup();
                shape.Application.AlertResponse = alertsRBefore;

                // Five triples; one of them receives GUARD(4), which edits in the drawing cannot
                // replace.
                short[] formulaIx = new short[] { 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 2, 2, 
                    1, 17, 9
                };

                object[] formula = new object[] { 
                    "1",
                    "1",
                    bool.FalseString,
                    "GUARD(4)",
                    "8"
                 };

                shape.SetFormulas(ref formulaIx, 
                    ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: section 1, row 17, cell 13 becomes 4; lanes get the same step.
                short[] formulaIx = new short[] { 1, 17, 13 };

                object[] formula = new object[] {
                    "4"
                };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }

            // Runs on every call for any version, but changes a shape only once. THEMEGUARD(0) is
            // written only when User.hasThemeGuardAdded is missing, and that user cell is written
            // right afterwards, so later runs skip the block. THEMEGUARD keeps themes from
            // replacing the formula, and the block applies only on Visio 2007 or later.
            if (VisioApplication.IsVisio2007OrHigher() &&
                !this.visioDocument.ShapeUpdater.HasUserDefinedCell(shape, "User.hasThemeGuardAdded"))
            {
                short[] formulaIx = new short[] { 1, 3, 2 };

                object[] formula = new object[] { "THEMEGUARD(0)" };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // Written after SetFormulas, so if setting the formula throws, the user cell is
                // not written and the next run tries again.
                this.visioDocument.ShapeUpdater.UpdateUserDefinedCell(shape, "User.hasThemeGuardAdded", 1);
            }
        }

        /// <summary>
        /// Migrates the pool.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigratePool(Shape shape)
        {
            // Read once; a shape stored below 101 runs both steps and then the theme step.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 101: tops the section up to 28 points and repositions points 4 and 8 to 28,
            // then adds 46 points, 29 to 74. Points 1 to 3 and 5 to 7 keep their existing
            // formulas.
            if (shapeTypeVersion < 101)
            {
                short rowsInSectionSeven = shape.get_RowCount((short)VisSectionIndices.visSectionConnectionPts);

                // only add rows if not already exists
                if (rowsInSectionSeven < 28)
                {
                    // Example: with 20 rows, 8 rows are inserted at index 20; with 28 or more,
                    // none.
                    shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, rowsInSectionSeven,
                                    0,
                                    (short)(28 - rowsInSectionSeven));  // add the remaining rows so that there will be 28 row after the operation
                }

                // Points 4 and 8 move to 0.48 of the width on the top and bottom edges. Points 9
                // to 12 and 25 to 28 sit on the right and left edges at sixths of the height, and
                // 13 to 24 at 0.08, 0.24, 0.4, 0.6, 0.76 and 0.92 of the width along the bottom
                // and top.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X4", "Width*0.48");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y4", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X8", "Width*0.48");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y8", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X9", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y9", "Height*0.833333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X10", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y10", "Height*0.666666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X11", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y11", "Height*0.333333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X12", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y12", "Height*0.166666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X13", "Width*0.08");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y13", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X14", "Width*0.24");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y14", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X15", "Width*0.4");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y15", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X16", "Width*0.6");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y16", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X17", "Width*0.76");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y17", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X18", "Width*0.92");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y18", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X19", "Width*0.08");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y19", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X20", "Width*0.24");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y20", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X21", "Width*0.4");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y21", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X22", "Width*0.6");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y22", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X23", "Width*0.76");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y23", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X24", "Width*0.92");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y24", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X25", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y25", "Height*0.833333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X26", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y26", "Height*0.666666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X27", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y27", "Height*0.333333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X28", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y28", "Height*0.166666666666667");

                // Add 46 additional connection points for new lane shape 
                shape.AddRows((short)VisSectionIndices.visSectionConnectionPts, (short)28, 0, (short)46);
                // With 28 rows before the insertion, 28 + 46 gives 74 rows, matching the last name
                // set below, Connections.X74. Points 29 to 45 lie on the top edge and 46 to 62 on
                // the bottom edge; together with the earlier points they cover every multiple of
                // 0.04 from 0.04 to 0.96 on both edges. Points 63 to 68 and 69 to 74 lie on the
                // left and right edges at the odd twelfths of the height.
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X29", "Width*0.04");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y29", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X30", "Width*0.12");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y30", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X31", "Width*0.16");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y31", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X32", "Width*0.2");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y32", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X33", "Width*0.28");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y33", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X34", "Width*0.32");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y34", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X35", "Width*0.36");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y35", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X36", "Width*0.44");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y36", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X37", "Width*0.52");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y37", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X38", "Width*0.56");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y38", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X39", "Width*0.64");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y39", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X40", "Width*0.68");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y40", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X41", "Width*0.72");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y41", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X42", "Width*0.8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y42", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X43", "Width*0.84");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y43", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X44", "Width*0.88");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y44", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X45", "Width*0.96");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y45", "Height*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X46", "Width*0.04");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y46", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X47", "Width*0.12");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y47", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X48", "Width*0.16");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y48", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X49", "Width*0.2");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y49", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X50", "Width*0.28");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y50", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X51", "Width*0.32");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y51", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X52", "Width*0.36");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y52", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X53", "Width*0.44");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y53", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X54", "Width*0.52");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y54", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X55", "Width*0.56");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y55", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X56", "Width*0.64");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y56", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X57", "Width*0.68");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y57", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X58", "Width*0.72");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y58", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X59", "Width*0.8");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y59", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X60", "Width*0.84");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y60", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X61", "Width*0.88");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y61", "Height*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X62", "Width*0.96");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y62", "Height*0");

                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X63", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y63", "Height*0.08333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X64", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y64", "Height*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X65", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y65", "Height*0.41666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X66", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y66", "Height*0.58333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X67", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y67", "Height*0.75");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X68", "Width*0");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y68", "Height*0.91666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X69", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y69", "Height*0.08333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X70", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y70", "Height*0.25");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X71", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y71", "Height*0.41666666666667");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X72", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y72", "Height*0.58333333333333");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X73", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y73", "Height*0.75");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.X74", "Width*1");
                ShapeUpdater.UpdateCustomPropertyWithoutQuotes(shape, "Connections.Y74", "Height*0.91666666666667");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "101");
            }

            // Step to 500: five cells. The fourth receives THEMEGUARD(0) on Visio 2007 or later
            // and plain 0 otherwise.
            if (shapeTypeVersion < 500)
            {
                short[] formulaIx = new short[] { 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 3, 2, 
                    1, 17, 9
                };

                object[] formula = new object[] { 
                    "1",
                    "1",
                    bool.FalseString,
                    VisioApplication.IsVisio2007OrHigher() ? "THEMEGUARD(0)" : "0",
                    "8"
                 };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // Same once-per-shape theme step as in MigrateGroup. On Visio 2007 or later, a pool
            // stored below 500 gets THEMEGUARD(0) in the same cell twice in one call, once in the
            // step above and once here, and only then is the user cell written.
            if (VisioApplication.IsVisio2007OrHigher() &&
                !this.visioDocument.ShapeUpdater.HasUserDefinedCell(shape, "User.hasThemeGuardAdded")) // if we add theme ct to new shape, prevent double addition
            {
                short[] formulaIx = new short[] { 1, 3, 2 };

                object[] formula = new object[] { 
                    "THEMEGUARD(0)" 
                };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                this.visioDocument.ShapeUpdater.UpdateUserDefinedCell(shape, "User.hasThemeGuardAdded", 1);
            }
        }

        /// <summary>
        /// Migrates the lane.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateLane(Shape shape)
        {
            // Read once. Lanes have only the 500 and 501 steps, followed by the theme step.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 500: four triples, matching the first three and last pairs of the pool's
            // step.
            if (shapeTypeVersion < 500)
            {
                short[] formulaIx = new short[] { 
                    1, 22, 0, 
                    1, 22, 1,
                    1, 22, 3, 
                    1, 17, 9
                };

                object[] formula = new object[] { 
                    "1",
                    "1",
                    bool.FalseString,
                    "8"  
                 };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // Step to 501: section 1, row 17, cell 13 becomes 4, as for groups.
            if (shapeTypeVersion < 501)
            {
                short[] formulaIx = new short[] { 1, 17, 13 };

                object[] formula = new object[] {
                    "4"
                };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }

            // Same once-per-shape theme step as for groups and pools, keyed on
            // User.hasThemeGuardAdded.
            if (VisioApplication.IsVisio2007OrHigher() &&
                !this.visioDocument.ShapeUpdater.HasUserDefinedCell(shape, "User.hasThemeGuardAdded")) // if we add theme ct to new shape, prevent double addition
            {
                short[] formulaIx = new short[] { 1, 3, 2 };

                object[] formula = new object[] { 
                    "THEMEGUARD(0)" 
                };

                shape.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                this.visioDocument.ShapeUpdater.UpdateUserDefinedCell(shape, "User.hasThemeGuardAdded", 1);
            }
        }

        /// <summary>
        /// Migrates the simple title block.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateSimpleTitleBlock(Shape shape)
        {
            // Read once; both steps compare against this value.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // The step to 500 runs only when migrateThemeGuard is true. In other documents it is
            // skipped, and the 501 step below still raises the stored version to 501, so later
            // runs skip this step for good.
            if (shapeTypeVersion < 500 && migrateThemeGuard)
            {
                // Sets section 1, row 15, cells 18 and 19 to 1, the same two cells that
                // MigrateNumberShape sets under the same flag.
                short[] formulaIx = new short[] {
                    1, 15, 18,
                    1, 15, 19
                };

                object[] formula = new object[] { "1", "1" };

                shape.SetFormulas(ref formulaIx,
                    ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // migration of shape version 5.0 -> 5.0.1
            if (shapeTypeVersion < 501)
            {
                // Step to 501: one triple, reused for every named subshape below, with only the
                // formula array swapped between groups. Shapes["Created"] and the other names look
                // subshapes up by name. A missing name throws, which ends the title block's
                // migration through the catch in MigrateShape.
                short[] formulaIx = new short[] { 1, 1, 2 };
                
                object[] formula = new object[] {
                    "29mm"
                };

                // Created and Modified receive 29mm.
                shape.Shapes["Created"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                shape.Shapes["Modified"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                formula = new object[] {
                    "16mm"
                };

                // The three label subshapes receive 16mm.
                shape.Shapes["AuthorLabel"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                shape.Shapes["VersionLabel"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                shape.Shapes["StatusLabel"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                formula = new object[] {
                    "23mm"
                };

                // The three value subshapes receive 23mm.
                shape.Shapes["Author"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                shape.Shapes["Version"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
                shape.Shapes["Status"].SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // pmVersion is written as 5.0 here too, so title blocks that skipped the step to
                // 500 still end up with it.
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "501");
            }
        }

        /// <summary>
        /// Migrates the risk.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateRisk(Shape shape)
        {
            // Read once; risks have a single step, to 500.
            int shapeTypeVersion = visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Step to 500: section 1, row 17, cell 9 becomes 8, then both version properties are
            // written.
            if (shapeTypeVersion < 500)
            {
                short[] formulaIx = new short[] { 1, 17, 9 };

                object[] formula = new object[] { "8" };

                shape.SetFormulas(
                    ref formulaIx,
                    ref formula,
                    (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // Runs on every call. Each direct subshape named Control goes to MigrateControl, which
            // checks its own version. Risks reach this routine from MigrateShape and from the
            // task's subshape loop, so controls inside a task's risk are covered as well.
            foreach (Shape control in shape.Shapes)
            {
                if (control.NameU == "Control")
                {
                    this.MigrateControl(control);
                }
            }
        }
        
        /// <summary>
        /// Migrates the control.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateControl(Shape shape)
        {
            // Read once; controls have a single step, to 500.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // Same single cell and value as the risk's step: section 1, row 17, cell 9 set to 8.
            if (shapeTypeVersion < 500)
            {
                short[] formulaIx = new short[] { 1, 17, 9 };

                object[] formula = new object[] { "8" };

                shape.SetFormulas(ref formulaIx, ref formula,
                    (short)VisGetSetArgs.visSetUniversalSyntax);

                ShapeUpdater.UpdateCustomProperty(shape, "Prop.pmVersion", "5.0");
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }
        }

        /// <summary>
        /// Migrates the old number shape.
        /// </summary>
        /// <param name="elementShape">The element shape.</param>
        private static void MigrateOldNumberShape(Shape elementShape)
        {
            // Static, because it uses only the shape and the helpers, not the instance fields. The
            // element stores the universal name of its separate number shape in
            // Prop.numberShapeId; a null or empty value ends the method without changes.
            string referredNumberShapeId = VisioDocumentHelper.GetStringCustomProperty(elementShape, "Prop.numberShapeId");

            Shape numberShape = null;

            if (referredNumberShapeId != null  && !referredNumberShapeId.Equals(string.Empty))
            {
                try
                {
                    // get_ItemU looks the number shape up by universal name among the page's
                    // shapes. If the lookup throws, for example because no such shape exists, the
                    // exception is swallowed and numberShape stays null, so nothing changes.
                    numberShape = elementShape.ContainingPage.Shapes.get_ItemU(referredNumberShapeId);
                }
                catch { }
            }

            if (numberShape != null)
            {
                // get relative positions
                string relativeX = string.Empty;
                // Both offsets default to empty, which adds nothing to the position formulas.
                string relativeY = string.Empty;
                try
                {
                    relativeX = VisioDocumentHelper.GetStringCustomProperty(numberShape, "Prop.relativeX");

                    if (Convert.ToDouble(relativeX) != 0)
                    {
                        relativeX = "+(" + relativeX + " mm)";
                    }
                    else
                    {
                        relativeX = string.Empty;
                    }

                    relativeY = VisioDocumentHelper.GetStringCustomProperty(numberShape, "Prop.relativeY");

                    if (Convert.ToDouble(relativeY) != 0)
                    {
                        relativeY = "+(" + relativeY + " mm)";
                    }
                    else
                    {
                        relativeY = string.Empty;
                    }
                }
                catch { }

                // duplicate shape
                var copy = elementShape.Drop(numberShape, 0, 0);

                // delete old one
                try
                {
                    // The copy was already dropped into the element, so deleting the original
                    // leaves only the copy. If the delete fails, the error is ignored and the
                    // original stays on the page beside the copy.
                    numberShape.Delete();
                }
                catch { }

                // The flag selects between the two sets of formulas written below.
                var is1DElement = VisioDocumentHelper.Is1dShape(elementShape);

                // Five triples for the five formulas below. They are written to the copy, not to
                // the element.
                short[] formulaIx = new short[] { 1, 1, 0, 1, 1, 1, 1, 1, 6, 1, 1, 4, 1, 1, 5 };

                // For 1D elements the angle formula negates the element's Angle through its
                // NameID. Example: for an element whose NameID is Sheet.7, the 1D branch writes
                // -Sheet.7!Angle, and others get 0. The fourth and fifth values are Width*0.5 and
                // Height*0.5 for 1D elements and Width*1 and Height*0 for the rest.
                object[] formula = new object[] { 
                        ElementNumberingHelper.CalculatePinX(elementShape) + relativeX, 
                        ElementNumberingHelper.CalculatePinY(elementShape) + relativeY, 
                        is1DElement ? "-" + elementShape.NameID + "!Angle" : "0",
                        is1DElement ? "Width*0.5" : "Width*1", 
                        is1DElement ? "Height*0.5" : "Height*0" };

                copy.SetFormulas(ref formulaIx, ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);

                // The universal name ElementNumber lets the loop in MigrateShape, which runs right
                // after this method, find the copy when migrateThemeGuard is true.
                copy.NameU = "ElementNumber";
            }
        }

        /// <summary>
        /// Migrates the number shape.
        /// </summary>
        /// <param name="shape">The shape.</param>
        private void MigrateNumberShape(Shape shape)
        {
            // Read once; number subshapes have only the 500 step.
            int shapeTypeVersion = this.visioDocument.VisioDocumentHelper.GetShapeVersionByShape(shape);

            // No layout changes for 500; only the stored version is raised.
            if (shapeTypeVersion < 500)
            {
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.shapeVersion", "500");
            }

            // Migration of theme guard (no specific version available)
            if (migrateThemeGuard)
            {
                // Runs on every call while the flag is true, with no version check and no marker
                // cell. Setting the two cells to 1 again gives the same result, so repeats change
                // nothing.
                short[] formulaIx = new short[] {
                    1, 15, 18,
                    1, 15, 19
                };

                object[] formula = new object[] { 
                    "1",
                    "1"
                };

                shape.SetFormulas(ref formulaIx,
                    ref formula, (short)VisGetSetArgs.visSetUniversalSyntax);
            }
        }

        #endregion
    }
}
