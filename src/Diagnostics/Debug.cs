using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Diagnostics
{
    /// <summary>
    /// 调试输出
    /// </summary>
    internal static class Debug
    {
        /// <summary>
        /// When true, logged text is written to the console.
        /// </summary>
        public static bool DebugVisibleOnConsole { get; set; } = false;

        public static void Log(string text)
        {
            if (DebugVisibleOnConsole) Console.WriteLine(text);
        }

        /// <summary>
        /// Throws when the condition is false, in every build.
        /// </summary>
        public static void Assert(bool condition, string message)
        {
            if (!condition) throw Exceptions.InvalidOperation(message);
        }
    }

    internal static class DiagnosticsMethods
    {
        /// <summary>
        /// True when every value is set; otherwise msg names each unset entry, one per line.
        /// </summary>
        public static bool CheckIEnumerableAllNotNull(IEnumerable<KeyValuePair<string, object>> items, out string msg)
        {
            var unset = items.Where(x => x.Value == null).Select(x => x.Key).ToArray();
            msg = string.Join("\r\n", unset);
            return unset.Length == 0;
        }
    }
}
