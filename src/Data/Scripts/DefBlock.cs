/*
 * A tagged script block holding DefinitionLine entries, which ChipDataParser turns into header
 * fields and property maps; the list is created on first access.
 */
using System.Collections.Generic;
using RalsaTia.Common;

namespace RalsaTia.Data.Scripts
{
  internal class DefBlock : DSLBlockBase
  {
    public DefBlock(string tag) : base(tag)
    {
    }

    List<DefinitionLine> m_Definitions;

    public List<DefinitionLine> Definitions
    {
      get
      {
        if (m_Definitions == null) m_Definitions = new List<DefinitionLine>();
        return m_Definitions;
      }
    }
  }
}
