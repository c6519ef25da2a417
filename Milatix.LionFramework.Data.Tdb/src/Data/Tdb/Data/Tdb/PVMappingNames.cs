/*
 * Root of the mapping XML. A "PVMappingNames" element holds a "mappings" wrapper, and each
 * "mapping" inside it becomes one PVMapping in the array.
 */
namespace Milatix.LionFramework.Data.Tdb.Data.Tdb
{
  using System;
  using System.Xml.Serialization;

  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true)]
  [System.Xml.Serialization.XmlRootAttribute("PVMappingNames", Namespace = "", IsNullable = false)]
  public class PVMappingNames
  {
    [System.Xml.Serialization.XmlArrayAttribute("mappings")]
    [System.Xml.Serialization.XmlArrayItemAttribute("mapping", IsNullable = false)]
    public PVMapping[] mappings { get; set; }
  }
}
