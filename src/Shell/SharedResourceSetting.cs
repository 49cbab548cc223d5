using RalsaTia.Core;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 用于为芯片域映射公共资源目录的目录配置类型
    /// </summary>
    public sealed class SharedResourceSetting
    {
        /// <summary>
        /// 获取或设置全局资源目录
        /// </summary>
        public string SharedDir { get; set; }
    }
}
