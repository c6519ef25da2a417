using System.Collections.Generic;
using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.Data.Provider.Interface
{
    /// <summary>
    /// The LDD device catalogue.
    /// </summary>
    public interface ILddDataProvider
    {
        /// <summary>
        /// Loads the catalogue file. Returns false instead of throwing when it cannot be loaded;
        /// the catalogue is empty then.
        /// </summary>
        bool Read(string path);

        string GetLddVersion();

        /// <summary> All devices in catalogue order. </summary>
        IList<Device> GetAllDevices();
    }
}
