namespace RalsaTia.Shell
{
    /// <summary>
    /// 数据设置逻辑器模型
    /// </summary>
    /// <typeparam name="T">路由</typeparam>
    internal sealed class DataSetter<T> : IDataSetter<T>
    {
        /// <summary>
        /// 设置路由
        /// </summary>
        public string Route { get; set; }
        /// <summary>
        /// 设置的值
        /// </summary>
        public T Value { get; set; }
        /// <summary>
        /// 返回字符串信息
        /// </summary>
        /// <returns>信息</returns>
        public override string ToString() 
        {
            return $"Route:{Route} Value:{Value}";
        }
    }
}
