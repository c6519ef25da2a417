using System.ComponentModel;

namespace Milatix.LionFramework.Infrastructure
{
    // Enum für die Anforderungs/Antwort-Parametrierung
    public enum Parameters
    {
        /// <summary>
        /// Values follow declaration order (MD_Parameter 0, PD_Parameter 1); reordering changes
        /// them.
        /// </summary>
        [Description("Message Data")]
        MD_Parameter, // Request and Response Parametrierung

        [Description("Process Data")]
        PD_Parameter, // Request and Response Parametrierung

        // Other names of the same values (EnumUtils gives MD_Parameter / PD_Parameter).
        [Description("Message Data"), System.Xml.Serialization.XmlIgnore]
        Message = MD_Parameter,

        [Description("Message Data"), System.Xml.Serialization.XmlIgnore]
        eMD = MD_Parameter,

        [Description("Process Data"), System.Xml.Serialization.XmlIgnore]
        Process = PD_Parameter,
    }
}
