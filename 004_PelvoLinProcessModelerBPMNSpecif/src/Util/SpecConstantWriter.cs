/*
 * Reads the BPMN specification and writes one C# string-constant declaration per diagram, element
 * type, supporting type, basic type, attribute and allowed value into SpecConstants.txt.
 * WriteSpecConstantFile opens the file, loads the specification, and passes it to WriteConstants.
 * WriteConstants emits the diagram first, then element types, supporting types and basic types,
 * each group under a comment header. Attribute keys are built by appending names to their owner's
 * key with underscores, and allowed values extend the attribute key the same way. Every line goes
 * through the shared streamWriter field.
 */
using System;

using System.IO;

namespace PelvoLin.ProcessModeler.BPMNSpecification.Util
{
	/// <summary> Writes out a source file containing a series of
	/// string constants that correspond to element names and
	/// attribute names and values in a BPMNSpecification.
	/// 
	/// 
	/// 
	/// This class is intended to be used as a testing utility. It
	/// is not intended for use in a production application.
	/// 
	/// </summary>
	public class SpecConstantWriter
	{
		/// <summary>
		/// Set only by WriteSpecConstantFile, so every Write call depends on that method having
		/// opened the file first.
		/// </summary>
		private StreamWriter streamWriter;
		
		/// <summary>
		/// FileInfo.CreateText creates or overwrites SpecConstants.txt in the current working
		/// directory; the writer is closed only after all constants have been written.
		/// </summary>
		public virtual void  WriteSpecConstantFile()
		{
			//creating file
			FileInfo file = new FileInfo("SpecConstants.txt");
			streamWriter = file.CreateText();
			
			//reading in a file
			BPMNSpecificationDoc specDoc = new BPMNSpecificationDoc();
			SpecBpmn specBpmn = specDoc.LoadFromBPMN11();
			
			//looping through readin file
			WriteConstants(specBpmn);
			
			//closing file
			streamWriter.Close();
		}
		
		private void  WriteConstants(SpecBpmn specBpmn)
		{
			// The order of these calls fixes the order of sections in the output: diagram,
			// elements, supporting types, basic types.
			WriteDiagramConstants(specBpmn);
			
			SpecTypes specTypes = specBpmn.GetTypes();
			int elementCount = specTypes.GetElementTypeCount();
			for (int i = 0; i < elementCount; i++)
			{
				SpecElementType specElementType = specTypes.GetElementTypeAt(i);
				WriteElementConstants(specElementType);
			}
			
            WriteSupportingConstants(specBpmn);
            WriteBasicConstants(specBpmn);
		}


        /// <summary>
        /// Writes out diagram constants into file.
        /// </summary>
        /// <param name="specBpmn">BPMN spec</param>
        private void  WriteDiagramConstants(SpecBpmn specBpmn)
        {
            SpecBpd specBpd = specBpmn.GetBpd();
            string diagramName = specBpd.GetName().ToString();
            Write("");
            Write("// Diagram Constants");
            Write(diagramName, diagramName);

            int attributeCount = specBpd.GetAttributeCount();
            for (int i = 0; i < attributeCount; i++)
            {
                SpecAttribute specAttribute = specBpd.GetAttributeAt(i);
                // Diagram attribute keys are prefixed with the diagram name, so an attribute "Id"
                // on a diagram "Bpd" gives the key "Bpd_Id".
                string key = diagramName + "_" + specAttribute.GetSimpleName();
                Write(key, specAttribute.GetSimpleName().ToString());
            }
        }


        private void  WriteElementConstants(SpecElementType specElementType)
		{
			string key = specElementType.GetName().ToString();
			Write("");
			Write("// Element: " + key);
			Write(key, key);
			
			int attributeCount = specElementType.GetAttributeCount();
			for (int i = 0; i < attributeCount; i++)
			{
				SpecAttribute specAttribute = specElementType.GetAttributeAt(i);
				WriteAttributeConstants(specAttribute, key);
			}
		}
		
		private void  WriteAttributeConstants(SpecAttribute specAttribute, System.String elementName)
		{
			string name = specAttribute.GetSimpleName().ToString();

			// A conditioned attribute adds the condition's attribute value to its key, so the same
			// attribute name under different conditions yields distinct constants.
			if (specAttribute.HasCondition())
			{
				SpecCondition specCondition = specAttribute.GetCondition();
				string conditionAttributeValue = specCondition.GetAttributeValue().ToString();
				// For example, element "Task", attribute "Status" and condition value "Ready" give
				// the key "Task_Status_Ready".
				System.String key = elementName + "_" + name + "_" + conditionAttributeValue;
				Write(key, name);
				
				WriteAllowedValues(specAttribute, key);
			}
			else
			{
				System.String key = elementName + "_" + name;
				Write(key, name);
				
				WriteAllowedValues(specAttribute, key);
			}
		}
		
		/// <summary>
		/// Allowed-value constants reuse the attribute's full key, including any condition suffix,
		/// as their prefix.
		/// </summary>
		private void  WriteAllowedValues(SpecAttribute specAttribute, System.String key)
		{
			int allowedValueCount = specAttribute.GetAllowedValueCount();
			for (int i = 0; i < allowedValueCount; i++)
			{
				SpecAllowedValue specAllowedValue = specAttribute.GetAllowedValueAt(i);
				WriteAllowedValueConstants(specAllowedValue, key);
			}
		}
		
		private void  WriteAllowedValueConstants(SpecAllowedValue specAllowedValue, System.String key)
		{
		    string value = specAllowedValue.GetValue().ToString();
           
            // Continuing the example, an allowed value "Done" produces the key
            // "Task_Status_Ready_Done" with the value "Done".
            key = key + "_" + value;
			Write(key, value);
		}
        
        
        private void  WriteBasicConstants(SpecBpmn specBpmn)
		{
			SpecTypes specTypes = specBpmn.GetTypes();
			int basicElementCount = specTypes.GetBasicTypeCount();
			for (int i = 0; i < basicElementCount; i++)
			{
				SpecBasicType specBasicType = specTypes.GetBasicTypeAt(i);
				WriteBasicElementsConstants(specBasicType);
			}
		}
		
		private void  WriteBasicElementsConstants(SpecBasicType specBasicType)
		{
			System.String key = specBasicType.GetName().ToString();
			Write("");
			Write("// Basic Type: " + key);
			Write(key, key);
		}
		
		/// <summary>
		/// Supporting types get the same attribute and allowed-value treatment as element types;
		/// basic types below get only a name constant.
		/// </summary>
		private void  WriteSupportingConstants(SpecBpmn specBpmn)
		{
			SpecTypes specTypes = specBpmn.GetTypes();
			int supportingElementCount = specTypes.GetSupportingTypeCount();
			for (int i = 0; i < supportingElementCount; i++)
			{
				SpecSupportingType specSupportingType = specTypes.GetSupportingTypeAt(i);
				WriteSupportingElementsConstants(specSupportingType);
			}
		}
		
		private void  WriteSupportingElementsConstants(SpecSupportingType specSupportingType)
		{
			System.String key = specSupportingType.GetName().ToString();
			Write("");
			Write("// Supporting Type: " + key);
			Write(key, key);
			
			int attributeCount = specSupportingType.GetAttributeCount();
			for (int i = 0; i < attributeCount; i++)
			{
				SpecAttribute specAttribute = specSupportingType.GetAttributeAt(i);
				WriteAttributeConstants(specAttribute, key);
			}
		}
		
		
		/// <summary>
		/// For example, a key of "Task_Status" and a value of "Status" produce the line: public
		/// const string BPMN_TASK_STATUS="Status";
		/// </summary>
		private void  Write(System.String key, System.String val)
		{
			key = "BPMN_" + key.ToUpper() + "=";
			// Spaces and hyphens are removed only from the name, after upper-casing, while the
			// quoted value keeps them; "Sub-Process" becomes BPMN_SUBPROCESS.
			key = key.Replace(" ", "");
			key = key.Replace("-", "");
			val = "\"" + val + "\"";
			System.String s = "public const string " + key + val + ";";
			streamWriter.WriteLine(s);
		}
		
		/// <summary>
		/// Writes a raw line such as a blank separator or a section comment, without any BPMN_
		/// prefix or quoting.
		/// </summary>
		private void  Write(System.String aLine)
		{
			streamWriter.WriteLine(aLine);
		}
	}
}
