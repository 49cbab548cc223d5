/*
 * Holds, as an immutable set, the name of an event and the getter and setter that read and write a
 * bound value on an untyped object.
 */
using System;

namespace RalsaTia.Common
{
    /// <summary>
    ///  UI绑定项
    /// </summary>
    public sealed class UIBindingBehaviourItem
    {
        /// <summary>
        /// Construction is limited to this assembly.
        /// </summary>
        internal UIBindingBehaviourItem(string bindEventName, Func<object, object> getter, Action<object, object> setter)
        {
            BindEventName = bindEventName;
            Getter = getter;
            Setter = setter;
        }

        /// <summary>
        /// 获取绑定事件名称
        /// </summary>
        public string BindEventName { get; }

        /// <summary>
        /// 获取读取器
        /// </summary>
        public Func<object, object> Getter { get; }

        /// <summary>
        /// 获取设置器
        /// </summary>
        public Action<object, object> Setter { get; }
    }
}
