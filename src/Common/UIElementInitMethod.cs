using RalsaTia.Common;
using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// UI根据指定的初始化格式初始化的方法
    /// </summary>
    public sealed class UIElementInitMethod
    {
        /// <summary>
        /// 实例化指定UI初始化格式
        /// </summary>
        /// <param name="elementRoute">UI的路由</param>
        /// <param name="elementInitAct">初始化的方法</param>
        internal UIElementInitMethod(string elementRoute, Action<object> elementInitAct)
        {
            this.ElementRoute = elementRoute;
            this.ElementInitAction = elementInitAct;
        }

        /// <summary>
        /// UI的路由
        /// </summary>
        public string ElementRoute { get; }

        /// <summary>
        /// 方法
        /// </summary>
        internal Action<object> ElementInitAction { get; }

        /// <summary>
        /// 调用默认的初始化方案初始化目标
        /// </summary>
        /// <param name="src">需要初始化的目标</param>
        internal void Call(object src)
        {
            // A null action makes Call do nothing, so construction may pass null.
            this.ElementInitAction?.Invoke(src);
        }
    }
}
