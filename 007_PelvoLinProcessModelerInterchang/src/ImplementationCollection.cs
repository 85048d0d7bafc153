/*
 * Keeps an in-memory list of Implementation entries and answers lookups by external process id,
 * technology, state or BPMN element. Each lookup is a linear scan that returns the first match or
 * null. AddImplementation replaces any entry with the same id and hands the old entry's GUID
 * registry to the new one. GetImportedImplementation adds a BPEL-only fallback that matches by
 * element name.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;

namespace PelvoLin.ProcessModeler.Interchange
{
	/// <summary>
	/// Summary description for ImplementationCollection.
	/// </summary>
	public class ImplementationCollection
	{
    /// <summary>
    /// Untyped list: every method casts its entries to Implementation, so an entry of any other
    /// type makes those loops throw InvalidCastException.
    /// </summary>
    private ArrayList implementations = new ArrayList();

    public ImplementationCollection()
    {
		}

    /// <summary>
    /// Exposes the live list rather than a copy, so later adds and deletes show through.
    /// </summary>
    public ICollection Implementations
    {
      get { return implementations; }
    }

    public void AddImplementation (Implementation implementation)
    {
      // Matches on ExternalProcessId only, so a new entry replaces an old one with the same id
      // even when their technologies differ.
      Implementation previousImplementation = GetImplementation (implementation.ExternalProcessId);

      if (previousImplementation != null)
      {
        // The registry moves over before the old entry is deleted, so GUIDs recorded for that
        // process carry into the replacement.
        implementation.ImplementationGuidRegistry =
          previousImplementation.ImplementationGuidRegistry;

        DeleteImplementation (implementation.ExternalProcessId);
      }

      this.implementations.Add (implementation);
    }

    public ImplementationGuidRegistry GetImplementationGuidRegistry (string externalProcessId)
    {
      Implementation imp = GetImplementation (externalProcessId);

      if (imp != null)
      {
        // An unknown id gives a fresh empty registry, so callers never receive null.
        return new ImplementationGuidRegistry (imp.ImplementationGuidRegistry);
      }
      else
      {
        return new ImplementationGuidRegistry ();
      }
    }

    public bool HasImplementation (ImplementationState state)
    {
      foreach (Implementation imp in this.implementations)
      {
        if (imp.State == state)
        {
          return true;
        }
      }

      return false;
    }

    public Implementation GetImplementation (string externalProcessId, ImplementationTechnologie technologie)
    {
      foreach (Implementation imp in this.implementations)
      {
        // String.Equals is case-sensitive and ordinal; when several entries match, the earliest
        // added wins.
        if (imp.ExternalProcessId.Equals (externalProcessId) && imp.Technologie == technologie)
        {
          return imp;
        }
      }

      return null;
    }

    public Implementation GetImplementation (string externalProcessId)
    {
      foreach (Implementation imp in this.implementations)
      {
        if (imp.ExternalProcessId.Equals (externalProcessId))
        {
          return imp;
        }
      }

      return null;
    }

    public Implementation GetImportedImplementation (BPMNElement processOrSubProcess, ImplementationTechnologie technologie)
    {
      // The external id is tried first. Only for BPEL, the element's name is then tried as the
      // process id. A match found that way gets the element's external id passed to
      // SetIdAndRevision.
      Implementation implementation = GetImplementation (processOrSubProcess.GetExternalId (), technologie);

      if (technologie == ImplementationTechnologie.BPEL && implementation == null)
      {
        implementation = GetImplementation (processOrSubProcess.GetName (), technologie);

        if (implementation != null)
        {
          implementation.SetIdAndRevision (processOrSubProcess.GetExternalId ());
        }
      }

      return implementation;
    }

    public ICollection GetImplementations (ArrayList externalProcessIds)
    {
      ArrayList implementations = new ArrayList ();

      foreach (Implementation imp in this.implementations)
      {
        // Contains compares each list item with Equals, so ids must be given as strings; results
        // keep the collection's order.
        if (externalProcessIds.Contains (imp.ExternalProcessId))
        {
          implementations.Add (imp);
        }
      }

      return implementations;
    }

    public void DeleteImplementation (string externalProcessId)
    {
      // Walks backwards so RemoveAt never shifts an unvisited index. Example: with entries [A, B,
      // A], deleting A removes index 2 and then index 0, leaving [B].
      for (int i = (this.implementations.Count - 1); i >= 0; i--)
      {
        if (((Implementation) this.implementations[i]).ExternalProcessId.Equals (externalProcessId))
        {
          this.implementations.RemoveAt (i);
        }
      }
    }

    public void DeleteImplementations ()
    {
      this.implementations.Clear ();
    }

    public bool IsImplemented (BPMNElement bpmnElement, ImplementationTechnologie technologie)
    {
      foreach (Implementation imp in this.implementations)
      {
        // A pool also counts as implemented when the process returned by GetProcess is implemented
        // by an entry of the requested technology.
        if (imp.Technologie == technologie && (imp.IsImplemented (bpmnElement) || 
          (bpmnElement is BPMNPool && imp.IsImplemented (((BPMNPool) bpmnElement).GetProcess ()))))
        {
          return true;
        }
      }

      return false;
    }
  }
}
