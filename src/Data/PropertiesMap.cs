using System.Collections.Generic;

namespace RalsaTia.Data
{
    /// <summary>
    /// 属性名到属性值的映射
    /// </summary>
    internal class PropertiesMap : Dictionary<string, object>
    {
        /// <summary>
        /// A missing key throws KeyNotFoundException, and a stored object that is not a T throws
        /// InvalidCastException.
        /// </summary>
        public T Get<T>(string key) => (T)this[key];
    }

    /// <summary>
    /// 带类型的属性值
    /// </summary>
    internal class DValue
    {
        public DValue()
        {
            // Value stays null until it is set.
            ValueType = EValueTypes.Undefined;
        }

        public DValue(object value, EValueTypes valueType)
        {
            Value = value;
            ValueType = valueType;
        }

        public object Value { get; set; }

        public EValueTypes ValueType { get; set; }
    }
}
