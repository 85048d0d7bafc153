using PelvoLin.ProcessModeler.Core.ObjectModel;

namespace PelvoLin.ProcessModeler.Addin.AttributeExplorer
{
    /// <summary>
    /// Defines the structure of an Uda cliptboard item.
    /// </summary>
    public class UDAClipboardItem
    {
        /// <summary>
        /// A clone taken at construction, so later renames or edits of the source attribute do not
        /// change what is pasted.
        /// </summary>
        private UserDefinedAttribute uda;
        private string fullQualifiedName;
        private bool cut;

        /// <summary>
        /// Constructs an UDAClipboardItem.
        /// </summary>
        /// <param name="uda">The actual user-defined-attribute.</param>
        /// <param name="cut">Specifies the the user-defined-attribute has been cutted, not copyed.</param>
        /// <param name="visioDocument">The visio document for copy RTF hyperlinks.</param>
        public UDAClipboardItem(UserDefinedAttribute uda, bool cut, VisioDocument visioDocument)
        {
            // clone the uda, because this uda could
            // be remaned or otherwise manipulated
            this.uda = (UserDefinedAttribute)uda.Clone();
            // The RTF references are recorded from the clone before any removal below, so a cut
            // still keeps its hyperlinks for pasting.
            visioDocument.ReferencedRTFHelper.ClipboardUdaRTFReferences(this.uda);
            
            if (cut)
            {
                // On a cut, the RTF is removed from the source attribute, not from the clone held
                // here.
                visioDocument.ReferencedRTFHelper.RemoveRTFFromAttribute(uda);
            }
            // Read from the source attribute after any RTF removal; the clone is not used for the
            // name.
            this.fullQualifiedName = uda.FullQualifiedName;
            this.cut = cut;
        }

        /// <summary>
        /// Returns the actual user-defined-attribute that is in the clipboard.
        /// </summary>
        public UserDefinedAttribute Uda
        {
            get
            {
                return (this.uda);
            }
        }

        /// <summary>
        /// Returns the full qualified name of this attributes.
        /// </summary>
        public string FullQualifiedName
        {
            get 
            {
                return (this.fullQualifiedName);
            }
        }

        /// <summary>
        /// Returns whether the user-defined-attribute has been cutted or not.
        /// </summary>
        public bool Cut
        {
            get 
            {
                return (this.cut);
            }
        }
    }
}
