using System;
using System.Globalization;
using System.IO;
using PelvoLin.ProcessModeler.BPMNSpecification;

namespace PelvoLin.ProcessModeler.BPMNSpecification.Util
{
	/// <summary>
	/// A class to write a resource file.
	/// 
	/// After calling the method WriteResourceFile() a file
	/// with the name "ResourceKeyFile.txt" will be created.
	/// 
	/// In order to customize this class simply write such a method
	/// for a new element as the following:
	/// 
	/// private void WriteBpdElementKeys(SpecBpd specBpd){
	///    string elementName = specBpd.GetName().ToString();
	///    string prefix = "spec.xml." + elementName;
	///    
	///    string key = prefix;
	///    string val = elementName;
	///    
	///    Write(key,val);
	///
	///    //Now write sub elements see below.
	///    
	/// }
	/// </summary>
	public class SpecResourceWriter
	{
		/// <summary>
		/// Output modes for Write: key only, key=value, or value only. The switch in Write matches
		/// the literal numbers 0, 1 and 2 rather than these fields, so reassigning them would
		/// desync the two.
		/// </summary>
		public static int WRITE_ONLY_KEY = 0;
		public static int WRITE_KEY_VALUE = 1;
		public static int WRITE_ONLY_VALUE = 2;
		private StreamWriter streamWriter;
		private int state;

		public SpecResourceWriter(int aState)
		{
			state = aState;
		}

		/// <summary>
		/// Creates the resource file on the harddrive.
		/// </summary>
		public void WriteResourceFile()
		{
			FileInfo file = new FileInfo("ResourceKeyFile.txt");
			// The file is created in the current working directory and overwrites any existing
			// file of that name. It is closed only on the normal path; an exception leaves it
			// open.
			streamWriter = file.CreateText();
			BPMNSpecificationDoc doc = new BPMNSpecificationDoc();
			SpecBpmn specBpmn = doc.LoadFromBPMN11();

			/**
             * Write first element types.
             */

			WriteDiagramTypes(specBpmn);
			WriteElementTypes(specBpmn);

			/**
             * Write supporting types.
             */

			streamWriter.WriteLine("######################### SUPPORTING TYPES #######################");
			// Supporting types are written after a marker line, which is written in every mode, so
			// the key-only and value-only outputs still contain the separator.
			WriteSupportingTypes(specBpmn);

			streamWriter.Close();
		}

		/// <summary>
		/// Write all bpd elements.
		/// Currently spec.xml.customBPMNDiagram is the only element.
		/// </summary>
		/// <param name="specBpmn"> The specBpmn element must be set in order to gain access
		/// to all elements</param>
	    private void WriteDiagramTypes(SpecBpmn specBpmn)
		{
			string prefix = "spec.xml.";
			SpecBpd bpd = specBpmn.GetBpd();
			string bpdName = bpd.GetName().ToString();
			string key = prefix + bpdName;
			string val = bpdName;

			Write(key,val);

			// Now write rest of the attributes.
			for(int i = 0; i < bpd.GetAttributeCount(); i++){
				SpecAttribute specAttribute = bpd.GetAttributeAt(i);
				// Here SchemaString is concatenated directly, while the value uses ToString(); the
				// key relies on SchemaString's string form.
				string newKey = key + "."+ specAttribute.GetSimpleName();
				string newVal = specAttribute.GetSimpleName().ToString();
				Write(newKey,newVal);
				if(specAttribute.HasSpecDescription()){
					// Diagram attribute keys ignore conditions, unlike WriteAttributeKeys, so two
					// conditioned variants of one attribute would produce the same key.
					newKey = newKey+".desc";
					string description = specAttribute.GetSpecDescription().ToString();
					Write(newKey,description);
				}
			}
		}

		/// <summary>
		/// This method is iteratingover all element types and writes them with their keys.
		/// </summary>
		/// <param name="specBpmn"> The specBpmn element must be set in order to gain
		/// access to all elements.</param>
		private void WriteElementTypes(SpecBpmn specBpmn)
		{
			SpecTypes specTypes = specBpmn.GetTypes();
			int etCount = specTypes.GetElementTypeCount();

			for(int i = 0; i < etCount; i++)
			{
				SpecElementType specElementType = specTypes.GetElementTypeAt(i);
				WriteElementKeys(specElementType);
			}
		}

		/// <summary>
		/// This method writes all keys for an element type.
		/// The keys are constructed in the following way.
		/// Example attribute = elementkey.element|Ti.title|Te.text.
		/// </summary>
		/// <param name="specElementType"> a specElementType must be set.</param>
		private void WriteElementKeys(SpecElementType specElementType)
		{
			// Only the element's own attributes are written; inherited ones are not merged here.
			string elementName = specElementType.GetName().ToString();
			string prefix = "spec.xml." + elementName;

			string key = prefix;
			string val = elementName;
            
			Write(key,val);
            
			if(specElementType.HasSpecDescription())
			{
				string newKey = prefix + ".desc";
				string description = specElementType.GetSpecDescription().ToString();
				Write(newKey,description);
			}

			int aCount = specElementType.GetAttributeCount();
            
			for(int i = 0; i < aCount; i++)
			{
				SpecAttribute specAttribute = specElementType.GetAttributeAt(i);
				WriteAttributeKeys(specAttribute, prefix );


			}						
		}

		/// <summary>
		/// Writes specific attributes.
		/// </summary>
		/// <param name="specAttribute">The specAttribute element.</param>
		/// <param name="key">The key string which specifies its position
		/// relative to its "father".</param>
		private void WriteAttributeKeys(SpecAttribute specAttribute, string key)
		{
			string attributeName = specAttribute.GetSimpleName().ToString();

			if(specAttribute.HasCondition())
			{
				SpecCondition specCondition = specAttribute.GetCondition();
				string condValue = specCondition.GetAttributeValue().ToString();
                
				// A condition value is added to the key so that conditioned variants of the same
				// attribute get distinct keys, for example "spec.xml.task.type.service".
				key = key +"."+attributeName+"."+condValue;

			}
			else
			{
				key = key+"."+ attributeName;
			}

			string val = attributeName;
			Write(key,val);

			if(specAttribute.HasSpecDescription())
			{
				string newKey = key + ".desc";
				string nval = specAttribute.GetSpecDescription().ToString();
				Write(newKey,nval);
			}

			int avCount =  specAttribute.GetAllowedValueCount();
			for(int i = 0; i < avCount; i++)
			{
				SpecAllowedValue specAllowedValue=  specAttribute.GetAllowedValueAt(i);
				// Allowed value keys extend the attribute key, including the condition value if
				// there is one.
				WriteAllowedValueKeys(specAllowedValue,key);
			}
		}

		/// <summary>
		/// This method writes all allowed values with its keys.
		/// </summary>
		/// <param name="specAllowedValue">The specAllowedValue element.</param>
		/// <param name="key">The key string which specifies its position
		/// relative to its "father".</param>
		private void WriteAllowedValueKeys(SpecAllowedValue specAllowedValue, string key)
		{
			// Example: key "spec.xml.gateway.type" with value "XOR" gives
			// "spec.xml.gateway.type.XOR", which Write lowercases.
			key = key + "."+ specAllowedValue.GetValue();
			string val = specAllowedValue.GetValue().ToString();
			Write(key,val);
		}

		/// <summary>
		/// This method writes all SupportingType elements.
		/// </summary>
		/// <param name="specBpmn"> The specBpmn element must be set in order to
		/// get access to all elements.</param>
		private void WriteSupportingTypes(SpecBpmn specBpmn)
		{
			SpecTypes specTypes = specBpmn.GetTypes();
			int stCount = specTypes.GetSupportingTypeCount();
			for(int i = 0; i < stCount; i++)
			{
				SpecSupportingType specSupportingType = specTypes.GetSupportingTypeAt(i);
				WriteSupportingKeys(specSupportingType);
			}
		}

		/// <summary>
		/// This method writes the keys of the passed SupportingType element.
		/// </summary>
		/// <param name="specSupportingType">The SupportingType element.</param>
		private void WriteSupportingKeys(SpecSupportingType specSupportingType)
		{
			string elementName = specSupportingType.GetName().ToString();
			string prefix = "spec.xml." + elementName;

			string key = prefix;
			string val = elementName;
			Write(key,val);

			int aCount = specSupportingType.GetAttributeCount();
            
			for(int i = 0; i < aCount; i++)
			{
				SpecAttribute specAttribute = specSupportingType.GetAttributeAt(i);
				WriteAttributeKeys(specAttribute, prefix );
			}
		}

		/// <summary>
		/// This method writes a key and its value to the resource file.
		/// </summary>
		/// <param name="key"> the key string.</param>
		/// <param name="val"> the value string.</param>
		private void Write(string key,string val)
		{
			// Delete special characeters.
            key = key.ToLower(CultureInfo.CreateSpecificCulture("en"));
			key = key.Replace("_", "");
			key = key.Replace("-", "");
			key = key.Replace(" ", "");
			key += "=";
			// Any state other than 0, 1 or 2 writes nothing for every key.
			switch(state){
				case 0 : streamWriter.WriteLine(key);
					break;
				case 1 : string val2 = key + val;
					streamWriter.WriteLine(val2);
					break;
				// Value-only mode does not apply the key normalisation; the value is written as it
				// stands.
				case 2 : streamWriter.WriteLine(val);
					break;
			}
		}
	}
}
