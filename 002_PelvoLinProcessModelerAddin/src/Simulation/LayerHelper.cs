/*
 * Manages one named Visio layer across pages. It creates the layer when a shape is first added and
 * applies the stored lock flag there. It switches the layer's visibility and printing together,
 * and it can unlock and remove the layer from every page. Most Visio calls sit in empty catch
 * blocks, so a failed lookup or cell write leaves the page unchanged without an error.
 */
#region

using System;
using Microsoft.Office.Interop.Visio;

#endregion

namespace PelvoLin.ProcessModeler.Addin.Simulation
{
    public class LayerHelper
    {
        #region Private fields

        private String layerName;
        private Boolean locked;
        /// <summary>
        /// Only records the last value passed to SetVisible; it is never read back from a page.
        /// </summary>
        private bool layerVisible = false;

        #endregion

        public LayerHelper(String layerName, Boolean locked)
        {
            this.layerName = layerName;
            this.locked = locked;
        }

        public void SetVisible(Boolean visible, Pages pages)
        {
            layerVisible = visible;
            foreach (Page page in pages)
            {
                SetVisible(visible, page);
            }
        }

        public void SetVisible(Boolean visible, Page page)
        {
            layerVisible = visible;
            try
            {
                if (page.Layers[layerName] != null)
                {
                    // The same "1" or "0" goes to both the Visible and the Print cell, so screen
                    // and printout stay in step.
                    string newValueStr = layerVisible ? "1" : "0";
                    page.Layers[layerName].get_CellsC((short)VisCellIndices.visLayerVisible).FormulaU = newValueStr;
                    page.Layers[layerName].get_CellsC((short)VisCellIndices.visLayerPrint).FormulaU = newValueStr;
                }
            }
            catch { }
        }

        public void AddShape(IVPage page, global::Microsoft.Office.Interop.Visio.Shape shape)
        {
            Layer layer = GetLayer(page);
            if (layer != null)
            {
                // A nonzero second argument also adds the sub-shapes of a group to the layer.
                layer.Add(shape, 1);
            }
        }

        public void LockLayer(IVPage page, Boolean locked)
        {
            try
            {
                if (page.Layers[layerName] != null)
                {
                    page.Layers[layerName].get_CellsC((short)VisCellIndices.visLayerLock).FormulaU = locked ? "1" : "0";
                }
            }
            catch { }
        }

        private Layer GetLayer(IVPage page)
        {
            Layer result = null;
            try
            {
                // The inner catch lets a failed lookup fall through to creating the layer.
                try { result = page.Layers[layerName]; }
                catch { }
                if (result == null)
                {
                    result = page.Layers.Add(layerName);
                }
                if (result != null)
                {
                    // Reapplies the constructor's lock flag on every lookup, not only when the
                    // layer is created.
                    LockLayer(page, locked);
                }

            }
            catch { }
            return result;
        }

        public void DeleteLayersOfAllPages(Pages pages)
        {
            foreach (Page page in pages)
            {
                try
                {
                    if (page.Layers != null)
                    {
                        if (page.Layers[layerName] != null)
                        {
                            LockLayer(page, false);
                            // An argument of 0 removes only the layer and keeps its shapes on the
                            // page.
                            page.Layers[layerName].Delete(0);
                        }
                    }
                }
                catch { }
            }
        }
    }
}
