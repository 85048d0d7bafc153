/*
 * Fills the attribute grid with risk or control records. Each Load method sets the read-only flag,
 * replaces the record list, and calls the base Load, which in turn calls LoadSections to build one
 * section per record. Records that cannot be found are skipped, and an empty list leaves the grid
 * empty through CanLoad.
 */
using PelvoLin.ProcessModeler.Addin.AttributeExplorer;
using System.Collections.Generic;
using PelvoLin.ProcessModeler.Database.ObjectData;
using PelvoLin.ProcessModeler.Addin.Repository;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.Repository.Code.RiskControl;
using PelvoLin.ProcessModeler.Database;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.RiskControl
{
    public class RiskControlAttributeGrid : AttributeGrid
    {
        /// <summary>
        /// Records to show, in section order; every Load method replaces this list.
        /// </summary>
        private List<RiskControlData> riskControlDatas = new List<RiskControlData>();
        private bool readOnly;

        public void LoadRiskAttributes(string riskId, bool readOnly)
        {
            this.readOnly = readOnly;
            riskControlDatas.Clear();
            
            // A single risk id yields at most one section.
            RiskControlData riskControlData = new Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Risk).GetRiskControlDataById(riskId);
            if (riskControlData != null)
            {
                riskControlDatas.Add(riskControlData);
            }

            Load();
        }

        public void LoadControlsAttributes(List<string> controlIds, bool readOnly)
        {
            this.readOnly = readOnly;
            riskControlDatas.Clear();

            // Controls keep the order of controlIds; ids that return null are dropped without
            // error.
            foreach (string controlId in controlIds)
            {
                RiskControlData riskControlData = new Repository.Code.RiskControl.RiskControl(RiskControlData.Type.Control).GetRiskControlDataById(controlId);
                if (riskControlData != null)
                {
                    riskControlDatas.Add(riskControlData);
                }
            }
            
            Load();
        }

        public void LoadAttributes(RiskControlData riskControlData, bool readOnly)
        {
            this.readOnly = readOnly;
            riskControlDatas.Clear();
            
            if (riskControlData != null)
            {
                riskControlDatas.Add(riskControlData);
            }
            
            Load();
        }

        protected override bool CanLoad
        {
            get { return riskControlDatas.Count > 0; }
        }

        protected override void LoadSections()
        {
            // Section rows are built inside a database global operation. One is opened only when
            // none is already running, and only that one is closed here, so an operation started
            // by a caller stays open.
            bool useGlobalOperation = false;
            if (!DBAccess.Instance.GlobalOperationIsRunning)
            {
                // global operation running
                DBAccess.Instance.BeginGlobalOperation();

                useGlobalOperation = true;
            }

            try
            {
                int index = 0;
                foreach (RiskControlData riskControlData in riskControlDatas)
                {
                    SectionRow sectionRoot = new SectionRow(this, index, new RiskControlSection(riskControlData, readOnly));

                    SectionRows.Add(sectionRoot);
                    // Each SectionRow starts at the NextIndex returned by the previous one, so
                    // sections follow each other in the grid.
                    index = sectionRoot.NextIndex;
                }
            }
            catch (System.Exception exc)
            {
                // An exception stops any further sections, is logged, and marks the database
                // operation as failed; the sections built so far remain.
                PMLogger.Instance.Log(exc);
                DBAccess.Instance.ErrorOccuredDuringOperation = true;
            }

            if (useGlobalOperation)
            {
                // close global operation
                DBAccess.Instance.CloseGlobalOperation();
            }
        }
    }
}
