namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// 脚本块的抽象基类
    /// </summary>
    abstract class DSLBlockBase
    {
        private readonly string m_Tag;

        /// <summary>
        /// 构造函数，构造DSL脚本块
        /// </summary>
        /// <param name="tag">当前作用域标签(def：shellProperties)</param>
        protected DSLBlockBase(string tag)
        {
            // Surrounding whitespace is dropped, so FindBlock needs the trimmed tag. A null tag
            // throws here.
            m_Tag = tag.Trim();
        }
        
        /// <summary>
        /// 当前块的块标签
        /// </summary>
        public string Tag
        {
            get { return m_Tag; }
        }
    }
}
