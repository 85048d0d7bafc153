using System.Windows.Forms;
using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.Util
{
    /// <summary>
    /// This class represents a list view item with a comparable system number. 
    /// </summary>
    public class SystemNumberItem : ListViewItem
    {
        private ComparableSystemNumber comparableSystemNumber;

        /// <summary>
        /// The constructor is private so every instance is made through Make and always has its
        /// system number set.
        /// </summary>
        private SystemNumberItem(string text, int imageIndex) : base(text, imageIndex)
        {

        }

        /// <summary>
        /// Makes a new system number item.
        /// </summary>
        /// <param name="text">The text of the list view item</param>
        /// <param name="imageIndex">The image index of the lsit view item</param>
        /// <param name="sda">The system defined attribute that defines the system number</param>
        /// <returns>the system number item</returns>
        public static SystemNumberItem Make(string text, int imageIndex, SystemDefinedAttribute sda)
        {
            SystemNumberItem systemNumberItem = new SystemNumberItem(text, imageIndex);
            // The comparable number is built once from the attribute when the item is made; later
            // changes to the attribute do not reach the item.
            systemNumberItem.comparableSystemNumber = new ComparableSystemNumber(sda);
            return systemNumberItem;
        }
        public ComparableSystemNumber ComparableSystemNumber
        {
            get { return this.comparableSystemNumber; }
        }
    }
}
