using System;
using System.Data;
using System.Globalization;

namespace RalsaTia.Common
{
    /// <summary>
    /// 字符串工具
    /// </summary>
    internal static class StringUtils
    {
        /// <summary>
        /// Drops "//" and what follows, then trims.
        /// </summary>
        public static string SplitFirstBufferBlockNoComments(string line)
        {
            if (line == null) return string.Empty;
            // Everything from the first "//" is cut, even when it sits inside quoted text.
            var index = line.IndexOf("//", StringComparison.Ordinal);
            return (index < 0 ? line : line.Substring(0, index)).Trim();
        }

        public static string GetContentBetweenBracketsBuffer(string buffer, char open, char close)
        {
            // Uses the first open character and the first close character after it, with no
            // nesting: "(a(b)c)" gives "a(b". If either is missing, the result is empty.
            var begin = buffer.IndexOf(open);
            var end = begin < 0 ? -1 : buffer.IndexOf(close, begin + 1);
            return end < 0 ? string.Empty : buffer.Substring(begin + 1, end - begin - 1);
        }

        /// <summary>
        /// "left,right,top,bottom"; empty text gives Zero.
        /// </summary>
        public static UIElementPadding ToPadding(string buffer)
        {
            if (string.IsNullOrWhiteSpace(buffer)) return UIElementPadding.Zero;
            // Fewer than four parts throws IndexOutOfRangeException, and parts past the fourth are
            // ignored. A part that is not an integer throws FormatException.
            var items = Array.ConvertAll(buffer.Split(','), x => int.Parse(x.Trim()));
            return new UIElementPadding(items[0], items[1], items[2], items[3]);
        }
    }

    /// <summary>
    /// 公式工具
    /// </summary>
    internal static class FormulaUtils
    {
        /// <summary>
        /// Evaluates + - * / and parentheses over numbers.
        /// </summary>
        public static decimal CalcExpression(string expression)
        {
            // The invariant locale makes '.' the decimal point; the table is disposed after each
            // call.
            using (var table = new DataTable { Locale = CultureInfo.InvariantCulture })
            {
                return Convert.ToDecimal(table.Compute(expression, string.Empty), CultureInfo.InvariantCulture);
            }
        }
    }
}
