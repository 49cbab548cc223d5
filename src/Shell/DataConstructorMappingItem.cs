/*
 * Pairs a property route string with getter and setter delegates over TSource that take and return
 * object values. SetPropertyValueLogic records the property's value type and wraps the typed
 * delegates into these untyped ones. It returns the same item, so calls can be chained.
 */
using System;
using RalsaTia.Common;

namespace RalsaTia.Shell
{
    /// <summary>
    ///  芯片实体数据类型映射项
    /// </summary>
    public sealed class DataConstructorMappingItem<TSource>
    {
        /// <summary>
        /// Null until SetPropertyValueLogic has been called.
        /// </summary>
        internal Func<TSource, object> _DataAccessor;
        internal Action<TSource, object> _DataApplyer;
        readonly string m_PropRoute;

        public DataConstructorMappingItem(string propName)
        {
            m_PropRoute = propName;
        }

        internal Type PropertyValueType { get; private set; }
        public DataConstructorMappingItem<TSource> SetPropertyValueLogic<TPropertyValue>(Func<TSource, TPropertyValue> dataAccessor, Action<TSource, TPropertyValue> dataApplyer)
        {
            if (dataAccessor == null)
            {
                // Only the accessor is required. A null applyer makes writes a no-op.
                throw new ArgumentNullException("未初始化数据访问器");
            }

            PropertyValueType = typeof(TPropertyValue);
            _DataAccessor = src => dataAccessor(src);

            _DataApplyer = (TSource src, object val) =>
            {
                // The incoming value first goes through ValueConvert to become TPropertyValue,
                // then the typed applyer receives it.
                dataApplyer?.Invoke(src, (TPropertyValue)ValueConvert.ConvertToSpecifiedTypeValue<TPropertyValue>(val));
            };

            return this;
        }

        public string PropRoute => m_PropRoute;
    }
}
