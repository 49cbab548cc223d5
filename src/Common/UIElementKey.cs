/*
 * Identifies a UI element by its container name and element name, for use as a lookup key.
 */
using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 外壳协议UI操作KEY值
    /// </summary>
    struct UIElementKey : IEquatable<UIElementKey>
    {
        public UIElementKey(string containerName, string elementName)
        {
            ContainerName = containerName;
            ElementName = elementName;
        }


        /// <summary>
        /// 容器名称
        /// </summary>
        public string ContainerName { get; set; }
        /// <summary>
        /// 元素名称
        /// </summary>
        public string ElementName { get; set; }
        /// <summary>
        /// Example: container "Main" and element "Ok" give "[Main,Ok]".
        /// </summary>
        public override string ToString() => $"[{ContainerName},{ElementName}]";
        /// <summary>
        /// Compares both names with ordinal string equality. Equals(object) and GetHashCode are not
        /// overridden here, so they keep the default struct behavior.
        /// </summary>
        public bool Equals(UIElementKey other) => ContainerName == other.ContainerName && ElementName == other.ElementName;
    }
}
