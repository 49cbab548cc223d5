using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 属性存取器 
    /// </summary>
    public class PropertyAccessor
    {
        /// <summary>
        /// 构造属性存取器
        /// </summary>
        public PropertyAccessor(Action<object, object> setter, Func<object, object> getter)
        {
            // Both delegates are stored as given and take the element first; neither is checked
            // for null.
            Getter = getter;
            Setter = setter;
        }

        /// <summary>
        /// 获取设置器
        /// </summary>
        public Action<object, object> Setter { get; }

        /// <summary>
        /// 获取读取器
        /// </summary>
        public Func<object, object> Getter { get; }
    }
}
