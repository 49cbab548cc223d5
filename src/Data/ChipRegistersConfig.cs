/*
 * Holds a chip's default register values and the list linking property routes to register bit
 * ranges. InitRegisters must run first to size the default-value array. FromFile or FromBuffer
 * then parse a register script and copy the "regvalues_default" entries into that array by
 * position. The attach list is replaced with the "attach_properties" items, and an information
 * message is posted after each part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalsaTia.Common;
using RalsaTia.Data.Scripts;

namespace RalsaTia.Data
{

  /// <summary>
  /// 芯片寄存器配置
  /// </summary>
  class ChipRegistersConfig:ICloneable
  {
    public ChipRegistersConfig()
    {
    }

    /// <summary>
    /// Null until InitRegisters runs; FromBuffer writes into it by index, so it must be sized
    /// before parsing.
    /// </summary>
    HexRGBVItem[] m_DefaultRegisterValues;
    List<RegisterAttachItem> m_AttachItems;

    /// <summary>
    /// 寄存器默认值
    /// </summary>
    public HexRGBVItem[] DefaultRegisterValues => m_DefaultRegisterValues;

    /// <summary>
    /// 寄存器属性对应项
    /// </summary>
    public List<RegisterAttachItem> RegAttachItems
    {
      get
      {
        // Created on first access, so RegAttachItems is never null.
        if (m_AttachItems == null)
          m_AttachItems = new List<RegisterAttachItem>();

        return m_AttachItems;
      }
    }

    /// <summary>
    /// 初始化寄存器项
    /// </summary>
    /// <param name="count">寄存器个数</param>
    public void InitRegisters(int count)
    {
      // Every slot starts as HexRGBVItem(0, 0, 0, 0), so registers missing from the file keep that
      // value; calling this again discards all previous values.
      m_DefaultRegisterValues = new HexRGBVItem[count];
      for (var i = 0; i < count; i++)
      {
        m_DefaultRegisterValues[i] = new HexRGBVItem(0, 0, 0, 0);
      }
    }

    /// <summary>
    /// 从文件中读取芯片寄存器布局
    /// </summary>
    /// <param name="fileName"></param>
    /// <returns></returns>
    public bool FromFile(string fileName)
    {
      if (!FileUtils.ReadBytesFromFile(fileName, out byte[] buffer))
      {
        return false;
      }

      return FromBuffer(buffer, fileName);
    }

    /// <summary>
    /// 从二进制流中读取寄存器设置
    /// </summary>
    /// <param name="buffer"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public bool FromBuffer(byte[] buffer, string name)
    {
      var text = Encoding.UTF8.GetString(buffer);
      var lines = text.Split('\n').Select(x => x.TrimEnd('\r', ' ', '\t')).ToArray();
      // Only the first line is validated, after trimming spaces and tabs from both ends.
      if (!FileUtils.IsVaildChipRegisterFileLinesByOneLine(lines.First().Trim(' ', '\t')))
      {
        return false;
      }

      // 清空寄存器属性映射项
      RegAttachItems.Clear();
      // The attach list has already been cleared at this point, so a failure here or in the block
      // check leaves it empty while the default values stay as they were.
      if (!ChipDSLParser.ParseLines(lines, out DSLScript script, name))
        return false;
      // The script must contain a "regvalues_default" and an "attach_properties" block; FindBlock
      // throws for a missing one, so such a file is rejected first.
      if (!script.RegistersBlocks.Exists(x => x.Tag == "regvalues_default") || !script.AttachRegItemsBlocks.Exists(x => x.Tag == "attach_properties"))
        return false;
      var defValsBlock = script.FindBlock("regvalues_default") as RegistersBlock;
      // Defaults are applied before the attach items; the message reports the number of parsed
      // registers, not the array size.
      DefaultValuesProcessor(defValsBlock.Registers);
      MessageCenter.PushMessageByType(string.Format("默认寄存器配置读取完毕：寄存器组数：{0}", defValsBlock.Registers.Count),
                                      EMessageClass.Information);

      var attachRegItemsBlock = script.FindBlock("attach_properties") as AttachRegItemsBlock;
      // The items are appended to the cleared list, so they replace any earlier set.
      RegAttachItems.AddRange(attachRegItemsBlock.RegisterAttachItems);
      MessageCenter.PushMessageByType(string.Format("寄存器对属性映射项读取完毕：项数：{0}", attachRegItemsBlock.RegisterAttachItems.Count),
                                      EMessageClass.Information);
      return true;
    }

    /// <summary>
    /// 克隆方法
    /// </summary>
    /// <returns></returns>
    public object Clone()
    {
      // MemberwiseClone is shallow: the clone shares the default-value array and the attach list
      // with the original.
      return MemberwiseClone();
    }

    void DefaultValuesProcessor(List<HexRGBVItem> defaultValues)
    {
      // Copies by position: with an array of 8 and 5 parsed values, slots 5 to 7 keep their
      // initial zeros, and more parsed values than slots throws IndexOutOfRangeException.
      for (var i = 0; i < defaultValues.Count; i++)
        DefaultRegisterValues[i] = defaultValues[i];
    }
  }
}
