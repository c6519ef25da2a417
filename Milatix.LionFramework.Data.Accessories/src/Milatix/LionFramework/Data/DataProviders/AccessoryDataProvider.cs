/*
 * Loads an accessory list from an XML file and hands out its entries. Read(string) deserializes
 * the file through the generic Read. On any exception it traces the error, replaces AllAccessories
 * with an empty list and returns false, so a failed load discards any list read before.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Diagnostics;

namespace Milatix.LionFramework.Data.DataProviders
{
    public sealed class AccessoryDataProvider : IAccessoryDataProvider
    {
        public AccessoryList AllAccessories { get; private set; }

        public bool Read(string filename)
        {
            try
            {
                AllAccessories = Read<AccessoryList>(filename);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine($"Accessories xml cannot be loaded: {ex}");
                AllAccessories = new AccessoryList();
            }

            return false;
        }

        public T Read<T>(string filename)
        {
            var serializer = new XmlSerializer(typeof(T));
            T result;
            using (var filestream = new FileStream(filename, FileMode.Open, FileAccess.Read))
            using (var reader = XmlReader.Create(filestream, new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null }))
            {
                result = (T)serializer.Deserialize(reader);
            }

            return result;
        }

        public List<Accessory> GetAllAccessories()
        {
            // Builds a new list on each call. It is empty when nothing was read or the file had no
            // Accessories.
            return AllAccessories?.Accessories?.ToList() ?? new List<Accessory>();
        }
    }
}
