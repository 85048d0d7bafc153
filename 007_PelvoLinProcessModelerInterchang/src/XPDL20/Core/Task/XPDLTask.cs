/*
 * Represents the XPDL Task element, which holds type-specific child elements for seven task kinds.
 * Update makes or refreshes the child matching the BPMN task type and removes the other six. An
 * unrecognised type string leaves none of them. ImportTo checks the children in a fixed order
 * (Service, Receive, Manual, Reference, Script, Send, User) and imports from the first one
 * present.
 */
using System;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.ConnectingObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange.XPDL20.Core.Task
{
	/// <summary>
	/// Summary description for XPDLTask.
	/// </summary>
	public class XPDLTask : XPDLElement
	{
    public XPDLTask(XPDLDocument document, bool isLoading) : base ("Task", document, isLoading)
		{
		}
    
    public void Update (BPMNTask bpmnTask)
    {
      // The comparisons below are case-sensitive, so a type like "service" matches nothing and all
      // seven children are removed.
      string bpmnTaskType = bpmnTask.GetTaskType();

      if (bpmnTaskType.Equals("Service"))
      {
        this.MakeOrGetTaskService ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskService");
      }

      if (bpmnTaskType.Equals("Receive"))
      {
        this.MakeOrGetTaskReceive ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskReceive");
      }

      if (bpmnTaskType.Equals("Manual"))
      {
        this.MakeOrGetTaskManual ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskManual");
      }

      if (bpmnTaskType.Equals("Reference"))
      {
        this.MakeOrGetTaskReference ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskReference");
      }

      if (bpmnTaskType.Equals("Script"))
      {
        this.MakeOrGetTaskScript ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskScript");
      }

      if (bpmnTaskType.Equals("Send"))
      {
        this.MakeOrGetTaskSend ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskSend");
      }

      if (bpmnTaskType.Equals("User"))
      {
        this.MakeOrGetTaskUser ().Update (bpmnTask);
      }
      else
      {
        this.RemoveChildElement ("TaskUser");
      }
    }

    public XPDLTaskService MakeOrGetTaskService ()
    {
      // The cast throws InvalidCastException if MakeOrGet returns a child of another class under
      // that name; each sibling method below follows the same pattern.
      return (XPDLTaskService) this.MakeOrGet ("TaskService");
    }

    public XPDLTaskReceive MakeOrGetTaskReceive ()
    {
      return (XPDLTaskReceive) this.MakeOrGet ("TaskReceive");
    }

    public XPDLTaskManual MakeOrGetTaskManual ()
    {
      return (XPDLTaskManual) this.MakeOrGet ("TaskManual");
    }

    public XPDLTaskReference MakeOrGetTaskReference ()
    {
      return (XPDLTaskReference) this.MakeOrGet ("TaskReference");
    }

    public XPDLTaskScript MakeOrGetTaskScript ()
    {
      return (XPDLTaskScript) this.MakeOrGet ("TaskScript");
    }  

    public XPDLTaskSend MakeOrGetTaskSend ()
    {
      return (XPDLTaskSend) this.MakeOrGet ("TaskSend");
    }

    public XPDLTaskUser MakeOrGetTaskUser ()
    {
      return (XPDLTaskUser) this.MakeOrGet ("TaskUser");
    }

    public bool ImportTo (BPMNTask bpmnTask, XPDLRelationUpdater xpdlRelationUpdater)
    {
      // Starts true and is combined with at most one child's result, so a task with no typed child
      // imports as true.
      bool bRetVal = true;
      if (this.HasChildElement ("TaskService"))
      {
        bRetVal &= ((XPDLTaskService) this.GetChildElement ("TaskService")).
          ImportTo (bpmnTask);
      }
      else if (this.HasChildElement ("TaskReceive"))
      {
        bRetVal &= ((XPDLTaskReceive) this.GetChildElement ("TaskReceive")).
          ImportTo (bpmnTask);
      }
      else if (this.HasChildElement ("TaskManual"))
      {
        bRetVal &= ((XPDLTaskManual) this.GetChildElement ("TaskManual")).
          ImportTo (bpmnTask);
      }
      else if (this.HasChildElement ("TaskReference"))
      {
        // Only the Reference child receives the relation updater.
        bRetVal &= ((XPDLTaskReference) this.GetChildElement ("TaskReference")).
          ImportTo (bpmnTask, xpdlRelationUpdater);
      }
      else if (this.HasChildElement ("TaskScript"))
      {
        bRetVal &= ((XPDLTaskScript) this.GetChildElement ("TaskScript")).ImportTo (bpmnTask);
      }
      else if (this.HasChildElement ("TaskSend"))
      {
        bRetVal &= ((XPDLTaskSend) this.GetChildElement ("TaskSend")).ImportTo (bpmnTask);
      }
      else if (this.HasChildElement ("TaskUser"))
      {
        bRetVal &= ((XPDLTaskUser) this.GetChildElement ("TaskUser")).ImportTo (bpmnTask);
      }

      return bRetVal;
    }
	}
}
