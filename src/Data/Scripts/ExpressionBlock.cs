namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// 表达式块声明.
    /// </summary>
    class ExpressionBlock : DSLBlockBase
    {
        /// <summary>
        /// 构造块
        /// </summary>
        /// <param name="tag">块标识</param>
        public ExpressionBlock(string tag) : base(tag)
        {
        }

        /// <summary>
        /// 块中的表达式
        /// </summary>
        public string Expression { get; set; }
    }
}
