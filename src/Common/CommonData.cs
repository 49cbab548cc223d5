/*
 * Holds plain values: a byte/float pair, column clock-pulse limits with a default, and a gain-step
 * map whose class can clone itself into a fresh dictionary.
 */
using System.Collections.Generic;

namespace RalsaTia.Common
{
    /// <summary>
    /// Pairs a raw byte with its float counterpart; being a struct, it is copied on every
    /// assignment.
    /// </summary>
    public struct DclkTableItem
    {
        public DclkTableItem(byte val, float uiVal)
        {
            this.Value = val;
            this.UIValue = uiVal;
        }

        public byte Value { get; set; }

        /// <summary>
        /// 目标范围内的实际值
        /// </summary>
        public float UIValue { get; set; }

    }

    public struct ClockAndPhaseValueItem
    {
        public int Clock { get; set; }

        /// <summary>
        /// 双端最小列时钟脉冲
        /// </summary>
        public byte MinInTwoPhase { get; set; }
        /// <summary>
        /// 双端最大列时钟脉冲
        /// </summary>
        public byte MaxInTwoPhase { get; set; }

        /// <summary>
        /// 四端最小列时钟脉冲
        /// </summary>
        public byte MinInFourPhase { get; set; }
        /// <summary>
        /// 四端最大列时钟脉冲
        /// </summary>
        public byte MaxInFourPhase { get; set; }


        /// <summary>
        /// Each read builds a new instance with clock 100, two-phase pulses from 4 to 64 and
        /// four-phase pulses from 8 to 64.
        /// </summary>
        public static ClockAndPhaseValueItem Default
        {
            get 
            {
                return new ClockAndPhaseValueItem() { Clock = 100, MinInTwoPhase = 4, MaxInTwoPhase = 64, MinInFourPhase = 8, MaxInFourPhase = 64 };
            }
        }       
    }

    /// <summary>
    /// 增益转换专用类 for gen 3.x to 4.x
    /// </summary>
    public class CurrentGainStepInfoGen3To4
    {
        public int TotalStep { get; set; } = 0;

        /// <summary>
        /// Keyed by step; the dictionary reference cannot be replaced, but its entries can change.
        /// </summary>
        public Dictionary<int, RegistorGainMappingItem> GainStepMapping { get; } = new Dictionary<int, RegistorGainMappingItem>();

        /// <summary>
        /// Get cloned object for CurrentGainStepInfoGen3To4
        /// </summary>
        internal CurrentGainStepInfoGen3To4 Clone()
        {
            // Entries are copied one by one into a new dictionary; the values are structs, so the
            // clone's map is independent, and Add never meets a duplicate because the source keys
            // are already unique.
            var clone = new CurrentGainStepInfoGen3To4() { TotalStep = TotalStep };
            foreach (var item in GainStepMapping)
                clone.GainStepMapping.Add(item.Key, item.Value);
            return clone;
        }
    }

    /// <summary>
    /// 增益转换专用类 for gen 3.x to 4.x
    /// </summary>
    public struct RegistorGainMappingItem
    {
        public int RegistorValue { get; set; }

        public float CurrentGain { get; set; }
    }
}
