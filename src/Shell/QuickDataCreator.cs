/*
 * Supplies a lazily created single instance whose CreateDCMappingItem builds one mapping item for
 * a property route from a typed getter and setter.
 */
using System;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 快速数据创建器，用于返回DataConstructor所依赖的结构以构造新的模型数据
    /// </summary>
    public class QuickDataCreator
    {
        /// <summary>
        /// Set on the first read of Instance; the private constructor makes that the only way to
        /// get an instance.
        /// </summary>
        private static QuickDataCreator _Instance;

        /// <summary>
        /// 获取该类型的唯一实例
        /// </summary>
        public static QuickDataCreator Instance
        { 
            get
            {
                if (_Instance == null) _Instance = new QuickDataCreator();
                return _Instance;
            }
        }
        /// <summary>
        /// 创建一个源对象DataConstructorMappingItem的实例
        /// </summary>
        /// <typeparam name="TSource">数据源的类型</typeparam>
        /// <typeparam name="TProperty">属性值的类型</typeparam>
        /// <param name="propRoute">属性路由</param>
        /// <param name="getter">属性获取器，从数据源中获取该属性的逻辑</param>
        /// <param name="setter">属性设置器，从数据源中设置该属性的逻辑</param>
        /// <returns>DataConstructorMappingItem的实例</returns>
        public DataConstructorMappingItem<TSource> CreateDCMappingItem<TSource, TProperty>(string propRoute, Func<TSource, TProperty> getter, Action<TSource, TProperty> setter)
        {
            DataConstructorMappingItem<TSource> item = new DataConstructorMappingItem<TSource>(propRoute);
            // The getter is wrapped in a lambda, so it runs each time the item reads the property;
            // the setter is passed on as given.
            item.SetPropertyValueLogic<TProperty>(src => getter(src), setter);
            return item;
        }
        /// <summary>
        /// 私有或默认构造器
        /// </summary>
        private QuickDataCreator() { }
    }
}
