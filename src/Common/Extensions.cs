/*
 * Static extension helpers that test whether one type string covers another, check range overlap,
 * filter formula parameters by type and update a range in place. None of them share state.
 */
using RalsaTia.Common;
using RalsaTia.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Common {
    internal static class Extensions {
        /// <summary>
        /// Coverage is fixed: "R", "G", "B" and "VR" cover only themselves. "RGB" covers R, G, B
        /// and itself, while "All" covers those plus "All" but not "VR". Any other source covers
        /// nothing, so "RGB" with "G" is true and "All" with "VR" is false.
        /// </summary>
        public static bool IsSourceRegTypeIncludeTargetRegType(this string srcRegType, string matchRegType) {
            List<string> coveredTypes = new List<string>();
            if (srcRegType.Equals("R") || srcRegType.Equals("G") || srcRegType.Equals("B") || srcRegType.Equals("VR")) {
                coveredTypes.Add(srcRegType);
            } else if (srcRegType.Equals("RGB")) {
                coveredTypes.Add("R");
                coveredTypes.Add("G");
                coveredTypes.Add("B");
                coveredTypes.Add("RGB");
            } else if (srcRegType.Equals("All")) {
                coveredTypes.Add("R");
                coveredTypes.Add("G");
                coveredTypes.Add("B");
                coveredTypes.Add("RGB");
                coveredTypes.Add("All");
            }
            return coveredTypes.Contains(matchRegType);
        }
        /// <summary>
        /// Bounds are inclusive, and two ranges overlap when either one's Min lies inside the
        /// other. For example, [0,5] and [5,9] overlap because 5 lies in [0,5].
        /// </summary>
        internal static bool IsExistIntersection(this CustomRange range1, CustomRange range2) {
            var range2StartsInRange1 = range1.Max >= range2.Min && range1.Min <= range2.Min;
            var range1StartsInRange2 = range1.Min >= range2.Min && range1.Min <= range2.Max;
            return range2StartsInRange1 || range1StartsInRange2;
        }
        internal static bool GetIntersectionBetweenRanges(this RegisterRangeItem range, byte min, byte max, out CustomRange resRange) {
            return range.BitRange.GetIntersection(min, max, out resRange);
        }
        internal static IEnumerable<Param> GetParamsByParamType(this FormulaData data, EParamTypes type) {
            // The filter is lazy and runs as the caller enumerates; each value is cast to Param.
            foreach (var item in data.Params.Values.Select(v => (Param)v)) {
                if (item.ParamType == type) {
                    yield return item;
                }
            }
        }
        /// <summary>
        /// ref is needed because CustomRange is a struct, so this changes the caller's variable
        /// rather than a copy.
        /// </summary>
        internal static void Set(this ref CustomRange range, decimal min, decimal max) {
            range.Min = min;
            range.Max = max;
        }
    }
}
