/*
 * Holds a set of PMNR tables, each covering an open range of shift-clock values, and looks up P,
 * M, N and R entries in them. Every lookup first selects a table with FindTable, optionally
 * restricted by tag, and then searches that table's items. If the set was created with enhance
 * mode enabled, the table's EnhanceMode must also match the requested flag; otherwise the flag is
 * ignored and the first range match wins. Lookups return zeros, or an empty array, when no table
 * or item matches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    public sealed class PMNRDataSet : IEnumerable<PMNRDataTable>
    {
        private readonly List<PMNRDataTable> _tables = new List<PMNRDataTable>();


        public PMNRDataSet(bool enhanceModeEnabled)
        {
            EnhanceModeEnabled = enhanceModeEnabled;
        }

        public bool EnhanceModeEnabled { get; }
        public PMNRDataTable this[int index] => _tables[index];

        public void GetPMNValue(float shiftClock, float rVal,
            out byte pVal, out byte mVal, out byte nVal, bool enhanceMode = false)
        {
            var selectedTable = FindTable(shiftClock, enhanceMode);
            
            // R is matched when the difference is at most float.Epsilon, which for ordinary values
            // means exact equality: 1.5 matches only 1.5. If the table lacks that R,
            // FirstOrDefault returns a default item whose fields are zero, so HasValue is false
            // only when no table was found.
            var item = selectedTable?.FirstOrDefault(x => Math.Abs(x.R - rVal) <= float.Epsilon);
            pVal = mVal = nVal = 0;
            if (item.HasValue)
            {
                pVal = item.Value.P;
                mVal = item.Value.M;
                nVal = item.Value.N;
            }
        }

        public void GetPMNValue(float shiftClock, float rVal,
            out byte pVal, out byte mVal, out byte nVal, string tag, bool enhanceMode = false)
        {
            var selectedTable = FindTable(shiftClock, tag, enhanceMode);

            var item = selectedTable?.FirstOrDefault(x => Math.Abs(x.R - rVal) <= float.Epsilon);
            pVal = mVal = nVal = 0;
            if (item.HasValue)
            {
                pVal = item.Value.P;
                mVal = item.Value.M;
                nVal = item.Value.N;
            }
        }

        public float GetRValue(float shiftClock, byte pVal, byte mVal, byte nVal, bool enhanceMode = false)
        {
            var selectedTable = FindTable(shiftClock, enhanceMode);
            // If a table is found but has no item with these P, M and N, the default item gives R
            // = 0. If no table is found, the ?? operator gives 0.
            return selectedTable?.FirstOrDefault(x => x.P == pVal && x.M == mVal && x.N == nVal).R ?? 0;
        }

        public float GetRValue(float shiftClock, byte pVal, byte mVal, byte nVal, string tag, bool enhanceMode = false)
        {
            var selectedTable = FindTable(shiftClock, tag, enhanceMode);
            return selectedTable?.FirstOrDefault(x => x.P == pVal && x.M == mVal && x.N == nVal).R ?? 0;
        }

        /// <summary>
        /// arrType selects the column: "M", "N" or "R"; any other string, including "P", returns
        /// the P values.
        /// </summary>
        public T[] GetArray<T>(float shiftClock, string tag, string arrType, bool enhanceMode = false)
        {
            var selectedTable = FindTable(shiftClock, tag, enhanceMode);

            if (selectedTable == null)
                return Enumerable.Empty<T>().ToArray();
            try
            {
                // Cast<T> unboxes each value, so T must be the column's type (byte for P, M and N,
                // float for R) or object. Any other T throws InvalidCastException during ToArray,
                // and the exception is reported to MessageCenter and rethrown.
                switch (arrType)
                {
                    case "M":
                        return selectedTable.Select(x => x.M).Cast<T>().ToArray();
                    case "N":
                        return selectedTable.Select(x => x.N).Cast<T>().ToArray();
                    case "R":
                        return selectedTable.Select(x => x.R).Cast<T>().ToArray();
                    default:
                        return selectedTable.Select(x => x.P).Cast<T>().ToArray();
                }
            }
            catch (Exception e)
            {
                MessageCenter.PushMessageByType(e.Message, EMessageClass.Error);
                throw e;
            }
        }

        public PMNRDataTable FindTable(float shiftClock, bool enhanceMode = false)
        {
            // Both bounds are exclusive, so a table for 10 to 20 does not match a shift clock of
            // exactly 10 or 20. Tables are tried in the order they were added.
            var matchedTables = _tables.Where(x => x.DclkMin < shiftClock && x.DclkMax > shiftClock);
            return EnhanceModeEnabled ? matchedTables.FirstOrDefault(x => x.EnhanceMode == enhanceMode) : matchedTables.FirstOrDefault();
        }

        public PMNRDataTable FindTable(float shiftClock, string tag, bool enhanceMode = false)
        {
            // The tag must match exactly. A table created without a tag gets a generated GUID, so
            // it is found only through the untagged overload or by reading its Tag first.
            var matchedTables = _tables.Where(x => x.DclkMin < shiftClock && x.DclkMax > shiftClock && x.Tag == tag);
            return EnhanceModeEnabled ? matchedTables.FirstOrDefault(x => x.EnhanceMode == enhanceMode) : matchedTables.FirstOrDefault();
        }
        public PMNRDataTable AddTable(float dclkMin, float dclkMax, bool enhanceMode = false, string tableTag = "")
        {
            // The table is already in the set when it is returned, and the caller fills it
            // afterwards with AddItem.
            var table = new PMNRDataTable(dclkMin, dclkMax, enhanceMode, tableTag);
            AddTable(table);
            return table;
        }
        internal void AddTable(PMNRDataTable table)
        {
            _tables.Add(table);
        }

        internal void SetTables(IEnumerable<PMNRDataTable> tables)
        {
            // Appends the tables; tables already in the set are kept.
            _tables.AddRange(tables);
        }
        #region Implement Methods

        public IEnumerator<PMNRDataTable> GetEnumerator()
        {
            return _tables.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _tables.GetEnumerator();
        }

        #endregion
    }

}
