/*
 * Shows the violations of an IViolationProvider in a list and lets the user filter them and
 * override the severity of a violation code. The constructor binds the provider and sets up the
 * window, and selecting the first filter entry triggers the first load. ReloadAll picks a
 * violation set by filter index and lets each owner apply the overrides stored in the UserView
 * singleton. It then hands the set to AddSyntaxViolations, which fills the list control and
 * rewrites the statistics label. The context menu's severity items store or remove an override in
 * UserView, push the new severities onto every element of the document, refresh shape icons and
 * reload. Double-click and the Goto item both end in GoTo, which selects the owning element's
 * shape.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Reflection;

using PelvoLin.ProcessModeler.Core;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.Validation;
using PelvoLin.ProcessModeler.Common;
using PelvoLin.ProcessModeler.Addin.Preference;
using PelvoLin.ProcessModeler.Core.Validation.Violations;
using PelvoLin.ProcessModeler.Common.Localization;

namespace PelvoLin.ProcessModeler.Addin.Validation
{
    /// <summary>
    /// This is the form for validation. It shows the results of the validation.
    /// </summary>
    public partial class ViolationListForm : System.Windows.Forms.Form, ILocalizableForm
    {
        /// <summary>
        /// Assigned in the constructor by the localization helper and then used for every resource
        /// string lookup, including the statistics and menu texts.
        /// </summary>
        private FormResourceManager formResourceManager;
        /// <summary>
        /// May be null; GoTo checks for this before selecting a shape.
        /// </summary>
        private VisioDocument visioDocument;
        private IViolationProvider violationProvider;

        /// <summary>
        /// Container built in InitializeComponent; Dispose releases it, and the Components property
        /// exposes it for localization.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.ToolTip toolTip;

        /// <summary>
        /// The provider and document are stored before InitializeComponent, and localization comes
        /// before the filter index is set, because setting that index can start a reload that needs
        /// both the provider and the resource manager.
        /// </summary>
        public ViolationListForm(VisioDocument visioDocument, IViolationProvider violationProvider)
        {
            this.visioDocument = visioDocument;
            this.violationProvider = violationProvider;

            //
            // Required for Windows Form Designer support
            //
            this.InitializeComponent();

            PelvoLin.ProcessModeler.Addin.IconHelper.Instance.HandleEditionSensitivity(this);

            //...lokalisiert die Form...
            this.formResourceManager = PelvoLin.ProcessModeler.Common.Localization.FormHelper.Instance.LocalizeResources(this,
                                                                    Assembly.GetExecutingAssembly());

            // die Daten binden...
            this.violationListControl.ViolationProvider = violationProvider;
            // The designer fills four filter entries without selecting one, so this moves the
            // selection from -1 to 0, raises SelectedIndexChanged and loads the diagram-wide
            // violations through ReloadAll.
            this.filterComboBox.SelectedIndex = 0;

            // ...die Labels setzen...
            if (violationProvider.Caption != null) this.Text = violationProvider.Caption;

            // A provider without info text gets no info label at all, instead of an empty one.
            if (violationProvider.Info == null)
            {
                this.labelInfo.Visible = false;
            }
            else
            {
                this.labelInfo.Text = violationProvider.Info;
            }

            //...abhängig von Type-Option restliche Controls sichtbar setzen...
            if (violationProvider.Type == ViolationProviderType.Embedded)
                this.filterComboBox.SelectedIndex = 0;
            else
            {
                // For non-embedded providers the filter stays at entry 0 and is hidden, and
                // because CreateContextMenu checks its visibility, the severity change submenu is
                // not offered either.
                this.filterComboBox.Visible = false;
                this.labelFilter.Visible = false;
            }

            if (violationProvider.Type == ViolationProviderType.Embedded)
            {
                // Embedded views have no OK button; the designer sets this button's DialogResult
                // to Cancel.
                this.buttonOK.Visible = false;

                // Stretches the list down to the client area's bottom. Example: height 300, list
                // bottom 360 and client bottom 400 give a new height of 340.
                this.violationListControl.Size = new System.Drawing.Size(this.violationListControl.Size.Width,
                                                    this.violationListControl.Size.Height
                                                          + (this.ClientRectangle.Bottom
                                                             - this.violationListControl.Bottom));
            }
        }        

        #region ILocalizableForm Member

        /// <summary>Gibt den BaseName der zugehörigen ResourceManager zurück.</summary>
        /// <value>Der ResourceManagerBaseName als string.</value>
        public string ResourceManagerBaseName
        {
            // Base name of the resources that belong to this form, required by ILocalizableForm.
            get { return "PelvoLin.ProcessModeler.Addin.Validation.Resources.ViolationListForm"; }
        }

        /// <summary>Gibt den ResourcenContainer der Form zurück.</summary>
        /// <value>Der Container, der die Resourcen der From enthält.</value>
        public System.ComponentModel.IContainer Components
        {
            get { return this.components; }
        }

        /// <summary>Holt den String mit dem angegebenen key aus den Resources.</summary>
        /// <param name="key">Der Schlüssel des Strings, der geholt werden soll.</param>
        /// <returns>Der String aus der Datei Resources.resx mit dem key. </returns>
        public string GetResourceString(string key)
        {
            // Passes the form's resource manager to the static helper for the lookup of key.
            return FormResourceManager.GetString(this.formResourceManager, key);
        }

        #endregion


        #region private-Methoden

        /// <summary>
        /// Führt einen ReLoad der ViolationListe aus.
        /// </summary>
        public void ReloadAll()
        {
            // If the filter index matches none of the cases, for example -1, this empty list is
            // what gets shown.
            ICollection violations = new System.Collections.ArrayList();
            int violationCountSelectedIndex = this.filterComboBox.SelectedIndex;
            switch (violationCountSelectedIndex)
            {
                case 0:
                    violations = this.violationProvider.DiagramViolations();
                    break;

                case 1:
                    violations = this.violationProvider.CurrentSelectionViolations();
                    break;

                case 2:
                    violations = this.violationProvider.CurrentSheetViolations();
                    break;

                case 3:
                    // The custom view lists the user's stored overrides from UserView instead of
                    // asking the provider.
                    violations = UserView.Instance.GetUserViolation();
                    break;
            }
            // The cast in the loop means every item in the collection must be a SyntaxViolation.
            foreach (SyntaxViolation violation in violations)
            {
                if (violation.Owner != null)
                {
                    // The full user override table is given to each owner before display; an owner
                    // with several violations is called once per violation.
                    violation.Owner.FilterViolations(UserView.Instance.UserViolations);
                }
            }

            this.AddSyntaxViolations(violations);
        }

        /// <summary>
        /// Führt einen ReLoad der ViolationListe aus, wenn die entsprechende Option ausgewählt ist.
        /// </summary>
        public void ReloadSelected()
        {
            // Refreshes only while the current-selection filter is active and, unlike ReloadAll,
            // skips the owners' override filtering step.
            if (this.filterComboBox.SelectedIndex == 1)
            {
                this.AddSyntaxViolations(this.violationProvider.CurrentSelectionViolations());
            }
        }

        /// <summary>
        /// Führt einen ReLoad der ViolationListe aus, wenn die entsprechende Option ausgewählt ist.
        /// </summary>
        public void ReloadSheet()
        {
            // Same as ReloadSelected, but for the current-sheet filter at index 2.
            if (this.filterComboBox.SelectedIndex == 2)
            {
                this.AddSyntaxViolations(this.violationProvider.CurrentSheetViolations());
            }
        }

        /// <summary>
        /// fügt die Validation-Verstöße in die Validation-ViolationListe ein.
        /// <param name="violations">The violations.</param>
        /// </summary>
        private void AddSyntaxViolations(ICollection violations)
        {
            // The custom-view flag is set on the control before it is filled, so it matches the
            // set being added.
            this.violationListControl.CustomViolationView = (this.filterComboBox.SelectedIndex == 3);
            this.violationListControl.AddSyntaxViolations(violations);
            //...updatet die Violations-Statistik...
            this.UpdateStatistics(this.violationListControl.Errors, this.violationListControl.Warnings, this.violationListControl.Infos);
        }

        /// <summary>
        /// Erhebt die Anzahl der Errors, Warnings und Infos und gibt String an statisticLabel aus.
        /// </summary>
        /// <param name="errors">Anzahl der Errors.</param>
        /// <param name="warnings">Anzahl der Warnings.</param>
        /// <param name="infos">Anzahl der Infos.</param>
        private void UpdateStatistics(int errors, int warnings, int infos)
        {
            // Builds a comma-separated summary, leaving out zero counts and using the singular key
            // for exactly one. Example: 2 errors, 0 warnings and 1 info give the count 2 with the
            // plural error text, then ", " and 1 with the singular info text. All zero leaves the
            // label empty.
            string stats = "";
            if (errors > 0)
            {
                stats += errors + " " + ((errors == 1) ? GetResourceString(STATISTIC_ERROR) : GetResourceString(STATISTIC_ERRORS));
            }
            if (warnings > 0)
            {
                if (stats.Length > 0) stats += ", ";
                stats += warnings + " " + ((warnings == 1) ? GetResourceString(STATISTIC_WARNING) : GetResourceString(STATISTIC_WARNINGS));
            }
            if (infos > 0)
            {
                if (stats.Length > 0) stats += ", ";
                stats += infos + " " + ((infos == 1) ? GetResourceString(STATISTIC_INFO) : GetResourceString(STATISTIC_INFOS));
            }
            this.statisticLabel.Text = stats;

        }

        #endregion

        #region Eventhandler

        #region Constants

        /// <summary>
        /// Keys of localized strings; the severity keys are also compared against menu item texts
        /// in violationList_Violation_Click.
        /// </summary>
        private const string CONTEXTMENU_GOTO = "contextmenu.goto";
        private const string CONTEXTMENU_OPEN = "contextmenu.open";

        private const string CONTEXTMENU_CHANGE = "contextmenu.change";
        private const string CONTEXTMENU_CHANGE_ERROR = "contextmenu.change.error";
        private const string CONTEXTMENU_CHANGE_WARNING = "contextmenu.change.warning";
        private const string CONTEXTMENU_CHANGE_INFO = "contextmenu.change.info";
        private const string CONTEXTMENU_CHANGE_HIDDEN = "contextmenu.change.hidden";
        private const string CONTEXTMENU_CHANGE_RESET = "contextmenu.change.reset";
        private const string CONTEXTMENU_CHANGE_DEFAULT = "contextmenu.change.default";

        /// <summary>
        /// Keys for the singular and plural words of the statistics label.
        /// </summary>
        private const string STATISTIC_ERROR = "statistic.error";
        private const string STATISTIC_ERRORS = "statistic.errors";
        private const string STATISTIC_WARNING = "statistic.warning";
        private const string STATISTIC_WARNINGS = "statistic.warnings";
        private const string STATISTIC_INFO = "statistic.info";
        private const string STATISTIC_INFOS = "statistic.infos";
        private const int FilterCustomOptionIndex = 3;

        #endregion

        /// <summary>
        /// Works out the chosen action from the clicked item's text, since the item only carries
        /// the violation code in its Tag.
        /// </summary>
        private void violationList_Violation_Click(object sender, EventArgs e)
        {
            MenuItem item = (MenuItem)sender;
            TViolationCode code = (TViolationCode)item.Tag;
            SyntaxViolation.TSeverity severity = SyntaxViolation.TSeverity.Hidden;
            // Picking Reset, or an item that carries the default suffix, removes the override so
            // the code falls back to its default severity rather than storing that default.
            if (item.Text == this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_RESET) || item.Text.Contains(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_DEFAULT)))
            {
                UserView.Instance.RemoveUserViolation(code);
            }
            else
            {
                // Text matching none of the four severity strings keeps the preset Hidden.
                if (item.Text == this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_ERROR)) severity = SyntaxViolation.TSeverity.Error;
                else if (item.Text == this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_WARNING)) severity = SyntaxViolation.TSeverity.Warning;
                else if (item.Text == this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_INFO)) severity = SyntaxViolation.TSeverity.Info;
                else if (item.Text == this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_HIDDEN)) severity = SyntaxViolation.TSeverity.Hidden;
                UserView.Instance.AddUserViolation(code, severity);
            }
            // Pushes the updated override table onto every violation of every element in the
            // document, so shape icons change even for violations that are not in the current
            // list.
            Hashtable userViolations = UserView.Instance.UserViolations;
            foreach (BPMNElement element in this.visioDocument.ElementModel.GetElements())
            {
                foreach (SyntaxViolation violation in element.GetViolationsCollection())
                {
                    if (userViolations.Contains(violation.Code))
                    {
                        // The stored override is turned back into a severity through its string
                        // form.
                        violation.Severity = UserView.GetSeverity(userViolations[violation.Code].ToString());
                        this.visioDocument.ViolationIconHelper.UpdateViolationShapeIcon(element);
                    }
                    else if (violation.Severity != violation.DefaultSeverity)
                    {
                        // Codes without an override that still differ from their default are
                        // reset, which undoes an override that has just been removed.
                        violation.Severity = violation.DefaultSeverity;
                        this.visioDocument.ViolationIconHelper.UpdateViolationShapeIcon(element);
                    }
                }
            }
            this.UpdateStatistics(this.violationListControl.Errors, this.violationListControl.Warnings, this.violationListControl.Infos);
            // Reloads the list with the new severities; this recounts the statistics once more.
            this.ReloadAll();
        }

        private void violationList_Goto_Click(object sender, EventArgs e)
        {
            this.GoTo();
        }

        private void violationListControl_CreateContextMenu(ContextMenu contextMenu)
        {
            MenuItem item;
            // No Goto/Open entry in the custom view (index 3).
            if (this.filterComboBox.SelectedIndex != 3)
            {
                item = new MenuItem();
                item.Click += new EventHandler(this.violationList_Goto_Click);
                // The text reads Open when the selected violation belongs to a repository owner,
                // otherwise Goto; both run GoTo.
                item.Text = this.violationListControl.IsRepositoryOwner(this.violationListControl.SelectedViolation) ? GetResourceString(CONTEXTMENU_OPEN) : GetResourceString(CONTEXTMENU_GOTO);
                contextMenu.MenuItems.Add(item);
            }
            // The severity submenu appears only where the filter is shown, that is, for embedded
            // providers.
            if (this.filterComboBox.Visible)
            {
                item = new MenuItem();
                this.GetSubItems(this.violationListControl.SelectedViolation, item);
                item.Text = this.GetResourceString(CONTEXTMENU_CHANGE);
                contextMenu.MenuItems.Add(item);
            }
        }

        /// <summary>
        /// Erstellt die ContextMenu-Items zum Ändern des Schweregrads des ausgewählten Verstoßes.
        /// </summary>
        private void GetSubItems(SyntaxViolation violation, MenuItem owner)
        {
            // Items added to this collection go into owner's submenu.
            MenuItem.MenuItemCollection items = new MenuItem.MenuItemCollection(owner);

            MenuItem item;
            // Offers every severity except the current one and marks the item for the code's
            // default severity with the default suffix. Example: current Warning, default Error
            // gives the Error item with the suffix and Info, then Hidden or Reset.
            if (violation.Severity != SyntaxViolation.TSeverity.Error)
            {
                item = new MenuItem(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_ERROR) +
                                    (violation.DefaultSeverity == SyntaxViolation.TSeverity.Error ? " " + this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_DEFAULT) : string.Empty));
                item.Click += new EventHandler(this.violationList_Violation_Click);
                item.Tag = violation.Code;
                items.Add(item);
            }
            if (violation.Severity != SyntaxViolation.TSeverity.Warning)
            {
                item = new MenuItem(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_WARNING) +
                                    (violation.DefaultSeverity == SyntaxViolation.TSeverity.Warning ? " " + this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_DEFAULT) : string.Empty));
                item.Click += new EventHandler(this.violationList_Violation_Click);
                item.Tag = violation.Code;
                items.Add(item);
            }
            if (violation.Severity != SyntaxViolation.TSeverity.Info)
            {
                item = new MenuItem(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_INFO) +
                                    (violation.DefaultSeverity == SyntaxViolation.TSeverity.Info ? " " + this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_DEFAULT) : string.Empty));
                item.Click += new EventHandler(this.violationList_Violation_Click);
                item.Tag = violation.Code;
                items.Add(item);
            }
            // Outside the custom view Hidden is always offered, even when the violation is already
            // hidden.
            if (this.filterComboBox.SelectedIndex != 3)
            {
                item = new MenuItem(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_HIDDEN));
                item.Click += new EventHandler(this.violationList_Violation_Click);
                item.Tag = violation.Code;
                items.Add(item);
            }
            else
            {
                // In the custom view a "-" item, which WinForms draws as a separator, comes before
                // Reset.
                item = new MenuItem("-");
                items.Add(item);
                item = new MenuItem(this.formResourceManager.GetStringValueOrEmpty(CONTEXTMENU_CHANGE_RESET));
                item.Click += new EventHandler(this.violationList_Violation_Click);
                item.Tag = violation.Code;
                items.Add(item);
            }
        }

        /// <summary>
        /// Every change of the filter rebuilds the list through ReloadAll.
        /// </summary>
        private void filterComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.ReloadAll();
        }

        /// <summary>
        /// Does nothing unless a violation is selected and its owner is a BPMNElement.
        /// </summary>
        private void GoTo()
        {
            SyntaxViolation violation = this.violationListControl.SelectedViolation;
            if (violation != null && violation.Owner is BPMNElement)
            {
                BPMNElement elementModel;

                // For export providers, an owner without an export diagram reference is looked up
                // by id in the open document's model, and stays null if no document is set.
                if (this.violationProvider.Type == ViolationProviderType.Export &&
                    ((BPMNElement)violation.Owner).ExportDiagramRef == null)
                {
                    elementModel = this.visioDocument != null
                                       ? this.visioDocument.ElementModel.GetElementById(violation.Owner.GetId())
                                       : null;
                }
                else
                {
                    elementModel = (BPMNElement)violation.Owner;
                }

                if (elementModel != null)
                {
                    // With a document the shape is selected there; without one, only
                    // repository-owned elements are selected through the static helper, and others
                    // are ignored.
                    if (visioDocument != null)
                    {
                        this.visioDocument.VisioDocumentHelper.SelectShape(elementModel, true, this.violationListControl.IsRepositoryOwner(violation));
                    }
                    else
                    {
                        if (this.violationListControl.IsRepositoryOwner(violation))
                        {
                            VisioDocumentHelper.SelectRepositoryShape(elementModel);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a row does the same as the Goto menu item.
        /// </summary>
        private void violationListControl_DoubleClick(object sender, EventArgs e)
        {
            this.GoTo();
        }

        #endregion

    }
}
