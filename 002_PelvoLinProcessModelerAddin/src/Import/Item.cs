using System;




namespace PelvoLin.ProcessModeler.Addin.Import
{
    /// <summary>
    /// Represents a item that consists of a <see cref="Conversion"> and a <see>Value</see> to convert.
    /// </summary>
    public class Item
    {
        /// <summary>
        /// The <see>BatchImportForm+Conversion</see> of the Value.
        /// </summary>
        private BatchImportForm.Conversion conversion;

        /// <summary>
        /// The Value that can be converted.
        /// </summary>
        private string value;

        /// <summary>
        /// Initializes a new instance of the <see>PelvoLin.ProcessModeler.Addin.Import.Item</see> class.
        /// </summary>
        protected Item()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see>PelvoLin.ProcessModeler.Addin.Import.Item</see> class.
        /// </summary>
        /// <param name="type">The <see>BatchImportForm+Conversion</see>.</param>
        /// <param name="value">A <see>System.String</see> that describes the Value.</param>
        public Item(BatchImportForm.Conversion type, string value)
        {
            // The conversion is fixed at construction; there is no setter, so a derived class
            // built through the protected constructor keeps the default Conversion value.
            conversion = type;
            this.value = value;
        }

        /// <summary>
        /// Gets the <see>BatchImportForm+Conversion</see>.
        /// </summary>
        /// <value>The <see>BatchImportForm+Conversion</see>.</value>
        public BatchImportForm.Conversion Conversion
        {
            // Read-only view of the conversion chosen for this value.
            get { return this.conversion; }
        }

        /// <summary>
        /// Returns the Value as <see>System.String</see>.
        /// </summary>
        /// <returns>The Value as <see>System.String</see> </returns>
        public override string ToString()
        {
            // Returns the stored value unchanged, so it is null when the item was built with a
            // null value or through the protected parameterless constructor. Callers that show or
            // concatenate the text should allow for that.
            return this.value;
        }
    }
}
