/*
 * Contract for loading accessory XML and reading back the loaded entries.
 */
using System.Collections.Generic;

namespace Milatix.LionFramework.Data.DataProviders
{
    public interface IAccessoryDataProvider
    {
        T Read<T>(string filename);

        bool Read(string filename);

        List<Accessory> GetAllAccessories();
    }
}
