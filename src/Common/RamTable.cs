using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Common
{
    /// <summary>
    /// 芯片Ram表
    /// </summary>
    public sealed class RamTable : ICloneable
    {
        public RamTable(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public List<RamTableItem> Items { get; } = new List<RamTableItem>();

        public object Clone()
        {
            var table = new RamTable(Name);
            // Each item's bytes are cloned, so edits to the clone's bytes do not reach this table;
            // a null Value stays null.
            table.Items.AddRange(Items.Select(x => new RamTableItem(x.Name, x.IsLocked, (byte[])x.Value?.Clone())));
            return table;
        }
    }

    /// <summary>
    /// Ram表项
    /// </summary>
    public sealed class RamTableItem
    {
        public RamTableItem(string name, bool isLocked, byte[] value)
        {
            Name = name;
            IsLocked = isLocked;
            Value = value;
        }

        public string Name { get; }

        public bool IsLocked { get; }

        public byte[] Value { get; }
    }

    /// <summary>
    /// 将Ram表的十六进制数据（每字节两位）转换为字节
    /// </summary>
    internal sealed class RamBufferGenerator : SingletonInternal<RamBufferGenerator>
    {
        public byte[] GetRamTableValue(string data)
        {
            // Null is read as empty and gives an empty array.
            data = data ?? string.Empty;
            // Two characters per byte: "0AFF" gives {0x0A, 0xFF}. With an odd length the last
            // character is ignored.
            var bytes = new byte[data.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
            {
                // A pair that is not hex throws FormatException.
                bytes[i] = Convert.ToByte(data.Substring(i * 2, 2), 16);
            }
            return bytes;
        }
    }
}
