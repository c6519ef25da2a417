/*
 * Holds one mapping entry. XmlSerializer reads and writes its four string values as attributes of
 * a "mapping" element. PVMappingNames holds an array of these entries, and PVNamesDataProvider
 * reads and writes that array.
 */
namespace Milatix.LionFramework.Data.Tdb.Data.Tdb
{
  using System;
  using System.Xml.Serialization;

  [System.SerializableAttribute()]
  [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
  [System.Xml.Serialization.XmlRootAttribute("mapping", Namespace="", IsNullable=false)]
  public class PVMapping {
    
    private string nSDBIdentField;

    private string portIdentField;

    private string pVNameIdentField;

    private string pvName;

    /// <summary>
    /// XML attribute names are case-sensitive. "pvName" and "PVNameIdent" are therefore separate
    /// attributes, and both may appear on the same element.
    /// </summary>
    [System.Xml.Serialization.XmlAttributeAttribute("pvName")]
    public string PvName
        {
            get
            {
                return this.pvName;
            }
            set
            {
                this.pvName = value;
            }
        }

    [System.Xml.Serialization.XmlAttributeAttribute("NSDBIdent")]
    public string NSDBIdent {
      get {
        return this.nSDBIdentField;
      }
      set {
        this.nSDBIdentField = value;
      }
    }
    
    [System.Xml.Serialization.XmlAttributeAttribute("PortIdent")]
    public string PortIdent {
      get {
        return this.portIdentField;
      }
      set {
        this.portIdentField = value;
      }
    }

    [System.Xml.Serialization.XmlAttributeAttribute("PVNameIdent")]
    public string PVNameIdent {
      get {
        return this.pVNameIdentField;
      }
      set {
        this.pVNameIdentField = value;
      }
    }
  }
}
