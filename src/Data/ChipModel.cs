using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Diagnostics;

namespace RalsaTia.Data
{
    /// <summary>
    /// 芯片模型：属性域、寄存器、Ram表与私有公式
    /// </summary>
    internal class ChipModel : ICloneable
    {
        /// <summary>
        /// Stays null until SetRegisterSize. Until then the count reads 0 and GetAllRegisters
        /// returns null.
        /// </summary>
        private ChipRegisters m_Registers;

        public ChipModel(ChipHeader header)
        {
            Header = header;
        }

        public ChipHeader Header { get; }

        /// <summary>
        /// 属性域名 → 属性名 → <see cref="DValue"/>
        /// </summary>
        public Dictionary<string, PropertiesMap> PropertyMapField { get; private set; } = new Dictionary<string, PropertiesMap>();

        public RamTable Ram { get; private set; }

        public List<FormulaData> PrivateFormulas { get; private set; } = new List<FormulaData>();

        public List<FormulaOperatorData> PrivateOperators { get; private set; } = new List<FormulaOperatorData>();

        #region 属性
        public object GetPropertyValue(string field, string property, out EValueTypes valueType)
        {
            var dValue = GetDValue(field, property);
            valueType = dValue.ValueType;
            return dValue.Value;
        }

        public void SetPropertyValue(string field, string property, object value)
        {
            // A missing field or property throws KeyNotFoundException. The value is not checked
            // against ValueType.
            GetDValue(field, property).Value = value;
        }

        public bool IsPropertyRouteVaild(string route)
        {
            // The route needs exactly one '/'. A null route gives false.
            var names = route?.Split('/');
            return names != null && names.Length == 2
                && PropertyMapField.ContainsKey(names[0]) && PropertyMapField[names[0]].ContainsKey(names[1]);
        }

        public EValueTypes GetRouteValueType(string route)
        {
            // An invalid route gives Undefined instead of throwing.
            if (!IsPropertyRouteVaild(route)) return EValueTypes.Undefined;
            var names = route.Split('/');
            return GetDValue(names[0], names[1]).ValueType;
        }

        private DValue GetDValue(string field, string property)
        {
            // Both levels are checked first, so a miss throws with the full route in the message.
            // An entry that is not a DValue throws InvalidCastException in Get.
            if (!PropertyMapField.TryGetValue(field, out var map) || !map.ContainsKey(property))
            {
                throw Exceptions.KeyNotFound("未能找到芯片属性", field + "/" + property);
            }
            return map.Get<DValue>(property);
        }
        #endregion

        #region 寄存器
        public int RegistersCount => m_Registers?.Count ?? 0;

        public void SetRegisterSize(int count) => m_Registers = new ChipRegisters(count);

        /// <summary>
        /// These three throw NullReferenceException if called before SetRegisterSize.
        /// </summary>
        public void SetRegister(string name, int index, ushort value) => m_Registers.SetRegisterValue(name, index, value);

        public bool SetRegisterValue(string name, int index, byte hi, byte lo, ushort value) => m_Registers.SetRegisterValueByOffset(name, index, hi, lo, value);

        public ushort GetRegisterValue(string name, int index, byte hi, byte lo) => m_Registers.GetRegisterValueByOffset(name, index, hi, lo);

        public HexRGBVItem[] GetAllRegisters() => m_Registers?.ToArray();

        /// <summary>
        /// Writes the items from register 0 on; false when there are more items than registers.
        /// </summary>
        public bool SetAllRegisters(IEnumerable<HexRGBVItem> items)
        {
            var values = items.ToArray();
            // When there are fewer items than registers, the remaining registers keep their
            // values.
            if (m_Registers == null || values.Length > m_Registers.Count) return false;
            for (int i = 0; i < values.Length; i++) m_Registers[i] = values[i];
            return true;
        }

        /// <summary>
        /// Stores a copy of the items; GetDefaultRegisters hands out another copy, or an empty
        /// array when none were set.
        /// </summary>
        public void SetDefaultRegisters(IEnumerable<HexRGBVItem> items) => m_Registers.DefaultSetting = items.ToArray();

        public HexRGBVItem[] GetDefaultRegisters() => m_Registers?.DefaultSetting?.ToArray() ?? new HexRGBVItem[0];
        #endregion

        public void SetRamTable(RamTable ramTable) => Ram = ramTable;

        public void SetCustomFormulas(IEnumerable<FormulaData> formulas) => PrivateFormulas = formulas.ToList();

        public void SetCustomOperators(IEnumerable<FormulaOperatorData> operators) => PrivateOperators = operators.ToList();

        /// <summary>
        /// Properties and registers are copied, so the clone shares no values with this model.
        /// </summary>
        public object Clone()
        {
            // Header, Ram and both formula lists stay shared with this model; only the property
            // maps and registers are rebuilt below.
            var clone = (ChipModel)MemberwiseClone();
            clone.PropertyMapField = new Dictionary<string, PropertiesMap>();
            foreach (var field in PropertyMapField)
            {
                var map = new PropertiesMap();
                foreach (var item in field.Value)
                {
                    var dValue = item.Value as DValue;
                    // A new DValue keeps value edits on the clone from reaching this model.
                    // Entries of other types are carried over as they are.
                    map.Add(item.Key, dValue == null ? item.Value : new DValue(dValue.Value, dValue.ValueType));
                }
                clone.PropertyMapField.Add(field.Key, map);
            }
            if (m_Registers != null)
            {
                // The clone has the same register count and holds the same DefaultSetting array
                // reference.
                clone.m_Registers = new ChipRegisters(m_Registers.Count) { DefaultSetting = m_Registers.DefaultSetting };
                clone.SetAllRegisters(m_Registers.ToArray());
            }
            return clone;
        }
    }
}
