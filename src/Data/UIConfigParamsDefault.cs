namespace RalsaTia.Data
{
    /// <summary>
    /// UI配置的默认参数
    /// </summary>
    internal class UIConfigParamsDefault
    {
        public float ElementWidth { get; set; }

        public float ElementHeight { get; set; }
    }

    /// <summary>
    /// 容器中声明的命令：名称与触发它的事件类型
    /// </summary>
    internal class UICommandDataItem
    {
        public string Name { get; set; }

        public string EventType { get; set; }
    }
}
