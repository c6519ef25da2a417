/*
 * Holds debug logging settings (output file name, file size limit, level and info text) as XML
 * attributes, with value equality over all four fields.
 */
namespace Milatix.LionFramework.Data.Trdp
{
    using System.Xml.Serialization;
    using System.ComponentModel;

    [System.Serializable]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [XmlRoot("debug", Namespace="", IsNullable=false)]
    public class Debug {

        [XmlAttribute("file-name")]
        public string FileName { get; set; }

        /// <summary>
        /// When FileSize is 65536 the serializer leaves the file-size attribute out. The
        /// constructor sets the same value, so a missing attribute reads back as 65536 and a round
        /// trip keeps the value.
        /// </summary>
        [XmlAttribute("file-size")]
        [DefaultValue(typeof(uint), "65536")]
        public uint FileSize { get; set; }
        
        [XmlAttribute("level")]
        public string Level { get; set; }
        
        [XmlAttribute("info")]
        public string Info { get; set; }

        public Debug()
        {
            FileSize = 65536;
        }

        /// <summary>
        /// A null left side equals only a null right side; otherwise Equals decides.
        /// </summary>
        public static bool operator ==(Debug a, Debug b)
        {
            if (ReferenceEquals(a, null))
                return ReferenceEquals(a, b);

            return a.Equals(b);
        }

        public static bool operator !=(Debug a, Debug b)
        {
            return !(a == b);
        }

        /// <summary>
        /// All four fields must match. The strings are compared ordinally, so "Info" and "info" are
        /// different, and two null strings count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, null))
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            Debug debugInformation = obj as Debug;

            if (ReferenceEquals(debugInformation, null))
                return false;

            if (this.FileName != debugInformation.FileName)
            {
                return false;
            }

            if (this.FileSize != debugInformation.FileSize)
            {
                return false;
            }

            if (this.Info != debugInformation.Info)
            {
                return false;
            }

            if (this.Level != debugInformation.Level)
            {
                return false;
            }

            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
