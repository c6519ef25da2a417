using System.Reflection;
using System.Xml.Serialization;

namespace Milatix.LionFramework.Data.Enum
{
    /// <summary>
    /// Text of enum values that does not depend on which alias the runtime picks.
    /// </summary>
    public static class EnumUtils
    {
        /// <summary>
        /// Gives the XML name of the value (for example "SiLevel2" for SiLevel.SIL2), or the
        /// member name when the enum has no XML name for it. Aliases marked XmlIgnore are never
        /// returned while another member has the same value.
        /// </summary>
        public static string ToString(System.Enum value)
        {
            foreach (FieldInfo field in value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                if (!value.Equals(field.GetValue(null)) || field.IsDefined(typeof(XmlIgnoreAttribute), false))
                {
                    continue;
                }

                var xmlEnum = (XmlEnumAttribute)System.Attribute.GetCustomAttribute(field, typeof(XmlEnumAttribute));
                return xmlEnum != null && xmlEnum.Name != null ? xmlEnum.Name : field.Name;
            }

            return value.ToString();
        }
    }
}
