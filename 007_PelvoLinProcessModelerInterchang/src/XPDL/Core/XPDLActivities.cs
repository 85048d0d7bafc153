/*
 * Builds the Activity children of an XPDL process by walking a flow-analyser graph depth-first
 * from its start. Each flow object becomes one new activity, or the activities that the import
 * workflow element already holds for its external id. Imported activities lose their transition
 * restrictions, which are then rebuilt from the split and merge objects. The visited table is
 * shared by the recursive calls and cleared on each Update, so one Update call rebuilds the whole
 * element.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml;
using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.FlowAnalyser;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;
using PelvoLin.ProcessModeler.Core.ObjectModel.Artifact;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Core
{
  public class XPDLActivities : XPDLElement
  {
    /// <summary>
    /// Used as a set of analyser objects already visited, with null values; it stops the walk from
    /// looping on cycles and from making a merge's activity twice.
    /// </summary>
    System.Collections.Hashtable bpmnFAObjectRegistry = new System.Collections.Hashtable();
    
    public XPDLActivities(XPDLDocument document, bool isLoading) : base("Activities", document, isLoading) { }

    public void Update(FAStart faStart , XPDLWorkflowElement importWorkflowElement , XPDLTransitions xpdlTransitions)
    {
      // Clearing children and the visited set together keeps them in step; a stale entry would
      // make the walk skip an object whose activity had just been removed.
      RemoveAll();
      bpmnFAObjectRegistry.Clear();
      CreateXPDLActivity(faStart, importWorkflowElement, xpdlTransitions);
    }

    public void UpdateForMultipleStartElement(FAStart faStart , string multipleStartElementId , XPDLWorkflowElement importWorkflowElement)
    {
      ArrayList noneStartBpmnActivityIds = new ArrayList();
      // Only start elements that are not BPMN start events are collected, each id indexed with 0,
      // and they become the branches of one AND split.
      foreach (BPMNFlowObject faBpmnStartElement in faStart.BpmnStartElements)
      {
        if(!(faBpmnStartElement is BPMNStartEvent))
        {
          noneStartBpmnActivityIds.Add(
            XmlElementWrapper.MakeIndexedId(faBpmnStartElement.GetExternalId() , 0));
        }
      }
      // The artificial start activity takes the multiple start element's indexed id and the
      // localized name of a plain start event; the split is set on the first activity returned.
      List<XPDLActivity> noneStartActivities = MakeOrGetChildActivities(XmlElementWrapper.MakeIndexedId(multipleStartElementId, 0), BPMNElementFactory.GetInstance().CreateStartEvent().LocalizedName, importWorkflowElement);
      noneStartActivities[0].MakeOrGetTransitionRestrictions().
            UpdateSplit("AND", noneStartBpmnActivityIds);
      if(XpdlDocument.CarnotSupport)
      {
        noneStartActivities[0].UpdateForMultipleStartElement();
      }
    }

    public XPDLActivity GetChildActivity(string id)
    {
      return (XPDLActivity)GetChildElementById("Activity", id);
    }

    public XmlNodeList GetActivities()
    {
      return GetChildElements("Activity");
    }

    private void CreateXPDLActivity(FAObject faObject, XPDLWorkflowElement importWorkflowElement, XPDLTransitions xpdlTransitions)
    {
      // A null successor or an already visited object ends this branch of the recursion.
      if (faObject == null || bpmnFAObjectRegistry.Contains(faObject))
      {
        return;
      }

      if (faObject is FAFlowObject)
      {
        BPMNFlowObject bpmnFlowObject;
        bpmnFlowObject = ((FAFlowObject)faObject).GetBPMNFlowObject();
        List<XPDLActivity> xpdlActivityList = ChildActivity(bpmnFlowObject, importWorkflowElement, xpdlTransitions);
        
        // One flow object can map to several imported activities. The split restriction goes on
        // the last activity of the list and the merge restriction on the first.
        if(xpdlActivityList != null && xpdlActivityList.Count > 0)
        {          
          if (faObject is FASplit)
          {
           xpdlActivityList[xpdlActivityList.Count - 1].MakeOrGetTransitionRestrictions().Update((FASplit)faObject);
          }
          else if (faObject is FAMerge)
          {
            xpdlActivityList[0].MakeOrGetTransitionRestrictions().Update((FAMerge)faObject);
          }
        }
      }
      bpmnFAObjectRegistry.Add(faObject, null);
      CreateXPDLActivitiesForNexts(faObject, importWorkflowElement, xpdlTransitions);
    }

    
    /// <summary>
    /// Returns the activities standing for one flow object. In order, it returns the ones already
    /// present for its external id, none for a source link or a linked intermediate event, clones
    /// from the import model, activities of the import workflow whose Id matches, and finally a
    /// newly made activity.
    /// </summary>
    private List<XPDLActivity> ChildActivity(BPMNFlowObject bpmnFlowObject, XPDLWorkflowElement importWorkflowElement, XPDLTransitions xpdlTransitions)
    {
      if (bpmnFlowObject == null)
      {
        return new List<XPDLActivity>();
      }
      List<XPDLActivity> importImplementationElements;
      List<XPDLTransition> importImplementationTransitions;
      GetImplementationElements(bpmnFlowObject.GetExternalId(), out importImplementationElements, out importImplementationTransitions);
      // Activities already present for this id are returned unchanged, so a flow object reached
      // twice is not appended again.
      if (importImplementationElements.Count > 0)
      {
        return importImplementationElements;
      }
      if (bpmnFlowObject is BPMNIntermediateEvent)
      {
        if (((BPMNIntermediateEvent)bpmnFlowObject).IsSourceLink() || ((BPMNIntermediateEvent)bpmnFlowObject).HasTarget())
        {
          return new List<XPDLActivity>();
        }
      }
      
      //Carnot Import Model にてインポート元の bpmnFlowObject.GetExternalId() に対応する Activity が変換されているかどうか
      ImportChildElements(bpmnFlowObject.GetExternalId(), importWorkflowElement, out importImplementationElements, out importImplementationTransitions);
      
      //そのような要素がない場合は、ダイレクトに XPDLWorkflowProces にある bpmnFlowObject.GetExternalId() に対応する Activity を検索する
      if (importImplementationElements.Count == 0 && importWorkflowElement != null)
      {
        foreach (XPDLActivity xpdlActivity in importWorkflowElement.MakeOrGetActivities())
        {
          if (xpdlActivity.Id == bpmnFlowObject.GetExternalId())
          {
            importImplementationElements.Add(xpdlActivity);
          }
        }
      }

      // Imported activities get their old transition restrictions removed before Update, because
      // the caller rebuilds them from the current split and merge objects.
      if (importImplementationElements.Count > 0)
      {
        foreach (XPDLActivity importElement in importImplementationElements)
        {
          if (importElement.HasChildElement("TransitionRestrictions"))
          {
            importElement.TransitionRestrictions.RemoveAll();
          }
          importElement.Update(bpmnFlowObject);
          AppendChild(importElement);
        }
        foreach (XPDLTransition importTransition in importImplementationTransitions)
        {
          xpdlTransitions.AppendChild(importTransition);
        }
      }
      else
      {
        // With nothing to import, a fresh activity is made from the BPMN object alone; the list
        // then holds just this one activity.
        XPDLActivity childNode = new XPDLActivity(XpdlDocument, false);
        childNode.Update(bpmnFlowObject);
        AppendChild(childNode);
        importImplementationElements.Add(childNode);
      }

      return importImplementationElements;
    }

    /// <summary>
    /// Returns clones imported for the id with their transition restrictions removed. With none to
    /// import, it appends a new activity with the given id and name and returns it as a one-item
    /// list.
    /// </summary>
    public List<XPDLActivity> MakeOrGetChildActivities(string id, string name, XPDLWorkflowElement importWorkflowElement)
    {
      //Carnot Import Model にてインポート元の id に対応する Activity が変換されているかどうか
      List<XPDLActivity> activities;
      List<XPDLTransition> transitions;
      ImportChildElements(id, importWorkflowElement, out activities, out transitions);
      if(activities.Count > 0)
      {
        foreach(XPDLActivity activity in activities)
        {
          if (activity.HasChildElement("TransitionRestrictions"))
          {
            activity.TransitionRestrictions.RemoveAll();
          }

        }
      }
      else
      {
        activities.Add((XPDLActivity)AppendChild(new XPDLActivity(id, name, XpdlDocument)));
      }
      return activities;
    }

    private static void ImportChildElements(string externalId, XPDLWorkflowElement importWorkflowElement, out List<XPDLActivity> importChildActivities,
                                              out List<XPDLTransition> importChildTransitions)
    {
      // Both lists are always created, even when importWorkflowElement is null, so callers can
      // test Count without a null check. Their entries are clones of the import model's elements.
      importChildActivities = new List<XPDLActivity>();
      importChildTransitions = new List<XPDLTransition>();
      if (importWorkflowElement != null)
      {
        List<XPDLActivity> activities;
        List<XPDLTransition> transitions;
        importWorkflowElement.GetImplementationElements(externalId, out activities, out transitions);
        foreach (XPDLActivity importActivity in activities)
        {
          importChildActivities.Add((XPDLActivity)importActivity.Clone());
        }
        foreach (XPDLTransition importTransition in transitions)
        {
          importChildTransitions.Add((XPDLTransition)importTransition.Clone());
        }
      }
    }

    private void CreateXPDLActivitiesForNexts(FAObject faObject, XPDLWorkflowElement importWorkflowElement, XPDLTransitions xpdlTransitions)
    {
      // A single-output object follows its one Next, and a split follows each of its branches; any
      // other kind of object ends the walk.
      if (faObject is IFASingleOutput)
      {
        CreateXPDLActivity(((IFASingleOutput)faObject).Next, importWorkflowElement, xpdlTransitions);
      }
      else if (faObject is FASplit)
      {
        foreach (FAObject inSplitFAObject in ((FASplit)faObject).Next)
        {
          CreateXPDLActivity(inSplitFAObject, importWorkflowElement, xpdlTransitions);
        }
      }
    }

    public void RemoveActivity(BPMNFlowObject bpmnFlowObject)
    {
      // Removes by external id, the same id that ChildActivity matches imported activities on.
      RemoveChildElementById("Activity", bpmnFlowObject.GetExternalId());
    }

    public void ConvertInto(BPMNPool containingPool, BPMNSubProcess containingSubProcess, XPDLTransitions xpdlTransitions,
                            XPDLProcessConvertInfo processConvertInfo)
    {
      // Each Activity child is converted in document order into the given pool or subprocess,
      // sharing one transitions element and one convert info.
      foreach (XPDLActivity xpdlActivity in GetActivities())
      {
        xpdlActivity.ConvertInto(containingPool, containingSubProcess, xpdlTransitions, processConvertInfo);
      }
    }
  }
}
