using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using static PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute;
using PelvoLin.ProcessModeler.Addin;
using PelvoLin.ProcessModeler.Addin.Documentation;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
	/// <summary>
	/// This pattern produces a list of element documentation in Word. It is the
	/// default pattern.
	/// </summary>
	public class GenericListPattern : DocumentPattern
	{

		/// <summary>
		/// This is the type key written into the pattern string by WriteToString.
		/// </summary>
		public const string DOCPATTERN_GENERIC = "generic";

		/// <summary>
		/// Constructor 
		/// </summary>
		/// <param name="parameters">The parameters.</param>
		/// <param name="visioDocument">The visio doc.</param>
		public GenericListPattern(Hashtable parameters, VisioDocument visioDocument) : base(visioDocument)
		{
			//Parameters
			this.parameters = parameters;

			//Read the pattern parameters
			ReadParameters(parameters);
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public GenericListPattern(VisioDocument visioDocument) : base(visioDocument)
		{
			//Nothing to do
		}

		/// <summary>
		/// Copy Constructor
		/// </summary>
		/// <param name="other">The other pattern object</param>
		public GenericListPattern(GenericListPattern other) : base(other)
		{
			//Nothing to do
		}



		/// <summary>
		/// The name of the pattern 
		/// </summary>
		public override string Name
		{
			get
			{
				// The display name is looked up from resources on every read, so it follows the
				// current localization.
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.generic");
			}
		}

		/// <summary>
		/// Initiate the documentation process
		/// </summary>
		public override bool CreatePreviewDocumentation()
		{
			ArrayList visualList = new ArrayList();
			visualList.Add(BPMNElementFactory.GetInstance().CreateStartEvent());
			visualList.Add(BPMNElementFactory.GetInstance().CreateIntermediateEvent());
			visualList.Add(BPMNElementFactory.GetInstance().CreateEndEvent());
			visualList.Add(BPMNElementFactory.GetInstance().CreateTask());
			visualList.Add(BPMNElementFactory.GetInstance().CreateCollapsedSubProcess());
			visualList.Add(BPMNElementFactory.GetInstance().CreateExpandedSubProcess());
			visualList.Add(BPMNElementFactory.GetInstance().CreateGateway());
			visualList.Add(BPMNElementFactory.GetInstance().CreateSequenceFlow());
			visualList.Add(BPMNElementFactory.GetInstance().CreateMessageFlow());
			visualList.Add(BPMNElementFactory.GetInstance().CreateTextAnnotation());
			visualList.Add(BPMNElementFactory.GetInstance().CreateAssociation());
			visualList.Add(BPMNElementFactory.GetInstance().CreateDataObject());
			visualList.Add(BPMNElementFactory.GetInstance().CreateGroup());
			visualList.Add(BPMNElementFactory.GetInstance().CreatePool());
			visualList.Add(BPMNElementFactory.GetInstance().CreateLane());

			// The preview block spans from the original start to the end after the inserted
			// paragraph; this span is hidden afterwards so the sample listing does not show in the
			// printed document.
			int startPostion = WordRange.Start;
			WordRange.InsertParagraphAfter();

			int endPosition = WordRange.End;
			WordRange.Start = WordRange.End;
			
			if (visualList.Count > 0)
			{
				foreach (BPMNElement element in visualList)
				{
					//Check if element ok
					if (SelectedElementTypes == null || SelectedElementTypes.IsElementSelected(element))
					{
						try
						{
							this.VisioDocument.Doclets.CopyDocletAsRange(this, element);
							WordRange.Paste();
							UpdateOutlineLevel(WordRange.Duplicate,OutlineLevel);
							// Collapsing the range to its end makes the next paste land after this
							// one rather than replacing it.
							WordRange.Start = WordRange.End;
						}
						catch (Exception)
						{
							// On failure a marker text is inserted instead and the range still
							// advances, so one bad element does not stop the rest of the preview.
							WordRange.InsertAfter("<error during insertion of element>");	
							WordRange.Start = WordRange.End;
						}
					}

				}
			}

			// A duplicate is used so that hiding the font on the preview span leaves WordRange's
			// own start and end untouched.
			Interop.Word.Range r = WordRange.Duplicate;
			r.Start = startPostion;
			r.End = endPosition;
			r.Font.Hidden = 1;

			// Moving WordRange back to the start leaves the caller positioned before the hidden
			// preview, not after it.
			WordRange.Start = startPostion;

			return true;
		}



		/// <summary>
		/// Creates the document with the given pattern for the elements of the diagram.
		/// </summary>
		/// <param name="diagram">The diagram.</param>
		/// <returns></returns>
		public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
		{

			ArrayList combinedBPElement = new ArrayList();
			
			// Unlike the process level and selection variants, this loop neither skips null
			// elements nor removes duplicates, so an element returned twice is documented twice.
			foreach (BPMNElement element in this.VisioDocument.VisioDocumentHelper.GetAllElementsByDiagram(diagram, Recursive))
			{
				if (SelectedElementTypes == null || SelectedElementTypes.IsElementSelected(element))
				{
					// Processes themselves are never listed; only the elements inside them are.
					if (!(element is BPMNProcess))
					{
						//check if onlynumbered is set and no numbering present
						if (!OnlyNumbered || element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ID) != null)
						{
							//check if onlyVisible is set and one if its shapes is visibleOnDiagram
							if (!OnlyVisible || this.VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(element))
							{
								combinedBPElement.Add(element);
							}
						}
					}
				}
			}

			// sort list
			combinedBPElement.Sort(SortComparer);
			// Sorting happens after all filters, so the comparer only sees elements that will be
			// written.
			return ProcessElements(combinedBPElement);
		}

		/// <summary>
		/// Creates the document with the given pattern for the elements of the process level.
		/// </summary>
		/// <param name="processLevelId">The process level id.</param>
		/// <returns></returns>
		public override bool CreateDocumentationForProcessLevel(String processLevelId)
		{

			ArrayList combinedBPElement = new ArrayList();
			
			foreach (BPMNElement element in this.VisioDocument.VisioDocumentHelper.GetAllElementsByProcessLevel(processLevelId, Recursive))
			{
				if (element != null)
				{
					if (SelectedElementTypes == null || SelectedElementTypes.IsElementSelected(element))
					{
						if (!(element is BPMNProcess))
						{
							//check if onlynumbered is set and no numbering present
							if (!OnlyNumbered || element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ID) != null)
							{
								//check if onlyVisible is set and one if its shapes is visibleOnDiagram
								if (!OnlyVisible || this.VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(element))
								{
									// An element can be reached more than once when the level is
									// read recursively; the Contains check keeps each element
									// once, at a cost that grows with the square of the list
									// length.
									if (!combinedBPElement.Contains(element))
										combinedBPElement.Add(element);
								}
							}
						}
					}
				}
			}

			// sort list
			combinedBPElement.Sort(SortComparer);
			return ProcessElements(combinedBPElement);
		}

		/// <summary>
		/// Creates documentation for the selection.
		/// </summary>
		/// <param name="list">The list.</param>
		/// <returns></returns>
		public override bool CreateDocumentationForSelection(ArrayList list)
		{

			ArrayList combinedBPElement = new ArrayList();
			
			foreach (BPMNElement element in this.VisioDocument.VisioDocumentHelper.GetAllElementsBySelection(list, Recursive))
			{
				if (SelectedElementTypes == null || SelectedElementTypes.IsElementSelected(element))
				{
					if (!(element is BPMNProcess))
					{
						//check if onlynumbered is set and no numbering present
						if (!OnlyNumbered || element.GetSystemDefinedAttributeByType(SystemDefinedAttribute.AttributeType.ID) != null)
						{
							//check if onlyVisible is set and one if its shapes is visibleOnDiagram
							if (!OnlyVisible || this.VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(element))
							{
								if (!combinedBPElement.Contains(element))
									combinedBPElement.Add(element);
							}
						}
					}
				}
			}

			// sort list
			combinedBPElement.Sort(SortComparer);
			return ProcessElements(combinedBPElement);
		}

		/// <summary>
		/// Converts this pattern object to a string to be shown in the UI. Meaningful strings that is.
		/// </summary>
		/// <param name="writeErrors">if set to <c>true</c> [write errors].</param>
		/// <returns>
		/// a pattern string object
		/// </returns>
		public override String WriteToString(bool writeErrors)
		{
			// The base string is appended after the type entry, then trailing semicolons are
			// trimmed before the closing marker, e.g. "%%PATTERN;type=generic;a=1;" becomes
			// "%%PATTERN;type=generic;a=1%%".
			String s = "%%PATTERN;type=generic;" + base.WriteToString(writeErrors);
			s = s.TrimEnd(";".ToCharArray());
			s += "%%";
			return s;
		}

		/// <summary>
		/// Processes single element to be added to the list
		/// </summary>
		/// <param name="element">One element</param>
		public override void ProcessElement(BPMNElement element)
		{
			try
			{
				// Add doclet
				this.VisioDocument.Doclets.CopyDocletAsRange(this, element);
				WordRange.Paste();
				// Substitute attributes
				this.VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, (BPMNObject)element, true);
				// Substitute recursive variables (based on preferences setting)
				if (Preference.Preferences.Instance.GetBool(Preference.Preferences.EntryId.ProcessDocExpandAttributeVariables))
				{
					// This second pass runs only when the preference is set; it substitutes again
					// on the same range, so attribute values that themselves hold variables get
					// expanded one more level.
					this.VisioDocument.Doclets.SubstituteAttributes(WordDocument, WordRange.Duplicate, (BPMNObject)element, true);
				}

				UpdateOutlineLevel(WordRange.Duplicate,OutlineLevel);
				// Collapsing to the end keeps the next element's doclet from overwriting this one.
				WordRange.Start = WordRange.End;
			}
			catch (Exception)
			{
				PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert element for Activity Pattern: " + element.GetName());
				// Inserting the marker can itself fail, so it has its own handler; the error is
				// only logged and the method never throws.
				try
				{
					WordRange.InsertAfter("<error during insertion of element>");
					WordRange.Start = WordRange.End;
				}
				catch (Exception)
				{
					PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert anything for Activity Pattern: " + element.GetName());
				}
			}
		}

		/// <summary>
		/// Clones this instance. This is required to prevent modifications to the patterns being passed around.
		/// </summary>
		/// <returns>a cloned instance</returns>
		public override DocumentPattern Clone()
		{
			// The copy constructor gives callers their own instance, so changes made through one
			// holder do not reach the pattern others hold.
			return new GenericListPattern(this);
		}
	}
}
