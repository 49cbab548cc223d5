/*
 * Two small holders pair an event handler with the delegate that attaches it to a target object:
 * one is keyed by event name and has a replaceable handler, the other is keyed by the target's
 * type.
 */
using System;

namespace RalsaTia.Common
{
    public sealed class EventHanderApplyItem
    {
        /// <summary>
        /// Only code in this assembly can create one; the name and applyer are fixed here, while
        /// Handler can be reassigned later.
        /// </summary>
        internal EventHanderApplyItem(string evName, Action<object, CustomEventHandler> applyer, CustomEventHandler handler)
        {
            EvName = evName;
            HandlerApplyer = applyer;
            Handler = handler;
        }

        /// <summary>
        /// 事件处理器
        /// </summary>
        internal CustomEventHandler Handler { get; set; }

        /// <summary>
        /// 获取事件名称
        /// </summary>
        internal string EvName { get; }

        /// <summary>
        /// 获取事件处理器
        /// </summary>
        internal Action<object, CustomEventHandler> HandlerApplyer { get; }



    }

    /// <summary>
    /// 事件注册项
    /// </summary>
    internal class EventRegisterItem
    {
        /// <summary>
        /// Every member is set once here and is read-only afterwards.
        /// </summary>
        public EventRegisterItem(Type targetType, Action<object, CustomEventHandler> evHandlerApplyer, CustomEventHandler evHandler)
        {
            TargetType = targetType;
            EvHandler = evHandler;
            EvHandlerApplyer = evHandlerApplyer;
        }

        /// <summary>
        /// 目标类型
        /// </summary>
        public Type TargetType { get; }

        /// <summary>
        /// 事件处理程序应用器
        /// </summary>
        public Action<object, CustomEventHandler> EvHandlerApplyer { get; }

        /// <summary>
        /// 事件处理程序
        /// </summary>
        public CustomEventHandler EvHandler { get; }
    }
}
