/*
 * Keeps one shared map from an object type to its CustomObjectComponent. PushComponents fills the
 * map, and the existence and lookup methods read it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RalsaTia.Common;

namespace RalsaTia.Core
{
    internal class ChipDomainCustomObjectStorage : SingletonInternal<ChipDomainCustomObjectStorage>
    {
        /// <summary>
        /// The map is static, so every instance of the singleton shares it, and the concurrent
        /// dictionary allows pushes and reads from different threads.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, CustomObjectComponent> _ChipCustomObjectMap = new ConcurrentDictionary<Type, CustomObjectComponent>();


        public bool CustomObjectTypeExists(Type srcType) => _ChipCustomObjectMap.ContainsKey(srcType);

        public bool GetCustomObjectComponent(Type type, out CustomObjectComponent component)
        {
            component = null;
            if (!_ChipCustomObjectMap.ContainsKey(type))
                return false;
            component = _ChipCustomObjectMap[type];
            return true;
        }

        public void PushComponents(IEnumerable<CustomObjectComponent> components)
        {
            if (components == null)
                return;
            foreach (var component in components)
            {
                // The map is keyed by ObjectType, so a later component for the same type replaces
                // the earlier one.
                _ChipCustomObjectMap.AddOrUpdate(component.ObjectType, component, (k, v) => component);
            }
        }
    }


}
