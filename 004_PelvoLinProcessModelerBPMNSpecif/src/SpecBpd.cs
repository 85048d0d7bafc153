/*
 * Wraps a bpd node holding a required "name" attribute, an optional "spec-ref" attribute and any
 * number of vendor-namespace "attribute" child elements. XML attributes go through the Node base
 * with an empty namespace and move as SchemaString text. Child elements are wrapped in
 * SpecAttribute around their DOM node and written back with the DomElement calls. SpecBpmn exposes
 * one bpd through GetBpd, and the resource writer turns its name and attributes into keys.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification {
   public class SpecBpd : Node {

      public SpecBpd() {

      }
      public SpecBpd(System.Xml.XmlDocument doc) :base(doc) {

      }
      public SpecBpd(System.Xml.XmlNode node) :base(node) {

      }
      public SpecBpd(Node node) :base(node) {

      }
      /// <summary>
      /// Declared bounds for the name are 1 and 1.
      /// </summary>
      public int GetNameMinCount(){
         return 1;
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
       /// Clears the name by deleting index 0 until HasName is false.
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

      /// <summary>
      /// spec-ref is declared optional, with bounds 0 and 1.
      /// </summary>
      public int GetSpecRefMinCount(){
         return 0;
      }
       public int GetSpecRefMaxCount(){
         return 1;
      }
      public int GetSpecRefCount(){
           return this.DomChildCount(NodeType.Attribute, "", "spec-ref");
      }
      public bool HasSpecRef(){
           return this.HasDomChild(NodeType.Attribute, "", "spec-ref");
      }
      /// <summary>
      /// Same pattern as the name: the raw attribute text is wrapped in a SchemaString, and
      /// GetSpecRef reads index 0.
      /// </summary>
      public SchemaString GetSpecRefAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "spec-ref", index)));
      }
      public SchemaString GetSpecRef(){
         return this.GetSpecRefAt(0);
      }
       public void RemoveSpecRefAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "spec-ref", index);
      }
       public void RemoveSpecRef(){
           while(this.HasSpecRef()){
               this.RemoveSpecRefAt(0);
         }
      }
       public void AddSpecRef(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "spec-ref", newValue.ToString());
      }
       public void InsertSpecRefAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "spec-ref", index, newValue.ToString());
      }
       public void ReplaceSpecRefAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "spec-ref", index, newValue.ToString());
      }

      /// <summary>
      /// attribute children are unbounded, with Int32.MaxValue standing as the upper bound.
      /// </summary>
      public int GetAttributeMinCount(){
         return 0;
      }
       public int GetAttributeMaxCount(){
         return System.Int32.MaxValue;
      }
      /// <summary>
      /// Children are matched by the element name "attribute" in the vendor namespace, not in the
      /// empty namespace used for the XML attributes above, so an "attribute" element in another
      /// namespace is not counted.
      /// </summary>
      public int GetAttributeCount(){
           return this.DomChildCount(NodeType.Element, "http://www.modeler-vendor.example", "attribute");
      }
      public bool HasAttribute(){
           return this.HasDomChild(NodeType.Element, "http://www.modeler-vendor.example", "attribute");
      }
      /// <summary>
      /// Builds a new SpecAttribute around the child DOM node at that index; GetAttribute takes the
      /// first one.
      /// </summary>
      public SpecAttribute GetAttributeAt(int index){
         return new SpecAttribute(this.GetDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "attribute", index));
      }
      public SpecAttribute GetAttribute(){
         return this.GetAttributeAt(0);
      }
       public void RemoveAttributeAt(int index){
           this.RemoveDomChildAt(NodeType.Element, "http://www.modeler-vendor.example", "attribute", index);
      }
       /// <summary>
       /// Removes every attribute child by deleting index 0 until none is found.
       /// </summary>
       public void RemoveAttribute(){
           while(this.HasAttribute()){
               this.RemoveAttributeAt(0);
         }
      }
       /// <summary>
       /// Appends the wrapper's node as an "attribute" element in the vendor namespace; Insert and
       /// Replace use the same namespace and name plus a position.
       /// </summary>
       public void AddAttribute(SpecAttribute newValue){
           this.AppendDomElement("http://www.modeler-vendor.example", "attribute", newValue);
      }
       public void InsertAttributeAt(SpecAttribute newValue, int index){
           this.InsertDomElementAt("http://www.modeler-vendor.example", "attribute", index, newValue);
      }
       public void ReplaceAttributeAt(SpecAttribute newValue, int index){
           this.ReplaceDomElementAt("http://www.modeler-vendor.example", "attribute", index, newValue);
      }
   }
}
