/*
 * Keeps a function block's assignment lines in source order plus its RESULT expression.
 * ResultExpression stays null when no RESULT line was parsed, and BlockLines is created on first
 * access.
 */
using System.Collections.Generic;

namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// Function块定义，在Function块中有若干个Fuction别名定义和一个Result值定义.
    /// </summary>
    sealed class FunctionBlock : DSLBlockBase
    {
        private List<FunctionBlockLine> m_BlockLines;
        /// <summary>
        /// 构造块
        /// </summary>
        public FunctionBlock(string tag) : base(tag)
        {
        }

        /// <summary>
        /// Function块中的每一行
        /// </summary>
        public List<FunctionBlockLine> BlockLines {
            get
            {
                if (m_BlockLines == null)
                    m_BlockLines = new List<FunctionBlockLine>();
                return m_BlockLines;
            }
        }

        /// <summary>
        /// 计算结果的表达式
        /// </summary>
        public string ResultExpression { get; set; }
    }
}
