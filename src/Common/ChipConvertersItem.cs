/*
 * Holds one chip's ID and version string together with named converter entries, each pairing a
 * name with a setter that writes an object through a ChipDataAccessor and a getter that reads one
 * back.
 */
using System.Collections.Generic;
using RalsaTia.Shell;
using RalsaTia.Common;
using System;

namespace RalsaTia.Common
{
    internal sealed class ChipConvertersItem
    {
        internal readonly List<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> _ConvFunctionTuples
                = new List<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>>();
        public ChipConvertersItem(int id, string version, IEnumerable<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> converters)
        {
            ChipId = id;
            ChipVersion = version;
            // Entries are copied into the list in enumeration order, and AddRange throws if the
            // sequence is null.
            _ConvFunctionTuples.AddRange(converters);
        }
        internal int ChipId { get; set; }
        internal string ChipVersion { get; set; }
    }
}
