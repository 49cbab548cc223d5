/*
 * Keeps, for each chip ID, the list of known version strings, each wrapped as a ChipVersion
 * numbered by its position in the list. FromJson builds the table from a JSON list of key/value
 * pairs whose keys are hexadecimal ID strings. ToJson writes the table back as ChipVersionJsonItem
 * objects with Key and Value properties. Update, Remove and Clear change the stored lists in
 * place, and enumeration returns the dictionary's own pairs.
 */
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Common
{
    /// <summary>
    /// 芯片版本表中 芯片ID 与 芯片版本的表项
    /// </summary>
    public class ChipVersionJsonItem
    {
        /// <summary>
        /// 芯片ID
        /// </summary>
        public string Key {get;set;}

        /// <summary>
        /// 芯片版本
        /// </summary>
        public List<string> Value {get;set;}

        public ChipVersionJsonItem(string Key, List<string> Value)
        {
            this.Key = Key;
            this.Value = Value;
        }
    }

    /// <summary>
    /// 芯片版本表（由芯片ID 与 芯片版本构成）
    /// </summary>
    public class ChipVersionsTable : IEnumerable<KeyValuePair<int, List<ChipVersion>>>, ICloneable
    {

        // 版本表 芯片ID 与 芯片版本
        private readonly ConcurrentDictionary<int, List<ChipVersion>> _ChipVersionsMap = new ConcurrentDictionary<int, List<ChipVersion>>();

        internal ChipVersionsTable()
        {
        }

        /// <summary>
        /// 通过芯片ID 获取对应的版本字典表
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public bool GetChipVersions(int chipId, out List<ChipVersion> chipVersions) => _ChipVersionsMap.TryGetValue(chipId, out chipVersions);

        /// <summary>
        /// Returns null rather than throwing when the chip ID is absent, because TryGetValue sets
        /// the out value to its default.
        /// </summary>
        public List<ChipVersion> this[int chipId]
        {
            get
            {
                GetChipVersions(chipId, out var versions);
                return versions;
            }
        }

        /// <summary>
        /// MemberwiseClone copies only the dictionary reference, so the clone and the original
        /// share one dictionary and the same version lists. A change made through either table is
        /// seen by both.
        /// </summary>
        public object Clone() => MemberwiseClone();

        #region 从json数据读取芯片版本表
        internal static ChipVersionsTable FromJson(string json)
        {
            var chipVersionsTable = new ChipVersionsTable();
            var jsonChipVersions = JsonConvert.DeserializeObject<List<KeyValuePair<string, string[]>>>(json);

            foreach (var item in jsonChipVersions)
            {
                // Keys are parsed as base 16, and Convert.ToInt32 accepts an optional "0x" prefix,
                // so "0x1A" gives 26. A key that is not hex throws FormatException.
                var chipId = Convert.ToInt32(item.Key, 16);
                var versionList = new List<ChipVersion>();

                for (int i = 0; i < item.Value.Length; i++)
                {
                    // Versions read from JSON are numbered from 0, as Update numbers them.
                    versionList.Add(new ChipVersion(i, chipId, item.Value[i]));
                }
                // If the JSON repeats a chip ID, TryAdd keeps the first list and ignores the later
                // ones.
                chipVersionsTable._ChipVersionsMap.TryAdd(chipId, versionList);
            }
            return chipVersionsTable;
        }
        #endregion

        #region 重写迭代器方法实现数据的迭代访问

        public IEnumerator<KeyValuePair<int, List<ChipVersion>>> GetEnumerator() => _ChipVersionsMap.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _ChipVersionsMap.GetEnumerator();
        #endregion

        internal void Clear(int chipId)
        {
            // Empties the chip's list but keeps the key, so a later Update goes through the
            // existing-key branch and adds an entry with Index 0.
            if(_ChipVersionsMap.ContainsKey(chipId))
                _ChipVersionsMap[chipId].Clear();

        }

        internal int Remove(int key, string version)
        {
            if (!_ChipVersionsMap.ContainsKey(key))
                return 0;
            // Returns how many entries had that version. The Index values of the remaining entries
            // are left unchanged: removing index 1 of three leaves entries 0 and 2.
            return _ChipVersionsMap[key].RemoveAll(x => x.Version == version);
        }

        /// <summary>
        /// Adds the version only if it is absent and returns false only when it already exists. For
        /// a chip that already has two versions, the new entry gets Index 2, the list count. A new
        /// chip starts its list at Index 0.
        /// </summary>
        internal bool Update(int chipId, string chipVersion)
        {
            if (_ChipVersionsMap.ContainsKey(chipId))
            {
                if (!_ChipVersionsMap[chipId].Exists(x => x.Version == chipVersion))
                {
                    _ChipVersionsMap[chipId].Add(new ChipVersion(_ChipVersionsMap[chipId].Count, chipId, chipVersion));
                    return true;
                }
                else
                    return false;
            }
            else
            {
                _ChipVersionsMap.TryAdd(chipId, new List<ChipVersion>() { new ChipVersion(0, chipId, chipVersion) });
                return true;
            }
        }
        internal string ToJson()
        {
            var chipVersionsArray = new List<ChipVersionJsonItem>();
            foreach (var chipVersionItem in _ChipVersionsMap)
            {
                var chipVersions = new List<string>();
                foreach (var chipVersion in chipVersionItem.Value)
                {
                    chipVersions.Add(chipVersion.Version);
                }
                // X2 pads the ID to at least two uppercase hex digits: chip ID 5 becomes "0x05"
                // and 300 becomes "0x12C".
                var chipId = "0x" + chipVersionItem.Key.ToString("X2");
                chipVersionsArray.Add(new ChipVersionJsonItem(chipId, chipVersions));
            }

            return JsonConvert.SerializeObject(chipVersionsArray);
        }
    }
}
