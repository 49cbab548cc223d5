/*
 * Binds one object type to two accessor tables: custom properties by name, and chip-model routes.
 * Get/SetPropertyValue reach members by name and log errors and traces, while the two sync methods
 * copy values along the route table, from the current chip model into an instance or back into the
 * chip. Each instance subscribes to MessageCenter on construction and re-raises
 * chip-property-changed notices for the routes it knows. Both tables start empty, so
 * SetRouteInterops and SetCustomPropertyInterops must run before any lookup or sync finds
 * anything.
 */
using RalsaTia.Common;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Core
{
    /* 自定义对象（1.可以为Recv和Chip，路由->属性） */
    public sealed class CustomObjectComponent : ICloneable
    {
        /// <summary>
        /// Keyed by custom property name and read only by GetPropertyValue and SetPropertyValue.
        /// </summary>
        private readonly Dictionary<string, PropertyAccessor> propertyAccessors = new Dictionary<string, PropertyAccessor>();
        /// <summary>
        /// Keyed by chip-model route; it drives both sync directions and the change-notice filter.
        /// </summary>
        private readonly Dictionary<string, PropertyAccessor> routeAccessors = new Dictionary<string, PropertyAccessor>();

        internal CustomObjectComponent(Type objectType)
        {
            ObjectType = objectType;
            MessageCenter.MessageReceived += MessageCenterMessageReceived;
        }

        public Type ObjectType { get; }

        public event BuffersDelegate AttachPropertyChanged;


        public Dictionary<string, PropertyAccessor> PropertyAccessors => propertyAccessors;
        public Dictionary<string, PropertyAccessor> RouteAccessors => routeAccessors;


        /// <summary>
        /// Checks run in the order name, source, registration, and each failure logs an error and
        /// yields null; an accessor without a getter also yields null, so null does not tell a
        /// failure from a null value.
        /// </summary>
        public object GetPropertyValue(string propertyName, object src)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                MessageCenter.PushMessageByType($"在获取自定义对象的值时发生了问题，属性名无效，源类型：{src?.GetType()}", EMessageClass.Error);
                return null;
            }

            if (src == null)
            {
                MessageCenter.PushMessageByType("在获取自定义对象的值时发生了问题，属性名为[" + propertyName + "]对应的源为空。", EMessageClass.Error);
                return null;
            }

            if (!PropertyAccessors.ContainsKey(propertyName))
            {
                MessageCenter.PushMessageByType($"在获取自定义对象的值时发生了问题，属性名为[{propertyName}]的自定义属性不存在，源类型：{src?.GetType()}。", EMessageClass.Error);
                return null;
            }

            object val = PropertyAccessors[propertyName].Getter?.Invoke(src);
            MessageCenter.PushMessageByType($"获取自定义对象的值，\r\n对象：{src.GetType()}\r\n属性键：{propertyName}\r\n值：{val}", EMessageClass.Information);
            return val;
        }

        public void SetPropertyValue(string propertyName, ref object src, object val)
        {
            if (string.IsNullOrWhiteSpace(propertyName))
            {
                MessageCenter.PushMessageByType($"在设置自定义对象的值时发生了问题，属性名无效，源类型：{src?.GetType()}", EMessageClass.Error);
                return;
            }

            if (src == null)
            {
                MessageCenter.PushMessageByType("在设置自定义对象的值时发生了问题，属性名为[" + propertyName + "]对应的源为空。", EMessageClass.Error);
                return;
            }

            if (!PropertyAccessors.ContainsKey(propertyName))
            {
                MessageCenter.PushMessageByType($"在设置自定义对象的值时发生了问题，属性名为[{propertyName}]的自定义属性不存在，源类型：{src?.GetType()}。", EMessageClass.Error);
                return;
            }

            MessageCenter.PushMessageByType($"设置自定义对象的值，\r\n对象：{src.GetType()}\r\n属性键：{propertyName}\r\n值：{val}", EMessageClass.Information);

            // The trace is logged before this call, so it appears even when the setter is absent
            // and nothing is written.
            PropertyAccessors[propertyName].Setter?.Invoke(src, val);
        }

        /// <summary>
        /// Add throws on a key already present from this or an earlier call, and entries added
        /// before that key remain.
        /// </summary>
        public void SetRouteInterops(IDictionary<string, PropertyAccessor> accessorsMap)
        {
            foreach (var item in accessorsMap)
            {
                routeAccessors.Add(item.Key, item.Value);
            }
        }

        public void SetCustomPropertyInterops(IDictionary<string, PropertyAccessor> accessorsMap)
        {
            foreach (var item in accessorsMap)
            {
                propertyAccessors.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 个性化配置正向同步
        /// </summary>
        /// <param name="src">源对象</param>
        /// <param name="matchRoutes">匹配路由集合</param>
        public bool SynchronizationForward(object src, IEnumerable<string> matchRoutes = null)
        {
            // The type must match exactly, so an instance of a derived type is rejected.
            if (ObjectType == null || src == null || ObjectType != src.GetType()) return false;

            if (GetMatchRoutes(src, matchRoutes, out IEnumerable<KeyValuePair<string, PropertyAccessor>> matchAccessorItems)) //路由匹配
            {
                // Routes that the current chip model rejects are skipped without a message.
                foreach (var item in matchAccessorItems.Where(x => DomainCurrent.CurrentChipModel.IsPropertyRouteVaild(x.Key)))
                {
                    bool isBoolean;
                    object val;
                    
                    // A route whose value cannot be read leaves that member unchanged.
                    if (!RalsaTiaCore.GetPropertyValueByRoute(DomainCurrent.CurrentChipModel, item.Key, out isBoolean, out val))
                    {
                        continue;
                    }
                    
                    // Boolean routes are exposed as booleans: exactly 1 becomes true, anything
                    // else false.
                    if(isBoolean)
                    {
                        val = Convert.ToDecimal(val) == 1;
                    }

                    item.Value.Setter?.Invoke(src, val);
                }
                // Returns true once any route matched, even if every route was then filtered out
                // or skipped.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Reverse direction: reads each matched member from src and writes it to the chip route.
        /// Returns true once matched routes were synced.
        /// </summary>
        public bool RecvcardSynchronizationBack(object src, IEnumerable<string> matchRoutes = null)
        {
            if (ObjectType == null || src == null || ObjectType != src.GetType()) return false;

            if (GetMatchRoutes(src, matchRoutes, out IEnumerable<KeyValuePair<string, PropertyAccessor>> matchAccessorItems)) //路由匹配
            {
                foreach (var item in matchAccessorItems.Where(x => DomainCurrent.CurrentChipModel.IsPropertyRouteVaild(x.Key)))
                {
                    // An accessor without a getter has nothing to write, as a missing setter does
                    // in the forward direction.
                    if (item.Value.Getter == null) continue;
                    object val = item.Value.Getter.Invoke(src);
                    // The value goes to the chip route exactly as the getter returns it, without
                    // the 1-to-true mapping used in the forward direction.
                    RalsaTiaCore.SetPropertyValueByRoute(DomainCurrent.CurrentChipModel, item.Key, val);
                }
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns every route entry when matchRoutes is null, and otherwise only the entries named
        /// in it. With routes A/x and B/y and matchRoutes [A/x, C/z], only A/x is returned and C/z
        /// is ignored. An empty result, including one from an empty matchRoutes, logs a warning and
        /// returns false.
        /// </summary>
        private bool GetMatchRoutes(object src, IEnumerable<string> matchRoutes, out IEnumerable<KeyValuePair<string, PropertyAccessor>> matchAccessorItems)
        {
            matchAccessorItems = Enumerable.Empty<KeyValuePair<string, PropertyAccessor>>();

            Type objType = src.GetType();
            if (objType != this.ObjectType)
            {
                MessageCenter.PushMessageByType("错误的需要同步的对象类型 Type:" + objType.FullName, EMessageClass.Exclamation);
                return false;
            }

            IEnumerable<KeyValuePair<string, PropertyAccessor>> matchAccessors;

            // The query is deferred, so it is evaluated again by Any and again by the caller's
            // loop.
            if (matchRoutes != null)
                matchAccessors = this.routeAccessors.Where(x => matchRoutes.Contains(x.Key));
            else
                matchAccessors = this.routeAccessors;

            if (!matchAccessors.Any())
            {
                MessageCenter.PushMessageByType("没有匹配到的路由配置项，无需同步数据", EMessageClass.Exclamation);
                return false;
            }

            matchAccessorItems = matchAccessors;
            return true;
        }

        private void MessageCenterMessageReceived(CommonMessage msg)
        {
            // Only chip-property-changed messages are handled.
            if(msg.Type == EMessageClass.ChipPropertyChanged)
            {
                // The message holds comma-separated routes with no trimming: "A/x,B/y" with only
                // A/x registered raises the event with [A/x], and a space after the comma would
                // stop B/y from matching.
                string[] routes = msg.Message.Split(',');
                string[] res = routes.Where(x => routeAccessors.ContainsKey(x)).ToArray();

                if (res.Any())
                {
                    AttachPropertyChanged?.Invoke(res);
                }
            }
        }

        /// <summary>
        /// Shallow copy: the clone shares both accessor tables and the handlers attached at that
        /// moment, and makes no subscription of its own, so chip-change notices still arrive only
        /// through the source instance.
        /// </summary>
        public object Clone()
        {
            return MemberwiseClone();
        }
    }
}
