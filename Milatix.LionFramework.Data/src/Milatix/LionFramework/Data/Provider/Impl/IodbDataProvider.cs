/*
 * Loads and saves IO stations through XmlFile. Load errors reach the caller, while save errors
 * become a false result and a trace line.
 */
using System;
using System.Diagnostics;
using Milatix.LionFramework.Data.Provider.Interface;

namespace Milatix.LionFramework.Data.Provider.Impl
{
    /// <summary>
    /// IO station files, stored as XML.
    /// </summary>
    public class IodbDataProvider : IIodbDataProvider
    {
        public Model.Iodb Get(string filename)
        {
            return XmlFile.Read<Model.Iodb>(filename);
        }

        public bool AddOrUpdate(string filename, Model.Iodb iodb)
        {
            // Any serialization or IO exception is caught here, so callers only see true or false.
            try
            {
                XmlFile.Write(filename, iodb);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"IODB cannot be saved to {filename}: {ex}");
                return false;
            }
        }
    }
}
