/*
 * Builds the tree used to sort drawing shapes by mapping rule, where each node ties a Visio master
 * to a mapping entry and the shapes that entry covers. A root node holds every shape of its
 * master, and LoadRuleNodes gives each shape to the first rule in MappingRules order that matches
 * it, adding one rule child node per rule. Shapes that no rule claims stay on the root, so the
 * root's Shapes means the unmatched shapes and a rule node's Shapes means the shapes that rule
 * won. Both kinds of node label themselves with a shape count and ask the shared image index
 * updater to set their icon.
 */
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Common.Util;

using PelvoLin.ProcessModeler.Core.Util;

namespace PelvoLin.ProcessModeler.Addin.DiagramConversion
{
    /// <summary>
    /// This Treenode is used to display all shapes contained in this drawing.
    /// </summary>
    public abstract class MappingNode : TreeNode
    {
        private Master master;
        private IMappingImageIndexUpdater mappingImageIndexUpdater;

        public MappingNode(Master master, IMappingImageIndexUpdater mappingImageIndexUpdater)
        {
            this.master = master;
            this.mappingImageIndexUpdater = mappingImageIndexUpdater;
        }

        public Master Master
        {
            get
            {
                return master;
            }
        }

        public IMappingImageIndexUpdater MappingImageIndexUpdater
        {
            get
            {
                return mappingImageIndexUpdater;
            }
        }

        public abstract MappingEntry MappingEntry
        {
            get;
        }

        public abstract ArrayList Shapes
        {
            get;
        }

        /// <summary>
        /// Passes this node to the shared updater, which decides the icon from the node's state.
        /// </summary>
        public void UpdateImageIndex()
        {
            mappingImageIndexUpdater.UpdateMappingNodeImageIndex(this);
        }
    }

    public class MappingRootNode : MappingNode
    {
        // the corresponding entry with all mapping rules
        private MappingRootEntry mappingRootEntry = null;
        // all shapes contained in current document with this master
        private ArrayList drawingShapes = new ArrayList();
        // all shapes that have not been matched by a mapping rule
        private ArrayList matchingShapes = new ArrayList();

        /// <summary>
        /// A null entry is replaced by an empty root entry for the master, and a null shape list
        /// leaves the empty initial list in place, so later code never has to check either for
        /// null.
        /// </summary>
        public MappingRootNode(Master master, MappingRootEntry mappingRootEntry, ArrayList drawingShapes, IMappingImageIndexUpdater mappingImageIndexUpdater)
            : base(master, mappingImageIndexUpdater)
        {
            if (mappingRootEntry == null)
            {
                this.mappingRootEntry = MappingRootEntry.CreateEmptyRootEntry(master);
            }
            else
            {
                this.mappingRootEntry = mappingRootEntry;
            }

            if (drawingShapes != null)
            {
                this.drawingShapes = drawingShapes;
            }

            // At this point matchingShapes is still the empty initial list, because LoadRuleNodes
            // has not run yet.
            UpdateImageIndex();
            LoadRuleNodes(null);
        }

        /// <summary>
        /// Shows only the total while there are no rules, and unmatched over total once rules
        /// exist. For example, 10 shapes of which the rules claim 7 give "Name (3/10 ...)",
        /// followed by the localized resource text and a closing bracket.
        /// </summary>
        private void UpdateText()
        {
            Text = Master.Name + " (";
            if (mappingRootEntry.MappingRules.Count == 0)
            {
                Text = Text + drawingShapes.Count;
            }
            else
            {
                Text = Text + matchingShapes.Count + "/" + drawingShapes.Count;
            }

            Text += " " + CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.shapes");

            Text += ")"; // close bracket
        }

        /// <summary>
        /// For the root this is the unmatched remainder after LoadRuleNodes, not all drawing
        /// shapes.
        /// </summary>
        public override ArrayList Shapes
        {
            get
            {
                return matchingShapes;
            }
        }

        public override MappingEntry MappingEntry
        {
            get
            {
                return mappingRootEntry;
            }
        }

        public MappingRootEntry MappingRootEntry
        {
            get
            {
                return mappingRootEntry;
            }
        }

        /// <summary>
        /// Rebuilds every child node from scratch, so it can be called again after the rules
        /// change. Passing a rule entry reselects the new node built for that entry.
        /// </summary>
        public void LoadRuleNodes(MappingRuleEntry selectedMappingRuleEntry)
        {
            // Starts from a copy, so removing matched shapes never alters drawingShapes.
            matchingShapes = new ArrayList(drawingShapes);
            Nodes.Clear();

            foreach (MappingRuleEntry currentRuleEntry in mappingRootEntry.MappingRules)
            {
                ArrayList currentShapes = new ArrayList();

                // iterate over all remaining shapes
                foreach (Shape shape in new ArrayList(matchingShapes))
                {
                    // The loop enumerates a copy so that matched shapes can be removed from
                    // matchingShapes inside it. Because a taken shape is removed, a later rule can
                    // never match it and rule order decides the winner. A rule with no matches
                    // still gets a node with a count of zero.
                    if (currentRuleEntry.IsMatch(shape))
                    {
                        // the shape has been matched by the mapping rule
                        currentShapes.Add(shape);
                        // shape is not needed anymore for other node
                        matchingShapes.Remove(shape);
                    }
                }

                MappingRuleNode mappingRuleNode = new MappingRuleNode(Master, currentRuleEntry, currentShapes, MappingImageIndexUpdater);
                Nodes.Add(mappingRuleNode);

                // Entries are compared by reference. TreeView is null while the root is not yet in
                // a tree, as in the constructor's call with null.
                if (currentRuleEntry == selectedMappingRuleEntry && TreeView != null)
                {
                    TreeView.SelectedNode = mappingRuleNode;
                }
            }

            UpdateText();
        }
    }

    public class MappingRuleNode : MappingNode
    {
        private MappingRuleEntry mappingRuleEntry;
        private ArrayList matchingShapes;
        
        /// <summary>
        /// Keeps the given list itself rather than a copy, so the per-rule list built by the root
        /// becomes this node's Shapes.
        /// </summary>
        public MappingRuleNode(Master master, MappingRuleEntry mappingRuleEntry, ArrayList matchingShapes, IMappingImageIndexUpdater mappingImageIndexUpdater)
            : base(master, mappingImageIndexUpdater)
        {
            this.mappingRuleEntry = mappingRuleEntry;
            this.matchingShapes = matchingShapes;

            UpdateImageIndex();
            UpdateText();
        }

        /// <summary>
        /// Always shows a single count; for example, three matched shapes give "Description (3
        /// ...)" followed by the localized resource text.
        /// </summary>
        private void UpdateText()
        {
            Text = mappingRuleEntry.Description + " (";
         
            Text = Text + matchingShapes.Count;

            Text += " "+ CoreResourceHelper.Instance.GetStringValueOrEmpty("pm.convert.shapes");

            Text += ")"; // close bracket
        }

        public override ArrayList Shapes
        {
            get
            {
                return matchingShapes;
            }
        }

        public override MappingEntry MappingEntry
        {
            get
            {
                return mappingRuleEntry;
            }
        }

        public MappingRuleEntry MappingRuleEntry
        {
            get
            {
                return mappingRuleEntry;
            }
        }
    }
}
