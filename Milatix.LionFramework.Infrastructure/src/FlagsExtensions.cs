/*
 * Generic bit operations for enum-like IConvertible values. Each method converts both operands to
 * Int32 and combines them with bitwise operators. The ref setters write the result back into the
 * caller's own variable, so the change is visible at the call site.
 */
using System;

namespace Milatix.LionFramework.Infrastructure
{
    public static class FlagsExtensions
    {
        public static bool IsSet<T>(this T flags, T flag) where T : struct, IConvertible
        {
            int lValue = flags.ToInt32(null);
            int lFlag = flag.ToInt32(null);
            // True if any bit is shared; for example, 0b0101 with 0b0100 gives 4, so the result is
            // true. A zero flag always gives false.
            return (lValue & lFlag) != 0;
        }

        public static bool Is<T>(this T flags, T flag) where T : struct, IConvertible
        {
            int lValue = flags.ToInt32(null);
            int lFlag = flag.ToInt32(null);
            return lValue == lFlag;
        }


        public static void Set<T>(ref this T flags, T flag) where T : struct, IConvertible
        {
            int lValue = flags.ToInt32(null);
            int lFlag = flag.ToInt32(null);
            // Example: 0b0001 | 0b0100 stores 0b0101.
            flags = (T)(object)(lValue | lFlag);
        }

        /// <summary>
        /// Applies the flags in order; an empty args array leaves the value unchanged.
        /// </summary>
        public static void Set<T>(ref this T flags, params T[] args) where T : struct, IConvertible
        {
            foreach (T flag in args)
            {
                flags.Set(flag);
            }
        }

        public static void Unset<T>(ref this T flags, T flag) where T : struct, IConvertible
        {
            int lValue = flags.ToInt32(null);
            int lFlag = flag.ToInt32(null);
            // Example: 0b0101 & ~0b0100 stores 0b0001.
            flags = (T)(object)(lValue & ~lFlag); 
        }

        public static void Unset<T>(ref this T flags, params T[] args) where T : struct, IConvertible
        {
            foreach (T flag in args)
            {
                flags.Unset(flag);
            }
        }
    }
}
