/*
 * Holds the register configuration and the register-range values used while keeping registers and
 * properties in step.
 */
using System.Collections.Generic;

namespace RalsaTia.Core
{
    using RalsaTia.Data;
    using RalsaTia.Common;

    internal class RegistersSynchronousContext
    {
        /// <summary>
        /// 获取芯片的关联寄存器属性树
        /// </summary>
        public ChipRegistersConfig RegistersConfigs { get; set; }

        private List<RegisterRangeValueItem> m_RegisterAttachValueItems;
        /// <summary>
        /// 获取桥接寄存器范围的所有寄存器与属性之间的映射，并不在属性映射表内进行数据更新
        /// </summary>
        public List<RegisterRangeValueItem> RegisterAttachValueItems
        {
            get
            {
                // The list is created on first read, so callers always get a list and never null.
                if (m_RegisterAttachValueItems == null)
                    m_RegisterAttachValueItems = new List<RegisterRangeValueItem>();
                return m_RegisterAttachValueItems;
            }
        }
    }
}
