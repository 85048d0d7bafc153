/*
 * Wraps a basic-type node whose only data is its "name" attribute, read and written through the
 * Node base with an empty namespace. SpecBpmn.GetBasicType returns these and caches them by name.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification {
   public class SpecBasicType : Node {

      public SpecBasicType() {

      }
      public SpecBasicType(System.Xml.XmlDocument doc) :base(doc) {

      }
      public SpecBasicType(System.Xml.XmlNode node) :base(node) {

      }
      public SpecBasicType(Node node) :base(node) {

      }
      /// <summary>
      /// The name is declared required and single, with bounds 1 and 1.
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
      /// <summary>
      /// Wraps the raw attribute text in a SchemaString; GetName reads index 0.
      /// </summary>
      public SchemaString GetNameAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "name", index)));
      }
      public SchemaString GetName(){
         return this.GetNameAt(0);
      }
       public void RemoveNameAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "name", index);
      }
       public void RemoveName(){
           // Drops the first name repeatedly until none is left.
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
   }
}
