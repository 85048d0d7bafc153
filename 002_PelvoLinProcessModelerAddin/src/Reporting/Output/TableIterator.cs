/*
 * Walks a report table as one flat sequence: each group, then that group's lines, and null after
 * the last group. It also exposes a job total, a running job number and the text of the last item
 * for progress display. Instances come from Make, which calls Init, and Next is then called
 * repeatedly. Next shares its group and line positions with its two private helpers.
 */
using System;
using PelvoLin.ProcessModeler.Core.Reporting.Table;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Output
{
    public class TableIterator
    {
        protected TableIterator( ) { }

        /// <summary>
        /// Adds up the lines of all groups and, with group breaks, one more job per group. For
        /// example, groups of 3 and 4 lines give 7, or 9 with group breaks.
        /// </summary>
        public void Init(RPTable table, bool useGroupBreaks)
        {
            this.table = table;
            foreach (RPGroup groupElement in table.Groupes)
            {
                this.jobCount = jobCount + groupElement.Lines.Count;
            }
            if (useGroupBreaks) this.jobCount = jobCount + table.Groupes.Count;
        }

        public int JobCount
        {
            get { return jobCount; }
        }

        public int CurrentJob
        {
            get { return currentJob; }
        }

        public string JobInfo
        {
            get { return jobInfo; }
        }

        /// <summary>
        /// Lines are tried before groups. The first call has no current group, so it starts at
        /// group 0, and a group's exhausted lines lead on to the next group.
        /// </summary>
        public object Next()
        {
            currentJob++;
            currentLine = NextLine();
            if (currentLine != null)
            {
                jobInfo = currentLine.ToString();
                return currentLine;
            }
            else
            {
                currentGroup = NextGroup();
                if (currentGroup != null)
                {
                    jobInfo = currentGroup.ToString();
                    return currentGroup;
                }
                else
                {
                    return null;
                }
            }
        }

        private RPGroup NextGroup()
        {
            groupIndex++;
            if (groupIndex < table.Groupes.Count)
            {
                return table.GetGroup(groupIndex);
            }
            else
            {
                return null;
            }
        }

        private RPLine NextLine()
        {
            lineIndex++;
            if ((currentGroup != null) && (lineIndex < currentGroup.Lines.Count))
            {
                return currentGroup.GetLine(lineIndex);
            }
            else
            {
                lineIndex = -1;
                return null;
            }
        }

        /// <summary>
        /// The constructor is protected, so outside callers get an already initialised iterator
        /// this way.
        /// </summary>
        public static TableIterator Make(RPTable table, bool useGroupBreaks)
        {
            TableIterator iterator = new TableIterator();
            iterator.Init(table, useGroupBreaks);
            return iterator;
        }

        private RPTable table = null;
        private RPGroup currentGroup = null;
        private RPLine currentLine = null;

        /// <summary>
        /// Both positions start at -1 because the helpers increment before reading.
        /// </summary>
        private int groupIndex = -1;
        private int lineIndex = -1;

        private int jobCount;
        private int currentJob;
        private string jobInfo = "";
    }

}
