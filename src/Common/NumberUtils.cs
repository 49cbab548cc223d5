using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 数值工具：位段读写，两个位索引的先后顺序不限
    /// </summary>
    internal static class NumberUtils
    {
        public static ushort GetBitsValue(this ushort v, byte hi, byte lo)
        {
            // Example: hi 7 and lo 0 give low 0, width 8 and mask 0xFF.
            int low = Math.Min(hi, lo), width = Math.Abs(hi - lo) + 1;
            return (ushort)((v >> low) & (int)BitsMask(width));
        }

        /// <summary>
        /// Writes bits lo..hi of v with bits and returns the new v.
        /// </summary>
        public static T SetBitsValue<T>(this ref T v, byte hi, byte lo, T bits) where T : struct
        {
            int low = Math.Min(hi, lo), width = Math.Abs(hi - lo) + 1;
            // Example: hi 11 and lo 8 give mask 0x0F00. Bits of the value wider than the field are
            // cut off by the mask.
            ulong mask = BitsMask(width) << low;
            // Convert.ToUInt64 throws OverflowException for a negative value of a signed T.
            ulong value = (Convert.ToUInt64(v) & ~mask) | ((Convert.ToUInt64(bits) << low) & mask);
            v = (T)Convert.ChangeType(value, typeof(T));
            return v;
        }

        public static decimal GetNumInRange(decimal value, decimal min, decimal max) => Math.Min(Math.Max(value, min), max);

        /// <summary>
        /// Width 64 is handled separately because shifting 1UL by 64 is taken as a shift by 0.
        /// </summary>
        private static ulong BitsMask(int width) => width >= 64 ? ulong.MaxValue : (1UL << width) - 1;
    }
}
