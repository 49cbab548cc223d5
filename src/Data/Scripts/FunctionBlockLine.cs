using RalsaTia.Common;
using RalsaTia.Diagnostics;
using System;

namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// Function的块定义中的每一行
    /// </summary>
    struct FunctionBlockLine
    {
        /// <summary>
        /// Being a struct, default(FunctionBlockLine) has null Left and Right and a false flag.
        /// </summary>
        private bool m_IsLocalVarableDefineExpression;
        private string left;
        private string right;
        /// <summary>
        /// 构造该行
        /// </summary>
        /// <param name="line">该行的文本</param>
        public FunctionBlockLine(string line)
        {

            if (string.IsNullOrWhiteSpace(line))
                throw Exceptions.ArgumentNull("string line", $"传入的语句为空");

            //如果以["local"]开头，则我们认为此语句为局部变量声明语句
            // Only the first '=' splits the line, so the expression keeps any '=' of its own.
            var splitArray = line.Split(new[] { '=' }, 2);
            left = (splitArray[0]).Trim(' ', '\t');
            // A line without '=' leaves one element, so this index throws. GetFunctionBlock only
            // passes lines that contain '='.
            right = (splitArray[1]).Trim(' ', '\t');
            // Checked after trimming, so leading whitespace does not hide "local". The match is
            // case-sensitive.
            m_IsLocalVarableDefineExpression = left.StartsWith("local");
        }
        
        /// <summary>
        /// 等号左边的语句
        /// </summary>
        public string Left => left;

        /// <summary>
        /// 等号右侧的表达式
        /// </summary>
        public string Right => right;

        /// <summary>
        /// 是否符合局部变量定义语句"local:nump=i * someValue"
        /// </summary>
        public bool IsLocalVarableDefineExpression => m_IsLocalVarableDefineExpression;
    }
}
