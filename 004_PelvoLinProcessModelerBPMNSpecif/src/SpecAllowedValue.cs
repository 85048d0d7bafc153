/*
 * Wraps one allowed-value node and exposes its "value" attribute through count, read, add, insert,
 * replace and remove calls, all routed through the Node base with an empty namespace. Values cross
 * in and out as SchemaString and are converted with ToString when written.
 */
namespace PelvoLin.ProcessModeler.BPMNSpecification {
   public class SpecAllowedValue : Node {

      public SpecAllowedValue() {

      }
      public SpecAllowedValue(System.Xml.XmlDocument doc) :base(doc) {

      }
      public SpecAllowedValue(System.Xml.XmlNode node) :base(node) {

      }
      public SpecAllowedValue(Node node) :base(node) {

      }
      /// <summary>
      /// Declared bounds for "value" are 1 and 1.
      /// </summary>
      public int GetValueMinCount(){
         return 1;
      }
       public int GetValueMaxCount(){
         return 1;
      }
      public int GetValueCount(){
           return this.DomChildCount(NodeType.Attribute, "", "value");
      }
      public bool HasValue(){
           return this.HasDomChild(NodeType.Attribute, "", "value");
      }
      /// <summary>
      /// Reads the attribute's raw text through GetDomNodeValue and wraps it in a SchemaString;
      /// GetValue reads index 0.
      /// </summary>
      public SchemaString GetValueAt(int index){
         return new SchemaString(GetDomNodeValue(this.GetDomChildAt(NodeType.Attribute, "", "value", index)));
      }
      public SchemaString GetValue(){
         return this.GetValueAt(0);
      }
       public void RemoveValueAt(int index){
           this.RemoveDomChildAt(NodeType.Attribute, "", "value", index);
      }
       public void RemoveValue(){
           // Deletes index 0 until HasValue is false, so indexes shifting after each removal do
           // not matter.
           while(this.HasValue()){
               this.RemoveValueAt(0);
         }
      }
       public void AddValue(SchemaString newValue){
           this.AppendDomChild(NodeType.Attribute, "", "value", newValue.ToString());
      }
       public void InsertValueAt(SchemaString newValue, int index){
           this.InsertDomChildAt(NodeType.Attribute, "", "value", index, newValue.ToString());
      }
       public void ReplaceValueAt(SchemaString newValue, int index){
           this.ReplaceDomChildAt(NodeType.Attribute, "", "value", index, newValue.ToString());
      }
   }
}
