using System;
using System.Collections;
using System.Drawing;

using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.Graphic;
using PelvoLin.ProcessModeler.Core.ObjectModel.FlowObject;
using PelvoLin.ProcessModeler.Core.ObjectModel.Swimlane;


namespace PelvoLin.ProcessModeler.Interchange
{
    /// <summary>
    /// Holds one table per diagram; each table maps a page logical id to the position helper for
    /// that group of pages. The public constructor builds three nested instances, one per target
    /// tool, and its own table stays empty.
    /// </summary>
    public class PositionHelperRegistry
    {
        /// <summary>
        /// Keyed by diagram; each value is a Hashtable from page logical id to
        /// ProcessLevelPositionHelper.
        /// </summary>
        private readonly Hashtable registry = new Hashtable();
        private readonly PositionHelperRegistry fujitsu; 
        private readonly PositionHelperRegistry carnot; 
        private readonly PositionHelperRegistry vanilla;

        // this is the value to multiply a millimetre with to get the pixel length at 96 dpi
        private readonly float VANILLA_96_PIXEL_PER_INCH_CONVERSION = 3.7795277f;

        /// <summary>
        /// Initiates all available position helpers for a specific process. 
        /// </summary>
        /// <param name="implementationPackage">Process level the position helpers should be built for.</param>
        /// <param name="changeOrientation">Indictes whether the orientation of all elements has to be changed.</param>
        public PositionHelperRegistry(ImplementationPackage implementationPackage, bool changeOrientation)
        {
            // Fujitsu scales x and y by 5 and width and height by 4, shifts by 20,20 and forces
            // fixed sizes per element type from GetFujitsuElementSizeRegistry.
            this.fujitsu = new PositionHelperRegistry(implementationPackage, 
                new RectangleF(5, 4, 4, 4),
                ProcessLevelPositionHelper.TargetOrigin.BottomLeft,
                ProcessLevelPositionHelper.ShapeOrigin.TopLeft,
                new SizeF(20, 20),
                changeOrientation, 
                false, 
                GetFujitsuElementSizeRegistry());

            // Carnot shares the Fujitsu conversion but has no offset and keeps each shape's own
            // size, since its size table is empty.
            this.carnot = new PositionHelperRegistry(implementationPackage,
                new RectangleF(5, 4, 4, 4),
                ProcessLevelPositionHelper.TargetOrigin.BottomLeft,
                ProcessLevelPositionHelper.ShapeOrigin.TopLeft,
                new SizeF(0, 0),
                changeOrientation,
                false,
                new Hashtable());

            // Vanilla converts millimetres to 96 dpi pixels on every axis, e.g. 10 mm becomes
            // about 37.8 px, and is the only variant that ignores the page matrix.
            this.vanilla = new PositionHelperRegistry(implementationPackage,
                new RectangleF(VANILLA_96_PIXEL_PER_INCH_CONVERSION, VANILLA_96_PIXEL_PER_INCH_CONVERSION, VANILLA_96_PIXEL_PER_INCH_CONVERSION, VANILLA_96_PIXEL_PER_INCH_CONVERSION),
                ProcessLevelPositionHelper.TargetOrigin.BottomLeft,
                ProcessLevelPositionHelper.ShapeOrigin.TopLeft,
                new SizeF(20, 20),
                changeOrientation,
                true,
                new Hashtable());
        }

        /// <summary>
        /// Builds one helper table per diagram of the package. Registry.Add throws if the same
        /// diagram object appears twice in Diagrams.
        /// </summary>
        private PositionHelperRegistry(ImplementationPackage implementationPackage, 
            RectangleF customConversion, 
            ProcessLevelPositionHelper.TargetOrigin customPageOrigin, 
            ProcessLevelPositionHelper.ShapeOrigin customShapeOrigin, 
            SizeF customOffset, 
            bool changeOrientation,
            bool ignorePageMatrix,
            Hashtable fixElementSizeRegistry)
        {
            foreach (BPMNDiagram diag in implementationPackage.Diagrams)
            {
                registry.Add(diag, CreatePositionHelperRegistry(customConversion, 
                                                              customPageOrigin, 
                                                              customShapeOrigin, 
                                                              customOffset,
                                                              changeOrientation,
                                                              ignorePageMatrix,
                                                              fixElementSizeRegistry,
                                                              diag.PMDrawing.PMPages));
            }
        }

        /// <summary>
        /// Position helper registry implementing the logic of IBM BPM 7.0 - FUJITSU.
        /// </summary>
        public PositionHelperRegistry Fujitsu
        {
            get { return this.fujitsu; }
        }

        /// <summary>
        /// Position helper registry implementing the logic of IBM BPM 6.* - CARNOT.
        /// </summary>
        public PositionHelperRegistry Carnot
        {
            get { return this.carnot; }
        }

        /// <summary>
        /// Position helper registry implementing the logic of PMCanvas and WebModeler - VANILLA.
        /// </summary>
        public PositionHelperRegistry Vanilla
        {
            get { return this.vanilla; }
        }

        /// <summary>
        /// Returns the position helper registry for the given tool id.
        /// </summary>
        /// <param name="toolId">Indicates the modal tool which produced the source file.</param>
        /// <returns>
        /// Fujitsu registry if toolid is Interstage Business Process Manager, Vanilla registry if toolid is empty
        /// </returns>
        public PositionHelperRegistry GetByToolId(string toolId)
        {
            // Only an exact, case-sensitive match is recognised. An empty id selects Vanilla,
            // while null, Carnot's tool or any other id returns null, so callers must handle a
            // null registry.
            if(toolId == "Interstage Business Process Manager") // Fujitsu
                return this.Fujitsu;
            else if(toolId == "") // Vanilla
                return this.Vanilla;
            else
                return null;
        }

        /// <summary>
        /// Initiates a new position helper for all processes of a package on a given hierarchy level.
        /// </summary>
        /// <param name="customConversion"></param>
        /// <param name="customPageOrigin"></param>
        /// <param name="customShapeOrigin"></param>
        /// <param name="customOffset"></param>
        /// <param name="changeOrientation"></param> 
        /// <param name="pmPages"></param>
        /// <returns>Returns a hashtable with a position helper per process on the given level.</returns>
        private static Hashtable CreatePositionHelperRegistry(RectangleF customConversion, 
            ProcessLevelPositionHelper.TargetOrigin customPageOrigin, 
            ProcessLevelPositionHelper.ShapeOrigin customShapeOrigin, 
            SizeF customOffset, 
            bool changeOrientation, 
            bool ignorePageMatrix, 
            Hashtable fixElementSizeRegistry, 
            ICollection pmPages)
        {
            // Pages that share a logical id are treated as one process level and get a single
            // helper, so their coordinates are converted together.
            Hashtable positionHelperRegistry = new Hashtable();
           
            // registry for all pages grouped by logical id
            Hashtable pages = new Hashtable();
            foreach (PMPage pmPage in pmPages)
            {
                if (!pages.Contains(pmPage.LogicalId))
                {
                    pages.Add(pmPage.LogicalId, new ArrayList());
                }
                ((ArrayList)pages[pmPage.LogicalId]).Add(pmPage);
            }

            // for each group of pages (grouped by logical id) create a position helper and add it to the position helper registry 
            foreach (DictionaryEntry entry in pages)
            {
                // Hashtable enumeration order is unspecified, but each key is added once here, so
                // order does not affect the result.
                positionHelperRegistry.Add(entry.Key, 
                    new ProcessLevelPositionHelper((ArrayList)entry.Value, 
                                                   customConversion,
                                                   customPageOrigin,
                                                   customShapeOrigin,
                                                   customOffset,
                                                   changeOrientation,
                                                   ignorePageMatrix,
                                                   fixElementSizeRegistry));
            }

            return positionHelperRegistry;
        }

        /// <summary>
        /// Returns the location of a shape the bpmn element is based on. 
        /// </summary>
        /// <param name="bpmnElement">Element to retrieve the mapping information for.</param>
        /// <returns>Point at which the element has the position, 0,0 if the element can't be found.</returns>
        public PointF GetLocation(BPMNElement bpmnElement)
        {
            // Only the first shape of the element is used, and it must be two-dimensional;
            // connectors and elements without shapes fall through to the default.
            if (bpmnElement != null && bpmnElement.PMShapes.Count > 0 && bpmnElement.PMShapes[0] is PMShape2D)
            {
                PMShape2D pmShape2D = (PMShape2D)bpmnElement.PMShapes[0];
                // The element is cast to BPMNObject without a check, so a BPMNElement that is not
                // a BPMNObject throws InvalidCastException instead of returning the default.
                if (this.registry.Contains(((BPMNObject)bpmnElement).ElementModel.Diagram))
                {
                    Hashtable positionHelperRegistry = (Hashtable) this.registry[((BPMNObject)bpmnElement).ElementModel.Diagram];
                    if (positionHelperRegistry.Contains(pmShape2D.PMPage.LogicalId))
                    {
                        return ((ProcessLevelPositionHelper)positionHelperRegistry[pmShape2D.PMPage.LogicalId]).GetCustomLocation(pmShape2D);
                    }
                }
            }          
            // A result of (0,0) cannot be told apart from a shape that really sits at the
            // converted origin.
            return new PointF(0, 0);
        }

        /// <summary>
        /// Returns the shape's bounds of a shape the bpmn element is based on. 
        /// </summary>
        /// <param name="bpmnElement">Element to retrieve the mapping information for.</param>
        /// <returns>RectangleF with information about location and size. Size is -1, -1 if the element can't be found.</returns>
        public RectangleF GetBounds(BPMNElement bpmnElement)
        {
            if (bpmnElement != null && bpmnElement.PMShapes.Count > 0 && bpmnElement.PMShapes[0] is PMShape2D)
            {
                PMShape2D pmShape2D = (PMShape2D)bpmnElement.PMShapes[0];
                if (this.registry.Contains(((BPMNObject)bpmnElement).ElementModel.Diagram))
                {
                    Hashtable positionHelperRegistry = (Hashtable)this.registry[((BPMNObject)bpmnElement).ElementModel.Diagram];
                    if (positionHelperRegistry.Contains(pmShape2D.PMPage.LogicalId))
                    {
                        return ((ProcessLevelPositionHelper)positionHelperRegistry[pmShape2D.PMPage.LogicalId]).GetCustomBounds(pmShape2D);
                    }
                }
            }
            // Width and height of -1 mark a lookup miss, since a real shape never has a negative
            // size.
            return new RectangleF(0, 0, -1, -1);
        }

        /// <summary>
        /// Gets the (x,y)-coordinates of a shape2D's boundaries corresponding to its (left,top)-corner.
        /// </summary>
        /// <param name="pmShape2D">Shape2D to retrieve bounds. Owner has to be an component of the diagram and page has to be in range of the page number of the corresponding diagram.</param>
        /// <returns>Shape2D's bounds. Size is -1, -1 if the element can't be found.</returns>
        public RectangleF GetBounds(PMShape2D pmShape2D)
        {
            // An unowned shape or a diagram that was not present when the registry was built
            // yields the -1 size marker.
            if (pmShape2D != null && pmShape2D.Element != null && this.registry.Contains(((BPMNObject)pmShape2D.Element).ElementModel.Diagram))
            {
                Hashtable positionHelperRegistry = (Hashtable)this.registry[((BPMNObject)pmShape2D.Element).ElementModel.Diagram];
                if (positionHelperRegistry.Contains(pmShape2D.PMPage.LogicalId))
                {
                    return ((ProcessLevelPositionHelper)positionHelperRegistry[pmShape2D.PMPage.LogicalId]).GetCustomBounds(pmShape2D);
                }
            }
            return new RectangleF(0, 0, -1, -1);
        }
        
        /// <summary>
        /// Gets the (x,y)-coordinates of a shape1D's beginning point corresponding to its coordinate system.
        /// </summary>
        /// <param name="pmShape1D">Shape1D to retrieve beginning point.</param>
        /// <returns>Shape1D's beginning point. (-1,-1) if the element can't be found.</returns>
        public PointF GetStartPoint(PMShape1D pmShape1D) 
        {
            if (pmShape1D != null && pmShape1D.Element != null && this.registry.Contains(((BPMNObject)pmShape1D.Element).ElementModel.Diagram))
            {
                Hashtable positionHelperRegistry = (Hashtable)this.registry[((BPMNObject)pmShape1D.Element).ElementModel.Diagram];
                if (positionHelperRegistry.Contains(pmShape1D.PMPage.LogicalId))
                {
                    return ((ProcessLevelPositionHelper)positionHelperRegistry[pmShape1D.PMPage.LogicalId]).GetCustomStartPoint(pmShape1D);
                }
            }
            // (-1,-1) marks a miss, unlike GetLocation, which returns (0,0).
            return new PointF(-1, -1);
        }

        /// <summary>
        /// Gets the (x,y)-coordinates of a shape1D's ending point corresponding to its coordinate system.
        /// </summary>
        /// <param name="pmShape1D">Shape1D to retrieve ending point.</param>
        /// <returns>Shape1D's ending point. (-1,-1) if the element can't be found.</returns>
        public PointF GetEndPoint(PMShape1D pmShape1D)
        {
            if (pmShape1D != null && pmShape1D.Element != null && this.registry.Contains(((BPMNObject)pmShape1D.Element).ElementModel.Diagram))
            {
                Hashtable positionHelperRegistry = (Hashtable)this.registry[((BPMNObject)pmShape1D.Element).ElementModel.Diagram];
                if (positionHelperRegistry.Contains(pmShape1D.PMPage.LogicalId))
                {
                    return ((ProcessLevelPositionHelper)positionHelperRegistry[pmShape1D.PMPage.LogicalId]).GetCustomEndPoint(pmShape1D);
                }
            }
            return new PointF(-1, -1);
        }
        
        /// <summary>
        /// Fixed Fujitsu shape sizes keyed by exact runtime type, e.g. every task and sub-process
        /// is 102 x 68 whatever size it has in the diagram.
        /// </summary>
        private static Hashtable GetFujitsuElementSizeRegistry()
        {
            Hashtable registry = new Hashtable();
            registry.Add(typeof(BPMNStartEvent), new SizeF(60,60));
            registry.Add(typeof(BPMNEndEvent), new SizeF(60,60));
            registry.Add(typeof(BPMNIntermediateEvent), new SizeF(60,60));
            registry.Add(typeof(BPMNGateway), new SizeF(28,36));
            registry.Add(typeof(BPMNTask), new SizeF(102,68));
            registry.Add(typeof(BPMNSubProcess), new SizeF(102,68));
            return registry;
        }
    }
}
