/*
 * Writes the Name, optional InitialValue and Type properties of an XLANGS variable declaration
 * element after refreshing its parent link.
 */
using System;

using PelvoLin.ProcessModeler.Interchange.XLANGS.Elements;

namespace PelvoLin.ProcessModeler.Interchange.XLANGS.Element.General
{
    public class VariableDeclarationUpdater : ElementUpdater
    {
        #region Methods

        public VariableDeclarationUpdater(XLANGSElement xlangsElement) : base(xlangsElement)
        {
        }


        public void Update(String name, String initialValue, String type)
        {
            UpdateParentLink();
            XlangsElement.SetProperty("Name", name);

            // A null initial value leaves InitialValue untouched, so an earlier value stays; the
            // two-argument overload always takes this path.
            if(initialValue != null)
            {
                XlangsElement.SetProperty("InitialValue", initialValue);
            }

            XlangsElement.SetProperty("Type", type);
        }

        public void Update(String name, String type)
        {
            Update(name, null, type);
        }

        #endregion Methods
    }
}
