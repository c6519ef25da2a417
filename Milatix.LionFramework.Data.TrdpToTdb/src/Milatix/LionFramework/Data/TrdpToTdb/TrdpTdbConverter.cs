/*
 * Extension methods that convert a Trdp Device into TdbContent and back, each delegating to a
 * matching converter class.
 */
using System;
using System.Text;

using Milatix.LionFramework.Data.Tdb;
using Milatix.LionFramework.Data.Trdp;

namespace Milatix.LionFramework.Data.TrdpToTdb
{
    public static class TrdpTdbConverter
    {
        public static TdbContent Convert( this Device device )
        {
            // Each call builds its own converter, so concurrent calls never share a converter
            // instance.
            TrdpDeviceToTdbContentConverter converter = new TrdpDeviceToTdbContentConverter();

            return converter.Convert( device );
        }

        public static Device Convert( this TdbContent tdbContent )
        {
            TdbContentToTrdpDeviceConverter converter = new TdbContentToTrdpDeviceConverter();

            return converter.Convert( tdbContent );
        }
    }
}
