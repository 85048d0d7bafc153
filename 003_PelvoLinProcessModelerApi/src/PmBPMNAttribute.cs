/*
 * Adapts a core BPMNAttribute to IPmAttribute and converts each stored value into something a
 * client can use: supporting types become their string form, referenced elements become PmElement
 * wrappers, and basic types give their raw Value. Instances come only from Make, which turns a
 * null source into null.
 */
using System;
using PelvoLin.ProcessModeler.Core.ObjectModel;
using PelvoLin.ProcessModeler.Core.ObjectModel.SupportingType;


namespace PelvoLin.ProcessModeler.Api
{
    public class PmBPMNAttribute : IPmAttribute
    {
        private BPMNAttribute bpmnAttribute;

        private PmBPMNAttribute()
        { }

        /// <summary>
        /// The private constructor forces creation through this method; a null attribute gives null
        /// rather than an empty wrapper.
        /// </summary>
        public static PmBPMNAttribute Make(BPMNAttribute bpmnAttribute)
        {
            if (bpmnAttribute == null)
            {
                return null;
            }

            PmBPMNAttribute result = new PmBPMNAttribute();
            result.bpmnAttribute = bpmnAttribute;

            return result;
        }

        public string Type
        {
            get
            {
                // The core Name serves as the type key that GetAttributeByType matches against;
                // the localized text is returned by Name below.
                return this.bpmnAttribute.Name;
            }
        }
        
        public string Name
        {
            get
            {
                return this.bpmnAttribute.LocalizedName;
            }
        }

        public object Value
        {
            get
            {
                return ConvertValue(this.bpmnAttribute.GetAttributeValue());
            }
        }

        public int ValuesCount
        {
            get
            {
                return this.bpmnAttribute.GetAttributeValuesCollection().Count;
            }
        }

        public object GetValue(int index)
        {
            // There is no bounds check here: the index goes straight to GetAttributeValue(index).
            return ConvertValue(this.bpmnAttribute.GetAttributeValue(index));
        }

        /// <summary>
        /// The checks run in this order, so a value matching BPMNSupportingType becomes a string
        /// even if it also matches a later type; a value that matches none, including null, gives
        /// null.
        /// </summary>
        private static object ConvertValue(IBPMNAttributeValue attributeValue)
        {
            if (attributeValue is BPMNSupportingType)
            {
                return attributeValue.ToString();
            }
            else if (attributeValue is BPMNElement)
            {
                return PmElement.Make((BPMNElement)attributeValue);
            }
            else if (attributeValue is BPMNBasicType)
            {
                return ((BPMNBasicType)attributeValue).Value;
            }
            return null;
        }

        public IPmAttributeCollection ChildAttributes
        {
            get
            {
                // This attribute kind exposes no children, so callers must handle null here.
                return null;
            }
        }

    }
}
