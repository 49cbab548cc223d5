/*
 * A tagged script block holding RegisterAttachItem entries, which ChipRegistersConfig copies from
 * the "attach_properties" block; the list is created on first access and is never null.
 */
using System.Collections.Generic;
using RalsaTia.Data;

namespace RalsaTia.Data.Scripts
{
  /// <summary>
  /// 属性归属块
  /// </summary>
  internal sealed class AttachRegItemsBlock:DSLBlockBase
  {
    public AttachRegItemsBlock(string tag) : base(tag)
    {
    }

    List<RegisterAttachItem>m_RegisterAttachItems;

    public List<RegisterAttachItem> RegisterAttachItems
    {
      get
      {
        if (m_RegisterAttachItems==null)
          m_RegisterAttachItems=new List<RegisterAttachItem>();

        return m_RegisterAttachItems;
      }
    }
  }
}
