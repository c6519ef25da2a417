using System.Collections.Generic;

namespace Milatix.LionFramework.LionMvbSlaveConfigurator.DataRep
{
    /// <summary>
    /// A selectable input filter constant: bValue is the configuration byte, ConstantValue the
    /// filter time in tenths of the unit (-1 for the module's default filter).
    /// </summary>
    public class EAFilterConstant
    {
        public EAFilterConstant(string ident, byte bValue, short constantValue)
        {
            Ident = ident;
            this.bValue = bValue;
            ConstantValue = constantValue;
        }

        public string Ident { get; private set; }
        public byte bValue { get; private set; }
        public short ConstantValue { get; private set; }
    }

    /// <summary>
    /// The filter constants a module offers. Byte 1 is the default filter (a stored 0 is read as
    /// 1); modules without config areas offer only the default.
    /// </summary>
    public static class EAFilterConstantCollection
    {
        static readonly short[] FilterTimes = { 1, 10, 30, 100, 200 };

        public static IEnumerable<EAFilterConstant> SetFilterConstantList(string category, object unit, bool generic)
        {
            var list = new List<EAFilterConstant> { new EAFilterConstant("Filter (default)", 1, -1) };
            if (generic)
                return list;

            string sUnit = (unit != null && unit.ToString().Length > 0) ? unit.ToString() : "ms";
            for (int i = 0; i < FilterTimes.Length; i++)
                list.Add(new EAFilterConstant((FilterTimes[i] / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + " " + sUnit, (byte)(i + 2), FilterTimes[i]));
            return list;
        }
    }

    /// <summary>
    /// Title of one filter configuration area (Ident) or the generic "Filter" title (Title).
    /// </summary>
    public class EAFilterConstantTitle
    {
        public EAFilterConstantTitle(string text)
        {
            Ident = text;
            Title = text;
        }

        public string Ident { get; private set; }
        public string Title { get; private set; }
    }

    /// <summary>
    /// A filter configuration area of a module; ItemType names the filter it configures.
    /// </summary>
    public class EAFilterConfigDataItem
    {
        public EAFilterConfigDataItem(ushort offset, ushort length, object filter)
        {
            Offset = offset;
            Length = length;
            ItemType = (filter != null) ? filter.ToString() : "Filter";
        }

        public ushort Offset { get; private set; }
        public ushort Length { get; private set; }
        public string ItemType { get; private set; }
    }
}
