/*
 * Generates Word documentation grouped by lane. Each entry point collects the starting lanes,
 * sorts them with SortComparer, flattens them through PrepareElements and hands the list to
 * ProcessElements. PrepareElements puts lanes, optional sublanes, lane contents and optional
 * subprocess contents into one ordered list, and records in outlineLevels the heading level for
 * each element id. ProcessElement pastes an element's doclet into WordRange, fills in its
 * attributes and applies the level recorded for its id. The hierarchical setting is read by
 * ReadParameters and written back by WriteToString.
 */
using System;
using System.Collections;
using System.Diagnostics;

using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Common.Localization;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
	public class LanePattern : DocumentPattern
	{

		public const string DOCPATTERN_LANE = "lane";

		private bool hierarchical = false;
		/// <summary>
		/// Maps element id to outline level. The table lives on the instance and these methods
		/// never clear it, so across calls on the same instance an id keeps the level from its
		/// first recording and is listed only once.
		/// </summary>
		private Hashtable outlineLevels = new Hashtable();
		
		public LanePattern(Hashtable parameters, VisioDocument visioDocument)
			: base(visioDocument)
		{
			this.parameters = parameters;
			ReadParameters(parameters);
		}
		
		public LanePattern(VisioDocument visioDocument)
			: base(visioDocument)
		{
		}

		/// <summary>
		/// Copies only the hierarchical flag here; the copy gets its own empty outlineLevels table
		/// from the field initializer.
		/// </summary>
		public LanePattern(LanePattern other) : base(other)
		{
			Hierarchical = other.Hierarchical;
		}


		public override string Name
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.lane");
			}
		}

		public bool Hierarchical
		{
			get
			{
				return hierarchical;
			}

			set
			{
				hierarchical = value;
			}
		}


		/// <summary>
		/// Flattens elements depth first: each kept element is followed by its sublanes (when
		/// Hierarchical), then its lane contents, then its subprocess contents (when Recursive).
		/// Example with OutlineLevel 1, Hierarchical set, and lane A holding sublane B, which holds
		/// task T: A gets level 1, B gets 2 and T gets 3.
		/// </summary>
		private ArrayList PrepareElements(ICollection elements, int currentOutlineLevel)
		{
			ArrayList result = new ArrayList();

			foreach (BPMNElement e in elements)
			{
				// A filtered element is skipped together with everything below it, because the
				// continue also bypasses the expansions further down.
				if (SelectedElementTypes != null && !SelectedElementTypes.IsElementSelected(e))
				{
					continue;
				}
				if (e is BPMNProcess)
				{
					continue;
				}
				if (OnlyNumbered && e.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.Number) == null)
				{
					continue;
				}
				if (OnlyVisible && !VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(e))
				{
					continue;
				}

				
				// Only the first occurrence is listed and keeps its level. An element reached
				// again is not listed twice, but the lane and subprocess expansions below still
				// run for it.
				if (!outlineLevels.ContainsKey(e.GetId()))
				{
					result.Add(e);
					outlineLevels.Add(e.GetId(), currentOutlineLevel);					
				}

				//Hierarchical
				if (e is BPMNLane)
				{
					BPMNLane lane = (BPMNLane) e;

					if (Hierarchical)
					{
						ArrayList sublanes = new ArrayList();
						// Sublanes are found by scanning the whole element model for lanes whose
						// parent equals this lane.
						foreach (BPMNElement le in this.VisioDocument.ElementModel.Elements)
						{
							if (le is BPMNLane && ((BPMNLane) le).GetParentLane() != null && ((BPMNLane) le).GetParentLane().Equals(lane))
							{
								sublanes.Add(le);
							}
						}

						if (sublanes.Count > 0)
						{
							sublanes.Sort(SortComparer);
							ArrayList preparedSubLanes = PrepareElements(sublanes, currentOutlineLevel + 1);
							if (preparedSubLanes != null)
							{
								result.AddRange(preparedSubLanes);
							}
						}
					}

					ArrayList laneElements = new ArrayList();
					// Flow objects and artifacts count as lane contents when any of their lanes
					// equals this one, and they get a level one below the lane.
					foreach (BPMNElement le in this.VisioDocument.ElementModel.Elements)
					{
						if (le is BPMNFlowObject)
						{
							foreach (BPMNLane bpmnLane in ((BPMNFlowObject) le).GetLanes())
							{
								if (bpmnLane.Equals(lane))
								{
									laneElements.Add(le);
								}
							}
						}

						if (le is BPMNArtifact)
						{
							foreach (BPMNLane bpmnLane in ((BPMNArtifact) le).GetLanes())
							{
								if (bpmnLane.Equals(lane))
								{
									laneElements.Add(le);
								}
							}
						}
					}

					if (laneElements.Count > 0)
					{
						laneElements.Sort(SortComparer);
						ArrayList preparedLaneElements = PrepareElements(laneElements, currentOutlineLevel + 1);
						if (preparedLaneElements != null)
						{
							result.AddRange(preparedLaneElements);
						}
					}
				}

				if (Recursive && e is BPMNSubProcess)
				{
					BPMNSubProcess s = (BPMNSubProcess) e;
					// Subprocess contents stay on the subprocess's level unless Hierarchical is
					// set, in which case they go one level below. Lanes inside the subprocess are
					// dropped so they are not expanded from here.
					int subOutlineLevel = currentOutlineLevel;
					if (Hierarchical)
					{
						subOutlineLevel += 1;
					}

					ArrayList subElements = new ArrayList(s.GetGraphicalElements());
					// Enumerates a clone, because removing items from the list being enumerated
					// would throw.
					ArrayList subElementsClone = (ArrayList) subElements.Clone();

					foreach (BPMNElement le in subElementsClone)
					{
						if (le is BPMNLane)
						{
							subElements.Remove(le);
						}
					}

					if (subElements.Count > 0)
					{
						subElements.Sort(SortComparer);
						ArrayList preparedSubElements = PrepareElements(subElements, subOutlineLevel);
						if (preparedSubElements != null)
						{
							result.AddRange(preparedSubElements);
						}
					}
				}

			}

			return result;
		}

		/// <summary>
		/// Writes one sample of each element type from the doclets, without attribute substitution,
		/// then hides the pattern's own text.
		/// </summary>
		public override bool CreatePreviewDocumentation()
		{
			ArrayList list = new ArrayList();
			list.Add(BPMNElementFactory.GetInstance().CreateLane());
			list.Add(BPMNElementFactory.GetInstance().CreateStartEvent());
			list.Add(BPMNElementFactory.GetInstance().CreateIntermediateEvent());
			list.Add(BPMNElementFactory.GetInstance().CreateEndEvent());
			list.Add(BPMNElementFactory.GetInstance().CreateTask());
			list.Add(BPMNElementFactory.GetInstance().CreateCollapsedSubProcess());
			list.Add(BPMNElementFactory.GetInstance().CreateExpandedSubProcess());
			list.Add(BPMNElementFactory.GetInstance().CreateGateway());
			list.Add(BPMNElementFactory.GetInstance().CreateSequenceFlow());
			list.Add(BPMNElementFactory.GetInstance().CreateMessageFlow());
			list.Add(BPMNElementFactory.GetInstance().CreateTextAnnotation());
			list.Add(BPMNElementFactory.GetInstance().CreateAssociation());
			list.Add(BPMNElementFactory.GetInstance().CreateDataObject());
			list.Add(BPMNElementFactory.GetInstance().CreateGroup());

			// Remembers where the pattern text starts and, after adding a paragraph, collapses the
			// range to its end so the samples are pasted after it.
			int start = WordRange.Start;
			WordRange.InsertParagraphAfter();
			int end = WordRange.End;
			WordRange.Start = WordRange.End;
			
			if (list != null && list.Count > 0)
			{
				foreach (BPMNElement element in list)
				{
					if (SelectedElementTypes != null && !SelectedElementTypes.IsElementSelected(element))
					{
						continue;
					}
				
					// Lanes sit on the pattern level and every other sample sits one level below.
					int currentOutlineLevel = OutlineLevel;
					if (!(element is BPMNLane))
					{
						currentOutlineLevel += 1;
					}

					try
					{
						VisioDocument.Doclets.CopyDocletAsRange(this, element); 
						WordRange.Paste();
						
						UpdateOutlineLevel(WordRange.Duplicate, currentOutlineLevel);						
						WordRange.Start = WordRange.End;
					}
					catch {
						WordRange.InsertAfter("<error during insertion of element>");
						WordRange.Start = WordRange.End;
					}
				}
			}

			// Hides the span from the recorded start to the end captured after the added
			// paragraph, then moves the range start back so the range covers the whole output.
			Interop.Word.Range dimmRange = WordRange.Duplicate;
			dimmRange.Start = start;
			dimmRange.End = end;
			dimmRange.Font.Hidden = 1;

			WordRange.Start = start;

			return true;
		}

		public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
		{
			ArrayList lanes = new ArrayList();
			foreach (BPMNElement bpmnElement in VisioDocument.VisioDocumentHelper.GetAllElementsByDiagram(diagram, Recursive))
			{
				if (bpmnElement is BPMNLane)
				{
					// With Hierarchical set, only top-level lanes start the walk, since
					// PrepareElements reaches sublanes itself. Otherwise every lane starts at the
					// pattern level.
					if (Hierarchical == false ||
                       (Hierarchical == true && ((BPMNLane) bpmnElement).GetParentLane() == null))
					{
						lanes.Add(bpmnElement);
					}
				}				
			}
			lanes.Sort(SortComparer);

			ArrayList list = PrepareElements(lanes, OutlineLevel);

			return ProcessElements(list);
		}

		
		public override bool CreateDocumentationForProcessLevel(String processLevelId)
		{
			ArrayList lanes = new ArrayList();
			foreach (BPMNElement bpmnElement in VisioDocument.VisioDocumentHelper.GetAllElementsByProcessLevel(processLevelId, Recursive))
			{
				if (bpmnElement is BPMNLane)
				{
					BPMNLane currentLane = ((BPMNLane) bpmnElement).GetParentLane();
					// In hierarchical mode, a lane starts the walk when it has no parent or when
					// its parent's logical id differs from processLevelId.
					if (Hierarchical == true)
					{
						if ( currentLane == null ||
                        (currentLane != null && !VisioDocument.VisioDocumentHelper.GetLogicalIdByElement(currentLane).Equals(processLevelId)))
						{	
							lanes.Add(bpmnElement);
						}
					}
					else
					{
						lanes.Add(bpmnElement);		
					}
				}
			}
			lanes.Sort(SortComparer);

			ArrayList list = PrepareElements(lanes, OutlineLevel);

			return ProcessElements(list);
		}
				
		public override bool CreateDocumentationForSelection(ArrayList list)
		{
			ArrayList lanes = new ArrayList();
			foreach (BPMNElement bpmnElement in VisioDocument.VisioDocumentHelper.GetAllElementsBySelection(list, Recursive))
			{
				if (bpmnElement is BPMNLane)
				{
					lanes.Add(bpmnElement);
				}				
			}

			// Lanes whose parent is also selected are dropped, so they appear once under their
			// parent instead of again at the top level.
			if (Hierarchical == true)
			{
				ArrayList toBeRemoved = new ArrayList();
				foreach (BPMNLane bpmnLane in lanes)
				{
					if (bpmnLane.GetParentLane() != null && lanes.Contains(bpmnLane.GetParentLane()))
					{
						toBeRemoved.Add(bpmnLane);
					}
				}

				foreach (BPMNLane bpmnLane in toBeRemoved)
				{
					lanes.Remove(bpmnLane);
				}
			}
			
			lanes.Sort(SortComparer);

			ArrayList prepList = PrepareElements(lanes, OutlineLevel);

			return ProcessElements(prepList);
		}
	
		

		public override void ReadParameters(Hashtable parameters)
		{
			base.ReadParameters(parameters);

			// Only the hierarchical key is read here and other keys are left to the base class. An
			// absent key leaves the current value unchanged.
			foreach (String key in parameters.Keys)
			{
				if (key.Equals("hierarchical"))
				{
					Hierarchical = DocumentPattern.GetBoolByString(parameters[key]);
				}
			}
		}

		public override string WriteToString(bool writeErrors)
		{
			// With Hierarchical set, the text ends in ";hierarchical=true" followed by "%%".
			// Trailing semicolons are trimmed before the closing "%%", and false is never written,
			// so reading it back leaves the default false.
			string s = "%%PATTERN;type="+DOCPATTERN_LANE+";"+base.WriteToString(writeErrors);

			
			if (Hierarchical)
			{
				s += ";hierarchical="+Hierarchical.ToString().ToLower();
			}

			s = s.TrimEnd(";".ToCharArray()) + "%%";
			return s;
		}

		public override void ProcessElement(BPMNElement element)
		{
			try
			{
				VisioDocument.Doclets.CopyDocletAsRange(this, element);
				WordRange.Paste();
				VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);
				if (Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables))
				{
					// Expansion 2nd level
					// allow to creep in variables
					VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, element, true);
				}

				// Reads the level recorded by PrepareElements or by the pool branch below. An id
				// missing from outlineLevels makes the unboxing throw, and the catch below turns
				// that into a logged placeholder.
				UpdateOutlineLevel(WordRange.Duplicate, (int) outlineLevels[element.GetId()]);
				// Collapsing the range to its end makes the next insertion follow this element.
				WordRange.Start = WordRange.End;

				if (element is BPMNPool)
				{
					BPMNPool pool = (BPMNPool) element;
					// A pool is followed by its incoming and then its outgoing message flows. Each
					// group gets its own localized heading only when it is non-empty, and each
					// flow is written by a recursive call.
					ICollection msgFlows = pool.GetIncomingMessageFlows();
					if (msgFlows.Count > 0)
					{
						//insert heading for 'incoming messages'
						WordRange.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool.incomingmessages");
						WordRange.Paragraphs.OutlineDemote();
						WordRange.InsertParagraphAfter();
						WordRange.Start = WordRange.End;

						foreach (BPMNMessageFlow msgFlow in msgFlows)
						{
							// Message flows sit two levels under the pool, one below the heading
							// that was demoted under it. An id already present, for example a flow
							// seen before, has its level set again.
							outlineLevels[msgFlow.GetId()] = (int)outlineLevels[pool.GetId()] + 2;
							ProcessElement(msgFlow);
						}
					}

					msgFlows = pool.GetOutgoingMessageFlows();
					if (msgFlows.Count > 0)
					{
						//insert heading for 'outgoing messages'
						WordRange.Text = CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.pool.outgoingmessages");
						WordRange.Paragraphs.OutlineDemote();
						WordRange.InsertParagraphAfter();
						WordRange.Start = WordRange.End;

						foreach (BPMNMessageFlow msgFlow in msgFlows)
						{
							// Outgoing flows use the same level rule as incoming flows.
							outlineLevels[msgFlow.GetId()] = (int)outlineLevels[pool.GetId()] + 2;
							ProcessElement(msgFlow);
						}
					}

				}
			
			}
			catch 
			{
				// Any failure while writing the element is logged and a placeholder is inserted.
				// If even that insertion fails, a second log line is the only trace.
				PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert element for Activity Pattern: " + element.GetName());
				try 
				{
					WordRange.InsertAfter("<error during insertion of element>");
					WordRange.Start = WordRange.End;
				}
				catch
				{
					PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert anything for Activity Pattern: " + element.GetName());
				}
			}
		}

		/// <summary>
		/// Returns a new pattern built through the copy constructor, with a fresh outlineLevels
		/// table.
		/// </summary>
		public override DocumentPattern Clone()
		{
			return new LanePattern(this);
		}

	}
}
