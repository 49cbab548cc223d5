using System.Collections.Concurrent;
using RalsaTia.Common;

namespace RalsaTia.Common
{
    /// <summary>
    /// 寄存器标识结构体
    /// </summary>
    internal struct RegisterTargetKey
    {

        /// <summary>
        /// 寄存器索引标识
        /// </summary>
        public int RegisterIndex { get; set; }

        /// <summary>
        /// 寄存器类型标识
        /// </summary>
        public string RegisterType { get; set; }

        /// <summary>
        /// 寄存器值开始位
        /// </summary>
        public int RegisterBeginIndex { get; set; }

        /// <summary>
        /// 寄存器值结束位
        /// </summary>
        public int RegisterEndIndex { get; set; }
    }

}
