/*
 * Keeps one LDD catalogue in memory. Read replaces it from a file, and both getters answer from
 * the catalogue that was last loaded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Milatix.LionFramework.Data.Model;
using Milatix.LionFramework.Data.Provider.Interface;

namespace Milatix.LionFramework.Data.Provider.Impl
{
    /// <summary>
    /// The LDD catalogue read from a .ldd file.
    /// </summary>
    public class LddDataProvider : ILddDataProvider
    {
        /// <summary>
        /// Starts as an empty catalogue, so the getters work before any Read and return an empty
        /// version and no devices.
        /// </summary>
        private Ldd _ldd = new Ldd();

        public bool Read(string path)
        {
            try
            {
                _ldd = XmlFile.Read<Ldd>(path);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"LDD cannot be loaded: {ex}");
                // A failed load discards any earlier catalogue instead of keeping it.
                _ldd = new Ldd();
            }

            return false;
        }

        public string GetLddVersion()
        {
            return _ldd.Version;
        }

        public IList<Device> GetAllDevices()
        {
            // A copy, so callers cannot change the catalogue's list.
            return _ldd.Devices.ToList();
        }
    }
}
