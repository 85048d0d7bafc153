/*
 * Shows the attributes of one BPMN object in the grid. Load keeps the object and reloads the base
 * grid, passing optional node states, only when a different object is given. CanLoad reports
 * whether an object is set. LoadSections adds three section rows in a fixed order: the BPMN
 * section, then system-defined attributes, then user-defined attributes.
 */
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
	public class BPMNObjectAttributeGrid : AttributeGrid
	{
		#region Public (Methods, Properties)

		private BPMNObject bpmnObject;

		public BPMNObject BpmnObject
		{
			get
			{
				return this.bpmnObject;
			}
		}

        public void Load(BPMNObject bpmnObject)
		{
            Load(bpmnObject, null);
		}

        /// <summary>
        /// The comparison is by reference, so loading the same object again does nothing and any
        /// nodeStates passed are ignored. Passing null while no object is set also skips the base
        /// load.
        /// </summary>
        public void Load(BPMNObject bpmnObject, List<RootNodeState> nodeStates)
        {
            // Check if the bpmnObject is new
            if (this.bpmnObject != bpmnObject)
            {
                this.bpmnObject = bpmnObject;
                base.Load(nodeStates);
            }
        }

        protected override bool CanLoad
        {
			get
            {
				return !(bpmnObject == null);
			}
		}

		protected override void LoadSections()
		{
			// Create the root
			int currentIndex = 0;
			SectionRow sectionRow = new SectionRow(this, currentIndex, new BPMNSection(bpmnObject, UserView));
			SectionRows.Add(sectionRow);
			// Each section starts at the index where the previous one ended. For example, if the
			// root section returns NextIndex 5, the system-defined section starts at row 5.
			currentIndex = sectionRow.NextIndex;

			// Add System-Defined Attributes
			sectionRow = new SectionRow(this, currentIndex, new SystemDefinedSection(bpmnObject, UserView));
			SectionRows.Add(sectionRow);
			currentIndex = sectionRow.NextIndex;

			// Add User-Defined Attributes
			sectionRow = new SectionRow(this, currentIndex, new UserDefinedSection(bpmnObject, UserView));
			SectionRows.Add(sectionRow);
		}

		#endregion Public (Methods, Properties)

	}
}
