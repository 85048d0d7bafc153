/*
 * Wraps the root of a BPMN specification: optional name, author, date, version and bpmn-version
 * attributes, plus one required bpd element and one required types element in the vendor
 * namespace. On top of the generated accessors it resolves types through the types element.
 * GetAllBaseElements walks an element type's base chain, and GetExtendedElementType copies
 * inherited attributes into an element type in place. GetBasicType and GetSupportingType memoize
 * lookups in two per-instance tables, which GetBPMNType uses to classify a name.
 * GetExtendedElementType edits the loaded document, so later calls on the same name see the type
 * already merged.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification {
   public class SpecBpmn : Node {

      /// <summary>
      /// Cache of basic-type lookups keyed by name. A null result is stored too, so each name is
      /// searched in the types element at most once per SpecBpmn.
      /// </summary>
      private System.Collections.Hashtable basicTypes = new System.Collections.Hashtable();
      /// <summary>
      /// The same kind of cache for supporting types, filled by GetSupportingType.
      /// </summary>
      private System.Collections.Hashtable supportingTypes = new System.Collections.Hashtable();

      public SpecBpmn() {

      }
      public SpecBpmn(System.Xml.XmlDocument doc) :base(doc) {

      }
      public SpecBpmn(System.Xml.XmlNode node) :base(node) {

      }
      public SpecBpmn(Node node) :base(node) {

      }
      /// <summary>
      /// The five descriptive attributes (name, author, date, version, bpmn-version) are all
      /// declared optional and single, with bounds 0 and 1.
      /// </summary>
      public int GetNameMinCount(){
         return 0;
      }
       public int GetNameMaxCount(){
         return 1;
      }
      public int GetNameCount(){
           return this.DomChildCount(NodeType.Attribute, "", "name");
      }
      public bool HasName(){
           return this.HasDomChild(NodeType.Attribute, "", "name");
      }
      public SchemaString GetNameAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "name", index)));
      }
      public SchemaString GetName(){
         return this.GetNameAt(0);
      }
       public void RemoveNameAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "name", index);
      }
       /// <summary>
       /// Deletes index 0 until HasName is false; the other Remove methods in this class follow the
       /// same loop.
       /// </summary>
       public void RemoveName(){
           while(this.HasName()){
               this.RemoveNameAt(0);
         }
      }
       public void AddName(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "name", newValue.ToString());
      }
       public void InsertNameAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "name", index, newValue.ToString());
      }
       public void ReplaceNameAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "name", index, newValue.ToString());
      }

      public int GetAuthorMinCount(){
         return 0;
      }
       public int GetAuthorMaxCount(){
         return 1;
      }
      public int GetAuthorCount(){
           return this.DomChildCount(NodeType.Attribute, "", "author");
      }
      public bool HasAuthor(){
           return this.HasDomChild(NodeType.Attribute, "", "author");
      }
      public SchemaString GetAuthorAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "author", index)));
      }
      public SchemaString GetAuthor(){
         return this.GetAuthorAt(0);
      }
       public void RemoveAuthorAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "author", index);
      }
       public void RemoveAuthor(){
           while(this.HasAuthor()){
               this.RemoveAuthorAt(0);
         }
      }
       public void AddAuthor(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "author", newValue.ToString());
      }
       public void InsertAuthorAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "author", index, newValue.ToString());
      }
       public void ReplaceAuthorAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "author", index, newValue.ToString());
      }

      public int GetDateMinCount(){
         return 0;
      }
       public int GetDateMaxCount(){
         return 1;
      }
      public int GetDateCount(){
           return this.DomChildCount(NodeType.Attribute, "", "date");
      }
      public bool HasDate(){
           return this.HasDomChild(NodeType.Attribute, "", "date");
      }
      public SchemaString GetDateAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "date", index)));
      }
      public SchemaString GetDate(){
         return this.GetDateAt(0);
      }
       public void RemoveDateAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "date", index);
      }
       public void RemoveDate(){
           while(this.HasDate()){
               this.RemoveDateAt(0);
         }
      }
       public void AddDate(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "date", newValue.ToString());
      }
       public void InsertDateAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "date", index, newValue.ToString());
      }
       public void ReplaceDateAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "date", index, newValue.ToString());
      }

      public int GetVersionMinCount(){
         return 0;
      }
       public int GetVersionMaxCount(){
         return 1;
      }
      public int GetVersionCount(){
           return this.DomChildCount(NodeType.Attribute, "", "version");
      }
      public bool HasVersion(){
           return this.HasDomChild(NodeType.Attribute, "", "version");
      }
      public SchemaString GetVersionAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "version", index)));
      }
      public SchemaString GetVersion(){
         return this.GetVersionAt(0);
      }
       public void RemoveVersionAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "version", index);
      }
       public void RemoveVersion(){
           while(this.HasVersion()){
               this.RemoveVersionAt(0);
         }
      }
       public void AddVersion(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "version", newValue.ToString());
      }
       public void InsertVersionAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "version", index, newValue.ToString());
      }
       public void ReplaceVersionAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "version", index, newValue.ToString());
      }

      public int GetBpmnVersionMinCount(){
         return 0;
      }
       public int GetBpmnVersionMaxCount(){
         return 1;
      }
      public int GetBpmnVersionCount(){
           return this.DomChildCount(NodeType.Attribute, "", "bpmn-version");
      }
      public bool HasBpmnVersion(){
           return this.HasDomChild(NodeType.Attribute, "", "bpmn-version");
      }
      public SchemaString GetBpmnVersionAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "bpmn-version", index)));
      }
      public SchemaString GetBpmnVersion(){
         return this.GetBpmnVersionAt(0);
      }
       public void RemoveBpmnVersionAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "bpmn-version", index);
      }
       public void RemoveBpmnVersion(){
           while(this.HasBpmnVersion()){
               this.RemoveBpmnVersionAt(0);
         }
      }
       public void AddBpmnVersion(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "bpmn-version", newValue.ToString());
      }
       public void InsertBpmnVersionAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "bpmn-version", index, newValue.ToString());
      }
       public void ReplaceBpmnVersionAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "bpmn-version", index, newValue.ToString());
      }

      /// <summary>
      /// bpd is declared required and single; it is a vendor-namespace element wrapped as SpecBpd,
      /// and GetBpd reads index 0.
      /// </summary>
      public int GetBpdMinCount(){
         return 1;
      }
       public int GetBpdMaxCount(){
         return 1;
      }
      public int GetBpdCount(){
           return this.DomChildCount(NodeType.Element, "http://www.modeler-vendor.example", "bpd");
      }
      public bool HasBpd(){
           return this.HasDomChild(NodeType.Element, "http://www.modeler-vendor.example", "bpd");
      }
      public SpecBpd GetBpdAt(int index){
         return new SpecBpd(this.GetDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "bpd", index));
      }
      public SpecBpd GetBpd(){
         return this.GetBpdAt(0);
      }
       public void RemoveBpdAt(int index){
           this.RemoveDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "bpd", index);
      }
       public void RemoveBpd(){
           while(this.HasBpd()){
               this.RemoveBpdAt(0);
         }
      }
       public void AddBpd(SpecBpd newValue){
           this.AppendDomElement("http://www.modeler-vendor.example", "bpd", newValue);
      }
       public void InsertBpdAt(SpecBpd newValue, int index){
           this.InsertDomElementAt("http://www.modeler-vendor.example", "bpd", index, newValue);
      }
       public void ReplaceBpdAt(SpecBpd newValue, int index){
           this.ReplaceDomElementAt("http://www.modeler-vendor.example", "bpd", index, newValue);
      }

      /// <summary>
      /// types is also required and single, and every type lookup below starts from GetTypes, which
      /// is the first types element.
      /// </summary>
      public int GetTypesMinCount(){
         return 1;
      }
       public int GetTypesMaxCount(){
         return 1;
      }
      public int GetTypesCount(){
           return this.DomChildCount(NodeType.Element, "http://www.modeler-vendor.example", "types");
      }
      public bool HasTypes(){
           return this.HasDomChild(NodeType.Element, "http://www.modeler-vendor.example", "types");
      }
      public SpecTypes GetTypesAt(int index){
         return new SpecTypes(this.GetDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "types", index));
      }
      public SpecTypes GetTypes(){
         return this.GetTypesAt(0);
      }
       public void RemoveTypesAt(int index){
           this.RemoveDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "types", index);
      }
       public void RemoveTypes(){
           while(this.HasTypes()){
               this.RemoveTypesAt(0);
         }
      }
       public void AddTypes(SpecTypes newValue){
           this.AppendDomElement("http://www.modeler-vendor.example", "types", newValue);
      }
       public void InsertTypesAt(SpecTypes newValue, int index){
           this.InsertDomElementAt("http://www.modeler-vendor.example", "types", index, newValue);
      }
       public void ReplaceTypesAt(SpecTypes newValue, int index){
           this.ReplaceDomElementAt("http://www.modeler-vendor.example", "types", index, newValue);
      }
       /// <summary>
      /// Returns all base elements of the an element (inclusive itself) 
      /// as array
      /// </summary>
      public string[] GetAllBaseElements(string elementName){
         // Resolves the name through the types element and hands the element type to the overload
         // below.
         SpecElementType element = GetTypes().GetElementType(elementName);
         return GetAllBaseElements(element);
      }

      /// <summary>
      /// Returns all base elements of the an element (inclusive itself) 
      /// as array
      /// </summary>
      public string[] GetAllBaseElements(SpecElementType element){
         // Collects names from the element up through its bases, nearest first. If A's base is B
         // and B's base is C, the result is {A, B, C}; an element without a base gives just its
         // own name.
         System.Collections.Specialized.StringCollection names =
            new System.Collections.Specialized.StringCollection();

         names.Add(element.GetName().Value);
         // Follows base-type reference names. GetExtendedElementType removes that reference from
         // the element it extends, so after extension this walk stops at the element itself.
         while(element.HasBaseTypeRefName()){
            element = GetTypes().GetElementType(element.GetBaseTypeRefName().Value);
            names.Add(element.GetName().Value);
         }
         // Copies the StringCollection into a string array by way of an ArrayList.
         string[] tmpNames = (string[])new System.Collections.ArrayList(names).ToArray(typeof(string));
         return tmpNames;
      }

      /**
       * Get an element type where all attributes defined at the base
       * element types are defined. In order to do so, attributes are 
       * added from the base element types, except those that the element or a nearer base
       * element type redefines under the same simple name.
       * 
       * @param name The name of the element type to be retrieved 
       *    and completely extended.
       * @return The element type object to the name provided.
       */
      public SpecElementType GetExtendedElementType(string name){
         // The element type is changed in the document: inherited attributes are inserted into it
         // and its base-type reference is removed. Once a type is extended, a second call finds no
         // base and returns the type as already merged.
         SpecElementType element = GetTypes().GetElementType(name);

         // baseType climbs the chain while element stays the type being extended; tmp is the next
         // base up at each step.
         SpecElementType baseType = element;
         while(baseType.HasBaseTypeRefName()){
            SpecElementType tmp = GetTypes().GetElementType(baseType.GetBaseTypeRefName().Value);

            string condName = "";
            string condValue = "";
            // A base condition fixes one inherited attribute to a single value. It is read here
            // and removed only when the extended element itself held it.
            if(baseType.HasBaseCondition()){
               condName = baseType.GetBaseCondition().GetAttributeName().Value;
               condValue = baseType.GetBaseCondition().GetAttributeValue().Value;
               // This is a reference comparison, so only the first pass, where baseType is still
               // the element, removes the condition. Conditions held by base types stay in their
               // own definitions.
               if(baseType == element)
                  baseType.RemoveBaseCondition();
            }

            // n restarts at each base level. Example: element E has its own attribute x, its base
            // B has a and b, and B's base C has c. The first level gives a, b, x; the second
            // inserts c at 0, giving c, a, b, x.
            int n = 0;
            for(int i = 0; i < tmp.GetAttributeCount(); i++){
               // An attribute of the same simple name that the element or a nearer base defines
               // redefines the base's, which is then not inserted; the base condition applies to
               // the one that stands. One found under the base's own qualified name was inserted
               // just before (an attribute listed several times) and is no redefinition.
               SpecAttribute at = element.GetAttribute(tmp.GetAttributeAt(i).GetSimpleName().Value);
               if(at == null || at.GetName().Value == tmp.GetAttributeAt(i).GetName().Value){
                  // Inserted at position n, so the base attributes come first and in their own
                  // order, ahead of the element's own attributes. Each further base level is
                  // inserted in front again, so the attributes of the deepest base end up first.
                  element.InsertAttributeAt(tmp.GetAttributeAt(i), n);
                  // at is read back from the element at position n, so the condition check below
                  // acts on the attribute as it now stands in the element.
                  at = element.GetAttributeAt(n++);
               }
               // The attribute named by the condition is narrowed to that one value. Its default
               // at index 0 becomes condValue, and its allowed values are replaced by a single
               // SpecAllowedValue holding it. This happens whether the attribute was just inserted
               // or was already redefined.
               if(at.GetSimpleName().Value == condName){
                  at.ReplaceDefaultValueAt(new SchemaString(condValue), 0);
                  // Repeats until HasAllowedValue is false, leaving the list empty before the
                  // single value is added.
                  while(at.HasAllowedValue()){
                     at.RemoveAllowedValue();
                  }
                  SpecAllowedValue allow = new SpecAllowedValue();
                  allow.AddValue(new SchemaString(condValue));
                  at.AddAllowedValue(allow);
               }
            }
            // The reference is removed from element, not from baseType. The chain is followed
            // through tmp, and each base's own definition keeps its reference.
            element.RemoveBaseTypeRefName();
            baseType = tmp;
         }

         // Returns the type looked up again by name, after the changes above.
         return GetTypes().GetElementType(name);
      }

      public SpecSupportingType GetSupportingType(string name) {
         // A cached entry, including a null result, is returned without consulting the types
         // element.
         if(supportingTypes.ContainsKey(name))
            return (SpecSupportingType) supportingTypes[name];

         SpecSupportingType type = GetTypes().GetSupportingType(name);
         supportingTypes[name] = type;
         return type;
      }

      public SpecBasicType GetBasicType(string name) {
         if(basicTypes.ContainsKey(name))
            return (SpecBasicType) basicTypes[name];

         SpecBasicType type = GetTypes().GetBasicType(name);
         basicTypes[name] = type;
         return type;
      }

      /// <summary>
      /// Basic types are checked first, then supporting types. A name found in neither is
      /// classified as ElementType, whether or not such an element type exists.
      /// </summary>
      public BPMNType GetBPMNType(string typeName){
         if(GetBasicType(typeName) != null) return BPMNType.BasicType;
         else if(GetSupportingType(typeName) != null) return BPMNType.SupportingType;
         else return BPMNType.ElementType;
      }
   }
}
