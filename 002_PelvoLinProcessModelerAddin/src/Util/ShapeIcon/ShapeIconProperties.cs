/*
 * Holds the icon settings chosen in the shape icon form. The constructor sets every value once,
 * and read-only properties expose them. ShapeIconHelper reads them when it imports an icon into a
 * shape. IsOutside and IsInside are derived from the two alignments, and the helper uses IsInside
 * to decide whether a custom size must be shrunk to fit the surrounding shape.
 */
using System;

namespace PelvoLin.ProcessModeler.Addin.Util.ShapeIcon
{
    /// <summary>
    /// ShapeIconProperties
    /// 
    /// This class represents all components that can be configured within the ShapeIconForm. 
    /// </summary>
    public class ShapeIconProperties
    {
        private String filename;
        private HorizontalAlignment horizontalAlignment;
        private VerticalAlignment verticalAlignment;
        private bool customSize;
        private bool keepAspectRatio;
        /// <summary>
        /// Width and height are in millimetres. The helper compares them with the host shape's
        /// millimetre size, and Width divided by Height gives the aspect ratio used when it shrinks
        /// the icon.
        /// </summary>
        private double width;
        private double height;
        /// <summary>
        /// The helper passes this through VisioHelper.VisioPercentage to build the image
        /// transparency formula.
        /// </summary>
        private int transparency;

        public ShapeIconProperties(String filename,
                                    HorizontalAlignment horizontalAlignment,
                                    VerticalAlignment verticalAlignment,
                                    bool customSize,
                                    bool keepAspectRatio,
                                    double width,
                                    double height,
                                    int transparency)
        {
            this.filename = filename;
            this.horizontalAlignment = horizontalAlignment;
            this.verticalAlignment = verticalAlignment;
            this.customSize = customSize;
            this.keepAspectRatio = keepAspectRatio;
            this.width = width;
            this.height = height;
            this.transparency = transparency;
        }

        public String Filename
        {
            get { return filename; }
        }

        public HorizontalAlignment HorizontalAlignment
        {
            get { return horizontalAlignment; }
        }

        public VerticalAlignment VerticalAlignment
        {
            get { return verticalAlignment; }
        }

        public bool IsOutside
        {
            // This is true as soon as either axis uses an outer alignment. For example, Top with
            // OuterLeft gives true, while Middle with Center gives false.
            get { return verticalAlignment == VerticalAlignment.OuterBottom ||
                        verticalAlignment == VerticalAlignment.OuterTop ||
                        horizontalAlignment == HorizontalAlignment.OuterLeft ||
                        horizontalAlignment == HorizontalAlignment.OuterRight; }
        }

        /// <summary>
        /// For a custom size, the helper shrinks an inside icon to fit the host. With a 20 x 10 mm
        /// host and a 30 x 15 mm icon (ratio 2), the width is clamped to 20 and the height becomes
        /// 10.
        /// </summary>
        public bool IsInside
        {
            get { return !IsOutside; }
        }

        public bool CustomSize
        {
            get { return customSize; }
        }

        public bool KeepAspectRatio
        {
            get { return keepAspectRatio; }
        }

        public double Width
        {
            get { return width; }
        }

        public double Height
        {
            get { return height; }
        }

        public int Transparency
        {
            get { return transparency; }
        }
    }
}
