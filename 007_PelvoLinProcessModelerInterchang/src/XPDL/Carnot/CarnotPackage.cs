/*
 * Supplies default CarnotVersion and ModelOid attributes on a Package element. Update writes each
 * attribute only when it is missing, so values already present, such as ones read from a loaded
 * file, are kept.
 */
using PelvoLin.ProcessModeler.Interchange.XPDL.Core;

namespace PelvoLin.ProcessModeler.Interchange.XPDL.Carnot
{
	public class CarnotPackage: CarnotElement
	{
		#region Create

		public CarnotPackage (XPDLDocument document, bool isLoading)
            : base   ("Package", document, isLoading)
		{}

		#endregion Create

		#region Update

		public void Update ()
		{
            if (!HasAttribute("CarnotVersion"))
            {
                SetAttribute("CarnotVersion", "4.2.0");
            }
            if (!HasAttribute("ModelOid"))
            {
                SetAttribute("ModelOid", "0");
            }
		}

		#endregion Update
    }
}
