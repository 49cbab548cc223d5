using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// UI元素大小
    /// </summary>
    public struct UIElementSize
    {
        /// <summary>
        /// 构造体
        /// </summary>
        public UIElementSize(float width, float height)
        {
            // Unlike UIElementPadding, this struct defines no equality, so comparisons fall back
            // to default struct equality.
            Width = width;
            Height = height;
        }

        /// <summary>
        /// 宽度
        /// </summary>
        public float Width { get; set; }

        /// <summary>
        /// 高度
        /// </summary>
        public float Height { get; set; }
    }

    /// <summary>
    /// UI引擎数据驱动器项
    /// </summary>
    class UIEngineDataDrivenItem
    {
        /// <summary>
        /// 构造UI引擎数据驱动项
        /// </summary>
        public UIEngineDataDrivenItem(object uiElement, Action<object, object> setter, Func<object, object> getter)
        {
            // Binds one element to its value accessors, so the engine can push and pull data
            // without knowing the element type.
            UIElement = uiElement;
            Setter = setter;
            Getter = getter;
        }

        /// <summary>
        /// 获取UI元素
        /// </summary>
        public object UIElement { get; }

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
