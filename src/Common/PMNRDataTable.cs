/*
 * Stores the P, M, N, R items for one shift-clock range, together with an enhance-mode flag and a
 * tag that PMNRDataSet uses to select the table. Items keep their insertion order and are read by
 * index or by enumeration.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace RalsaTia.Common
{
    public sealed class PMNRDataTable : IEnumerable<PMNRItem>
    {
        private readonly List<PMNRItem> _items = new List<PMNRItem>(); 

        internal PMNRDataTable(float dclkMin, float dclkMax, bool enhanceMode, string tableTag)
        {
            DclkMax = dclkMax;
            DclkMin = dclkMin;
            EnhanceMode = enhanceMode;
            // A null or empty tag is replaced by a new GUID string, so every table has a non-empty
            // tag and two untagged tables never share one.
            Tag = string.IsNullOrEmpty(tableTag) ? Guid.NewGuid().ToString() : tableTag;
        }
        public PMNRDataTable(PMNRDataSet dataSet, float dclkMin, float dclkMax, bool enhanceMode, string tableTag)
            : this(dclkMin, dclkMax, enhanceMode, tableTag)
        { 
            // The public constructor adds the new table to the given set once its fields are
            // assigned, so the caller does not call AddTable separately.
            dataSet.AddTable(this);
        }
        public PMNRItem this[int index] => _items[index];

        public float DclkMin { get; }
        public float DclkMax { get; }
        public bool EnhanceMode { get; }
        public string Tag { get; }

        public void AddItem(byte p, byte m, byte n, float r)
        {
            _items.Add(new PMNRItem
            {
                P = p,
                M = m,
                N = n,
                R = r
            });
        }
        public void Clear()
        {
            _items.Clear();
        }
        #region Implement Methods

        public IEnumerator<PMNRItem> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return _items.GetEnumerator();
        }
        #endregion
    }
}
