/*
 * Entry object for reading the active document's element model. Each method applies the same two
 * guards: the ReadAPI or the WriteAPI license feature must be executable, and an active
 * VisibleVisioDocument instance must exist. If either fails, the method returns null. Otherwise it
 * casts the active instance to VisioDocument and wraps its diagram, its element list, or the
 * element found for a shape id.
 */
using PelvoLin.ProcessModeler.Core.License;
using PelvoLin.ProcessModeler.Addin;

namespace PelvoLin.ProcessModeler.Api
{
    public class PmElementModel : IPmElementModel
    {
        public PmElementModel()
        { }

        public IPmElement GetDiagram()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return null;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return null;
            }

            // The cast assumes the active instance is a VisioDocument; any other type would raise
            // InvalidCastException instead of returning null.
            return PmElement.Make(((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance).Diagram);
        }

        public IPmElementCollection GetElements()
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return null;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return null;
            }

            return PmElementCollection.Make(((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance).ElementModel.Elements);
        }

        public IPmElement GetElement(string shapeId)
        {
            if (!LicenseManager.GetInstance().IsExecutable(Feature.ReadAPI) &&
                !LicenseManager.GetInstance().IsExecutable(Feature.WriteAPI))
            {
                return null;
            }

            if (VisibleVisioDocument.ActiveDocumentInstance == null)
            {
                return null;
            }

            // If GetElementByShapeId yields null, Make passes it on as null.
            return PmElement.Make(((VisioDocument)VisibleVisioDocument.ActiveDocumentInstance).ElementModel.GetElementByShapeId(shapeId));
        }

    }
}
