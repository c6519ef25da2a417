
using Milatix.LionFramework.Infrastructure;
using Milatix.LionFramework.LionTrdpSlaveConfigurator.Container;


namespace Milatix.LionFramework.LionTrdpSlaveConfigurator.Content
{
    /// <summary>
    /// Schnittstelle zur Definition eines von L-Bus bekannten TDB-Element
    /// </summary>
    public interface IIoMappingViewModel 
    {

        /// <summary>
        /// Only IoOffset is writable here. Ident and DataSetElementIdx can only be read.
        /// </summary>
        string Ident { get; }

        ushort DataSetElementIdx { get; }

        ushort IoOffset { get; set; }

    }
}
