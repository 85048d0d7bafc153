using System;
using System.Collections;
using PelvoLin.ProcessModeler.Common.Localization;
using BPMNElement = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElement;
using BPMNObject = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNObject;
using BPMNProcess = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNProcess;
using CoreResourceHelper = PelvoLin.ProcessModeler.Core.Util.CoreResourceHelper;
using BPMNElementFactory = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNElementFactory;
using BPMNSubProcess = PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNSubProcess;
using BPMNDiagram = PelvoLin.ProcessModeler.Core.ObjectModel.BPMNDiagram;
using AttributeType = PelvoLin.ProcessModeler.Core.ObjectModel.SystemDefinedAttribute.AttributeType;
using Preferences = PelvoLin.ProcessModeler.Addin.Preference.Preferences;
using PMLogger = PelvoLin.ProcessModeler.Common.Logger.PMLogger;
using BPMNActivity = PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject.BPMNActivity;

namespace PelvoLin.ProcessModeler.Addin.Documentation.Patterns
{
	/// <summary>
	/// A pattern to document a set of activities.
	/// </summary>
	public class ActivityPattern : DocumentPattern
	{
		/// <summary>
		/// Piece of pattern: activity element.
		/// </summary>
		public const string DOCPATTERN_ACTIVITY = "activity";

		/// <summary>
		/// Defines whether the pattern must insert the elements hierarchically, i.e. that subprocesses
		/// are expanded and labelled according to their shown nesting level.
		/// </summary>
		private bool hierarchical;

		/// <summary>
		/// Keeps track of the outline level of the elements.
		/// </summary>
		private readonly Hashtable outlineLevels = new Hashtable();
		
		/// <summary>
		/// Creates a new instance of the pattern.
		/// </summary>
		/// <param name="parameters">The parameters to fill the pattern with.</param>
		/// <param name="visioDocument">The VisioDocument the pattern refers to.</param>
		public ActivityPattern(Hashtable parameters, VisioDocument visioDocument) : base(visioDocument)
		{
			// Stored before ReadParameters runs, so the base sees the same table.
			this.parameters = parameters;
			this.ReadParameters(parameters);
		}

		/// <summary>
		/// Creates a new instance of the pattern;
		/// </summary>
		/// <param name="visioDocument">The VisioDocument the pattern refers to.</param>
		public ActivityPattern(VisioDocument visioDocument)
			: base(visioDocument)
		{ }

		/// <summary>
		/// Creates a copied instance of another pattern.
		/// </summary>
		/// <param name="other">The other pattern to copy.</param>
		public ActivityPattern(ActivityPattern other) : base(other)
		{
			// Only the flag is copied; the clone starts with an empty outline-level table.
			this.Hierarchical = other.Hierarchical;
		}

		/// <summary>
		/// Returns the pattern type.
		/// </summary>
		public override string Name
		{
			get
			{
				return CoreResourceHelper.Instance.GetStringValue("pm.processdoc.pattern.activity");
			}
		}

		/// <summary>
		/// Gets or sets the boolean parameter signifying, whether the output of the pattern
		/// should be done by an outline hierarchical layout or by plain sorting.
		/// </summary>
		public bool Hierarchical
		{
			get
			{
				return this.hierarchical;
			}
			set
			{
				this.hierarchical = value;
			}
		}

		/// <summary>
		/// Prepares the specific element collection to be printed using the ActivityPattern.
		/// It goes recursive into subprocesses according to the Recursive-Attribute
		/// and removes activities, which aren't to be printed.
		/// </summary>
		/// <param name="elements">The elements of the pattern.</param>
		/// <param name="currentOutlineLevel">The current outline level.</param>
		/// <returns>An ArrayList with all elements to print.</returns>
		private ArrayList PrepareElements(ICollection elements, int currentOutlineLevel)
		{
			ArrayList prepList = new ArrayList();
			foreach (BPMNElement elem in elements)
			{
				// Keeps only activities that the type selection allows; a null selection lets
				// every activity through.
				if (!(elem is BPMNActivity) || (SelectedElementTypes != null && !SelectedElementTypes.IsElementSelected(elem)))
				{
					continue;
				}
				// Processes are dropped even when they pass the activity test above.
				if (elem is BPMNProcess)
				{
					continue;
				}
				// With OnlyNumbered set, elements without an IdCounter attribute are left out.
				if (OnlyNumbered && (elem.GetSystemDefinedAttributeByType(AttributeType.IdCounter) == null))
				{
					continue;
				}
				if (OnlyVisible && !this.VisioDocument.VisioDocumentHelper.IsAnyShapeOfElementVisible(elem))
				{
					continue;
				}
				prepList.Add(elem);
				// Hashtable.Add throws ArgumentException if an element id is already in the table,
				// so each element may be reached only once per pattern instance. ProcessElement
				// later reads its outline level from here.
				this.outlineLevels.Add(elem.GetId(), currentOutlineLevel);

				// Children are appended right after their subprocess, so the list reads parent
				// then children. A skipped subprocess also skips its whole subtree.
				if (Recursive && elem is BPMNSubProcess)
				{
					BPMNSubProcess subProc = (BPMNSubProcess)elem;
					// Levels only deepen when Hierarchical is set. With OutlineLevel 1, children
					// are at 2 and grandchildren at 3; otherwise every element stays at 1.
					int subOutlineLevel = currentOutlineLevel;
					if (Hierarchical)
					{
						subOutlineLevel++;
					}
					ArrayList subElements = new ArrayList(subProc.GetGraphicalElements());
					if (subElements.Count > 0)
					{
						// Children are sorted here because the caller's sort only covers the top
						// level.
						subElements.Sort(SortComparer);
						ArrayList resultElements = this.PrepareElements(subElements, subOutlineLevel);
						// PrepareElements never returns null, so the check always passes.
						if (resultElements != null)
							prepList.AddRange(resultElements);
					}
				}
			}
			return prepList;
		}

		/// <summary>
		/// Fills the preview document and the Doclets.
		/// </summary>
		/// <returns>True for success.</returns>
		public override bool CreatePreviewDocumentation()
		{
			// make the example elements
			ArrayList elements = new ArrayList();
			elements.Add(BPMNElementFactory.GetInstance().CreateCollapsedSubProcess());
			elements.Add(BPMNElementFactory.GetInstance().CreateExpandedSubProcess());
			elements.Add(BPMNElementFactory.GetInstance().CreateTask());
			elements.Add(BPMNElementFactory.GetInstance().CreateStartEvent());
			elements.Add(BPMNElementFactory.GetInstance().CreateIntermediateEvent());
			elements.Add(BPMNElementFactory.GetInstance().CreateEndEvent());
			elements.Add(BPMNElementFactory.GetInstance().CreateGateway());
			elements.Add(BPMNElementFactory.GetInstance().CreateSequenceFlow());
			elements.Add(BPMNElementFactory.GetInstance().CreateMessageFlow());
			elements.Add(BPMNElementFactory.GetInstance().CreateTextAnnotation());
			elements.Add(BPMNElementFactory.GetInstance().CreateAssociation());
			elements.Add(BPMNElementFactory.GetInstance().CreateDataObject());
			elements.Add(BPMNElementFactory.GetInstance().CreateGroup());
			elements.Add(BPMNElementFactory.GetInstance().CreatePool());
			elements.Add(BPMNElementFactory.GetInstance().CreateLane());

			// Adds an extra paragraph before the examples; it is hidden at the end.
			int startHidden = this.WordRange.Start;
			this.WordRange.InsertParagraphAfter();
			int endHidden = this.WordRange.End;
			// Collapses the range to its end so the next paste appends rather than overwrites.
			this.WordRange.Start = this.WordRange.End;

			// print the elements
			if(elements != null && elements.Count > 0)
			{
				foreach(BPMNElement elem in elements)
				{
					if(this.SelectedElementTypes != null &&
						!this.SelectedElementTypes.IsElementSelected(elem))
					{
						continue;
					}
					int currOutlineLevel = this.OutlineLevel;
					// Mimics nesting in the preview: with Hierarchical set, non-subprocess samples
					// are indented one level below the subprocess samples.
					if (this.Hierarchical && !(elem is BPMNSubProcess))
					{
						currOutlineLevel++;
					}

					// A failing sample gets a placeholder text, so the rest of the preview is
					// still built.
					try
					{
						this.VisioDocument.Doclets.CopyDocletAsRange(this, elem);
						this.WordRange.Paste();
						this.UpdateOutlineLevel(this.WordRange.Duplicate, currOutlineLevel);
						this.WordRange.Start = this.WordRange.End;
					}
					catch
					{
						this.WordRange.InsertAfter("<error during insertion of element>");
						this.WordRange.Start = this.WordRange.End;
					}
				}
			}

			// hide the first example paragraph
			Interop.Word.Range oldRange = this.WordRange.Duplicate;
			// Hides the paragraph inserted before the examples.
			oldRange.Start = startHidden;
			oldRange.End = endHidden;
			oldRange.Font.Hidden = 1;
			// Moves the range start back, so WordRange again spans the hidden paragraph and the
			// whole preview.
			this.WordRange.Start = startHidden;
			return true;
		}

		/// <summary>
		/// Creates the pattern documentation for a diagram.
		/// </summary>
		/// <param name="diagram">The diagram to document.</param>
		/// <returns>True for success.</returns>
		public override bool CreateDocumentationForDiagram(BPMNDiagram diagram)
		{
			ArrayList elements = new ArrayList(this.VisioDocument.VisioDocumentHelper.GetAllElementsByDiagram(diagram, false));
			// The pre-sort decides the order in which PrepareElements visits elements, and so the
			// parent-then-children order used in hierarchical output.
			elements.Sort(SortComparer);
			ArrayList prepList = this.PrepareElements(elements, this.OutlineLevel);
			// Flat output is sorted again, which breaks the parent-then-children grouping.
			if(!Hierarchical)
			{
				prepList.Sort(SortComparer);
			}
			return this.ProcessElements(prepList);
		}

		/// <summary>
		/// Creates the pattern documentation for a process level.
		/// </summary>
		/// <param name="processLevelId">The process level's ID.</param>
		/// <returns>True for success.</returns>
		public override bool CreateDocumentationForProcessLevel(string processLevelId)
		{
			ArrayList elements = new ArrayList(this.VisioDocument.VisioDocumentHelper.GetAllElementsByProcessLevel(processLevelId, false));
			elements.Sort(SortComparer);
			ArrayList prepList = this.PrepareElements(elements, this.OutlineLevel);
			if (!Hierarchical)
			{
				prepList.Sort(SortComparer);
			}
			return this.ProcessElements(prepList);
		}

		/// <summary>
		/// Creates the pattern documentation for a selection.
		/// </summary>
		/// <param name="list">The selection of visio elements to document.</param>
		/// <returns>True for success.</returns>
		public override bool CreateDocumentationForSelection(ArrayList list)
		{
			ArrayList elements = new ArrayList(this.VisioDocument.VisioDocumentHelper.GetAllElementsBySelection(list, false));
			elements.Sort(SortComparer);
			ArrayList prepList = this.PrepareElements(elements, this.OutlineLevel);
			if (!Hierarchical)
			{
				prepList.Sort(SortComparer);
			}
			return this.ProcessElements(prepList);
		}

		/// <summary>
		/// Reads the parameters from a string-to-string-hashtable.
		/// </summary>
		/// <param name="parameters">The hashtable with the parameters.</param>
		public override void ReadParameters(Hashtable parameters)
		{
			base.ReadParameters(parameters);
			// read pattern's simple keys
			foreach (string key in parameters.Keys)
			{
				// Other keys are ignored here; the base class reads them.
				if (key.Equals("hierarchical"))
					this.Hierarchical = DocumentPattern.GetBoolByString(parameters[key]);
			}
		}

		/// <summary>
		/// Returns the pattern as an instruction-string.
		/// </summary>
		/// <param name="writeErrors">Should possible errors be written?</param>
		/// <returns>The instruction-string.</returns>
		public override string WriteToString(bool writeErrors)
		{
			string specStr = "%%PATTERN;type=activity;" + base.WriteToString(writeErrors);
			if(this.Hierarchical)
			{
				// The key is written only when true. A missing key leaves the field at its default
				// of false on reading.
				specStr += ";hierarchical=" + this.Hierarchical.ToString().ToLower();
			}
			// Removes trailing semicolons; when the base adds nothing, the result is
			// "%%PATTERN;type=activity%%".
			specStr = specStr.TrimEnd(";".ToCharArray()) + "%%";
			return specStr;
		}

		/// <summary>
		/// Processes the given element.
		/// </summary>
		/// <param name="element">The element to process.</param>
		public override void ProcessElement(BPMNElement element)
		{
			try
			{
				this.VisioDocument.Doclets.CopyDocletAsRange(this, element);
				this.WordRange.Paste();
				this.VisioDocument.Doclets.SubstituteAttributes(this.WordDocument, this.WordRange.Duplicate, element, true);
				if (Preferences.Instance.GetBool(Preferences.EntryId.ProcessDocExpandAttributeVariables))
				{
					// A second pass, done only when the preference is set, substitutes variables
					// that the first pass may have inserted.
					this.VisioDocument.Doclets.SubstituteAttributes(this.WordDocument, this.WordRange.Duplicate, element, true);
				}
				// The unboxing cast needs an entry made by PrepareElements; a missing id throws,
				// and the catch below inserts the error placeholder instead.
				this.UpdateOutlineLevel(this.WordRange.Duplicate, (int)this.outlineLevels[element.GetId()]);
				// Collapses the range so the next element is pasted after this one.
				this.WordRange.Start = this.WordRange.End;
			}
			catch
			{
				PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert element for Activity Pattern: " + element.GetName());
				// If even the placeholder cannot be inserted, the failure is only logged and the
				// element is left out.
				try
				{
					this.WordRange.InsertAfter("<error during insertion of element>");
					this.WordRange.Start = this.WordRange.End;
				}
				catch
				{
					PMLogger.Instance.ErrorLog("ProcessDoc: Unable to insert anything for Activity Pattern: " + element.GetName());
				}
			}
		}

		/// <summary>
		/// Clones the pattern.
		/// </summary>
		/// <returns>The cloned pattern.</returns>
		public override DocumentPattern Clone()
		{
			return new ActivityPattern(this);
		}
	}
}
