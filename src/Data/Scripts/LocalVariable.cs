namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// A default instance holds null Name and RightValue.
    /// </summary>
    struct LocalVariable
    {

        /// <summary>
        /// 局部变量的名称
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// 局部变量对应的表达式
        /// </summary>
        public string RightValue { get; set; }
    }
}
