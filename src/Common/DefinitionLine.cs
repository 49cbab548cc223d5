using System.Collections.Generic;

namespace RalsaTia.Common
{
    /// <summary>
    /// 定义行 "Name:item1,item2,..."
    /// </summary>
    internal class DefinitionLine
    {
        /// <summary>
        /// The text before ':'.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The comma-separated items after ':', in order; callers fill this list rather than
        /// replace it.
        /// </summary>
        public List<string> Items { get; } = new List<string>();
    }
}
