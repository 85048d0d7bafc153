using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using Microsoft.Office.Interop.Visio;
using System;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Util.BPMNMarker
{
	/// <summary>
	/// Holds one document for its whole life. The instance methods use it to check whether it is a
	/// VisibleVisioDocument and to reach its window and selection, while the static import and
	/// removal helpers work on shapes alone.
	/// </summary>
	public class BPMNMarkerHelper
	{
		#region constants

		/// <summary>
		/// Universal names given to imported marker sub-shapes. The task and sub-process updates
		/// look for these NameU values to tell which markers are already present, so a changed
		/// constant stops matching markers already drawn under the old name.
		/// </summary>
		public const string SHAPE_NAME_MIMARKER = "MIMarker";
		public const string SHAPE_NAME_LOOPMARKER = "LoopMarker";
		public const string SHAPE_NAME_COMPENSATIONMARKER = "CompensationMarker";
		public const string SHAPE_NAME_ADHOCMARKER = "AdHocMarker";
		public const string SHAPE_NAME_COLLAPSEDMARKER = "CollapsedMarker";
		public const string SHAPE_NAME_TRIGGERMARKER = "TriggerMarker";
		/// <summary>
		/// These two names let UpdateCatchThrowTypeForIntermediateEvent tell a throwing marker from
		/// a catching one; start and end events use the plain TriggerMarker name.
		/// </summary>
		public const string SHAPE_NAME_TRIGGERCATCHINGMARKER = "TriggerCatchingMarker";
		public const string SHAPE_NAME_TRIGGERTHROWINGMARKER = "TriggerThrowingMarker";
		public const string SHAPE_NAME_GATEWAYMARKER = "GatewayMarker";

		#endregion   
		#region members

		/// <summary>
		/// Decides whether selection handling is done at all; a VisibleVisioDocument also supplies
		/// the window used to re-select a shape after its markers change.
		/// </summary>
		private VisioDocument visioDocument;

		#endregion
		#region constructors

		public BPMNMarkerHelper(VisioDocument visioDocument) {
			this.visioDocument = visioDocument;
		}

		#endregion

		#region methods

		/// <summary>
		/// Dispatches on the element's runtime type. The checks run in order, and an element
		/// matching none of them is left unchanged.
		/// </summary>
		public void UpdateMarkers(BPMNElement bpmnElement) {

			if (bpmnElement is BPMNStartEvent) {

				UpdateMarkersForStartEvent((BPMNStartEvent)bpmnElement);

			} else if (bpmnElement is BPMNIntermediateEvent) {

				UpdateMarkersForIntermediateEvent((BPMNIntermediateEvent)bpmnElement);

			} else if (bpmnElement is BPMNEndEvent) {

				UpdateMarkersForEndEvent((BPMNEndEvent)bpmnElement);

			} else if (bpmnElement is BPMNTask) {

				UpdateMarkersForTask((BPMNTask)bpmnElement);

			} else if (bpmnElement is BPMNSubProcess) {

				UpdateMarkersForSubProcess((BPMNSubProcess)bpmnElement);

			} else if (bpmnElement is BPMNGateway) {

				UpdateMarkersForGateway((BPMNGateway)bpmnElement);
			}
		}

		private void UpdateMarkersForStartEvent(BPMNStartEvent bpmnStartEvent) {

			// All shapes of the event get the same marker, since the trigger type depends only on
			// the model element.
			foreach (Shape shape in bpmnStartEvent.Shapes) {
				UpdateMarkersForStartEvent(shape, GetTriggerTypeConstant(bpmnStartEvent));
			}
		}

		/// <summary>
		/// Entry for a single shape whose trigger type is already known. A start event never draws
		/// a link marker: EVENTTYPE_LINK becomes EVENTTYPE_NONE, so the call only removes existing
		/// markers.
		/// </summary>
		public void UpdateMarkersForStartEvent(Shape shape, int triggerTypeStoredInShape) {

			if (triggerTypeStoredInShape == BPMNEvent.EVENTTYPE_LINK) {
				triggerTypeStoredInShape = BPMNEvent.EVENTTYPE_NONE;
			}

			UpdateMarkersForEvent(shape, triggerTypeStoredInShape, VisioDocumentHelper.ST_BPMN_START_EVENT);
		}

		private void UpdateMarkersForIntermediateEvent(BPMNIntermediateEvent bpmnIntermediateEvent) {

			foreach (Shape shape in bpmnIntermediateEvent.Shapes) {
				UpdateMarkersForIntermediateEvent(shape, GetTriggerTypeConstant(bpmnIntermediateEvent));
			}

		}

		/// <summary>
		/// The type is passed through unchanged, so unlike start and end events an intermediate
		/// event keeps a link marker. Catch or throw is not known here, so the import draws the
		/// catching variant.
		/// </summary>
		public void UpdateMarkersForIntermediateEvent(Shape shape,int triggerTypeStoredInShape) {

			UpdateMarkersForEvent(shape, triggerTypeStoredInShape, VisioDocumentHelper.ST_BPMN_INTERMEDIATE_EVENT);
		}

		/// <summary>
		/// Refreshes the catch/throw direction from the model, then rebuilds the marker of the
		/// element's first shape only, and only when the drawn marker does not match that
		/// direction.
		/// </summary>
		public void UpdateCatchThrowTypeForIntermediateEvent(BPMNIntermediateEvent bpmnIntermediateEvent) {

			//the catch/throw type of the event might have changed, therefore we first need to update this info
			bpmnIntermediateEvent.UpdateCatchThrowType();
			Shape shape = (Shape)bpmnIntermediateEvent.Shapes[0];

			// Starts true and becomes false only when a sub-shape named TriggerThrowingMarker
			// exists, so it records whether a throwing marker is drawn.
			bool hasNoCatchingMarker = true;
			foreach (Shape subShape in shape.Shapes) {

				if (subShape.NameU == SHAPE_NAME_TRIGGERTHROWINGMARKER) {

					hasNoCatchingMarker = false;
				}
			}

			// Catching with a throwing marker present rebuilds the marker as catching, and
			// throwing with no throwing marker rebuilds it as throwing. Any other combination,
			// including neither IsCatching nor IsThrowing, leaves the shape as it is.
			if (bpmnIntermediateEvent.IsCatching && !hasNoCatchingMarker) {

				UpdateMarkersForEvent(shape, GetTriggerTypeConstant(bpmnIntermediateEvent), VisioDocumentHelper.ST_BPMN_INTERMEDIATE_EVENT, true, false);

			} else if (bpmnIntermediateEvent.IsThrowing) {

				if (hasNoCatchingMarker) {
					UpdateMarkersForEvent(shape, GetTriggerTypeConstant(bpmnIntermediateEvent), VisioDocumentHelper.ST_BPMN_INTERMEDIATE_EVENT, true, true);
				}
			}
		}

		private void UpdateMarkersForEndEvent(BPMNEndEvent bpmnEndEvent) {

			foreach (Shape shape in bpmnEndEvent.Shapes) {
				UpdateMarkersForEndEvent(shape, GetTriggerTypeConstant(bpmnEndEvent));
			}
		}

		/// <summary>
		/// Same link-to-none mapping as for start events, so an end event reached through this
		/// method shows no link marker.
		/// </summary>
		public void UpdateMarkersForEndEvent(Shape shape, int resultTypeStoredInShape) {

			if (resultTypeStoredInShape == BPMNEvent.EVENTTYPE_LINK) {
				resultTypeStoredInShape = BPMNEvent.EVENTTYPE_NONE;
			}

			// The event kind passed here makes ImportEventTriggerOrResultMarker add the _throwing
			// file suffix.
			UpdateMarkersForEvent(shape, resultTypeStoredInShape, VisioDocumentHelper.ST_BPMN_EMD_EVENT);//endevent

		}

		/// <summary>
		/// For callers with no catch/throw information. Passing false for catchThrowTypeKnown makes
		/// intermediate events fall back to the catching marker.
		/// </summary>
		private void UpdateMarkersForEvent(Shape shape, int eventDetailStoredInShape, int eventType) {
			UpdateMarkersForEvent(shape, eventDetailStoredInShape, eventType, false, false);
		}

		/// <summary>
		/// Unlike the task and sub-process updates, this always removes and re-imports the marker
		/// without comparing it with what is drawn.
		/// </summary>
		private void UpdateMarkersForEvent(Shape shape, int eventDetailStoredInShape, int eventType, bool catchThrowTypeKnown, bool isThrowing) {

			bool selectionChangedHandlerDisabled = false;
			bool wasSelected = false;
			try {
				// The handler is turned off before markers are deleted and imported, so those
				// sub-shape changes do not reach it. The selection is read first so that finally
				// can restore it.
				if (visioDocument is VisibleVisioDocument) {
					((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
					selectionChangedHandlerDisabled = true;
					wasSelected = visioDocument.VisioDocumentHelper.GetSelectedShapes().Contains(shape);
				}

				// Removal comes before the none check, so switching an event to none still clears
				// its old marker.
				RemoveMarkers(shape);

				// The return still runs the finally block, so the handler is re-enabled and the
				// selection restored.
				if (eventDetailStoredInShape == BPMNEvent.EVENTTYPE_NONE) {
					//no markers needed
					return;
				}

				ImportEventTriggerOrResultMarker(shape, eventDetailStoredInShape, eventType, catchThrowTypeKnown, isThrowing);

			} catch (Exception ex) {
				// The exception is logged and swallowed, so the caller cannot tell whether the
				// marker was replaced.
				PMLogger.Instance.ErrorLog(ex.ToString());
			} finally {
				if (visioDocument is VisibleVisioDocument) {
					if (wasSelected)
						visioDocument.Window.Select(shape, (short)VisSelectArgs.visSelect);
					// Guarded by the flag, so the handler is turned back on only when this call
					// turned it off; the flag stays false if that step was never reached.
					if (selectionChangedHandlerDisabled)
						((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
				}
			}
		}

		/// <summary>
		/// Loop type Standard gives the loop marker. MultiInstance gives the multi-instance marker
		/// only with Parallel ordering and the loop marker with any other ordering. Any other loop
		/// type gives neither.
		/// </summary>
		private void UpdateMarkersForTask(BPMNTask bpmnTask) {

			bool showMIMarker = false;
			bool showLoopMarker = false;

			BPMNAttribute attrLoopType = bpmnTask.GetAttributeByName("LoopType");
			if (attrLoopType.GetStringAttributeValue() == "Standard") {
				showLoopMarker = true;

			} else if (attrLoopType.GetStringAttributeValue() == "MultiInstance") {

				BPMNAttribute attrMIOrdering = bpmnTask.GetAttributeByName("MI_Ordering");
				if (attrMIOrdering.GetStringAttributeValue() == "Parallel") {
					showMIMarker = true;
				} else {
					showLoopMarker = true;
				}
			}

			bool showCompensationMarker = bpmnTask.IsCompensation();

			// The same three flags go to every shape of the task.
			foreach (Shape shape in bpmnTask.Shapes) {
				UpdateMarkersForTask(shape, showMIMarker, showLoopMarker, showCompensationMarker);
			}
		}

		/// <summary>
		/// Rebuilds whatever markers a task shape already has, found here by shape type id rather
		/// than by name. The rebuild is forced because the name check in UpdateMarkersForTask would
		/// find nothing to change when the names still match.
		/// </summary>
		public void ExchangeExistingMarkersForTask(Shape shape) {

			bool mIMarkerExists = false;
			bool loopMarkerExists = false;
			bool compensationMarkerExists = false;

			foreach (Shape subShape in shape.Shapes) {
				int shapeTypeID = VisioDocumentHelper.GetShapeTypeId(subShape);
				if (shapeTypeID == VisioDocumentHelper.ST_BPMN_TASK_LOOP_MARKER) {
					loopMarkerExists = true;
				} else if (shapeTypeID == VisioDocumentHelper.ST_BPMN_TASK_MI_MARKER) {
					mIMarkerExists = true;
				} else if (shapeTypeID == VisioDocumentHelper.ST_BPMN_TASK_COMPENSATION_MARKER) {
					compensationMarkerExists = true;
				}
			}


			UpdateMarkersForTask(shape, mIMarkerExists, loopMarkerExists, compensationMarkerExists, true);

		}

		/// <summary>
		/// Non-forced form: the shape is rebuilt only when the wanted markers differ from those
		/// found by name.
		/// </summary>
		public void  UpdateMarkersForTask(Shape shape, bool showMIMarker, bool showLoopMarker, bool showCompensationMarker) {
			UpdateMarkersForTask(shape, showMIMarker, showLoopMarker, showCompensationMarker, false);
		}

		public void UpdateMarkersForTask(Shape shape, bool showMIMarker, bool showLoopMarker, bool showCompensationMarker, bool forceUpdateMarker) {

			bool selectionChangedHandlerDisabled = false;
			bool wasSelected = false;

			try {

				bool miMarkerExists = false;
				bool loopMarkerExists = false;
				bool compensationMarkerExists = false;

				// Presence is judged by NameU only; any other sub-shape is ignored.
				foreach (Shape subShape in shape.Shapes) {
					if (subShape.NameU == SHAPE_NAME_MIMARKER) {
						miMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_LOOPMARKER) {
						loopMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_COMPENSATIONMARKER) {
						compensationMarkerExists = true;
					}
				}

				// Example: the loop marker is wanted, and loop and compensation markers are
				// present. The compensation flags differ, so all markers are removed and rebuilt,
				// not just the one that changed.
				bool updateNeeded = showMIMarker != miMarkerExists ||
					 showLoopMarker != loopMarkerExists ||
					 showCompensationMarker != compensationMarkerExists;

				if (!forceUpdateMarker && !updateNeeded) {
					return;
				}

				// Selection handling starts only after the early return, so a skipped update never
				// touches the handler.
				if (visioDocument is VisibleVisioDocument) {
					((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
					selectionChangedHandlerDisabled = true;
					wasSelected = visioDocument.VisioDocumentHelper.GetSelectedShapes().Contains(shape);
				}

				// Removes every sub-shape in the marker type-id range, so the wanted markers are
				// always built from scratch.
				RemoveMarkers(shape);

				#region import the required markers

				String filepath = VisioDocumentHelper.GetInstallPath();
				// Trailing backslashes are trimmed before Images\BPMN\ is appended, so an install
				// path with or without one gives the same folder.
				filepath = filepath.TrimEnd(@"\".ToCharArray()) + @"\Images\BPMN\";

				#region MIMarker
				// MI is checked before loop, so when both flags are set only the MI marker is
				// drawn.
				if (showMIMarker) {

					string bpmnFileName = filepath + "activity_multiple_instance.emf";
					string shapeName = SHAPE_NAME_MIMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_MI_MARKER;

					// Positions are ShapeSheet formulas on the parent's cells, so the marker
					// follows the parent when it is resized. Alone, the marker sits at the
					// horizontal centre; next to a compensation marker it moves 2 mm left while
					// that marker moves 2 mm right, leaving 4 mm between their centres.
					string pinX = shape.NameID + "!Width*0.5";
					if (showCompensationMarker) {
						pinX += "-2.0mm";
					}

					// Height*0 is zero, so the marker's pin sits 1.55 mm above the parent's bottom
					// edge whatever the parent's height.
					string pinY = shape.NameID + "!Height*0+1.55mm";
					string width = "2.4mm";
					string height = "3.2mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);

				} else if (showLoopMarker) {

					string bpmnFileName = filepath + "activity_loop.emf";
					string shapeName = SHAPE_NAME_LOOPMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_LOOP_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					if (showCompensationMarker) {
						pinX += "-2.0mm";
					}

					string pinY = shape.NameID + "!Height*0+1.55mm";
					string width = "3.4mm";
					string height = "3.2mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion   

				#region CompensationMarker
				if (showCompensationMarker) {

					string bpmnFileName = filepath + "activity_compensation.emf";
					string shapeName = SHAPE_NAME_COMPENSATIONMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_COMPENSATION_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					// Moves right only when an MI or loop marker takes the left slot.
					if (showMIMarker || showLoopMarker) {
						pinX += "+2.0mm";
					}

					string pinY = shape.NameID + "!Height*0+1.55mm";
					string width = "3.4mm";
					string height = "3.6mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion   

				#endregion

			} catch (Exception ex) {
				PMLogger.Instance.ErrorLog(ex.ToString());
			} finally {
				if (visioDocument is VisibleVisioDocument) {
					if (wasSelected)
						visioDocument.Window.Select(shape, (short)VisSelectArgs.visSelect);
					if (selectionChangedHandlerDisabled)
						((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
				}
			}
		}

		/// <summary>
		/// Reads the model once and applies the same flags to each shape. The loop and MI rules
		/// match those for tasks, the ad-hoc marker is considered only for embedded sub-processes,
		/// and the transaction flag comes straight from the IsATransaction attribute.
		/// </summary>
		private void UpdateMarkersForSubProcess(BPMNSubProcess bpmnSubProcess) {

			bool showMIMarker = false;
			bool showLoopMarker = false;
			bool showCompensationMarker = bpmnSubProcess.IsCompensation();
			bool showAdHocMarker = false;

			BPMNAttribute attrLoopType = bpmnSubProcess.GetAttributeByName("LoopType");
			if (attrLoopType.GetStringAttributeValue() == "Standard") {
				showLoopMarker = true;

			} else if (attrLoopType.GetStringAttributeValue() == "MultiInstance") {

				BPMNAttribute attrMIOrdering = bpmnSubProcess.GetAttributeByName("MI_Ordering");
				if (attrMIOrdering.GetStringAttributeValue() == "Parallel") {
					showMIMarker = true;
				} else {
					showLoopMarker = true;
				}
			}

			if (bpmnSubProcess.IsEmbedded()) {
				showAdHocMarker = bpmnSubProcess.GetAttributeByName("AdHoc").GetBoolAttributeValue();
			}

			bool showTransaction = bpmnSubProcess.GetAttributeByName("IsATransaction").GetBoolAttributeValue();
			
			foreach (Shape shape in bpmnSubProcess.Shapes) {

				// A shape typed as a collapsed sub-process sets IsCollapsed on the model. Nothing
				// here sets it back to false, so once set it also applies to the remaining shapes
				// in this loop.
				int shapeTypeID = VisioDocumentHelper.GetShapeTypeByShape(shape);
				if (shapeTypeID == VisioDocumentHelper.ST_BPMN_COLLAPSED_SUB_PROCESS) {
					bpmnSubProcess.IsCollapsed = true;
				}

				UpdateMarkersForSubProcess(shape, bpmnSubProcess.IsCollapsed, showMIMarker, showLoopMarker, showCompensationMarker, showAdHocMarker, showTransaction);
			}
		}

		/// <summary>
		/// Compares six wanted states with what the shape has. Only when something differs does it
		/// remove all markers and lay out the new ones in a bottom row, with horizontal offsets
		/// that depend on how many markers are shown and whether the collapsed marker is one of
		/// them.
		/// </summary>
		public void UpdateMarkersForSubProcess(Shape shape, bool showCollMarker, bool showMIMarker, bool showLoopMarker, bool showCompensationMarker, bool showAdHocMarker, bool showTransaction) {

			bool selectionChangedHandlerDisabled = false;
			bool wasSelected = false;

			try {

				bool miMarkerExists = false;
				bool loopMarkerExists = false;
				bool compensationMarkerExists = false;
				bool adHocMarkerExists = false;
				bool collapsedMarkerExists = false;

				foreach (Shape subShape in shape.Shapes) {
					if (subShape.NameU == SHAPE_NAME_MIMARKER) {
						miMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_LOOPMARKER) {
						loopMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_COMPENSATIONMARKER) {
						compensationMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_ADHOCMARKER) {
						adHocMarkerExists = true;
					} else if (subShape.NameU == SHAPE_NAME_COLLAPSEDMARKER) {
						collapsedMarkerExists = true;
					}
				}

                // Whether the shape was last drawn as a transaction is kept in the
                // Prop.isATransaction custom property, which this method writes after importing
                // the markers.
                bool transactionExists = VisioDocumentHelper.GetIntCustomProperty(shape, "Prop.isATransaction") != 0;
				
				// Counts the shown markers other than the collapsed one and uses the count to
				// choose the offsets below; a combination not named in a branch leaves that marker
				// at the centre. From the private caller MI and loop are never both set, so the
				// count is at most 3.
				int markersCount = ((showMIMarker) ? 1 : 0) + ((showLoopMarker) ? 1 : 0) + ((showCompensationMarker) ? 1 : 0) + ((showAdHocMarker) ? 1 : 0);

				bool updateNeeded = showMIMarker != miMarkerExists ||
					 showLoopMarker != loopMarkerExists ||
					 showCompensationMarker != compensationMarkerExists ||
					 showAdHocMarker != adHocMarkerExists ||
					 showCollMarker != collapsedMarkerExists ||
					 showTransaction != transactionExists;

				// There is no forced-update option here, unlike for tasks, so an unchanged shape
				// is left alone.
				if (!updateNeeded) {
					return;
				}

				if (visioDocument is VisibleVisioDocument) {
					((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
					selectionChangedHandlerDisabled = true;
					wasSelected = visioDocument.VisioDocumentHelper.GetSelectedShapes().Contains(shape);
				}

				RemoveMarkers(shape);

				#region import the required markers

				String filepath = VisioDocumentHelper.GetInstallPath();
				filepath = filepath.TrimEnd(@"\".ToCharArray()) + @"\Images\BPMN\";

				#region CollapsedMarker
				// Example: collapsed plus loop (count 1) puts the collapsed marker at +2 mm and
				// the loop marker at -2 mm. With MI, compensation and ad-hoc (count 3) the order
				// is MI at -6 mm, collapsed at -2 mm, compensation at +2 mm and ad-hoc at +6 mm,
				// each 4 mm apart.
				if (showCollMarker) {

					string bpmnFileName = filepath + "activity_collapsed.emf";
					string shapeName = SHAPE_NAME_COLLAPSEDMARKER;
					int shapeTypeId = 304;

					string pinX = shape.NameID + "!Width*0.5";
					if (markersCount == 1) {
						pinX += "+2.0mm";
					} else if (markersCount == 3) {
						pinX += "-2.0mm";
					}

					string pinY = shape.NameID + "!Height*0+1.55mm";
					// A transaction lifts the marker by a further 0.5 mm; every block below does
					// the same.
					if (showTransaction) {
						pinY += "+0.5mm";
					}
					string width = "3.76mm";
					string height = "3.76mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion 

				#region MIMarker
				if (showMIMarker) {

					string bpmnFileName = filepath + "activity_multiple_instance.emf";
					string shapeName = SHAPE_NAME_MIMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_MI_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					// Example without the collapsed marker: loop and ad-hoc (count 2) put this
					// marker at -2 mm and ad-hoc at +2 mm.
					if (markersCount == 1 && showCollMarker != false) {
						pinX += "-2.0mm";
					} else if (markersCount == 2 && showCollMarker != false) {
						pinX += "-4.0mm";
					} else if (markersCount == 2 && showCollMarker == false) {
						pinX += "-2.0mm";
					} else if (markersCount == 3 && showCollMarker != false) {
						pinX += "-6.0mm";
					} else if (markersCount == 3 && showCollMarker == false) {
						pinX += "-4.0mm";
					} 

					string pinY = shape.NameID + "!Height*0+1.55mm";
					if (showTransaction) {
						pinY += "+0.5mm";
					}
					
					string width = "2.4mm";
					string height = "3.2mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);

				} else if (showLoopMarker) {

					string bpmnFileName = filepath + "activity_loop.emf";
					string shapeName = SHAPE_NAME_LOOPMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_LOOP_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					if (markersCount == 1 && showCollMarker != false) {
						pinX += "-2.0mm";
					} else if (markersCount == 2 && showCollMarker != false) {
						pinX += "-4.0mm";
					} else if (markersCount == 2 && showCollMarker == false) {
						pinX += "-2.0mm";
					} else if (markersCount == 3 && showCollMarker != false) {
						pinX += "-6.0mm";
					} else if (markersCount == 3 && showCollMarker == false) {
						pinX += "-4.0mm";
					} 

					string pinY = shape.NameID + "!Height*0+1.55mm";
					if (showTransaction) {
						pinY += "+0.5mm";
					}
					
					string width = "3.4mm";
					string height = "3.2mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion   

				#region CompensationMarker
				if (showCompensationMarker) {

					string bpmnFileName = filepath + "activity_compensation.emf";
					string shapeName = SHAPE_NAME_COMPENSATIONMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_TASK_COMPENSATION_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					// The compensation offset also depends on the ad-hoc flag, because
					// compensation sits right of MI or loop but left of ad-hoc. Without the
					// collapsed marker, MI and compensation give -2 mm and +2 mm, compensation and
					// ad-hoc give -2 mm and +2 mm, and count 3 keeps compensation at the centre.
					if (markersCount == 1 && showCollMarker != false) {
						pinX += "-2.0mm";
					} else if (markersCount == 2 && showAdHocMarker == false && showCollMarker != false) {
						pinX += "+4.0mm";
					} else if (markersCount == 2 && showAdHocMarker == false && showCollMarker == false) {
						pinX += "+2.0mm";
					} else if (markersCount == 2 && showAdHocMarker != false && showCollMarker != false) {
						pinX += "-4.0mm";
					} else if (markersCount == 2 && showAdHocMarker != false && showCollMarker == false) {
						pinX += "-2.0mm";
					} else if (markersCount == 3) {
						if (showCollMarker == true) {
							pinX += "+2.0mm";
						}
					}

					string pinY = shape.NameID + "!Height*0+1.55mm";
					if (showTransaction) {
						pinY += "+0.5mm";
					}
					
					string width = "3.4mm";
					string height = "3.6mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion

				#region AdHocMarker
				if (showAdHocMarker) {

					string bpmnFileName = filepath + "activity_adhoc.emf";
					string shapeName = SHAPE_NAME_ADHOCMARKER;
					int shapeTypeId = VisioDocumentHelper.ST_BPMN_COLLAPSED_ADHOC_MARKER;

					string pinX = shape.NameID + "!Width*0.5";
					if (markersCount == 1 && showCollMarker != false) {
						pinX += "-2.0mm";
					} else if (markersCount == 2 && showCollMarker != false) {
						pinX += "+4.0mm";
					} else if (markersCount == 2 && showCollMarker == false) {
						pinX += "+2.0mm";
					} else if (markersCount == 3 && showCollMarker != false) {
						pinX += "+6.0mm";
					} else if (markersCount == 3 && showCollMarker == false) {
						pinX += "+4.0mm";
					} 

					string pinY = shape.NameID + "!Height*0+1.55mm";
					if (showTransaction) {
						pinY += "+0.5mm";
					}
					
					string width = "3.4mm";
					string height = "1.6mm";

					ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);
				}
				#endregion                                  
                
                // Written last, so the next call compares the transaction state against what was
                // just drawn. It is reached only when the markers were rebuilt without an
                // exception.
                ShapeUpdater.UpdateCustomProperty(shape, "Prop.isATransaction", showTransaction.ToString());
				#endregion

			} catch (Exception ex) {
				PMLogger.Instance.ErrorLog(ex.ToString());
			} finally {
				if (visioDocument is VisibleVisioDocument) {
					if (wasSelected)
						visioDocument.Window.Select(shape, (short)VisSelectArgs.visSelect);
					if (selectionChangedHandlerDisabled)
						((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
				}
			}
		}

		/// <summary>
		/// Each shape gets the marker of the first matching gateway kind. A gateway matching none
		/// gets no call, so its shapes keep their current markers.
		/// </summary>
		private void UpdateMarkersForGateway(BPMNGateway bpmnGateway) {

			foreach (Shape shape in bpmnGateway.Shapes) {

				if (bpmnGateway.IsXORDataGateway()) {

					UpdateMarkersForGateway(shape, VisioDocumentHelper.GATEWAY_MARKER_XOR_DATA_BASED_SHAPE);

				} else if (bpmnGateway.IsXOREventGateway()) {

					UpdateMarkersForGateway(shape, VisioDocumentHelper.GATEWAY_MARKER_XOR_EVENT_BASED_SHAPE);

				} else if (bpmnGateway.IsORGateway()) {

					UpdateMarkersForGateway(shape, VisioDocumentHelper.GATEWAY_MARKER_OR_SHAPE);

				} else if (bpmnGateway.IsANDGateway()) {

					UpdateMarkersForGateway(shape, VisioDocumentHelper.GATEWAY_MARKER_AND_SHAPE);

				} else if (bpmnGateway.IsComplexGateway()) {

					UpdateMarkersForGateway(shape, VisioDocumentHelper.GATEWAY_MARKER_COMPLEX_SHAPE);

				} 
			}
		}

	
		/// <summary>
		/// Always removes the old marker, and GATEWAY_MARKER_NONE then leaves the gateway without
		/// one. Other markers are centred and sized as fractions of the parent: a data-based
		/// exclusive marker on a gateway 30 mm wide is 30*(5.7/15.00) = 11.4 mm wide.
		/// </summary>
		public void UpdateMarkersForGateway(Shape shape, int gatewayMarker) {

			bool selectionChangedHandlerDisabled = false;
			bool wasSelected = false;

			try {

				if (visioDocument is VisibleVisioDocument) {
					((VisibleVisioDocument)visioDocument).DisableSelectionChangedEventHandler();
					selectionChangedHandlerDisabled = true;
					wasSelected = visioDocument.VisioDocumentHelper.GetSelectedShapes().Contains(shape);
				}

				RemoveMarkers(shape);

				if (gatewayMarker == VisioDocumentHelper.GATEWAY_MARKER_NONE) {
					return;
				}

				String filepath = VisioDocumentHelper.GetInstallPath();
				filepath = filepath.TrimEnd(@"\".ToCharArray()) + @"\Images\BPMN\";

				#region set parameters

				string bpmnFileName = string.Empty;
				string shapeName = SHAPE_NAME_GATEWAYMARKER;
				int shapeTypeId = VisioDocumentHelper.ST_BPMN_GATEWAY_MARKER;

				string pinX = shape.NameID + "!Width*0.5";
				string pinY = shape.NameID + "!Height*0.5";

				string width = string.Empty;
				string height = string.Empty;

				switch (gatewayMarker) {
					case VisioDocumentHelper.GATEWAY_MARKER_XOR_DATA_BASED_SHAPE:

						bpmnFileName = filepath + "gateway_exclusive_data.emf";
						width = shape.NameID + "!Width*(5.7/15.00)";
						height = shape.NameID + "!Height*(6.42/11.25)";
						break;

					case VisioDocumentHelper.GATEWAY_MARKER_AND_SHAPE:

						bpmnFileName = filepath + "gateway_parallel.emf";
						width = shape.NameID + "!Width*(7.39/15.00)";
						height = shape.NameID + "!Height*(7.39/11.25)";
						break;

					case VisioDocumentHelper.GATEWAY_MARKER_OR_SHAPE:

						bpmnFileName = filepath + "gateway_inclusive.emf";
						width = shape.NameID + "!Width*(7.39/15.00)";
						height = shape.NameID + "!Height*(7.39/11.25)";
						break;

					case VisioDocumentHelper.GATEWAY_MARKER_COMPLEX_SHAPE:

						bpmnFileName = filepath + "gateway_complex.emf";
						width = shape.NameID + "!Width*(7.39/15.00)";
						height = shape.NameID + "!Height*(7.39/11.25)";
						break;

					case VisioDocumentHelper.GATEWAY_MARKER_XOR_EVENT_BASED_SHAPE:

						bpmnFileName = filepath + "gateway_exclusive_event.emf";
						width = shape.NameID + "!Width*(7.46/15.00)";
						height = shape.NameID + "!Height*(7.47/11.25)";
						break;

				}
				#endregion   
				
				ImportShape(shape, shapeTypeId, bpmnFileName, shapeName, pinX, pinY, width, height);

			} catch (Exception ex) {
				PMLogger.Instance.ErrorLog(ex.ToString());
			} finally {
				if (visioDocument is VisibleVisioDocument) {
					if (wasSelected)
						visioDocument.Window.Select(shape, (short)VisSelectArgs.visSelect);
					if (selectionChangedHandlerDisabled)
						((VisibleVisioDocument)visioDocument).EnableSelectionChangedEventHandler();
				}
			}
		}    

		private static void ImportEventTriggerOrResultMarker(Shape shape, int triggerTypeStoredInShape, int shapeTypeId) {
			ImportEventTriggerOrResultMarker(shape, triggerTypeStoredInShape, shapeTypeId, false, false);
		}

		/// <summary>
		/// Builds the image path from a base name chosen by trigger type and a suffix chosen by the
		/// parent event kind, then imports it centred and sized as a fraction of the parent.
		/// Example: a message marker on an event 12 mm wide is 12*(4.38/6.00) = 8.76 mm wide.
		/// </summary>
		private static void ImportEventTriggerOrResultMarker(Shape shape, int triggerTypeStoredInShape, int shapeTypeId, bool catchThrowTypeKnown, bool isThrowing) {

			if (triggerTypeStoredInShape == BPMNEvent.EVENTTYPE_NONE) {
				return;
			}

			String filepath = VisioDocumentHelper.GetInstallPath();
			filepath = filepath.TrimEnd(@"\".ToCharArray()) + @"\Images\BPMN\";

			#region set parameters

			string bpmnFileName = string.Empty;
			string shapeName = SHAPE_NAME_TRIGGERMARKER;
			int shapeTypeIdTrigger = VisioDocumentHelper.ST_BPMN_EVENT_TRIGGER_MARKER;

			string pinX = shape.NameID + "!Width*0.5";
			string pinY = shape.NameID + "!Height*0.5";

			string width = string.Empty;
			string height = string.Empty;

			// The base names carry no extension; the .emf suffix is added after the switch.
			switch (triggerTypeStoredInShape) {
				case BPMNEvent.EVENTTYPE_LINK:

					bpmnFileName = filepath + "event_link";
					width = shape.NameID + "!Width*(4.66/6.00)";
					height = shape.NameID + "!Height*(3.80/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_MESSAGE:

					bpmnFileName = filepath + "event_message";
					width = shape.NameID + "!Width*(4.38/6.00)";
					height = shape.NameID + "!Height*(3.23/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_MULTIPLE:

					bpmnFileName = filepath + "event_multiple";
					width = shape.NameID + "!Width*(4.49/6.00)";
					height = shape.NameID + "!Height*(4.32/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_CONDITIONAL:

					bpmnFileName = filepath + "event_conditional";
					width = shape.NameID + "!Width*(3.86/6.00)";
					height = shape.NameID + "!Height*(3.88/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_TIMER:

					bpmnFileName = filepath + "event_timer";
					width = shape.NameID + "!Width*(4.5/6.00)";
					height = shape.NameID + "!Height*(4.5/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_CANCEL:

					bpmnFileName = filepath + "event_cancel";
					width = shape.NameID + "!Width*(4.65/6.00)";
					height = shape.NameID + "!Height*(4.65/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_COMPENSATION:

					bpmnFileName = filepath + "event_compensation";
					width = shape.NameID + "!Width*(4.03/6.00)";
					height = shape.NameID + "!Height*(4.15/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_ERROR:

					bpmnFileName = filepath + "event_error";
					width = shape.NameID + "!Width*(3.48/6.00)";
					height = shape.NameID + "!Height*(4.63/6.00)";
					break;

				case BPMNEvent.EVENTTYPE_TERMINATE:

					bpmnFileName = filepath + "event_terminate";
					width = shape.NameID + "!Width*(4.46/6.00)";
					height = shape.NameID + "!Height*(4.46/6.00)";
					break;                    

                case BPMNEvent.EVENTTYPE_SIGNAL:

                    bpmnFileName = filepath + "event_signal";
                    width = shape.NameID + "!Width*(4.55/6.00)";
                    height = shape.NameID + "!Height*(4.07/6.00)";
                    // Only the signal marker moves off centre: its pin sits at 0.5725 of the
                    // parent's height, slightly above the middle.
                    pinY = shape.NameID + "!Height*0.5725";
                    break;
                
			}
			#endregion

			// Start events always use the catching image and end events the throwing image, both
			// under the plain TriggerMarker name and id. Only intermediate events get a
			// direction-specific name and id, and they count as throwing only when the direction
			// is known and is throwing.
			if (shapeTypeId == VisioDocumentHelper.ST_BPMN_START_EVENT) {
				bpmnFileName += "_catching.emf";

			} else if (shapeTypeId == VisioDocumentHelper.ST_BPMN_EMD_EVENT) {
				bpmnFileName += "_throwing.emf";

			} else if (shapeTypeId == VisioDocumentHelper.ST_BPMN_INTERMEDIATE_EVENT) {

				if (catchThrowTypeKnown && isThrowing) {
					bpmnFileName += "_throwing.emf";
					shapeName = SHAPE_NAME_TRIGGERTHROWINGMARKER;
					shapeTypeIdTrigger = VisioDocumentHelper.ST_BPMN_EVENT_TRIGGER_THROWING_MARKER;

				} else {
					bpmnFileName += "_catching.emf";
					shapeName = SHAPE_NAME_TRIGGERCATCHINGMARKER;
					shapeTypeIdTrigger = VisioDocumentHelper.ST_BPMN_EVENT_TRIGGER_CATCHING_MARKER;
				}
			}

			ImportShape(shape, shapeTypeIdTrigger, bpmnFileName, shapeName, pinX, pinY, width, height);
		}

		/// <summary>
		/// Imports an image file as a sub-shape of the given shape, names it, stores the type id in
		/// Prop.id, and sets its position, size and the seven further cells listed below; the new
		/// sub-shape is returned.
		/// </summary>
		private static Shape ImportShape(Shape shape, int id, string path, string nameU, string pinX, string pinY, string width, string height) {

			Shape subShape = shape.Import(path);
			subShape.NameU = nameU;
			subShape.SendToBack(); // works like a background (do not draw sequenceflows over it)

			ShapeUpdater.UpdateCustomPropertyWithoutQuotes(subShape, "Prop.id", id.ToString());

			// section, row, cell
			short[] arrIndex = new short[]  { 
				1, 1, 0,
				1, 1, 1,
				1, 1, 2,
				1, 1, 3,
				1, 15, 0,
				1, 15, 1,
				1, 15, 4,
				1, 15, 13,
				1, 15, 15,
				1, 15, 12,
				1, 15, 11
			};

			// Matched by position with the triples above: the first four get the position and size
			// formulas, and the remaining seven get the formula 1.
			object[] formulas = new object[]  { 
				pinX            ,
				pinY            ,
				width           ,
				height          ,
				"1"          ,          
				"1"          ,
				"1"          ,
				"1"          ,
				"1"          ,
				"1"          ,
				"1" 
			};

			// Universal syntax lets the mm units and the parent references such as !Width parse
			// the same way in any user-interface language.
			subShape.SetFormulas(ref arrIndex, ref formulas, (short)VisGetSetArgs.visSetUniversalSyntax);

			return subShape;
		}

		/// <summary>
		/// Deletes only sub-shapes whose type id lies in the half-open range from
		/// ST_BPMN_BEGIN_MARKER up to, but not including, ST_BPMN_END_MARKER; other sub-shapes
		/// stay.
		/// </summary>
		private static void RemoveMarkers(Shape shape) {

			ArrayList shapesForDeletion = new ArrayList();
			foreach (Shape subShape in shape.Shapes) {

				int shapeTypeId = VisioDocumentHelper.GetShapeTypeId(subShape);
				if (shapeTypeId >= VisioDocumentHelper.ST_BPMN_BEGIN_MARKER &&
					 shapeTypeId < VisioDocumentHelper.ST_BPMN_END_MARKER) {

					shapesForDeletion.Add(subShape);
				}
			}            

			// Deletion happens after the scan, so the Shapes collection is not changed while it is
			// being enumerated.
			foreach(Shape markerShape in shapesForDeletion) {
				markerShape.Delete();
			}
		}

		/// <summary>
		/// Returns the first type whose flag is set, in the order listed. An event with none of
		/// these flags set is treated as a timer.
		/// </summary>
		private int GetTriggerTypeConstant(BPMNEvent bpmnEvent) {

			if (bpmnEvent.IsEventTypeCancel) {
				return BPMNEvent.EVENTTYPE_CANCEL;

			} else if (bpmnEvent.IsEventTypeCompensation) {
				return BPMNEvent.EVENTTYPE_COMPENSATION;

			} else if (bpmnEvent.IsEventTypeConditional) {
				return BPMNEvent.EVENTTYPE_CONDITIONAL;

			} else if (bpmnEvent.IsEventTypeError) {
				return BPMNEvent.EVENTTYPE_ERROR;

			} else if (bpmnEvent.IsEventTypeLink) {
				return BPMNEvent.EVENTTYPE_LINK;

			} else if (bpmnEvent.IsEventTypeMessage) {
				return BPMNEvent.EVENTTYPE_MESSAGE;

			} else if (bpmnEvent.IsEventTypeMultiple) {
				return BPMNEvent.EVENTTYPE_MULTIPLE;

			} else if (bpmnEvent.IsEventTypeNone) {
				return BPMNEvent.EVENTTYPE_NONE;

			} else if (bpmnEvent.IsEventTypeSignal) {
				return BPMNEvent.EVENTTYPE_SIGNAL;

			} else if (bpmnEvent.IsEventTypeTerminate) {
				return BPMNEvent.EVENTTYPE_TERMINATE;

			} else {
				return BPMNEvent.EVENTTYPE_TIMER;
			}
		}

		#endregion
	}
}
