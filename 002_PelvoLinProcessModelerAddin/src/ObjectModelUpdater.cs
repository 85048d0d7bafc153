/*
 * Keeps an in-memory process model of pages, PMShapes and BPMN elements in step with the shapes
 * and pages of a Visio document. Each Visio shape is matched to a PMShape by an integer type read
 * from its "Prop.id" cell and by its Visio GUID. Geometry is read in millimetres and connector
 * ends are read from Visio glue. Adding, moving, converting and removing shapes all follow the
 * same pattern: re-read swimlane orientation, then position, then connections, then recalculate
 * attributes through AttributeUpdater and raise an event on the element model's EventProvider.
 * Orientation must come before position, because swimlane geometry is trimmed by the description
 * band. Page handling, sub-process and link-event linking, and whole-diagram attribute runs with
 * auto validation paused are built on the same lookups.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;

using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Addin.Util;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Common.Util;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Common.Progress;

using PelvoLin.ProcessModeler.Addin.Validation;

using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Addin.Preference;

namespace PelvoLin.ProcessModeler.Addin
{
	/// <summary>
	/// Wird genutzt um das Objekt-Modell basierend auf dem Visio-Dokumenten-Inhalt zu aktualisieren.
	/// </summary>
	public sealed class ObjectModelUpdater
	{
		/// <summary>
		/// Tolerance in millimetres added to the pool's description band in AutoSnapLaneToSwimlane,
		/// so that a lane edge lying just outside the band still counts as inside it.
		/// </summary>
		private const float POOL_OFFSET = 0.01f;
		/// <summary>
		/// Lower limits in millimetres for expanded sub-processes, lanes and pools; UpdatePosition
		/// passes any smaller freshly read size to ShapeUpdater.
		/// </summary>
		private const float MINIMUM_SHAPE_WIDTH = 10f;
		private const float MINIMUM_SHAPE_HEIGHT = 10f;

		/// <summary>
		/// Source of the PMDrawing, ElementModel, ShapeUpdater and selection helpers used by nearly
		/// every method; GetShape returns null while it is null.
		/// </summary>
		private VisioDocument visioDocument;

		/// <summary>
		/// Created once in the constructor so that AddEvents and RemoveEvents subscribe and
		/// unsubscribe the same delegate instances.
		/// </summary>
		private ElementEventHandler inputsAndOutputsOfActivityChangedEventHandler;
		private ElementEventHandler gatesOfGatewayChangedEventHandler;

		/// <summary>
		/// Only stores the document and builds the two handlers; nothing is subscribed until
		/// AddEvents is called.
		/// </summary>
		public ObjectModelUpdater( VisioDocument visioDocument )
		{
			this.visioDocument = visioDocument;
			this.inputsAndOutputsOfActivityChangedEventHandler = new ElementEventHandler( this.InputsAndOutputsOfActivityChanged );
			this.gatesOfGatewayChangedEventHandler = new ElementEventHandler( this.GatesOfGatewayChanged );
		}

		/// <summary>
		/// Fügt ein Shape in das Objektmodell ein.
		/// </summary>
		/// <param name="shape">Shape.</param>
		/// <param name="element">BPMNElement.</param>
		/// <param name="updateElement">Wenn das Element zusätzlich aktualisiert (z.B. Attribute) werden soll (Umwandlungsfunktion).</param>
		public PMShape AddShape( Shape shape, BPMNElement element, bool updateElement )
		{
			// set pm ids for pm shape and for visio shape
			ShapeUpdater.UpdateCustomProperty( shape, "Prop.data", element.GetId() );

			// Delegates to the four-argument overload with the document's own diagram and
			// isRepositoryImport false, so UpdatePosition may also move boundary events and
			// container children that belong to the new shape.
			PMShape pmShape = this.AddShape( shape, element, this.visioDocument.Diagram, false );

			// Raised only after the PMShape has been added to its page and element and its
			// position and connections have been read, so listeners see a complete shape.
			pmShape.Element.ElementModel.EventProvider.OnShapeAdded( pmShape );

			// This is the conversion path: attributes are recalculated first, and then the Visio
			// shape is redrawn from the element, so the drawing shows the new values.
			if ( updateElement )
			{
				AttributeUpdater.Instance.UpdateElement( pmShape, true );
				this.visioDocument.ShapeUpdater.UpdateShape( pmShape.Element );
			}

			return pmShape;
		}

		/// <summary>
		/// Fügt ein Shape in das Objektmodell ein und mach die Verbindung zwischen Shape/PMShape und Element.
		/// </summary>
		/// <param name="shape">VisioShape.</param>
		/// <param name="element">BPMNElement.</param>
		public PMShape AddShape( Shape shape, BPMNElement element, BPMNDiagram bpmnDiagram, bool isRepositoryImport )
		{
			// Type code comes from the shape's "Prop.id" cell, or -1 if the shape is null or the
			// cell cannot be read.
			int shapeType = this.GetShapeTypeByShape( shape );

			// Factory keyed by the type code; a null result means the type has no model
			// representation, and the method returns before the element is added to the model.
			PMShape pmShape = PMShape.MakePmShape( shapeType );

			if ( pmShape == null )
			{
				return pmShape;
			}

			// The element joins the diagram's element model before any PMShape wiring, so later
			// lookups through the model can find it.
			bpmnDiagram.ElementModel.AddElement( element );

			pmShape.ShapeType = shapeType;
			pmShape.Shape = shape;
			// The Visio GUID (created if the shape has none yet) becomes ShapeId;
			// UpdateConnections and UpdateSourceTarget find shapes through GetPMShapeByShapeId
			// using this value.
			pmShape.ShapeId = shape.get_UniqueID( (short) VisUniqueIDArgs.visGetOrMakeGUID );

			// Resolved against the given diagram's drawing and not the document's, so imports into
			// another diagram use their own pages; if the Visio page is not registered, the shape
			// is not added to any page.
			PMPage page = GetPage( shape.ContainingPage, bpmnDiagram.PMDrawing );

			if ( page != null )
			{
				page.AddPMShape( pmShape );
			}

			if ( element != null )
			{
				element.AddPMShape( pmShape );
			}

			#region Update Position, Connections and Orientation of Swimlanes

			// Orientation must be set before UpdatePosition, because UpdateSizeAndLocation shifts
			// and shrinks swimlane geometry by HorizontalDescription and HeightOfDescription.
			if ( pmShape is PMShapeSwimlane )
			{
				this.UpdateOrientation( ( PMShapeSwimlane ) pmShape );
			}

			#endregion

			// With isRepositoryImport true, UpdatePosition stops after the minimum-size check and
			// moves no neighbouring shapes.
			this.UpdatePosition( pmShape, isRepositoryImport );
			// Recomputes source and target for this shape if it is a connector, and for every
			// connector already glued to it.
			this.UpdateConnections( pmShape, bpmnDiagram.PMDrawing );

			return pmShape;
		}

		/// <summary>
		/// Wird genutzt (benutzt) um ein aktuelles Shape zu aktualisieren falls es eine Änderung IsCollapsed/IsExpanded bei einem Sub-Prozess gab.
		/// </summary>
		/// <param name="shape"></param>
		/// <param name="element"></param>
		/// <param name="isRepositoryImport"></param>
		public void UpdateIsCollapsedIsExpanded( Shape shape, BPMNElement element, bool isRepositoryImport )
		{
			// Uses the static helper lookup of the type code, not this class's
			// GetShapeTypeByShape; any type other than the two sub-process variants leaves the
			// element untouched.
			int shapeType = VisioDocumentHelper.GetShapeTypeByShape( shape );

			// expanded sub-process
			if ( shapeType == (int) SHAPE_TYPES.sub_process_expanded )
			{
				// Requires the element to be a BPMNSubProcess for these two type codes; any other
				// element makes the cast throw InvalidCastException.
				BPMNSubProcess subProcess = (BPMNSubProcess) element;
				subProcess.IsExpanded = true;

				return;
			}

			// connapsed sub-process
			if ( shapeType == (int) SHAPE_TYPES.sub_process_collapsed )
			{
				BPMNSubProcess subProcess = (BPMNSubProcess) element;
				subProcess.IsCollapsed = true;

				// The shape's "Prop.logicalId" names the page or pages that hold the collapsed
				// sub-process's content; a null value keeps the LogicalSheetId the element already
				// has.
				String logicalSheetId = VisioDocumentHelper.GetStringCustomProperty( shape, "Prop.logicalId" );

				if ( logicalSheetId != null )
				{
					subProcess.LogicalSheetId = logicalSheetId;
				}

				// During repository import the hyperlink query is not rebuilt; for all other calls
				// ShapeUpdater refreshes it from the shape.
				if (!isRepositoryImport)
				{
					// update the query for sub-process. The historical instance are not needed, 
					// if the process sheet is applied.
					this.visioDocument.ShapeUpdater.UpdateHyperlinkForSubProcess( shape );
				}

				return;
			}
		}

        /// <summary>
        /// Convenience feature: if a moved lane's leading edge falls within a pool's description
        /// band, it snaps to the edge of the pool's content area and the lane's Visio cells are
        /// rewritten. Pool Location and Size here already exclude the band, because
        /// UpdateSizeAndLocation trimmed them. A lane's HeightOfDescription is 0, so its values
        /// equal its Visio pin and size.
        /// </summary>
        private static void AutoSnapLaneToSwimlane(PMShape pmShape) {
            if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) == false)
            {
                return;
            }
            // Only lanes snap; pools, sub-processes and every other element return here.
            if (!(pmShape.Element is BPMNLane)) 
            {
                return;
            }
            // Scans all shapes on the lane's page and stops after the first pool that causes a
            // snap; pools that contain the lane without a snap do not end the scan.
            foreach (PMShape tmp in pmShape.PMPage.PMShapes) 
            {
                if (tmp.Element is BPMNPool) 
                {
                    // LazyContains decides whether this pool holds the lane at all; only then are
                    // the edges compared.
                    if ((tmp as PMShapeSwimlane).LazyContains(pmShape)) 
                    {
                        PMShapeSwimlane pool = tmp as PMShapeSwimlane;
                        PMShapeSwimlane lane = pmShape as PMShapeSwimlane;

                        // Vertical pool: the description band lies to the left of the content
                        // area, so the lane's left edge is tested.
                        if (!pool.HorizontalDescription) 
                        {
                            // vertikaler Pool
                            bool precalculatedHigh = false;
                            // In this branch `high` holds the lane's left x and `low` its right x,
                            // both in millimetres.
                            float high;
                            float low;
                            // Tests whether the lane's left edge is at or to the right of the
                            // band's outer edge (content left minus band width minus POOL_OFFSET).
                            if (pool.Location.X - pool.Size.Width / 2 - pool.HeightOfDescription - POOL_OFFSET <= lane.Location.X - lane.Size.Width / 2) 
                            {
                                // Together with the outer test, this puts the left edge within the
                                // band. Example: content left 50, band 10, lane 45..95 gives 40.01
                                // <= 45 <= 50, so `high` becomes 50.
                                if (lane.Location.X - lane.Size.Width / 2 <= pool.Location.X - pool.Size.Width / 2) 
                                {
                                    // ein Pool enthält diese Lane
                                    precalculatedHigh = true;
                                    high = (pool.Location.X - pool.Size.Width / 2);
                                }
                                else 
                                {
                                    high = lane.Location.X - lane.Size.Width / 2;
                                }
                            }
                            else 
                            {
                                high = lane.Location.X - lane.Size.Width / 2;
                            }
                            // The right edge never moves; only the left edge can snap.
                            low = lane.Location.X + lane.Size.Width / 2;
                            // Enforces a 10 mm minimum width by pushing the right edge out.
                            // Example: `high` 50 and `low` 55 become 50 and 60.
                            if (low - high < 10) 
                            {
                                low = high + 10;
                            }
                            // Cells are written only when a snap happened. Continuing the example
                            // 50..95: PinX = 50 + 45/2 = 72.5, Width = 45.
                            if (precalculatedHigh) 
                            {
                                ( (IVShape) ( (Shape) lane.Shape ) ).get_Cells( "PinX" ).Result[VisUnitCodes.visMillimeters] = high + ( low - high ) / 2;
                                ( (IVShape) ( (Shape) lane.Shape ) ).get_Cells( "Width" ).Result[VisUnitCodes.visMillimeters] = ( low - high );
                                // The first snapping pool ends the scan, so a lane is snapped to
                                // one pool at most.
                                break;
                            }
                        }
                        else 
                        {
                            // horizontaler Pool
                            bool precalculatedLow = false;
                            // Horizontal pool: the band lies above the content area (Visio y grows
                            // upward), so `low` holds the lane's top y and `high` its bottom y.
                            float low;
                            float high;
                            // Tests whether the lane's top is at or below the band's outer edge
                            // (content top plus band height plus POOL_OFFSET).
                            if (pool.Location.Y + pool.Size.Height / 2 + pool.HeightOfDescription + POOL_OFFSET >= lane.Location.Y + lane.Size.Height / 2) 
                            {
                                // Top inside the band snaps to the content top. Example: content
                                // top 200, band 10, lane 150..205: 205 <= 210.01 and 205 >= 200,
                                // so `low` becomes 200.
                                if (lane.Location.Y + lane.Size.Height / 2 >= pool.Location.Y + pool.Size.Height / 2) 
                                {
                                    // ein Pool enthält diese Lane
                                    precalculatedLow = true;
                                    low = pool.Location.Y + pool.Size.Height / 2;
                                }
                                else 
                                {
                                    low = lane.Location.Y + lane.Size.Height / 2;
                                }
                            }
                            else 
                            {
                                low = lane.Location.Y + lane.Size.Height / 2;
                            }
                            // The bottom edge is kept; only the top can snap.
                            high = lane.Location.Y - lane.Size.Height / 2;
                            // Enforces a 10 mm minimum height by moving the bottom down to top
                            // minus 10.
                            if (low - high < 10) 
                            {
                                high = low - 10;
                            }
                            // Example 150..200 after the snap: PinY = 200 - 50/2 = 175, Height =
                            // 50.
                            if (precalculatedLow) 
                            {
                                ( (IVShape) ( (Shape) lane.Shape ) ).get_Cells( "PinY" ).Result[VisUnitCodes.visMillimeters] = low - ( low - high ) / 2;
                                ( (IVShape) ( (Shape) lane.Shape ) ).get_Cells( "Height" ).Result[VisUnitCodes.visMillimeters] = ( low - high );
                                // Same single-snap rule as the vertical branch.
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Wird genutzt (benutzt) um ein aktuelles Shape zu aktualisieren falls es verschoben wurde.
        /// </summary>
        /// <param name="shape"></param>
        public void MoveShape( Shape shape )
        {
            // Order matters: swimlane orientation, then geometry (which may move boundary events
            // and container children), then connector ends, then attributes, and finally
            // OnShapeMoved.
            PMShape pmShape = this.GetShape( shape );

            if ( ( pmShape as PMShapeSwimlane ) != null )
            {
                this.UpdateOrientation( ( pmShape as PMShapeSwimlane ) );
            }

            this.UpdatePosition( pmShape );
            this.UpdateConnections( pmShape );

            // update attributes for modified shape
            AttributeUpdater.Instance.UpdateElement( pmShape, true );

            pmShape.Element.ElementModel.EventProvider.OnShapeMoved( pmShape );
        }

        /// <summary>
        /// Wird benötigt wenn ein Shape umgewandelt wird, damit beim verbinden der
        /// Shapes untereinander der neue (umgwandelte) Typ eingetragen wird.
        /// </summary>
        /// <param name="shape"></param>
        public void ConvertShape( Shape shape )
        {
            // Unlike MoveShape, no orientation refresh and no moved event; after attributes are
            // recalculated, the Visio shape is redrawn so it shows the converted type's values.
            PMShape pmShape = this.GetShape( shape );

            this.UpdatePosition( pmShape );
            this.UpdateConnections( pmShape );

            // update attributes for modified shape
            AttributeUpdater.Instance.UpdateElement( pmShape, true );
            this.visioDocument.ShapeUpdater.UpdateShape( pmShape.Element );
        }


        /// <summary>
		/// Aktualisiert die Position für eine Swimlane wenn die 'HorizontalDescription'-Eigenshcaft des PMShape geändert wurde.
		/// Damit werden die Custom Shape Properties des Shapes aktualisiert.
		/// </summary>
		/// <param name="shape"></param>
		public void ChangeDescriptionOfSwimlane( Shape shape )
		{
			// Only swimlanes react. Orientation and band width are re-read first, because the
			// trimmed Location and Size in UpdatePosition depend on them; connections and
			// attributes are not touched.
			PMShape pmShape = this.GetShape( shape );

			if ( pmShape is PMShapeSwimlane )
			{
				this.UpdateOrientation( ( pmShape as PMShapeSwimlane ) );

				this.UpdatePosition( pmShape );
			}
		}

		public void ChangeBeginOrEndArrow( Shape shape )
		{
			// Only 1D shapes react; other shapes are ignored.
			PMShape pmShape = this.GetShape( shape );

			if ( pmShape is PMShape1D )
			{
                // Runs before the geometry and connections are re-read, because Is1dShapeBackward
                // decides how Start/End and Source/Target are assigned from the Visio begin and
                // end points.
                this.visioDocument.ShapeUpdater.SetConsistencyWithBeginAndEndArrow( ( PMShape1D ) pmShape );

				this.UpdatePosition( pmShape );
				this.UpdateConnections( pmShape );

				// update attributes for modified shape
				AttributeUpdater.Instance.UpdateElement( pmShape, true );
			}
		}


		public void UpdateGeometryOf1dShape( Shape shape )
		{
			// Resolves the PMShape by reference search; an unknown shape yields null, which the
			// overload ignores.
			this.UpdateGeometryOf1dShape( this.GetShape( shape ) );
		}


		public void UpdateGeometryOf1dShape( PMShape pmShape )
		{
			try
			{
				// Null and 2D shapes leave the model unchanged; only PMShape1D gets its geometry
				// rebuilt.
				if ( pmShape == null )
				{
					return;
				}
				if ( pmShape is PMShape1D )
				{
					Shape visioShape = (Shape) pmShape.Shape;
					PMShape1D pmShape1D = (PMShape1D) pmShape;

					// The rows are rebuilt from scratch on each call, so no stale vertices survive
					// a reshaped connector.
					pmShape1D.ClearGeometryRows();

					// `i` counts rows already visited; row index r in the first geometry section
					// maps to the cell names Geometry1.Xr and Geometry1.Yr.
					short i = 0;
					// The loop stops at the first row that does not exist, which is the end of the
					// path.
					while ( visioShape.get_RowExists( (short) VisSectionIndices.visSectionFirstComponent, (short) ( 1 + i ), (short) 0 ) != 0 ) //alles durchgehen bis es das 1. Element gibt das nicht existiert (entspricht Kurvenende)
					{
						PMShape.GeometryRow gRow = new PMShape.GeometryRow();

						// `i` is incremented inside this call. Example: the first pass reads row
						// 1, `i` becomes 1, and the cells read are Geometry1.X1 and Geometry1.Y1.
						switch ( visioShape.get_RowType( (short) VisSectionIndices.visSectionFirstComponent, (short)( 1 + i++ ) ) )
						{
							case (int) VisRowTags.visTagMoveTo:
								gRow.Type = (int) PMShape.GeometryRow.Types.MOVE_TO;
								break;
							case (int) VisRowTags.visTagLineTo:
								gRow.Type = (int) PMShape.GeometryRow.Types.LINE_TO;
								break;
							// Rows other than MoveTo and LineTo (arcs, splines and the like) are
							// skipped; the loop still advances because `i` was already
							// incremented.
							default:
								continue;
						}

						// A missing X or Y cell leaves that coordinate at 0.
						gRow.Coordinates = new PointF();
						if ( visioShape.get_CellExists( "Geometry1.X" + i, 0 ) != 0 )
						{
							// Values are the shape's local geometry in millimetres, the same unit
							// used for all other model geometry.
							gRow.Coordinates.X = (float) visioShape.get_Cells( "Geometry1.X" + i ).get_Result( VisUnitCodes.visMillimeters );
						}

						if ( visioShape.get_CellExists( "Geometry1.Y" + i, 0 ) != 0 )
						{
							gRow.Coordinates.Y = (float) visioShape.get_Cells( "Geometry1.Y" + i ).get_Result( VisUnitCodes.visMillimeters );
						}

						pmShape1D.AddGeometryRow( gRow );
					}
					// For connectors drawn from end to begin, the rows are reordered so the model
					// path runs from logical source to target.
					this.ReverseGeometryRows( pmShape1D );
				}
			}
			catch ( Exception ex )
			{
				PMLogger.Instance.InfoLog( ex.Message );
				PMLogger.Instance.ErrorLog( ex.StackTrace );
				throw new Exception( ex.Message, ex.InnerException);
			}
		}


		/// <summary>
		/// Runs only for backward 1D shapes. The rows are rebuilt in reverse order and shifted so
		/// the last original vertex becomes the origin. The first row keeps the first original
		/// row's type (normally MoveTo). Example: MoveTo(0,0), LineTo(10,0), LineTo(10,5) becomes
		/// MoveTo(0,0), LineTo(0,-5), LineTo(-10,-5).
		/// </summary>
		private void ReverseGeometryRows( PMShape1D pmShape1D )
		{
			if ( VisioDocumentHelper.Is1dShapeBackward( (Shape) pmShape1D.Shape ) )
			{
				ArrayList geometryRowOriginalList = new ArrayList( pmShape1D.GetGeometryRowsCollection() );
				ArrayList geometryRowModifiedList = new ArrayList();

				// With zero or one row nothing is copied, and the collection is replaced by an
				// empty list.
				if ( geometryRowOriginalList.Count > 1 )
				{
					// The last original vertex is the offset subtracted from every point, so the
					// reversed path starts at (0,0).
					float offsetControlX = ( (PMShape.GeometryRow) geometryRowOriginalList[ geometryRowOriginalList.Count - 1 ] ).Coordinates.X;
					float offsetControlY = ( (PMShape.GeometryRow) geometryRowOriginalList[ geometryRowOriginalList.Count - 1 ] ).Coordinates.Y;

					// Types of rows 1..n-1 are collected here; row 0's type is appended next, and
					// reversing the list gives [t0, tn-1, ..., t1].
					for ( int i = 1; i < geometryRowOriginalList.Count; i++ )
					{
						PMShape.GeometryRow gRow = new PMShape.GeometryRow();
						gRow.Type = ( (PMShape.GeometryRow) geometryRowOriginalList[ i ] ).Type;

						geometryRowModifiedList.Add( gRow );
					}

					PMShape.GeometryRow gRowFirst = new PMShape.GeometryRow();
					gRowFirst.Type = ( (PMShape.GeometryRow) geometryRowOriginalList[ 0 ] ).Type;
					gRowFirst.Coordinates = new PointF( 0, 0 );

					geometryRowModifiedList.Add( gRowFirst );
					geometryRowModifiedList.Reverse();

					// Original row k fills modified slot n-1-k, so row n-1 lands in slot 0 and row
					// 0 lands in the last slot.
					int counter = (short) geometryRowOriginalList.Count - 1 ;
					foreach ( PMShape.GeometryRow gRowOriginal in geometryRowOriginalList )
					{
						PMShape.GeometryRow gRowModified = (PMShape.GeometryRow) geometryRowModifiedList[ counter ];

						// Each slot gets a new PointF, which replaces the (0,0) placed on the
						// first row above.
						gRowModified.Coordinates = new PointF();

						gRowModified.Coordinates.X = gRowOriginal.Coordinates.X - offsetControlX;
						gRowModified.Coordinates.Y = gRowOriginal.Coordinates.Y - offsetControlY;

						counter--;
					}
				}
				pmShape1D.SetGeometryRowsCollection( geometryRowModifiedList );
			}
		}

		/// <summary>
		/// Liefert zu einer Visio-Form die zugehörige PMShape.
		/// </summary>
		/// <param name="shape">Visio-Form.</param>
		/// <returns>PMShape.</returns>
		public PMShape GetShape( Shape shape )
		{
			// Linear search over every shape on every page, comparing with ==; returns null for a
			// null shape, a missing document or a shape the model does not hold.
			if ( shape == null || this.visioDocument == null )
			{
				return null;
			}

			foreach ( PMPage page in this.visioDocument.PMDrawing.PMPages )
			{
				foreach ( PMShape s in page.PMShapes )
				{
					if ( shape == s.Shape )
					{
						return s;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removes PMShape from a PMDrawing and a BPMNElement.
		/// Checks if a BPMNElement has a reference to his Visio Shape, if removing shape was the only form.
		/// </summary>
		/// <param name="shape">Visio-Form</param>
		public void RemoveShape( Shape shape )
		{
			// Removal order: detach from the page, dissolve link-event pairing, unlink a collapsed
			// sub-process from its pages, then either drop just this representation or the whole
			// element.
			PMShape pmShape = this.GetShape( shape );

            // Remove shape from the page.
			pmShape.PMPage.RemovePMShape( pmShape );

            // A removed link event gives up its link id, and the pairing is dissolved if only one
            // partner would remain.
            if (pmShape.Element is BPMNEvent && ((BPMNEvent)pmShape.Element).IsEventTypeLink)
            {
                this.DetachPartner(pmShape);
            }

			// A non-null page means this shape is a collapsed sub-process linked to a page, so
			// that link is undone first.
			if ( pmShape.PMDrawing.GetPMPageByCollSubProcess( pmShape ) != null )
			{
				this.DetachProcessLevel( pmShape );
			}

			// When the shape is more as one time on the page.
			// The RTF's of the BPMN-Element or e.g. BPMN-SubProcess will be copied to the shape.
			if ( pmShape.Element.PMShapes.Count >= 2 )
			{
				// The element survives with other shapes: its RTF content is first copied from
				// this shape's ShapeSheet, and then this representation is removed.
				BPMNElement element = pmShape.Element;

				this.visioDocument.ReferencedRTFHelper.CopyRTFContentFromShapeSheet( element, pmShape, false );

				element.RemovePMShape( pmShape );

				// Connectors glued to the removed shape recompute their source and target, which
				// reads the Visio shape's FromConnects.
				this.UpdateConnections( pmShape );


				// Aktualisiert die Attribute für alle Pages in denen das Element bisher enthalten war falls nötig.
				// Z.B. Attribute 'Active', 'Inputs', 'Outputs' falls die Verbindung gelöscht wird
				foreach ( PMShape pms in pmShape.Element.PMShapes)
				{
					// Each remaining representation has its attributes recalculated, for example
					// inputs and outputs that depended on the removed connection.
					AttributeUpdater.Instance.UpdateElement( pms, true );
				}
			}
			else 
			{
				// There is only one form. Remove it form the drawing.
				this.visioDocument.ElementModel.RemoveElement( pmShape.Element );

				// Last representation: the element leaves the model and all of its RTF references
				// are dropped before connectors are recomputed.
				this.visioDocument.ReferencedRTFHelper.RemoveAllRTFReferences( pmShape.Element );

				this.UpdateConnections( pmShape );

				// Lets AttributeUpdater drop whatever it holds for this shape.
				AttributeUpdater.Instance.RemoveElement( pmShape );
			}
			

			// Raised in both branches, through the element model of the removed element.
			pmShape.Element.ElementModel.EventProvider.OnShapeRemoved( pmShape );
		}

		/// <summary>
		/// Prüft ob die übergebenen PMShape-Objekte die selben Repräsentaten sind und falls nicht wird das neue benutzt.
		/// </summary>
		/// <param name="sourcePmShape">PMShape aus der Zeichenfläche</param>
		/// <param name="targetPmShape">PMShape das die aktuelle Selektion darstellt.</param>
		public void IsIdenticalWith( PMShape sourcePmShape, PMShape targetPmShape )
		{
			// Compares by the target shape's element; see the overload.
			this.IsIdenticalWith( sourcePmShape, targetPmShape.Element );
		}


		/// <summary>
		/// Prüft ob die übergebenen PMShape-Objekte die selben Repräsentaten sind und falls nicht wird das neue benutzt.
		/// </summary>
		/// <param name="sourcePmShape">PMShape aus der Zeichenfläche</param>
		/// <param name="targetElement">Element das die aktuelle Selektion darstellt.</param>
		public void IsIdenticalWith( PMShape sourcePmShape, BPMNElement targetElement )
		{
			// Nothing happens for a null source or when both already share the element; otherwise
			// the Visio shape is rebound to targetElement.
			if ( ( sourcePmShape != null ) && ( sourcePmShape.Element != targetElement ) )
			{
				// The shape is removed, has its RTF references cleared, and is added again with
				// updateElement true, so attributes and the drawing follow the new element.
				this.RemoveShape( (Shape) sourcePmShape.Shape );

				this.visioDocument.ReferencedRTFHelper.RemoveRTFReferencesFromShape( sourcePmShape );

				this.AddShape( (Shape) sourcePmShape.Shape, targetElement, true );
			}
		}

		/// <summary>
		/// Pairs two link events through a shared link id. Null arguments, or any non-event
		/// element, return without change.
		/// </summary>
		public void AttachPartner( PMShape pmShape, PMShape pmShapeToAttachTo )
		{
            if (pmShape == null || pmShapeToAttachTo == null)
            {
                return;
            }
            if (!(pmShape.Element is BPMNEvent) || !(pmShapeToAttachTo.Element is BPMNEvent))
            {
                return;
            }

            BPMNEvent eventBeingDragged = (BPMNEvent) pmShape.Element;
            BPMNEvent targetEvent = (BPMNEvent) pmShapeToAttachTo.Element;

            // A null or empty id counts as none. If the target already has an id, the dragged
            // event joins it; otherwise both get a fresh GUID.
            if (targetEvent.GetLinkID() != null && targetEvent.GetLinkID() != "")
            {
                eventBeingDragged.SetLinkID(targetEvent.GetLinkID());
            }
            else
            {
                string id = System.Guid.NewGuid().ToString();
                eventBeingDragged.SetLinkID(id);
                targetEvent.SetLinkID(id);
            }
            // Every event carrying the resulting id is notified, not only the two arguments.
            foreach (BPMNEvent evt in visioDocument.ElementModel.GetEventsByLinkId(eventBeingDragged.GetLinkID()))
            {
                visioDocument.ElementModel.EventProvider.OnLinkIdForEventChanged(evt);
            }
		}

        /// <summary>
        /// Removes an event from its link group. Non-events and null do nothing, and an event
        /// without an id is left as it is.
        /// </summary>
        public void DetachPartner( PMShape pmShape)
        {
            if (pmShape == null)
            {
                return;
            }
            if (!(pmShape.Element is BPMNEvent))
            {
                return;
            }

            BPMNEvent eventBeingDragged = (BPMNEvent) pmShape.Element;

            if (eventBeingDragged.GetLinkID() != null && eventBeingDragged.GetLinkID() != "")
            {
                // Copied into an ArrayList so Contains and Count can be used and the set stays
                // fixed while ids are removed.
                ArrayList eventsWithLinkId = new ArrayList(visioDocument.ElementModel.GetEventsByLinkId(eventBeingDragged.GetLinkID()));
                // partnerEvents counts the other events sharing the id, excluding the dragged one.
                int partnerEvents;
                if (eventsWithLinkId.Contains(eventBeingDragged))
                {
                    partnerEvents = eventsWithLinkId.Count - 1;
                }
                else
                {
                    partnerEvents = eventsWithLinkId.Count;
                }
                // Example: A, B and C share an id; detaching A leaves two partners, so only A
                // loses its id and B and C stay linked.
                if (partnerEvents > 1)
                {
                    eventBeingDragged.RemoveLinkID();
                }
                else
                {
                    // One or no partner left: the whole link dissolves. Example: A and B share an
                    // id, and detaching A clears both.
                    foreach (BPMNEvent evt in eventsWithLinkId)
                    {
                        evt.RemoveLinkID();
                    }
                    // If the lookup did not return the dragged event, it is cleared and notified
                    // here, because the loop below covers only the list.
                    if (!eventsWithLinkId.Contains(eventBeingDragged))
                    {
                        eventBeingDragged.RemoveLinkID();
                        visioDocument.ElementModel.EventProvider.OnLinkIdForEventChanged(eventBeingDragged);
                    }
                }
                // Notifications run after all ids are changed, so listeners see the final state.
                foreach (BPMNEvent evt in eventsWithLinkId)
                {
                    visioDocument.ElementModel.EventProvider.OnLinkIdForEventChanged(evt);
                }
            }
        }


        /// <summary>
		/// Liefert zu einer Visio-Seite die zugehörige PMPage.
		/// </summary>
		/// <param name="page">Visio-Seite.</param>
		/// <returns>PMPage.</returns>
		public PMPage GetPage( IVPage page )
		{
			// Looks the page up in the document's own drawing.
			return GetPage( page, visioDocument.PMDrawing );
		}

		/// <summary>
		/// Linear search comparing Visio pages with ==; returns null for a null page or a page the
		/// drawing does not hold.
		/// </summary>
		public static PMPage GetPage( IVPage page, PMDrawing pmDrawing )
		{
		    if ( page == null )
			{
				return null;
			}
            foreach ( PMPage p in pmDrawing.PMPages )
            {
                if ( page == p.Page )
                {
                    return p;
                }
            }

			return null;
		}

		/// <summary>
		/// Legt die Page an und fügt diese dann ans Diagram dran.
		/// </summary>
		/// <param name="page">Visio-Page.</param>
		/// <returns>PMPage.</returns>
		public PMPage AddPage( IVPage page )
		{
			// Uses the document's diagram and does not create a missing logical id.
			return this.AddPage( page, this.visioDocument.Diagram );
		}


		/// <summary>
		/// Legt die Page an und fügt diese dann ans Diagram dran.
		/// </summary>
		/// <param name="page">Visio-Page.</param>
		/// <returns>PMPage.</returns>
		public PMPage AddPage( IVPage page, bool createLogicalIdIfNotExist )
		{
			// Uses the document's diagram with the caller's choice about creating a logical id.
			return this.AddPage( page, this.visioDocument.Diagram, createLogicalIdIfNotExist );
		}

		/// <summary>
		/// Legt die Page an und fügt diese dann ans Diagram dran.
		/// </summary>
		/// <param name="page">Visio-Page.</param>
		/// <returns>PMPage.</returns>
		public PMPage AddPage( IVPage page, BPMNDiagram bpmnDiagram )
		{
			// Uses the given diagram and does not create a missing logical id.
			return this.AddPage( page, bpmnDiagram, false );
		}

		public PMPage AddPage( IVPage page, BPMNDiagram bpmnDiagram, bool createLogicalIdIfNotExist )
		{
			// Builds a PMPage from the page sheet's GUID, custom properties, name and size, and
			// then registers it with the diagram.
			PMPage pmPage = new PMPage();

			// set pm ids for pm page and for visio page
			pmPage.PageId = page.PageSheet.get_UniqueID( (short) VisUniqueIDArgs.visGetOrMakeGUID );
			
			pmPage.Page = page;

			// The logical id groups Visio pages that belong to one process level; RemovePage and
			// UpdateAttributesForActiveProcessLevel select pages by it.
			string logicalId = VisioDocumentHelper.GetStringCustomProperty( page.PageSheet, "Prop.logicalId" );
			// A new id is written only when asked for and the stored value is not a GUID;
			// otherwise the stored value is kept as it is, even when it is not a GUID.
			if ( createLogicalIdIfNotExist && !StringHelper.IsGuid( logicalId ) )
			{
				pmPage.LogicalId = VisioDocumentHelper.CreateNewLogicalId( page.PageSheet );
			}
			else
			{
				pmPage.LogicalId = logicalId;
			}

			// Physical id and page position are integer custom properties of the page sheet.
			pmPage.PhysicalId = VisioDocumentHelper.GetIntCustomProperty( page.PageSheet, "Prop.physicalId" );
			pmPage.PositionX = VisioDocumentHelper.GetIntCustomProperty( page.PageSheet, "Prop.pagePositionX" );
			pmPage.PositionY = VisioDocumentHelper.GetIntCustomProperty( page.PageSheet, "Prop.pagePositionY" );

			pmPage.Name = ( (Page) pmPage.Page).Name;

			// Size is read before registration, so OnPageAdded listeners see it.
			this.UpdateSize( pmPage );

			bpmnDiagram.PMDrawing.AddPMPage( pmPage );
			bpmnDiagram.ElementModel.EventProvider.OnPageAdded( pmPage );

			return pmPage;
		}


		/// <summary>
		/// Aktualisiert die Page. (Größe!)
		/// </summary>
		/// <param name="page">Visio-Page.</param>
		public void UpdatePage( IVPage page )
		{
			// Refreshes name and size only for known pages.
			PMPage pmPage = this.GetPage( page );

			if ( pmPage != null )
			{
				pmPage.Name = page.Name;
				this.UpdateSize( pmPage );
			}
			// Fires even for an unknown page, with null as the argument.
			this.visioDocument.ElementModel.EventProvider.OnPageChanged( pmPage );
		}

		/// <summary>
		/// Entfernt die Page vom Dokument.
		/// </summary>
		/// <param name="page">Visio-Page.</param>
		public void RemovePage( IVPage page )
		{
			// Unknown pages return without an event.
			PMPage pmPage = this.GetPage( page );

			if ( pmPage == null )
			{
				return;
			}

			// Only when this is the last page with its logical id is the collapsed sub-process
			// pointing at it unlinked; DetachProcessLevel ignores a null shape.
			if ( pmPage.PMDrawing.GetPMPagesByLogicalId( pmPage.LogicalId ).Count == 1 )
			{
				this.DetachProcessLevel( pmPage.PMDrawing.GetCollSubProcessByPMPage( pmPage ) );
			}

			// Removed from the document's drawing, even though the lookup above used
			// pmPage.PMDrawing.
			this.visioDocument.PMDrawing.RemovePMPage( pmPage );
			this.visioDocument.ElementModel.EventProvider.OnPageRemoved( pmPage );
		}

		/// <summary>
		/// Aktualisiert die Titleblock-Informationen, sofern diese vorhanden sind.
		/// </summary>
		/// <param name="pmPage">PMPage.</param>
		public void UpdateTitleBlock( PMPage pmPage )
		{
			// Reset first, so a page whose title block shape is gone ends up with no TitleBlock.
			pmPage.TitleBlock = null;

			Shape titleBlock = visioDocument.SimpleTitleBlock.GetTitleBlockByPage( pmPage.Page as IVPage );

			if ( titleBlock == null )
			{
				return;
			}

			// Only the "Simple" title block type is recognised here.
			pmPage.TitleBlock = new TitleBlock();
			pmPage.TitleBlock.Type = "Simple";


			//Status
			try 
			{
				// Status is copied only when it is non-empty; any exception while reading the
				// sub-shape sets it to "Unknown".
				if ( ( titleBlock.Shapes.get_Item( "Status" ) != null )
					&& ( titleBlock.Shapes.get_Item( "Status" ).Text != null )
					&&( titleBlock.Shapes.get_Item( "Status" ).Text != "" ) )
				{
					pmPage.TitleBlock.Status = titleBlock.Shapes.get_Item( "Status" ).Text;
				}
			}
			catch ( Exception )
			{
				pmPage.TitleBlock.Status = "Unknown";
			}

			//Desc
			try
			{
				// Same rule for the short description, except that the exception is also logged.
				if ( ( titleBlock.Shapes.get_Item( "ShortDescription" ) != null )
					&& ( titleBlock.Shapes.get_Item( "ShortDescription" ).Text != null )
					&& ( titleBlock.Shapes.get_Item( "ShortDescription" ).Text != "" ) )
				{
					pmPage.TitleBlock.Desc = titleBlock.Shapes.get_Item( "ShortDescription" ).Text;
				}
			}
			catch ( Exception ex) 
			{
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.ErrorLog(this.GetType(),ex.Message);
                PelvoLin.ProcessModeler.Common.Logger.PMLogger.Instance.DebugLog(ex);
				pmPage.TitleBlock.Desc = "Unknown";
			}
		}

		/// <summary>
		/// Ordnet einem collapsed Sub-Prozess einen übergeordneten Prozess zu.
		/// </summary>
		/// <param name="pmShape"></param>
		/// <param name="logicalId"></param>
		public void AttachProcessLevel( PMShape pmShape, string logicalId )
		{
			// Requires a BPMNSubProcess element. An existing link is detached first, so its old
			// pages are re-evaluated and the detached event fires before the new link is set.
			if ( ( ( (BPMNSubProcess) pmShape.Element ).LogicalSheetId != null )
				&& ( ( (BPMNSubProcess) pmShape.Element ).LogicalSheetId != "" ) )
			{
				this.DetachProcessLevel( pmShape );
			}

			( (BPMNSubProcess) pmShape.Element ).LogicalSheetId = logicalId;

			// The new id is written back to the shape's "Prop.logicalId", which
			// UpdateIsCollapsedIsExpanded reads when the document is loaded.
			ShapeUpdater.UpdateCustomProperty( (Shape) pmShape.Shape, "Prop.logicalId", ( (BPMNSubProcess) pmShape.Element ).LogicalSheetId );

			// Linking to a page makes the sub-process embedded; if the element has no such
			// attribute, this step is skipped.
			BPMNAttribute attribute = pmShape.Element.GetAttributeByName( "SubProcessType" );
			if (attribute != null)
				attribute.SetStringAttributeValue("Embedded");

			// Attributes are recalculated for the sub-process shape and for all pages of the newly
			// linked process level, and then the attached event fires.
			AttributeUpdater.Instance.UpdateElement( pmShape, true );
            AttributeUpdater.Instance.UpdatePages(visioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId));
            visioDocument.ElementModel.EventProvider.OnProcessLevelAttached(visioDocument.PMDrawing.GetPMPageByCollSubProcess(pmShape), pmShape);
		}

		/// <summary>
		/// Entfernt das Untersheet vom Parent.
		/// </summary>
		/// <param name="pmShape">PMShape.</param>
		public void DetachProcessLevel( PMShape pmShape )
		{
			// Null does nothing; the element must be a BPMNSubProcess, or the cast throws.
			if ( pmShape == null )
			{
				return;
			}

			BPMNSubProcess subprocess = (BPMNSubProcess) pmShape.Element;

			string logicalId = subprocess.LogicalSheetId;
			
			// Looked up while the link is still set, so the detached event receives the page that
			// was linked.
			PMPage childPage = this.visioDocument.PMDrawing.GetPMPageByCollSubProcess( pmShape );

			// A sub-process without a link returns without any update or event.
			if ( logicalId == null || logicalId.Equals( "" ) )
			{
				return;
			}

			// Cleared to an empty string rather than null, both in the model and in the shape's
			// custom property.
			subprocess.LogicalSheetId = "";

			ShapeUpdater.UpdateCustomProperty( (Shape) pmShape.Shape, "Prop.logicalId", subprocess.LogicalSheetId );

			AttributeUpdater.Instance.UpdateElement( pmShape, true );
            // Pages that carried the old id are re-evaluated, because their content is no longer
            // referenced.
            AttributeUpdater.Instance.UpdatePages(visioDocument.PMDrawing.GetPMPagesByLogicalId(logicalId));
            visioDocument.ElementModel.EventProvider.OnProcessLevelDetached(childPage, pmShape);
		}

		/// <summary>
		/// Aktualisiert die Berechnungswerte (Attribute) für das komplette Diagram.
		/// </summary>
		public bool UpdateAttributesForWholeDiagram()
		{
			// do not perform silent
			return this.UpdateAttributesForWholeDiagram( false );
		}


		/// <summary>
		///  Aktualisiert die Berechnungswerte (Attribute) für das komplette Diagram.
		/// </summary>
		public bool UpdateAttributesForWholeDiagram( bool silent )
		{
			// Auto validation is paused for visible documents during the run; the finally block
			// turns it back on even on an exception or an early return.
			try 
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).DisableAutoValidation();
				}

				// The worker is set up with the whole drawing and runs step by step through
				// Next().
				StepAttributesUpdater worker = new StepAttributesUpdater();
				worker.SetDrawing( this.visioDocument.PMDrawing );

				// propably show validation progress
				if ( silent )
				{
					// perform all step and do not show anything
					while ( worker.Next() );
				}
				else
				{
					// create progress form and show it directly
					ProgressForm progressForm = ProgressHelper.ShowProgress( 
						worker, 
						true, 
						false, 
						CoreResourceHelper.Instance.GetStringValue( "pm.updateattributes.progress.form.caption" ) );

					// In non-silent mode a modal progress dialog drives the worker; cancelling
					// returns false. Silent mode always returns true.
					return ( progressForm.ShowDialog() != DialogResult.Cancel );
				}
			}
			finally
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).EnableAutoValidation();
				}
			}
			return true;
		}

		/// <summary>
		///  Aktualisiert die Berechnungswerte (Attribute) für das aktuelle Diagramm.
		/// </summary>
		public bool UpdateAttributesForActiveProcessLevel()
		{
			try 
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).DisableAutoValidation();
				}

				// Selects every page sharing the active page's logical id, since several Visio
				// pages can form one process level.
				string currentLogicalId = VisioDocumentHelper.GetStringCustomProperty( this.visioDocument.ActivePage.PageSheet, "Prop.logicalId" );

				ArrayList pages = new ArrayList();
				foreach ( PMPage page in this.visioDocument.PMDrawing.PMPages )
				{
					// String == compares by value; if the active page has no id, pages whose
					// LogicalId is null also match.
					if ( page.LogicalId == currentLogicalId )
					{
						pages.Add( page );
					}
				}

				StepAttributesUpdater worker = new StepAttributesUpdater();
				worker.SetPages( pages );

				// create progress form and show it directly
				ProgressForm progressForm = ProgressHelper.ShowProgress( 
					worker, 
					true, 
					false, 
					CoreResourceHelper.Instance.GetStringValue( "pm.updateattributes.progress.form.caption" ) );

				// Always shows the progress dialog; cancelling returns false.
				return ( progressForm.ShowDialog() != DialogResult.Cancel );
			}
			finally
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).EnableAutoValidation();
				}
			}
		}

        /// <summary>
        ///  Aktualisiert die Berechnungswerte (Attribute) für die aktuelle Seite.
        /// </summary>
        public bool UpdateAttributesForSelectedShapes()
        {
            // Non-silent by default.
            return UpdateAttributesForSelectedShapes(false);
        }

		/// <summary>
		///  Aktualisiert die Berechnungswerte (Attribute) für die aktuelle Seite.
		/// </summary>
		public bool UpdateAttributesForSelectedShapes(bool silent)
		{
			try 
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).DisableAutoValidation();
				}

				ArrayList pmShapes = new ArrayList();

				// Each selected Visio shape is mapped by reference search; a shape unknown to the
				// model is added as a null entry.
				foreach ( Shape shape in this.visioDocument.VisioDocumentHelper.GetSelectedShapes() )
				{
					PMShape pmShape = this.GetShape( shape );
					pmShapes.Add( pmShape );
				}

				StepAttributesUpdater worker = new StepAttributesUpdater();
				worker.SetShapes( pmShapes );

				// create progress form and show it directly
				ProgressForm progressForm = ProgressHelper.ShowProgress( 
					worker, 
					true, 
					false,
					CoreResourceHelper.Instance.GetStringValue( "pm.updateattributes.progress.form.caption" ) );

				// The silent flag is passed to ShowDialog; a cancelled dialog returns false.
				return ( progressForm.ShowDialog( silent ) != DialogResult.Cancel );
			}
			finally
			{
				if ( this.visioDocument is VisibleVisioDocument )
				{
					( (VisibleVisioDocument) this.visioDocument ).EnableAutoValidation();
				}
			}
		}

		/// <summary>
		/// Liefert zu einem Shape den eingetragenen eindeutigen Wert zurück.
		/// </summary>
		/// <param name="shape">Visio-Shape.</param>
		/// <returns>SHAPE_TYPES.</returns>
		public int GetShapeTypeByShape( Shape shape )
		{
			// -1 is returned for a null shape or an unreadable "Prop.id" cell; read failures are
			// logged and not rethrown.
			int result = -1;

			if ( shape != null )
			{
				try
				{
					result = shape.get_Cells( "Prop.id" ).get_ResultInt( "", (short) 0 );
				}
				catch ( Exception ex )
				{
					PMLogger.Instance.ErrorLog(this.GetType(),ex.Message);
                    PMLogger.Instance.DebugLog(ex);
				}
			}

			return result;
		}

		/// <summary>
		/// Aktualisiert die Position.
		/// </summary>
		/// <param name="pmShape">PMShape.</param>
		private void UpdateSizeAndLocation( PMShape pmShape )
		{
			// Reads geometry from Visio into the PMShape in millimetres, with one GetResults call
			// per shape; types other than 1D and 2D are left unchanged.
			Shape shape = null;

			if ( pmShape != null )
			{
				shape = (Shape) pmShape.Shape;
			}

			if (pmShape is PMShape1D)
			{
				PMShape1D pmShape1D = (PMShape1D) pmShape;

				// Triplets of section, row and cell in the order BeginX, EndX, BeginY, EndY, so
				// results[0..3] come back in that same order.
				short[] rows = new short[]{
											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXForm1D,
											  (short) VisCellIndices.vis1DBeginX,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXForm1D,
											  (short) VisCellIndices.vis1DEndX,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXForm1D,
											  (short) VisCellIndices.vis1DBeginY,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXForm1D,
											  (short) VisCellIndices.vis1DEndY,
										  };

				// A single unit entry applies millimetres to every requested cell.
				object[] units = new object[]{VisUnitCodes.visMillimeters};
				object[] results;
				shape.GetResults( ref rows, 0, ref units, out results );

				// Start is (BeginX, BeginY) and End is (EndX, EndY), taken from the interleaved
				// results.
				pmShape1D.Start = new PointF( Convert.ToSingle( results[ 0 ] ),Convert.ToSingle( results[ 2 ] ) );
				pmShape1D.End = new PointF( Convert.ToSingle( results[ 1 ] ),Convert.ToSingle( results[ 3 ] ) );

				// For a backward connector the ends are swapped so Start is always the logical
				// source end.
				if ( VisioDocumentHelper.Is1dShapeBackward( (Shape) pmShape1D.Shape ) )
				{
					PointF temp = pmShape1D.Start;
					pmShape1D.Start = pmShape1D.End;
					pmShape1D.End = temp;
				}
			}
			else if ( pmShape is PMShape2D )
			{
				PMShape2D pmShape2D = (PMShape2D) pmShape;

				// PinX, PinY, Width and Height, in that order, become Location and Size.
				short[] rows = new short[]{
											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXFormOut,
											  (short) VisCellIndices.visXFormPinX,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXFormOut,
											  (short) VisCellIndices.visXFormPinY,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXFormOut,
											  (short) VisCellIndices.visXFormWidth,

											  (short) VisSectionIndices.visSectionObject,
											  (short) VisRowIndices.visRowXFormOut,
											  (short) VisCellIndices.visXFormHeight,
										  };

				object[] units = new object[]{VisUnitCodes.visMillimeters};
				object[] results;
				shape.GetResults( ref rows, 0, ref units, out results );

				pmShape2D.Location = new PointF( Convert.ToSingle( results[ 0 ] ),Convert.ToSingle( results[ 1 ] ) );
				pmShape2D.Size = new SizeF( Convert.ToSingle( results[ 2 ] ),Convert.ToSingle( results[ 3 ] ) );
				
				// Swimlane geometry is trimmed to the content area without the description band;
				// lanes have a band of 0, so only pools change.
				if ( pmShape2D is PMShapeSwimlane )
				{
					PMShapeSwimlane pmShapeSwimlane = (PMShapeSwimlane) pmShape2D;
					
					// rotation for swimlanes
					if (pmShapeSwimlane.HorizontalDescription)
					{
						// Horizontal: the band is cut from the top. Example: PinY 100, Height 60,
						// band 10 gives Y 95 and Height 50, so 70..120 instead of 70..130.
						pmShapeSwimlane.Location = new PointF(pmShapeSwimlane.Location.X,pmShapeSwimlane.Location.Y - pmShapeSwimlane.HeightOfDescription / 2);
						pmShapeSwimlane.Size = new SizeF(pmShapeSwimlane.Size.Width, pmShapeSwimlane.Size.Height - pmShapeSwimlane.HeightOfDescription);
					}
					else 
					{
						// Vertical: the band is cut from the left. Example: PinX 100, Width 80,
						// band 10 gives X 105 and Width 70, so 70..140 instead of 60..140.
						pmShapeSwimlane.Location = new PointF(pmShapeSwimlane.Location.X + pmShapeSwimlane.HeightOfDescription / 2,pmShapeSwimlane.Location.Y);
						pmShapeSwimlane.Size = new SizeF(pmShapeSwimlane.Size.Width - pmShapeSwimlane.HeightOfDescription, pmShapeSwimlane.Size.Height);
					}
				}
			}
		}

		/// <summary>
		/// Einfache Struktur zum aktualisieren der Position eines PMShape.
		/// </summary>
		/// <param name="pmShape">PMShape.</param>
		public void UpdatePosition( PMShape pmShape )
		{
			// Public entry treats every call as interactive, so neighbouring shapes may be moved.
			this.UpdatePosition( pmShape, false );
		}

		private void UpdatePosition( PMShape pmShape, bool isRepositoryImport )
		{
			// Connectors only get their ends re-read; none of the follow-up moves apply to them.
			if ( pmShape is PMShape1D )
			{
				this.UpdateSizeAndLocation( pmShape );
			}
			else if ( pmShape is PMShape2D )
			{
				PMShape2D oldPmShape2D = (PMShape2D) pmShape;

				// Plain snapshot of the geometry before re-reading, not tied to any Visio shape.
				// After the next call, oldPmShape2D (the same object as pmShape) holds the fresh
				// values and newPmShape2D holds the previous ones.
				PMShape2D newPmShape2D = new PMShape2D();
				newPmShape2D.Location = oldPmShape2D.Location;
				newPmShape2D.Size = oldPmShape2D.Size;
				newPmShape2D.PMPage = oldPmShape2D.PMPage;
				newPmShape2D.PMDrawing = oldPmShape2D.PMDrawing;

				this.UpdateSizeAndLocation( pmShape );

				// The minimum size applies only to expanded sub-processes, lanes and pools, and is
				// checked against the freshly read size.
				if ( oldPmShape2D.ShapeType == (int) SHAPE_TYPES.sub_process_expanded 
					|| oldPmShape2D.ShapeType == (int) SHAPE_TYPES.lane 
					|| oldPmShape2D.ShapeType == (int) SHAPE_TYPES.pool )
				{
					// minimum size of a shape
					if ( oldPmShape2D.Size.Width < MINIMUM_SHAPE_WIDTH )
					{
						this.visioDocument.ShapeUpdater.SetMinimumWidthForShape( oldPmShape2D, isRepositoryImport );
					}
					if ( oldPmShape2D.Size.Height < MINIMUM_SHAPE_HEIGHT )
					{
						this.visioDocument.ShapeUpdater.SetMinimumHeightForShape( oldPmShape2D, isRepositoryImport );
					}
				}

				// Imports and non-visible documents stop here; the following steps depend on the
				// user's selection and cast to VisibleVisioDocument.
				if ( isRepositoryImport || !( this.visioDocument is VisibleVisioDocument) )
				{
					return;
				}

				// Selected shapes are moved by Visio itself, so they are excluded from every
				// follow-up move below.
				ArrayList selectedShapes = this.visioDocument.VisioDocumentHelper.GetSelectedPMShapes();

				// Movement as current minus previous position. Example: X was 100 and is now 120,
				// so deltaX is 20.
				double deltaX = oldPmShape2D.Location.X - newPmShape2D.Location.X;
				double deltaY = oldPmShape2D.Location.Y - newPmShape2D.Location.Y;


                // Requires both the Convenience licence and the user preference before boundary
                // events are dragged along.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)
                    && Preferences.Instance.GetBool(Preferences.EntryId.MoveBorderlineShapesWithActivity))
                { 
				// Move the shapes of the block/border/boundary with the shape!
				if ( pmShape.Element is BPMNActivity && ( (BPMNActivity) pmShape.Element ).HasActivityBoundaryConnections() )
				{
					// Each event attached to the activity's boundary keeps its relative position
					// on the border.
					foreach ( BPMNEvent eventWithActivityBoundary in ( (BPMNActivity) pmShape.Element ).GetActivityBoundaryConnectionsCollection() )
					{
						foreach ( PMShape shape in eventWithActivityBoundary.PMShapes )
						{
							// Assumes every shape of a boundary event is 2D; the cast throws
							// otherwise.
							PMShape2D tmpPmShape2D = (PMShape2D) shape;
								
							if ( selectedShapes.Contains( shape ) )
							{
								continue;
							}

							// Events whose own boundary list does not include this activity are
							// left in place.
							if ( eventWithActivityBoundary.HasActivityBoundaryConnections() && !eventWithActivityBoundary.GetActivityBoundaryConnectionsCollection().Contains( ( (PMShape) oldPmShape2D ).Element ) )
							{
								continue;
							}

							// Relative offset from the previous centre divided by the previous
							// half-size, so -1 and 1 are the edges. Example: centre 100, width 40,
							// event at 120 gives percentX 1.
							double percentX = ( tmpPmShape2D.Location.X - newPmShape2D.Location.X ) / ( newPmShape2D.Size.Width/2 );
							double percentY = ( tmpPmShape2D.Location.Y - newPmShape2D.Location.Y ) / ( newPmShape2D.Size.Height/2 );

							// NaN only arises from 0/0 (zero half-size and zero offset); -1 then
							// places the event on the left or bottom edge.
							if ( double.IsNaN( percentX ) )
							{
								percentX = -1;
							}
							if ( double.IsNaN( percentY ) )
							{
								percentY = -1;
							}

							// Continuing the example: new centre 130 and width 60 give 130 + 30 ×
							// 1 = 160, so the event stays on the right edge.
							double newTabX = oldPmShape2D.Location.X + oldPmShape2D.Size.Width/2 * percentX;
							double newTabY = oldPmShape2D.Location.Y + oldPmShape2D.Size.Height/2 * percentY;

							( (Shape) tmpPmShape2D.Shape ).get_Cells( "PinX" ).Result[ VisUnitCodes.visMillimeters ]= newTabX;
							( (Shape) tmpPmShape2D.Shape ).get_Cells( "PinY" ).Result[ VisUnitCodes.visMillimeters ]= newTabY;
						}
					}
				}
                }

                // The licence is checked again inside AutoSnapLaneToSwimlane.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience) && pmShape.Element is BPMNLane)
                {
                    AutoSnapLaneToSwimlane(pmShape);
                }

                // The cast holds because non-visible documents returned above; the feature also
                // needs the document's MoveContainerWithChilds flag.
                if (LicenseManager.GetInstance().IsExecutable(Feature.Convenience)
				    && ((VisibleVisioDocument)visioDocument).MoveContainerWithChilds) {

                    if (pmShape.ShapeType == (int) SHAPE_TYPES.sub_process_expanded 
                        || pmShape.ShapeType == (int) SHAPE_TYPES.pool 
                        || pmShape.ShapeType == (int) SHAPE_TYPES.lane )
                    {
                        // Children follow only on a pure move; a resize leaves the same width and
                        // height unequal and skips this step.
                        if ( oldPmShape2D.Size.Width == newPmShape2D.Size.Width
                            && oldPmShape2D.Size.Height == newPmShape2D.Size.Height )
                        {
                            // step through all shapes in page
                            ArrayList shapesInOldContainer = new ArrayList();
                            // Candidates are 2D shapes on the same page, except the container
                            // itself, pools and selected shapes, that lie within or on the edge of
                            // the container's previous bounds.
                            foreach ( PMShape shapeInPage in ( (PMShape) oldPmShape2D ).PMPage.PMShapes )
                            {
                                // ignore the container itself, swimlane and selected shapes
                                if (shapeInPage != pmShape && shapeInPage is PMShape2D && !( shapeInPage.Element is BPMNPool ) && !selectedShapes.Contains( shapeInPage ) )
                                {

                                    // shape is inside/edge of the container
                                    if ( shapeInPage.IsContainedIn( (PMShape) newPmShape2D ) )
                                    {
                                        shapesInOldContainer.Add( shapeInPage );
                                    }
                                }
                            }

                            // Keeps only candidates that are not inside another candidate.
                            // Example: when a lane moves, an expanded sub-process in it is moved
                            // here, but the task inside that sub-process is not.
                            ArrayList shapesOnlyInOldContainer = new ArrayList();

                            // shapesInOldContainer contains all shapes which are in the inner of the container or at the edge. we need
                            // only the shapes which are in the inner of the container.
                            // therefore for each shape in shapesInOldContainer is checked if there is anotherShape which contains this shape.
                            foreach ( PMShape2D maybeModifiedShape in shapesInOldContainer )
                            {
                                bool modifiedShapeContainedInAnotherShape = false;
                                foreach (PMShape2D tmpShape in shapesInOldContainer) 
                                {
                                    if ( maybeModifiedShape != tmpShape && maybeModifiedShape.IsContainedIn( (PMShape) tmpShape ) )
                                    {
                                        modifiedShapeContainedInAnotherShape = true;
                                        break;
                                    }
                                }
                                if ( !modifiedShapeContainedInAnotherShape )
                                {
                                    shapesOnlyInOldContainer.Add( maybeModifiedShape );
                                }
                            }

                            foreach ( PMShape2D tmpPmShape2D in shapesOnlyInOldContainer)
                            {
                                // Each kept child's pin is shifted by the container's delta; for
                                // non-pool shapes the model Location equals the Visio pin.
                                double newTabX = ( tmpPmShape2D.Location.X + deltaX );
                                double newTabY = ( tmpPmShape2D.Location.Y + deltaY );

                                ( (Shape) tmpPmShape2D.Shape ).get_Cells( "PinX" ).Result[ VisUnitCodes.visMillimeters ]= newTabX;
                                ( (Shape) tmpPmShape2D.Shape ).get_Cells( "PinY" ).Result[ VisUnitCodes.visMillimeters ]= newTabY;
                            }
                        }
                    }
                }
			}
		}

		/// <summary>
		/// Aktualisiert alle internen BPMNDiagram-Infos.
		/// </summary>
		private void UpdateSize( PMPage pmPage )
		{
			// Null pages are ignored; otherwise the size is read from PageWidth and PageHeight in
			// millimetres.
			if ( pmPage == null )
			{
				return;
			}

			Microsoft.Office.Interop.Visio.Page page = (Microsoft.Office.Interop.Visio.Page) pmPage.Page;

			pmPage.Size = new SizeF( (float) page.PageSheet.get_Cells( "PageWidth" ).get_Result( VisUnitCodes.visMillimeters ),  (float) page.PageSheet.get_Cells( "PageHeight" ).get_Result( VisUnitCodes.visMillimeters ) );
		}

		/// <summary>
		/// Aktualisiert alle Verbindungen eines Elements.
		/// </summary>
		/// <param name="pmShape">PMShape.</param>
		public void UpdateConnections( PMShape pmShape )
		{
			// Uses the document's own drawing for the GUID lookups.
			this.UpdateConnections( pmShape, visioDocument.PMDrawing );
		}


		/// <summary>
		/// Aktualisiert alle Verbindungen eines Elements.
		/// </summary>
		/// <param name="pmShape">PMShape.</param>
		private void UpdateConnections( PMShape pmShape, PMDrawing pmDrawing)
		{
            // A connector recomputes its own ends first.
            if (pmShape.Element is BPMNConnectingObject)
            {
                UpdateSourceTarget(pmShape);
            }

			// FromConnects lists glue where other shapes attach to this one; each attached
			// connector recomputes its ends.
			Connects connects = ((Shape)pmShape.Shape).FromConnects;
			foreach ( Connect connect in connects )
			{
				Shape shpFrom = connect.FromSheet;
				// Shapes without a PMShape in this drawing are ignored.
				PMShape pmConnectedShape = pmDrawing.GetPMShapeByShapeId( shpFrom.get_UniqueID( (short) VisUniqueIDArgs.visGetOrMakeGUID ));
				
				// Connection safe (at least one of the two connected shapes (fromSheet) is part of the BPMN-Element)
				if ( pmConnectedShape != null && pmConnectedShape.Element is BPMNConnectingObject ) 
				{
					UpdateSourceTarget( pmConnectedShape );
				}
			}
		}


        /// <summary>
        /// Only 1D shapes are handled. Both ends are cleared and then filled from the connector's
        /// own glue, so an end that is no longer glued becomes null.
        /// </summary>
        private static void UpdateSourceTarget(PMShape pmShape)
        {
            if (!(pmShape is PMShape1D))
            {
                return;
            }

            PMShape1D edge = (PMShape1D) pmShape;

            edge.Source = null;
            edge.Target = null;

            // Connects lists glue from this connector to other shapes; ToSheet is the shape it is
            // glued to.
            Connects connects = ((Shape)edge.Shape).Connects;
            foreach (Connect connect in connects)
            {
                Shape shpFrom = connect.ToSheet;
                PMShape pmConnectedShape = ( (PMShape) edge).PMDrawing.GetPMShapeByShapeId( shpFrom.get_UniqueID( (short) VisUniqueIDArgs.visGetOrMakeGUID ));
                if ( pmConnectedShape != null )
                {
                    // Shape 1D is sent from source
                    if (connect.FromPart == (short) VisFromParts.visBegin)
                    {
                        // The begin point is the source, unless the shape is backward, in which
                        // case it is the target.
                        if ( VisioDocumentHelper.Is1dShapeBackward((Shape) edge.Shape))
                        {
                            edge.Target = pmConnectedShape;
                        }
                        else
                        {
                            edge.Source = pmConnectedShape;
                        }
                    }
                    // Shape 1D is sent to target
                    else if (connect.FromPart == (short) VisFromParts.visEnd)
                    {
                        // The end point is the target, unless the shape is backward; glue at other
                        // parts of the connector is ignored, and if several glues share an end,
                        // the last one wins.
                        if ( VisioDocumentHelper.Is1dShapeBackward((Shape) edge.Shape))
                        {
                            edge.Source = pmConnectedShape;
                        }
                        else
                        {
                            edge.Target = pmConnectedShape;
                        }
                    }
                }
            }

            // The connecting object of the model follows the glued ends of its shape.
            BPMNConnectingObject connector = edge.Element as BPMNConnectingObject;
            // The model connector is changed only where an end actually differs, and a null end
            // removes the source or target.
            if (connector != null)
            {
                BPMNElement source = edge.Source != null ? edge.Source.Element : null;
                BPMNElement target = edge.Target != null ? edge.Target.Element : null;
                if (source != connector.GetSource())
                {
                    if (source == null) connector.RemoveSource(); else connector.SetSource(source);
                }
                if (target != connector.GetTarget())
                {
                    if (target == null) connector.RemoveTarget(); else connector.SetTarget(target);
                }
            }
        }

		/// <summary>
		/// Setzt die Orientierung eines Pool bzw. einer Lane jeweils horizontal bzw. vertikal.
		/// </summary>
		/// <param name="swimlane"></param>
		private void UpdateOrientation( PMShapeSwimlane swimlane )
		{
			// Any nonzero value of the integer property means horizontal.
			int horizontalDescription = VisioDocumentHelper.GetIntCustomProperty( (Shape) swimlane.Shape, "Prop.horizontalDescription" );
			swimlane.HorizontalDescription = ( horizontalDescription == 0 ) ? false : true;

			if ( swimlane.Element is BPMNPool )
			{
				// The pool's band size is taken from the Geometry2.X1 cell in millimetres; lanes
				// get 0, so their geometry is not trimmed.
				swimlane.HeightOfDescription = (float) ( (Shape) swimlane.Shape ).get_Cells( "Geometry2.X1" ).get_Result( VisUnitCodes.visMillimeters );
            }
            else
            {
                swimlane.HeightOfDescription = 0;
            }
		}

		/// <summary>
		/// Fügt die Listener an.
		/// </summary>
		/// <param name="eventProvider">EventProvider.</param>
        public void AddEvents( EventProvider eventProvider )
		{
			// Each call adds one more subscription, so calling it twice without RemoveEvents runs
			// the handlers twice.
			eventProvider.InputsAndOutputsForActivityChanged += this.inputsAndOutputsOfActivityChangedEventHandler;
			eventProvider.GatesOfGatewayChanged += this.gatesOfGatewayChangedEventHandler;
		}

		/// <summary>
		/// Entfernt die Listener.
		/// </summary>	
		/// <param name="eventProvider">EventProvider.</param>
		public void RemoveEvents( EventProvider eventProvider )
		{
			// Removes the delegate instances created in the constructor.
			eventProvider.InputsAndOutputsForActivityChanged -= this.inputsAndOutputsOfActivityChangedEventHandler;	
			eventProvider.GatesOfGatewayChanged -= this.gatesOfGatewayChangedEventHandler;	
		}
		

		/// <summary>
		/// Aktualisiert das Elemente wenn sich Inputs oder Outputs des Elements ändern.
		/// </summary>
		public void InputsAndOutputsOfActivityChanged( BPMNElement element )
		{
			// Non-activity elements are ignored.
			if ( element is BPMNActivity )
			{
				AttributeUpdater.Instance.UpdateInputsAndOutputsAttributeForActivity( (BPMNActivity) element );
			}
		}

		/// <summary>
		/// Aktualisiert die Gateways des Element wenn sich Inputs oder Outputs des Elements ändern.
		/// </summary>
		public void GatesOfGatewayChanged( BPMNElement element )
		{
			// Non-gateway elements are ignored.
			if ( element is BPMNGateway )
			{
				AttributeUpdater.Instance.UpdateGatesForGateway( (BPMNGateway) element );
			}
		}
    }
}
