using System.Globalization;

namespace RalsaTia.Common
{
    /// <summary>
    /// 公式或算子的参数
    /// </summary>
    internal class Param
    {
        private readonly string m_Buffer;

        public Param(string buffer)
        {
            m_Buffer = buffer;
        }

        public EParamTypes ParamType { get; set; }

        public string GetString() => m_Buffer;

        /// <summary>
        /// Invariant culture makes "1.5" read the same under any locale; text that is not a number
        /// throws FormatException.
        /// </summary>
        public decimal GetConstValue() => decimal.Parse(m_Buffer, NumberStyles.Float, CultureInfo.InvariantCulture);
    }
}
