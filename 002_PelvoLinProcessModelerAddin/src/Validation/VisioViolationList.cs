/*
 * Shows validation results for a Visio process diagram in a pane docked at the bottom of the
 * document window, and gathers the violations to show. SetVisible(true) creates the Windows Forms
 * list, adds a Visio anchor-bar window, reparents the form's handle into it and reloads the list.
 * IsVisible checks that the stored window ID still resolves. The static GetViolations overloads
 * filter each object's violations by the error, warning and info preferences. Every instance
 * operation does nothing unless the license allows the Validator feature.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Collections;
using PelvoLin.ProcessModeler.Core.Validation;
using Microsoft.Office.Interop.Visio;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Addin.Validation;
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Common.Logger;

namespace PelvoLin.ProcessModeler.Addin.Validation
{
  public class VisioViolationList : IViolationProvider
  {
    /// <summary>
    /// Win32 index that selects the window style in SetWindowLong; the two flags below turn the
    /// form into a visible child window so it can live inside Visio's pane.
    /// </summary>
    private const int GWL_STYLE = -16;
    private const long WS_CHILD = 0x40000000L;
    private const long WS_VISIBLE = 0x10000000L;

    private VisibleVisioDocument visibleVisioDocument;
    private ViolationListForm violationListForm;
    private Window visViolationList;

    [DllImport("user32.dll")]
    static extern int SetParent(System.IntPtr hwndChild, int hwndNewParent);

    [DllImport("user32.dll")]
    static extern bool MoveWindow(IntPtr hWnd, int X, int Y, int nWidth, int nHeight, bool bRepaint);

    [DllImport("user32.dll")]
    protected static extern int GetWindowLong(IntPtr hWnd, int nIndex);
    [DllImport("user32")]
    public static extern int FindWindow(string lpClassName, string lpWindowName);

    /// <summary>
    /// ID of the Visio window that hosts the list; -1 means no window is recorded, and IsVisible
    /// sets it back to -1 once the ID no longer resolves.
    /// </summary>
    private int windowId = -1;

    public VisioViolationList(VisibleVisioDocument visibleVisioDocument)
    {
      this.visibleVisioDocument = visibleVisioDocument;
    }

    private void InitForm()
    {
      violationListForm = new ViolationListForm(visibleVisioDocument, this);
    }

    public bool EqualsWindowId(int windowId)
    {
      return this.windowId == windowId;
    }

    /// <summary>
    /// The Visio window is matched by its caption, which is the form's Text because SetVisible
    /// passes that text as the window caption.
    /// </summary>
    public void WindowClose(Window window)
    {
      if (violationListForm != null && window.Caption == violationListForm.Text)
      {
        violationListForm.Close();
        violationListForm = null;
      }
    }

    public void Close()
    {
      SetVisible(false);
    }

    /// <summary>
    /// Returns true without checking the ID only when a form exists and the lookup succeeds; a
    /// lookup that throws means the pane was closed, so the error is logged and the ID is cleared.
    /// </summary>
    public bool IsVisible()
    {
      try
      {
        if (violationListForm == null)
          return false;

        // Refreshes the cached window reference so a later Close acts on the current object.
        visViolationList = visibleVisioDocument.Window.Windows.get_ItemFromID(windowId);
        return true;
      }
      catch (System.Exception ex)
      {
        PMLogger.Instance.ErrorLog(GetType(), ex.Message);
        PMLogger.Instance.DebugLog(ex);
        windowId = -1;
        return false;
      }
    }

    public void SetVisible(bool visibility)
    {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature()))
      {
        try
        {
          if (visibility)
          {
            // A pane that is already showing is left as it is, so repeated calls do not create a
            // second form or window.
            if (!IsVisible())
            {
              InitForm();
              // The caption ties the pane to WindowClose; 150 and 100 are the initial position and
              // size passed to Windows.Add.
              visViolationList = visibleVisioDocument.Window.Windows.Add(violationListForm.Text, tagVisWindowStates.visWSDockedBottom | tagVisWindowStates.visWSVisible, tagVisWinTypes.visAnchorBarAddon, 0, 0, 150, 100, null, null, null);
              windowId = visViolationList.ID;

              int hwnd = visViolationList.WindowHandle32;

              IntPtr viewHandle = violationListForm.Handle;

              try
              {
                // The style must be set before SetParent so the form becomes a child window
                // without a frame, then MoveWindow places it at the pane's top-left corner.
                Common.Util.WinuserHelper.SetWindowLong(viewHandle, GWL_STYLE, WS_VISIBLE | WS_CHILD);
                SetParent(viewHandle, hwnd);
                MoveWindow(viewHandle, 0, 0, 100, 100, true);
              }
              catch (Exception e) when (PelvoLin.ProcessModeler.Addin.Util.DockedForm.IsMissingUser32(e))
              {
                // When the exception filter reports the user32 calls as unavailable, embedding is
                // left to DockedForm.Embed with the same Visio handle.
                PelvoLin.ProcessModeler.Addin.Util.DockedForm.Embed(violationListForm, hwnd);
              }

              // The new form starts empty, so it is filled once it is embedded.
              ReloadAll();
            }
          }
          else
          {
            try
            {
              // The form is closed before its host window, and any failure is ignored, so hiding a
              // pane that is already gone does nothing.
              if (violationListForm != null)
                violationListForm.Close();
              violationListForm = null;

              if (visViolationList != null)
                visViolationList.Close();
            }
            catch (System.Exception) { }
          }
        }
        catch (System.Exception ex)
        {
          PMLogger.Instance.ErrorLog(GetType(), ex.Message);
          PMLogger.Instance.DebugLog(ex);
          ExceptionUtil.Instance.ShowException(ex);
        }
      }
    }

    /// <summary>
    /// These three reloads do nothing while the pane is hidden, because the form is null then.
    /// </summary>
    public void ReloadAll()
    {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature()) && violationListForm != null)
      {
        violationListForm.ReloadAll();
      }
    }

    public void ReloadSelected()
    {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature()) && violationListForm != null)
      {
        violationListForm.ReloadSelected();
      }
    }

    public void ReloadSheet()
    {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature()) && violationListForm != null)
      {
        violationListForm.ReloadSheet();
      }
    }

    public System.Collections.ICollection CurrentSelectionViolations()
    {
      ArrayList selection = new ArrayList();

      foreach (Shape shape in visibleVisioDocument.VisioDocumentHelper.GetSelectedShapes())
      {
        // visGetOrMakeGUID gives the shape a unique ID if it has none, so every selected shape can
        // be looked up in the element model.
        BPMNElement bpmnElement = visibleVisioDocument.ElementModel.GetElementByShapeId(shape.get_UniqueID((short)tagVisUniqueIDArgs.visGetOrMakeGUID));

        if (bpmnElement != null)
        {
          selection.Add(bpmnElement);

          // add process of a sub process to get process violations too in collect violations
          if (bpmnElement is PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane.BPMNPool)
            selection.Add(((PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane.BPMNPool)bpmnElement).GetProcess());
        }
      }

      return GetViolations(selection);
    }

    public System.Collections.ICollection CurrentSheetViolations()
    {
      return GetViolations( visibleVisioDocument.VisioDocumentHelper.GetAllObjectsForActiveProcessLevel() );
    }

    /// <summary>
    /// The diagram object is checked along with every element, so diagram-wide violations are
    /// listed too.
    /// </summary>
    public System.Collections.ICollection DiagramViolations()
    {
      ArrayList collection = new ArrayList();

      collection.Add(visibleVisioDocument.Diagram);

      foreach (BPMNObject ele in visibleVisioDocument.Diagram.ElementModel.Elements)
      {
        collection.Add(ele);
      }

      return GetViolations(collection);
    }

    public ViolationProviderType Type
    {
      get { return ViolationProviderType.Embedded; }
    }

    public string Caption
    {
      get { return null; }
    }

    public string Info
    {
      get { return null; }
    }

#region Static methods

    public static ICollection GetViolations(ICollection objects)
    {
      ArrayList viols = new ArrayList();

      // Preferences are read once per call and the same flags are applied to every object.
      bool showError = Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors);
      bool showWarning = Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings);
      bool showInfo = Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos);

      foreach (BPMNObject bpmnObject in objects)
      {
        viols.AddRange(GetViolations(bpmnObject, showError, showWarning, showInfo));
      }

      return viols;
    }

    public static ICollection GetViolations(BPMNObject bpmnObject)
    {
      return GetViolations(bpmnObject, Preferences.Instance.GetBool(Preferences.EntryId.ShowErrors), Preferences.Instance.GetBool(Preferences.EntryId.ShowWarnings), Preferences.Instance.GetBool(Preferences.EntryId.ShowInfos));
    }

    /// <summary>
    /// For example, with errors shown and warnings and infos hidden, an object with one error, one
    /// warning and one pedantic violation yields the error and the pedantic one.
    /// </summary>
    public static ICollection GetViolations(BPMNObject bpmnObject, bool showError, bool showWarning, bool showInfo)
    {
      ArrayList viols = new ArrayList();

      foreach (SyntaxViolation viol in bpmnObject.GetViolationsCollection())
      {
        switch (viol.Severity)
        {
          case SyntaxViolation.TSeverity.SEV_INFO:
            if (showInfo)
              viols.Add(viol);
            break;
          case SyntaxViolation.TSeverity.SEV_WARN:
            if (showWarning)
              viols.Add(viol);
            break;
          case SyntaxViolation.TSeverity.SEV_ERR:
            if (showError)
              viols.Add(viol);
            break;
          // Pedantic violations are added whatever the preferences say; a severity not listed in
          // this switch is dropped.
          case SyntaxViolation.TSeverity.SEV_PEDANTIC:
            viols.Add(viol);
            break;
        }
      }

      return viols;
    }

#endregion

    public Feature GetFeature()
    {
      return Feature.Validator;
    }
  }
}
