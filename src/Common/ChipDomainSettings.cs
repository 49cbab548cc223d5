namespace RalsaTia.Common
{
    /// <summary>
    /// 芯片域全局设置
    /// </summary>
    public sealed class ChipDomainSettings
    {
        /// <summary>
        /// 无效的属性路由是否抛出异常
        /// </summary>
        public bool RouteAccessorExceptionEnabled { get; set; }
    }
}
