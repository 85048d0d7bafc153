/*
 * Keeps the XPDL Artifacts element in step with the BPMN artifacts of a diagram. GetBpmnArtifacts
 * gathers those artifacts into a Hashtable keyed by external id. It takes pool artifacts that
 * overlap one of their pool's shapes on the same page, all artifacts of a pool without shapes, and
 * artifacts at either end of an association. Update takes that table and removes XPDL artifacts
 * missing from it that are drawn on the given pages. It then updates or creates one XPDL artifact
 * per entry through MakeOrGetArtifact.
 */
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic.PMDrawingCreator;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Interchange.XPDL20.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Artifact
{
    public class XPDLArtifacts : XPDLElement
    {
        public XPDLArtifacts(XPDLDocument document, bool isLoading)
            : base(XPDLConstants.ELEMENT_ARTIFACTS, document, isLoading)
        {
        }

        public void Update(Hashtable bpmnArtifacts, List<PageInfo> pageInfoRegistry)
        {
            //remove "artifacts that should no longer exist"
            foreach (XPDLArtifact xpdlArtifact in GetArtifacts())
            {
                // An artifact absent from the table is removed only when one of its graphics infos
                // sits on a page in pageInfoRegistry, so artifacts drawn solely on other pages
                // stay. The break ends the inner loop so the child is removed once.
                if (!bpmnArtifacts.Contains(xpdlArtifact.Id))
                {
                    foreach (GraphicsInfo graphicsInfo in xpdlArtifact.PMGraphicsInfos)
                    {
                        if (pageInfoRegistry.Contains(graphicsInfo.PageInfo))
                        {
                            RemoveChild(xpdlArtifact);
                            break;
                        }
                    }
                }
            }

            //add/update new artifacts
            foreach (BPMNArtifact bpmnArtifact in bpmnArtifacts.Values)
                MakeOrGetArtifact(bpmnArtifact.GetExternalId()).Update(bpmnArtifact);
        }

        public static Hashtable GetBpmnArtifacts(List<BPMNPool> bpmnPools, ICollection bpmnAssociations)
        {
            Hashtable bpmnArtifacts = new Hashtable();
            Hashtable poolsPages;

            //All artifacts 
            foreach (BPMNPool bpmnPool in bpmnPools)
            {
                // The page map is rebuilt for each pool, so artifacts are tested only against the
                // current pool's swimlane shapes.
                poolsPages = new Hashtable();

                foreach (PMShapeSwimlane pmShapeSwimlane in bpmnPool.PMShapes)
                {
                    if (!poolsPages.Contains(pmShapeSwimlane.PMPage))
                        poolsPages.Add(pmShapeSwimlane.PMPage, new List<PMShapeSwimlane>());
                    ((List<PMShapeSwimlane>) poolsPages[pmShapeSwimlane.PMPage]).Add(pmShapeSwimlane);
                }

                foreach (BPMNElement bpmnElement in bpmnPool.ElementModel.Elements)
                {
                    if (bpmnElement is BPMNArtifact)
                        AddBpmnArtifact(poolsPages, (BPMNArtifact) bpmnElement, bpmnArtifacts);
                }
            }

            //All artifacts linked by an association
            foreach (BPMNAssociation association in bpmnAssociations)
            {
                // Association ends are added whatever their position; ends that are not artifacts
                // are ignored.
                AddBpmnArtifact(association.GetSource(), bpmnArtifacts);
                AddBpmnArtifact(association.GetTarget(), bpmnArtifacts);
            }

            return bpmnArtifacts;
        }

        /// <summary>
        /// Hashtable is empty -> no pools exisiting -> add bpmnArtifact
        /// </summary>
        /// <param name="poolsPages">All pools on each page</param>
        /// <param name="bpmnArtifact"></param>
        /// <param name="bpmnArtifacts"></param>
        private static void AddBpmnArtifact(Hashtable poolsPages, BPMNArtifact bpmnArtifact, Hashtable bpmnArtifacts)
        {
            // Returning early when the id is present keeps an artifact found in several pools only
            // once. It also keeps Hashtable.Add from throwing on a duplicate key.
            if (bpmnArtifacts.Contains(bpmnArtifact.GetExternalId())) //if this bpmnArtifact is already there for one pool
                return;
            // A pool with no shapes gives an empty map, and then each of its artifacts is taken
            // without any position test.
            if (poolsPages.Count == 0)
            {
                bpmnArtifacts.Add(bpmnArtifact.GetExternalId(), bpmnArtifact);
                return;
            }

            // The foreach casts every shape of the artifact to PMShape2D. An artifact is taken
            // when any of its shapes shares a page with a pool shape that contains it, lies inside
            // it or intersects it. The first match ends the search.
            foreach (PMShape2D pmShape2D in bpmnArtifact.PMShapes)
            {
                if (poolsPages.Contains(pmShape2D.PMPage))
                {
                    foreach (PMShapeSwimlane pmShapeSwimlane in (List<PMShapeSwimlane>) poolsPages[pmShape2D.PMPage])
                    {
                        if (pmShapeSwimlane.Contains(pmShape2D) ||
                            pmShapeSwimlane.IsContainedIn(pmShape2D) ||
                            pmShapeSwimlane.IntersectsWith(pmShape2D))
                        {
                            bpmnArtifacts.Add(bpmnArtifact.GetExternalId(), bpmnArtifact);
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only adds the artifact if its not in the list
        /// </summary>
        /// <param name="bpmnElement"></param>
        /// <param name="bpmnArtifacts"></param>
        private static void AddBpmnArtifact(BPMNElement bpmnElement, Hashtable bpmnArtifacts)
        {
            if (bpmnElement is BPMNArtifact && !bpmnArtifacts.Contains(bpmnElement.GetExternalId()))
                bpmnArtifacts.Add(bpmnElement.GetExternalId(), bpmnElement);
        }

        /// <summary>
        /// Returns the existing artifact child with this id. Otherwise it appends a new non-loading
        /// XPDLArtifact, and the id is not applied to that new element here.
        /// </summary>
        public XPDLArtifact MakeOrGetArtifact(string id)
        {
            if (GetChildElementById(XPDLConstants.ELEMENT_ARTIFACT, id) != null)
                return (XPDLArtifact) GetChildElementById(XPDLConstants.ELEMENT_ARTIFACT, id);
            return (XPDLArtifact) AppendChild(new XPDLArtifact(XpdlDocument, false));
        }

        public XmlNodeList GetArtifacts()
        {
            return GetChildElements(XPDLConstants.ELEMENT_ARTIFACT);
        }
    }
}
