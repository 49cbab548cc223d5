/*
 * Collects custom object type registrations. Each UseCustomObject call takes up to two sets of
 * mapping items for one reference type and turns each set into a route-keyed dictionary of
 * property accessors. It stores both dictionaries on a new CustomObjectComponent and appends that
 * component to a list. The route-value set goes to SetRouteInterops and the property-domain set to
 * SetCustomPropertyInterops; a null set is left unset. Code inside the assembly reads the
 * collected components through Components.
 */
using System.Collections.Generic;

using RalsaTia.Core;
using RalsaTia.Common;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 自定义芯片域类型配置类
    /// </summary>
    public sealed class ChipDomainCustomObjectConfigs
    {
        /// <summary>
        /// Grows by one component per UseCustomObject call, so registering the same type twice
        /// appends a second component.
        /// </summary>
        private readonly List<CustomObjectComponent> components = new List<CustomObjectComponent>();

        /// <summary>
        /// 使用映射所创建的自定义芯片域类型注册到芯片域框架中
        /// </summary>
        /// <param name="routeDataInterops">属性路由值映射方式的映射逻辑</param>
        /// <param name="propertyDataInterops">属性域值映射方式的映射逻辑</param>
        /// <returns>自定义类型配置成功</returns>
        public bool UseCustomObject<TObject>(IDataConstructorMapping<TObject> routeDataInterops, IDataConstructorMapping<TObject> propertyDataInterops) where TObject : class
        {
            CustomObjectComponent component = new CustomObjectComponent(typeof(TObject));
            if (routeDataInterops != null)
            {
                Dictionary<string, PropertyAccessor> routeAccessors = new Dictionary<string, PropertyAccessor>();
                foreach (DataConstructorMappingItem<TObject> item in routeDataInterops.MappingItems)
                {
                    // When two mapping items share a route, the first one wins and later ones are
                    // skipped, so Dictionary.Add never sees a duplicate key.
                    if (routeAccessors.ContainsKey(item.PropRoute)) continue;
                    routeAccessors.Add(item.PropRoute, new PropertyAccessor(
                        (src, val) =>
                        {
                            // The handlers capture item from the foreach; since C# 5 each iteration
                            // has its own variable, so each accessor binds to its own item.
                            item._DataApplyer?.Invoke(src as TObject, val);
                        },
                        src =>
                        {
                            // Returns null when the item has no accessor, and the setter above
                            // does nothing without an applier; a source that is not a TObject
                            // reaches both handlers as null through the as cast.
                            return item._DataAccessor?.Invoke(src as TObject);
                        }));
                }
                component.SetRouteInterops(routeAccessors);
            }
            if (propertyDataInterops != null)
            {
                Dictionary<string, PropertyAccessor> propertyAccessors = new Dictionary<string, PropertyAccessor>();
                foreach (DataConstructorMappingItem<TObject> item in propertyDataInterops.MappingItems)
                {
                    if (propertyAccessors.ContainsKey(item.PropRoute)) continue;
                    propertyAccessors.Add(item.PropRoute, new PropertyAccessor(
                        (src, val) =>
                        {
                            item._DataApplyer?.Invoke(src as TObject, val);
                        },
                        src =>
                        {
                            return item._DataAccessor?.Invoke(src as TObject);
                        }));
                }
                component.SetCustomPropertyInterops(propertyAccessors);
            }
            components.Add(component);
            // Always true; no input is rejected here.
            return true;
        }
        /// <summary>
        /// 获取全部自定义组件类型
        /// </summary>
        internal List<CustomObjectComponent> Components 
        { 
            // Hands out the live list, so changes made through it are seen by later readers.
            get => this.components; 
        }
    }
}
