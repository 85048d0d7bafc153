/*
 * Runs BPMN validation for one Visio document and keeps its violation list and shape violation
 * icons current. There are two kinds of public entry points: automatic ones, driven by change
 * events and preference switches, and manual ones, started on request. Each validating entry point
 * first checks that the Validator license feature is executable. It then builds the validation
 * groups from licensed features and preferences and hands the objects to one shared validator
 * registry. Afterwards it may refresh violation icons, then reloads the violation list. AddEvents
 * attaches the change handlers created in the constructor to an event provider; RemoveEvents
 * detaches them from the same provider.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Office.Interop.Visio;

using PelvoLin.ProcessModeler.Common.Progress;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Core.Util;
using PelvoLin.ProcessModeler.Core.License;

namespace PelvoLin.ProcessModeler.Addin.Validation {
  public class VisioValidator {
    private VisibleVisioDocument visibleVisioDocument = null;
    /// <summary>
    /// Created once in the constructor and exposed through ViolationList; each validation run
    /// reloads it, but only while it is visible or when a manual run forces it visible.
    /// </summary>
    VisioViolationList visViolationList;
    private ValidatorRegistry validatorRegistry; 
    /// <summary>
    /// Gates only the automatic paths; the manual methods and UpdateViolationShapeIcon ignore it.
    /// </summary>
    private bool autoValidationEnabled = true;
    /// <summary>
    /// Kept as fields so AddEvents and RemoveEvents attach and detach the same handler instances.
    /// </summary>
    private CollectionEventHandler bpmnObjectsChangedEventHandler;
    private SystemDefinedAttributeEventHandler systemDefinedAttributeValueChanged;

    public VisioValidator(VisibleVisioDocument visibleVisioDocument) {
      this.visibleVisioDocument = visibleVisioDocument;
      visViolationList = new VisioViolationList(visibleVisioDocument);
      // One registry, built from the document's WSDL suite and the user view preferences, is
      // reused for every validation run of this document.
      validatorRegistry = ValidatorRegistry.CreateAll(visibleVisioDocument.DiagramImplementations.WsdlSuite,
          PelvoLin.ProcessModeler.Addin.Preference.UserView.Instance);
      bpmnObjectsChangedEventHandler = new CollectionEventHandler(BpmnObjectsChanged);
      systemDefinedAttributeValueChanged = new SystemDefinedAttributeEventHandler(SystemDefinedAttributeValueChanged);
    }

    public VisioViolationList ViolationList {
      get { return visViolationList; }
    }

    public bool EnableAutoValidation {
      set { autoValidationEnabled = value; }
      get { return autoValidationEnabled; }
    }

    // Validation method

    private ValidationType AutoValidation() {
      // Starts with no flags and adds one type per enabled auto preference; with attribute and
      // diagram switched on the result is Attribute | Diagram, and with all three off it is 0.
      ValidationType vt = (ValidationType)0;
      if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoAttributeValidation)) {
        vt |= ValidationType.Attribute;
      }
      if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoElementValidation)) {
        vt |= ValidationType.Element;
      }
      if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoDiagramValidation)) {
        vt |= ValidationType.Diagram;
      }

      return vt;
    }

    private ValidationGroup DefaultValidationGroups() {
      ValidationGroup vg = (ValidationGroup)0;
      // BPMN10 and BPMN20 are always checked. Every other group needs both an executable license
      // feature and its preference, so switching a preference on has no effect without the
      // license.
      vg |= ValidationGroup.BPMN10 | ValidationGroup.BPMN20;
      if (LicenseManager.GetInstance().IsExecutable(Feature.BPELExport) &&
          PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.BPELValidation)) {
        vg |= ValidationGroup.BPEL;
      }
      // XPDL10 and XPDL20 share the XPDLExport feature but have separate preferences. With that
      // license, XPDL20 on and XPDL10 off, the result is BPMN10 | BPMN20 | XPDL20.
      if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) &&
          PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.XPDL10Validation)) {
        vg |= ValidationGroup.XPDL10;
      }
      if (LicenseManager.GetInstance().IsExecutable(Feature.XPDLExport) &&
        PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.XPDL20Validation)) {
        vg |= ValidationGroup.XPDL20;
      }
      if (LicenseManager.GetInstance().IsExecutable(Feature.XLANGSExport) &&
          PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.XLANGSValidation)) {
        vg |= ValidationGroup.XLANGS;
      }
      if (LicenseManager.GetInstance().IsExecutable(Feature.Simulation) &&
          PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.SimulationValidation)) {
        vg |= ValidationGroup.Simulation;
      }
      return vg;
    }

    public void AutoValidate(BPMNObject validatable) {
      if (autoValidationEnabled && LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        // When diagram auto validation is on, the passed object is ignored and the whole document
        // is validated instead. AutoValidateAll repeats the enable and license checks, which both
        // pass at this point.
        if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoDiagramValidation)) {
          AutoValidateAll(PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements), false);
        }
        else if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoAttributeValidation)
            || PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoElementValidation)) {
          // Single-object validation uses only the auto types that are switched on, so Diagram is
          // never part of this call.
          Validate(validatable, DefaultValidationGroups(), AutoValidation(), PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements));
          // Passing false refreshes the list only if the user already has it open; automatic runs
          // never pop it up.
          ReloadViolationListAll(false);
        }
      }
    }

    public void AutoValidate(ICollection validatables) {
      if (autoValidationEnabled && LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoDiagramValidation)) {
          AutoValidateAll(PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements), false);
        }
        else if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoAttributeValidation)
            || PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoElementValidation)) {
          // Progress is never shown here, because this path runs from change events while the user
          // edits.
          Validate(validatables, DefaultValidationGroups(), AutoValidation(), PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements), false);
          ReloadViolationListAll(false);
        }
      }
    }

    public void AutoValidateAll(bool updateIcon, bool showProgress) {
      if (autoValidationEnabled && LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        if (PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoAttributeValidation)
            || PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoElementValidation)
            || PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.AutoDiagramValidation)) {
          ValidateAll(DefaultValidationGroups(), AutoValidation(), updateIcon, showProgress);
          ReloadViolationListAll(false);
        }
        else {
          if (updateIcon) {
            // Only the element model's elements are passed; the diagram object itself has no shape
            // icon to update.
            UpdateViolationShapeIcon(visibleVisioDocument.Diagram.ElementModel.Elements, showProgress);
          }
        }
      }
    }

    /// <summary>
    /// Runs even when automatic validation is disabled. It checks attributes and elements but not
    /// diagram rules, and then forces the violation list to be visible.
    /// </summary>
    public void ManualValidate(BPMNObject validatable) {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        Validate(validatable, DefaultValidationGroups(),
            ValidationType.Attribute | ValidationType.Element,
            PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements));
        ReloadViolationListAll(true);
      }
    }

    public void ManualValidateAll() {
      ManualValidateAll(PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements));
    }

    public void ManualValidateAll(bool updateIcon) {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        // Every type is checked and a progress dialog is always shown, because a whole document
        // run can be long.
        ValidateAll(DefaultValidationGroups(),
            ValidationType.Attribute | ValidationType.Element | ValidationType.Diagram,
            updateIcon,
            true);
        ReloadViolationListAll(true);
      }
    }

    public void ManualValidateSheet() {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature())) {
        // Limits validation to the objects of the active process level rather than the whole
        // document.
        Validate(visibleVisioDocument.VisioDocumentHelper.GetAllObjectsForActiveProcessLevel(), DefaultValidationGroups(),
            ValidationType.Attribute | ValidationType.Element | ValidationType.Diagram,
            PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements),
            true);
        ReloadViolationListAll(true);
      }
    }

    public void ManualValidateProcess(BPMNProcess bpmnProcess) {
      if (LicenseManager.GetInstance().IsExecutable(GetFeature())) {
				// Collects the process, its pool and all its graphical elements including
				// children, so a process check also covers the pool it sits in.
				ArrayList objects = new ArrayList();
				objects.Add(bpmnProcess);
				objects.Add(bpmnProcess.Pool);
				objects.AddRange(bpmnProcess.GetGraphicalElementsIncludingChilds());
        Validate(objects,
            DefaultValidationGroups(),
            ValidationType.Attribute | ValidationType.Element | ValidationType.Diagram,
            PelvoLin.ProcessModeler.Addin.Preference.Preferences.Instance.GetBool(PelvoLin.ProcessModeler.Addin.Preference.Preferences.EntryId.MarkElements),
            true);
        ReloadViolationListAll(true);
      }
    }

    private void Validate(BPMNObject validatable, ValidationGroup validationGroups, ValidationType validationTypes, bool updateIcon) {
      // A null object returns silently without touching icons or the violation list.
      if (validatable == null)
        return;

      // Only violations of the requested types are cleared first, so violations of other types
      // found earlier stay on the object; for example, a run with Attribute | Element keeps
      // earlier Diagram violations.
      validatable.ClearViolations(validationTypes);
      validatorRegistry.Validate(validatable, validationGroups, validationTypes);
      // Icons exist only for BPMNElement shapes; other BPMNObject kinds are validated but get no
      // icon update.
      if (updateIcon && (validatable is BPMNElement)) {
        BPMNElement be = (BPMNElement)validatable;
        visibleVisioDocument.ViolationIconHelper.UpdateViolationShapeIcon(be);
      }
    }

    private void Validate(ICollection validatables,
        ValidationGroup validationGroups, ValidationType validationTypes,
        bool updateIcon, bool showProgress) {
      validatorRegistry.Validate(validatables, validationGroups, validationTypes, showProgress);
      // Icons are refreshed for the whole collection only after the registry has finished with all
      // of it.
      if (updateIcon) UpdateViolationShapeIcon(validatables, showProgress);
    }

    private void ValidateAll(ValidationGroup validationGroups,
        ValidationType validationTypes, bool updateIcon, bool showProgress) {
			// Copies every element of the diagram's element model and then adds the diagram
			// itself, so diagram-level rules run in the same pass.
			ArrayList validatables = new ArrayList();
			foreach (BPMNObject bo in visibleVisioDocument.Diagram.ElementModel.Elements) {
				validatables.Add(bo);
			}
			validatables.Add(visibleVisioDocument.Diagram);
			Validate(validatables, validationGroups, validationTypes, updateIcon, showProgress);
    }

    public void UpdateViolationShapeIcon(ICollection elements, bool showProgress) {
      // The updater handles one element per Next call, so the same object can be driven either by
      // the progress dialog or by the loop below.
      StepViolationIconUpdater svu = new StepViolationIconUpdater(visibleVisioDocument.ViolationIconHelper, elements);
      if (showProgress) {
        ProgressForm pf = PelvoLin.ProcessModeler.Addin.Util.ProgressHelper.ShowProgress(svu, false, false,
            CoreResourceHelper.Instance.GetStringValue("pm.violationiconupdate.progress.form.caption"));
        // ShowDialog is modal and returns only once the progress form is closed.
        pf.ShowDialog();
      }
      else {
        Cursor.Current = Cursors.WaitCursor;
        // Next returns false when no elements are left; the loop runs on the calling thread under
        // a wait cursor with no progress display.
        while (svu.Next()) { }
        Cursor.Current = Cursors.Default;
      }
    }

    public void ReloadViolationListAll(bool forceVisibleList) {
      // When forced, the list is shown first, so the following visibility check passes and the
      // reload always happens.
      if (forceVisibleList)
        ViolationList.SetVisible(true);
      if (ViolationList.IsVisible())
        ViolationList.ReloadAll();
    }

    public void ReloadViolationListSelected() {
      if (ViolationList.IsVisible())
        ViolationList.ReloadSelected();
    }

    public void ReloadViolationListSheet() {
      if (ViolationList.IsVisible())
        ViolationList.ReloadSheet();
    }

    public void UpdateValidation(bool showList, bool updateIcon, bool showProgress) {
      // Visibility is set to showList, so passing false hides an open list before automatic
      // validation runs.
      ViolationList.SetVisible(showList);
      AutoValidateAll(updateIcon, showProgress);
    }

    public Feature GetFeature() {
      return Feature.Validator;
    }

    public void AddEvents(EventProvider eventProvider) {
      eventProvider.BpmnObjectsChanged += bpmnObjectsChangedEventHandler;
      eventProvider.SystemDefinedAttributeValueChanged += systemDefinedAttributeValueChanged;
    }

    public void RemoveEvents(EventProvider eventProvider) {
      eventProvider.BpmnObjectsChanged -= bpmnObjectsChangedEventHandler;
      eventProvider.SystemDefinedAttributeValueChanged -= systemDefinedAttributeValueChanged;

    }

    /// <summary>
    /// Forwards the changed objects to the collection variant of AutoValidate, so all auto
    /// preferences and gates apply.
    /// </summary>
    private void BpmnObjectsChanged(ICollection collection) {
      AutoValidate(collection);
    }

    private void SystemDefinedAttributeValueChanged(SystemDefinedAttribute systemDefinedAttribute) {
      // Changes with no attribute or no attribute holder are ignored; the holder is wrapped in a
      // list so the collection variant can be reused.
      if ((systemDefinedAttribute != null) && (systemDefinedAttribute.AttributeHolder != null)) {
				ArrayList validatables = new ArrayList();
				validatables.Add(systemDefinedAttribute.AttributeHolder);
        AutoValidate(validatables);
      }
    }
  }
}
