/*
 * Shows a grid cell with a button whose image reflects the attribute section's user view mode, and
 * flips that mode when clicked. The constructor attaches a button model and a button controller
 * whose click runs Toggle. Toggle inverts the section's IsUserView flag, refreshes the image
 * through Update and reloads the parent row.
 */
using System;
using System.Windows.Forms;

using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Rows;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Models;
using PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells.Controllers;

using SourceGrid.Cells.Views;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.Cells {
    /// <summary>
    /// User friendly or verbose view of attributes.
    /// </summary>
    public class UserViewCell : AttributeCell {
        #region Attributes

        /// <summary>
        /// Single button model per cell; Update changes only its image.
        /// </summary>
        private Models.Button buttonModel = new Models.Button();

        #endregion


        #region Constructors

        /// <summary>
        /// Create cell using attribute model.
        /// </summary>
        /// <param name="attributeRow">Attribute model.</param>
        public UserViewCell(AttributeRow attributeRow) : base (attributeRow) {
            this.Model.AddModel(buttonModel);
            buttonModel.Border = attributeRow.Grid.ViewModel.ButtonBorderColor;

            Controllers.Button buttonController = new Controllers.Button();
            buttonController.ButtonClick += new EventHandler(UserViewChanged);
            this.AddController(buttonController);

            // Spans all but one column of the row, e.g. 3 columns give a span of 2.
            ColumnSpan = AttributeRow.ColumnCount - 1;

            // Sets the starting image from the section's current mode, so the button is right
            // before any click.
            Update();
        }

        #endregion


        #region Event handling

        /// <summary>
        /// Toggle the user view on button click.
        /// </summary>
        protected void UserViewChanged(object sender, EventArgs eventArgs) {
            // Reverse view.
            Toggle();
        }

        #endregion


        #region public members

        public void Toggle() {
            // The flag is flipped first so that Update reads the new mode, and only then is the
            // parent reloaded to show it.
            AttributeRow.AttributeSection.IsUserView = !AttributeRow.AttributeSection.IsUserView;
            Update();
            AttributeRow.ReloadParent();
        }

        #endregion


        #region private members

        /// <summary>
        /// Create cell view according to user view mode.
        /// </summary>
        private void Update() {
            if (AttributeRow.AttributeSection.IsUserView) {
                buttonModel.Image = Icons.UserViewOn;
            } else {
                buttonModel.Image = Icons.UserViewOff;
            }
        }
        #endregion
    }
}
