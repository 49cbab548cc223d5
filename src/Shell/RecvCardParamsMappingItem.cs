using RalsaTia.Core;
using RalsaTia.Data;

using RalsaTia.Common;
namespace RalsaTia.Shell
{
    /// <summary>
    /// 接收卡类型
    /// </summary>
    internal class RecvCardParamsMappingItem : DValue
    {
        /// <summary>
        /// 创建一个RecvCardParamsMappingItem类的实例，该类型定义了芯片模型中的属性映射信息
        /// </summary>
        /// <param name="name">该属性的名称</param>
        public RecvCardParamsMappingItem(string name) 
        {
            this.Name = name;
        }
        /// <summary>
        /// 获取属性名称
        /// </summary>
        public string Name { get; }
    }
}
