namespace RalsaTia.Common
{
    /// <summary>
    /// 配置值（单个）
    /// </summary>
    public struct ConfigValue
    {
        /// <summary>
        /// 配置值的名称（键）
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 配置值的标签
        /// </summary>
        public string Tag { get; set; }

        /// <summary>
        /// 配置值
        /// </summary>
        public string Value { get; set; }
    }
}
