using System;
using System.Collections;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Reporting;
using PelvoLin.ProcessModeler.Core.Reporting.Query;
using PelvoLin.ProcessModeler.Core.Reporting.Table;
using PelvoLin.ProcessModeler.Core.Reporting.Format;
using PelvoLin.ProcessModeler.Core.Reporting.Target;
using PelvoLin.ProcessModeler.Core.Util;

using PelvoLin.ProcessModeler.Addin.Reporting.Grouping;
using PelvoLin.ProcessModeler.Addin.Reporting.Output;
using PelvoLin.ProcessModeler.Addin.Util;

using PelvoLin.ProcessModeler.Common.Logger;
using PelvoLin.ProcessModeler.Common.Progress;

namespace PelvoLin.ProcessModeler.Addin.Reporting
{
	/// <summary>
	/// Creates reports from a collection of selected elements. 
	/// </summary>
	public class ReportCreator
	{
		// Singleton instance
		private static ReportCreator instance;
 
		private ReportCreator() {}

		/// <summary>
		/// Creates a report
		/// </summary>
		/// <param name="elements">Elements on which report is run</param>
		/// <param name="report">Report query and structure</param>
		/// <param name="output">Report output format</param>
		/// <param name="visioDocumentHelper">For retrieving ID of shapes</param>
		public void Create(ICollection elements, string logicalId, RPReport report, 
			ReportOutput output, VisioDocumentHelper visioDocumentHelper)
		{
			ArrayList visibleElements = new ArrayList();

			// With OnlyVisibleLayers set, an element is kept when any one of its shapes is
			// visible. Otherwise every element is passed on unchecked.
			if (report.OnlyVisibleLayers)
			{
				foreach (BPMNElement element in elements)
				{
					if (visioDocumentHelper.IsAnyShapeOfElementVisible(element))
					{
						visibleElements.Add(element);
					}
				}
			}
			else
			{
				visibleElements.AddRange(elements);
			}
			
			// These output settings are static, so they apply to every report built while they are
			// set. They are put back to their defaults below, once the groups exist, so the next
			// report starts clean.
			RPTarget.CollectionSeparator = output.CollectionSeparator;
			RPTarget.IndentString = output.IndentString;
			RPNumberFormat.FormatNumbers = output.FormatNumbers;
			// The order is visibility first, then the report query, then grouping. Only elements
			// that pass both filters reach a group.
			report.Table.CreateGroups(GroupElements(report, FilteredElements(report, visibleElements), logicalId, visioDocumentHelper));

			// Reset settings
			RPTarget.CollectionSeparator = RPTarget.DefaultCollectionSeparator;
			RPTarget.IndentString = RPTarget.DefaultIndentString;
			RPNumberFormat.FormatNumbers = RPNumberFormat.DefaultFormatNumbers;

			try
			{
				output.PreExport(report);
				ProgressForm progressForm = ProgressHelper.ShowProgress(output, true, false, 
					CoreResourceHelper.Instance.GetStringValue("pm.reporting.progress.form.caption"));
				progressForm.ShowDialog();
				output.PostExport();
			}
			catch (Exception e)
			{
				PMLogger.Instance.ErrorLog(GetType(), e.Message);
				PMLogger.Instance.DebugLog(e);
				// PostExport runs on failure too, so the output is closed out before the exception
				// is logged and rethrown to the caller.
				output.PostExport();
				throw;
			}
		}

		/// <summary>
		/// Computes the set of elements whose report rows survive filtering
		/// </summary>
		/// <param name="elements">Candidate set of elements</param>
		/// <returns>Filtered set of elements fo which schema applies</returns>
		protected ICollection FilteredElements(RPReport report, ICollection elements)
		{
			RPQueryNode query = report.Query;

			// A null query means no filter. The caller's collection itself is returned, not a
			// copy.
			if (query == null)
			{
				return elements;
			}

			ArrayList selectedElements = new ArrayList();

			foreach (BPMNElement element in elements)
			{
				if (query.Eval(element))
				{
					selectedElements.Add(element);
				}
			}

			return selectedElements;
		}

		/// <summary>
		/// Maps group row to set of member elements within table
		/// </summary>
		/// <param name="report">Report structure</param>
		/// <param name="elements">Elements to group</param>
		/// <returns>Mapping of group row to member elements</returns>
		protected Hashtable GroupElements(RPReport report, ICollection elements, string logicalId, VisioDocumentHelper visioDocumentHelper)
		{
			Hashtable elementsByGroup = new Hashtable();
			Grouping.Grouping grouping = GroupingRegistry.Instance.GetGrouping(report.Grouping);

			// The logical id narrows groups only for process-level grouping. For any other
			// grouping it is cleared, so every group object is kept.
			if (!(grouping is GroupingProcessLevels))
			{
				logicalId = null;
			}

			foreach (BPMNElement element in elements)
			{
				// A group element gets its own entry with an empty member list, so the group is
				// keyed even when no element falls into it.
				if (grouping.IsGroupElement(element))
				{
					RPGroupObject groupElement = new RPGroupObject(element);
					if (!elementsByGroup.Contains(groupElement))
					{
						elementsByGroup[groupElement] = new ArrayList();
					}
				}

				foreach (RPGroupObject group in grouping.GetGroupObjects(element, null, visioDocumentHelper))
				{
					if (logicalId == null || group.Id == logicalId)
					{
						// Groups are added the first time a member arrives. Hashtable keys match
						// through RPGroupObject's Equals and GetHashCode.
						if (!elementsByGroup.Contains(group))
						{
							elementsByGroup[group] = new ArrayList();
						}
						((ArrayList) elementsByGroup[group]).Add(element);
					}
				}
			}
			
			return elementsByGroup;
		}



		// Property accessors

		/// <summary>
		/// Gets singleton instance
		/// </summary>
		public static ReportCreator Instance 
		{
			get 
			{
				if (instance == null)
				{
					instance = new ReportCreator();
				}
				return instance;
			}
		}
	
	}
}
