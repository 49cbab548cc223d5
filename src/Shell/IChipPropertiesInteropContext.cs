/*
 * Contract carrying a settable chip id and version, plus registration of conversion functions per
 * property.
 */
using RalsaTia.Data;
using System;

namespace RalsaTia.Shell
{
    public interface IChipPropertiesInteropContext
    {
        int ChipId { get; set; }

        string ChipVersion { get; set; }

        /// <summary>
        /// Each property name takes a write-style action (accessor and value) and a read-style func
        /// returning the value from the accessor.
        /// </summary>
        void AddInteropFunc<TPropertyValue>(string propertyName, Action<ChipDataAccessor, TPropertyValue> convBackFunc, Func<ChipDataAccessor, TPropertyValue> convForwardFunc);
    }
}
