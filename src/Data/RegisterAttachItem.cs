/*
 * Pairs a route string with a RegisterRangeItem, parsed from text with the route before a colon
 * and a bracketed list of register type, index, low bit and high bit after it.
 */
using System;
using RalsaTia.Common;

namespace RalsaTia.Data
{
  /// <summary>
  /// 寄存器关联项
  /// </summary>
  class RegisterAttachItem
  {
    readonly RegisterRangeItem m_RangeItem;
    readonly string m_route;

    public RegisterAttachItem(string route, RegisterRangeItem range)
    {
      m_route = route;
      m_RangeItem = range;
    }

    public string Route => m_route;

    public RegisterRangeItem RangeItem => m_RangeItem;

    public static bool TryParseBuffer(string buffer, out RegisterAttachItem attachItem)
    {
      attachItem = null;
      // Exactly one colon is required, so a string with no colon or with two colons is rejected
      // with an error message.
      var splits = buffer.Split(':');
      if (splits.Length != 2)
      {
        MessageCenter.PushMessageByType("无效的寄存器关联项字符串", EMessageClass.Error);
        return false;
      }

      var rangeItemBuffer=StringUtils.GetContentBetweenBracketsBuffer(splits[1],'[',']');
      // For example, "Gain:[R,3,0,7]" gives route "Gain", type "R", index 3 and bits 0 to 7; items
      // after the fourth are ignored.
      var rangeItemBuffers=rangeItemBuffer.Split(',');

      // Fewer than four comma-separated values or a non-numeric value are rejected as well.
      if (rangeItemBuffers.Length < 4 || !int.TryParse(rangeItemBuffers[1], out var regIndex)
          || !byte.TryParse(rangeItemBuffers[2], out var bitMin) || !byte.TryParse(rangeItemBuffers[3], out var bitMax))
      {
        MessageCenter.PushMessageByType("无效的寄存器关联项字符串", EMessageClass.Error);
        return false;
      }
      var rangeItem = new RegisterRangeItem(rangeItemBuffers[0], regIndex, bitMin, bitMax);

      attachItem = new RegisterAttachItem(splits[0], rangeItem);

      return true;
    }
  }
}
