using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 数值范围 [Min, Max]
    /// </summary>
    internal struct CustomRange
    {
        public CustomRange(decimal min, decimal max)
        {
            Min = min;
            Max = max;
        }

        public decimal Min { get; set; }

        public decimal Max { get; set; }

        /// <summary>
        /// The part of this range inside [min, max]; false when they do not meet.
        /// </summary>
        public bool GetIntersection(byte min, byte max, out CustomRange range)
        {
            range = new CustomRange(Math.Max(Min, min), Math.Min(Max, max));
            return range.Min <= range.Max;
        }

        public override string ToString() => $"[{Min},{Max}]";
    }
}
