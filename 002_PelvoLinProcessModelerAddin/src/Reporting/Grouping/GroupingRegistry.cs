/*
 * Keeps one lazily created registry of four groupings and lets callers list them or look one up by
 * name. A lookup whose name matches no grouping returns the first one added instead of null.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Reporting.Grouping
{
    public class GroupingRegistry
    {
        private static GroupingRegistry instance;

        /// <summary>
        /// Order matters: defaultGroupingIndex points into this list, so the default is the
        /// GroupingNone added first.
        /// </summary>
        private ArrayList groupings = new ArrayList();

        private int defaultGroupingIndex = 0;

        private GroupingRegistry()
        {
            groupings.Add(new GroupingNone());
            groupings.Add(new GroupingProcessLevels());
            groupings.Add(new GroupingPools());
            groupings.Add(new GroupingLanes());
        }

        public System.Collections.ICollection Groupings
        {
            get
            {
                return groupings;
            }
        }

        public Grouping GetGrouping( string name )
        {
            foreach (Grouping grouping in groupings)
            {
                // Matching is exact and case-sensitive; an unmatched name falls through to the
                // default grouping.
                if (grouping.Name.Equals(name))
                {
                    return grouping;
                }
            }

            return GetDefaultGrouping();
        }

        public bool IsGroupingNone(string name)
        {
            // A null name throws here, because Equals is called on it.
            return name.Equals("None");

        }

        public Grouping GetDefaultGrouping()
        {
            return (Grouping)groupings[defaultGroupingIndex];
        }

        public static GroupingRegistry Instance
        {
            get
            {
                // The first access builds the registry and later accesses reuse it.
                if (instance == null)
                {
                    instance = new GroupingRegistry();
                }
                return instance;
            }
        }
    }
}
