/*
 * Holds the internal resource directory and the chip load filter for the chip domain.
 */
using RalsaTia.Core;
using RalsaTia.Common;
namespace RalsaTia.Shell
{
    /// <summary>
    /// 用于为芯片域映射资源目录的目录配置类型
    /// </summary>
    public sealed class ResourceSetting
    {
        /// <summary>
        /// 获取或设置内部资源目录
        /// </summary>
        public string InternalResDir { get; set; }
        /// <summary>
        /// 获取或设置芯片模型的Id加载过滤器,筛除加载到域中的指定芯片
        /// </summary>
        public string[] ChipsLoadFilter
        {
            get { return this.m_ChipsLoadFilter; }
            // Null is ignored, so the filter starts as a non-null array and stays one.
            set { if (value != null) this.m_ChipsLoadFilter = value; }
        }
        private string[] m_ChipsLoadFilter = new string[0];
    }
}
