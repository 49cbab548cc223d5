/*
 * Groups default register value tuples under a tag. The list is allocated on first access of
 * Registers, and the second constructor appends the given items through that property.
 */
using RalsaTia.Common;
using System.Collections.Generic;

namespace RalsaTia.Data.Scripts
{
    class RegistersBlock : DSLBlockBase
    {
        private List<HexRGBVItem> m_Registers;

        public RegistersBlock(string tag) : base(tag)
        {

        }

        public RegistersBlock(string tag, IEnumerable<HexRGBVItem> hexRGBVItems) :
            this(tag)
        {
            Registers.AddRange(hexRGBVItems);
        }

        public List<HexRGBVItem> Registers
        {
            get
            {
                if (m_Registers == null)
                    m_Registers = new List<HexRGBVItem>();
                return m_Registers;
            }
        }
    }
}
