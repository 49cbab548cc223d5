using System.Collections.Generic;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 定义一个UI容器
    /// </summary>
    internal sealed class ChipDomainUIContainer : ChipDomainUIElement
    {
        /// <summary>
        /// 获取或设置布局类型
        /// </summary>
        public ELayoutType LayoutType { get; set; } = ELayoutType.Auto;
        /// <summary>
        /// 创建一个布局容器实例
        /// </summary>
        /// <param name="name">容器名称</param>
        /// <param name="innerElem">内部元素</param>
        /// <param name="elements">包含的元素</param>
        public ChipDomainUIContainer(string name, object innerElem, List<ChipDomainUIElement> elements) : base(name, innerElem, elements)
        {
        }
        /// <summary>
        /// 创建一个布局容器实例
        /// </summary>
        /// <param name="name">容器名称</param>
        /// <param name="innerElem">内部元素</param>
        public ChipDomainUIContainer(string name, object innerElem) : this(name, innerElem, new List<ChipDomainUIElement>()) { }
        public float PaddingX { get; set; }
        public float PaddingY { get; set; }
        /// <summary>
        /// The fields used by the layout are not read in this file.
        /// </summary>
        public int ItemsNumLine { get; set; }
        public float LayoutGapX { get; set; }
        public float LayoutGapY { get; set; }
    }
    /// <summary>
    /// 定义一个界面元素
    /// </summary>
    internal class ChipDomainUIElement
    {
        /// <summary>
        /// 创建一个芯片域界面元素
        /// </summary>
        /// <param name="name">名称</param>
        /// <param name="innerElem">内部元素</param>
        /// <param name="elements">子元素</param>
        public ChipDomainUIElement(string name, object innerElem, List<ChipDomainUIElement> elements)
        {
            // elements is stored by reference, so changes to the caller's list show up in the
            // element.
            Name = name;
            InnerElement = innerElem;
            Elements = elements;
        }
        /// <summary>
        /// 获取或设置元素名称
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// 获取或设置内部界面元素
        /// </summary>
        public object InnerElement { get; set; }
        /// <summary>
        /// 获取或设置子界面元素
        /// </summary>
        public List<ChipDomainUIElement> Elements { get; set; } 
    }
}
