/*
 * Loads each PNG image once into shared static bitmaps read from resources embedded in the
 * assembly, so grid code reuses the same Bitmap instances. The Bitmap(Type, string) constructor
 * prefixes each name with the namespace of Icons to locate the resource.
 */
using System.Drawing;
using System.Resources;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer.SourceGridExt.VisualElements
{
    public class Icons
    {
        /// <summary>
        /// Each name must match an embedded resource exactly, since a missing one makes this
        /// initializer throw the first time the class is used.
        /// </summary>
        public static Bitmap NodeEmpty = new Bitmap(typeof(Icons), "Icons.node_empty.png");
        public static Bitmap NodeExpanded = new Bitmap(typeof(Icons), "Icons.node_expanded.png");
        public static Bitmap NodeCollapsed = new Bitmap(typeof(Icons), "Icons.node_collapsed.png");
        public static Bitmap NodeHyperlink = new Bitmap(typeof(Icons), "Icons.node_hyperlink.png");

        public static Bitmap UserViewOn = new Bitmap(typeof(Icons), "Icons.userview_on.png");
        public static Bitmap UserViewOff = new Bitmap(typeof(Icons), "Icons.userview_off.png");

        public static Bitmap Add = new Bitmap(typeof(Icons), "Icons.plus.png");
        public static Bitmap Close = new Bitmap(typeof(Icons), "Icons.close.png");
        public static Bitmap CloseFocus = new Bitmap(typeof(Icons), "Icons.close_focus.png");

        public static Bitmap OpenAttributeExplorer = new Bitmap(typeof(Icons), "Icons.open_attributegrid.png");
        public static Bitmap OpenToDoListError = new Bitmap(typeof(Icons), "Icons.open_todolist_error.png");
        public static Bitmap OpenToDoListWarning = new Bitmap(typeof(Icons), "Icons.open_todolist_warning.png");
    }
}
