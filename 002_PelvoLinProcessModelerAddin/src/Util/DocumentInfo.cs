using System.Collections;

namespace PelvoLin.ProcessModeler.Addin.Util
{
 /// <summary>
 /// Klasse repräsentiert alle Informationen, die zu 
 /// einem Dokument im Repository gehören.
 /// Die Daten werden in eine HashTable gelegt und von dort
 /// aus ausgelesen.
 /// </summary>
 public class DocumentInfo
  {
   /// <summary>
   /// Constructor.
   /// </summary>
   public DocumentInfo()
    {
    }

   /// <summary>
   /// Keys are template placeholders such as "%%document.name%%", each mapped to the text that
   /// replaces it.
   /// </summary>
   private readonly Hashtable infos = new Hashtable();

   /// <summary>
   /// Hashtable for DocumentInfos.
   /// </summary>
   public Hashtable Infos
    {
     get { return infos; }
    }


   /// <summary>
   /// gets a value of the hashtable.
   /// </summary>
   /// <param name="keyName">keyName.</param>
   /// <returns>value.</returns>
   public string getString(string keyName)
    {
     // Throws a NullReferenceException for a key that was never added, because the Hashtable
     // returns null for a missing key.
     return infos[keyName].ToString();
    }


   /// <summary>
   /// adds a value to the hashtable.
   /// </summary>
   /// <param name="keyName">keyName.</param>
   /// <param name="value">value.</param>
   public void addValue(string keyName, string value)
    {
     // Hashtable.Add throws on a duplicate key, so each placeholder can be set only once per
     // DocumentInfo.
     infos.Add(keyName, value);
    }
  }
}
