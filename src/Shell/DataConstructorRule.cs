/*
 * Builds a data construction rule for one reference type. UseConstructorMapping records the chip
 * id, version and template object. It then turns each mapping item into a DataConstructorItem
 * keyed by the field key parsed from its route, with the item's getter and a setter. Each call
 * replaces the previous constructors and returns the rule for chaining.
 */
using System;
using System.Collections.Generic;

using RalsaTia.Core;
using RalsaTia.Common;
using RalsaTia.Data;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 数据构造器规则实例类型
    /// </summary>
    /// <typeparam name="TData">数据的类型</typeparam>
    internal class DataConstructorRule<TData> : IDataConstructorRule where TData : class
    {
        public DataConstructorRule() 
        {
            this.DataConstructors = new List<DataConstructorItem<TData>>();
        }
        /// <summary>
        /// 获取定义的数据类型
        /// </summary>
        public Type DataType { get; private set; }
        /// <summary>
        /// 获取应用的数据芯片模型
        /// </summary>
        public int ChipId { get; private set; }
        /// <summary>
        /// 获取应用的数据芯片模型版本
        /// </summary>
        public string ChipVersion { get; private set; }
        /// <summary>
        /// 获取应用的数据样例集合
        /// </summary>
        public TData DataTemplate { get; private set; }
        /// <summary>
        /// 获取数据构造器
        /// </summary>
        public List<DataConstructorItem<TData>> DataConstructors { get; private set; }
        /// <summary>
        /// 使用映射配置定义数据构建规则，用于将芯片模型的数据转换为指定类型的数据
        /// </summary>
        /// <typeparam name="TSource">源数据类型</typeparam>
        /// <param name="chipId">接收卡芯片模型的id</param>
        /// <param name="data">数据样例集合</param>
        /// <param name="mapping">数据映射逻辑</param>
        /// <param name="version">接收卡版本</param>
        /// <returns>数据构建规则</returns>
        public IDataConstructorRule UseConstructorMapping<TSource>(int chipId, TSource data, IDataConstructorMapping<TSource> mapping, string version) where TSource : class
        {
            // Only an exact type match passes, so a TSource derived from TData is rejected too;
            // this check is what lets the delegate casts below line up.
            if (!typeof(TSource).Equals(typeof(TData)))
            {
                throw new ArgumentException("源类型与数据参数类型不匹配");
            }
            // Cleared first so repeated calls replace rather than add; if a later step throws, the
            // rule is left with no constructors.
            this.DataConstructors.Clear();
            this.DataType = typeof(TData);
            this.ChipVersion = version;
            this.ChipId = chipId;
            this.DataTemplate = data as TData;

            List<DataConstructorItem<TData>> dataConstructorItems = new List<DataConstructorItem<TData>>();
            
            foreach (DataConstructorMappingItem<TSource> item in mapping.MappingItems)
            {
                PropertyFieldKey fieldKey = MappingRoute.GetPropertyFieldKeyByBuffer(item.PropRoute);
                DataConstructorItem<TData> dataConstructorItem = new DataConstructorItem<TData>(fieldKey, item.PropertyValueType);
                // The explicit delegate cast relies on TSource being TData, as checked above; a
                // null accessor stays null.
                dataConstructorItem.UseGetter((Func<TData, object>)item._DataAccessor);
                // A missing applier becomes a no-op, so each constructor gets a callable setter.
                dataConstructorItem.UseSetter(item._DataApplyer != null ? (Action<TData, object>)item._DataApplyer : (x, obj) => { });
                dataConstructorItems.Add(dataConstructorItem);
            }
            // Items are added only after the whole mapping has been converted.
            this.DataConstructors.AddRange(dataConstructorItems);
            return this;
        }
    }
}
