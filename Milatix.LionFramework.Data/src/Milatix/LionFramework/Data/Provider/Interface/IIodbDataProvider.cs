using Milatix.LionFramework.Data.Model;

namespace Milatix.LionFramework.Data.Provider.Interface
{
    /// <summary>
    /// IO station files (.iodb).
    /// </summary>
    public interface IIodbDataProvider
    {
        /// <summary> Loads a station; throws when the file cannot be read. </summary>
        Model.Iodb Get(string filename);

        /// <summary> Writes a station; false means the file was not written. </summary>
        bool AddOrUpdate(string filename, Model.Iodb iodb);
    }
}
