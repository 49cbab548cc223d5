/*
 * Holds the blocks parsed from one script in five lists, one per block kind. ChipDSLParser fills
 * the lists and FindBlock reads them by tag. Each list is created on first access of its property,
 * so callers never see null and an unused kind allocates nothing.
 */
using RalsaTia.Diagnostics;
using System.Collections.Generic;

namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// 用于保存一个DSL脚本对象
    /// </summary>
    sealed class DSLScript
    {
        List<DefBlock> m_DefBlocks;
        List<FunctionBlock> m_FunctionBlocks;
        List<RegistersBlock> m_RegistersBlocks;
        List<AttachRegItemsBlock> m_AttachRegItemsBlocks;
        List<ExpressionBlock> m_ExpressionBlocks;
        /// <summary>
        /// DSL脚本的构造
        /// </summary>
        /// <param name="scriptName">脚本名称</param>
        public DSLScript(string scriptName)
        {
            // ScriptName is the only state set at construction; all block lists start unallocated.
            this.ScriptName = scriptName;
        }

        /// <summary>
        /// 脚本名称
        /// </summary>
        public string ScriptName { get; }
        /// <summary>
        /// 定义块列表
        /// </summary>
        public List<DefBlock> DefBlocks
        {
            get
            {
                if (m_DefBlocks == null)
                    m_DefBlocks = new List<DefBlock>();
                return m_DefBlocks;
            }
        }

        /// <summary>
        /// Function块列表
        /// </summary>
        public List<FunctionBlock> FunctionBlocks
        {
            get
            {
                if (m_FunctionBlocks == null)
                    m_FunctionBlocks = new List<FunctionBlock>();
                return m_FunctionBlocks;
            }
        }

        /// <summary>
        /// 默认寄存器值块列表，首次访问时分配空间.
        /// </summary>
        public List<RegistersBlock> RegistersBlocks
        {
            get
            {
                if (m_RegistersBlocks == null)
                    m_RegistersBlocks = new List<RegistersBlock>();
                return m_RegistersBlocks;
            }
        }

        /// <summary>
        /// 重叠掩码块列表，首次访问时分配空间.
        /// </summary>
        public List<AttachRegItemsBlock> AttachRegItemsBlocks
        {
            get
            {
                if (m_AttachRegItemsBlocks == null)
                    m_AttachRegItemsBlocks = new List<AttachRegItemsBlock>();
                return m_AttachRegItemsBlocks;
            }
        }

        /// <summary>
        /// 表达式块列表
        /// </summary>
        public List<ExpressionBlock> ExpressionBlocks
        {
            get
            {
                if (m_ExpressionBlocks == null)
                    m_ExpressionBlocks = new List<ExpressionBlock>();
                return m_ExpressionBlocks;
            }
        }

        /// <summary>
        /// 在当前解析出来的对象中寻找块并返回
        /// </summary>
        /// <param name="blockTag">块标签</param>
        /// <returns></returns>
        public DSLBlockBase FindBlock(string blockTag)
        {
            // Kinds are searched in the fixed order definition, function, registers, attach,
            // expression, and the first exact tag match wins. A tag shared by a definition block
            // and a function block therefore returns the definition block. Tags were trimmed by
            // DSLBlockBase, so a blockTag with surrounding spaces never matches. These calls
            // allocate every list, even empty ones.
            if (DefBlocks.Exists(x => x.Tag == blockTag))
            {
                return DefBlocks.Find(x => x.Tag == blockTag);
            }
            else if (FunctionBlocks.Exists(x => x.Tag == blockTag))
            {
                return FunctionBlocks.Find(x => x.Tag == blockTag);
            }
            else if (RegistersBlocks.Exists(x => x.Tag == blockTag))
            {
                return RegistersBlocks.Find(x => x.Tag == blockTag);
            }
            else if (AttachRegItemsBlocks.Exists(x => x.Tag == blockTag))
            {
                return AttachRegItemsBlocks.Find(x => x.Tag == blockTag);
            }
            else if (ExpressionBlocks.Exists(x => x.Tag == blockTag))
            {
                return ExpressionBlocks.Find(x => x.Tag == blockTag);
            }
            else
            {
                // A missing tag is an error rather than a null result, so callers probing for
                // optional blocks have to catch it.
                throw Exceptions.NotFound("未能寻找到块：" + blockTag);
            }
        }
    }
}
