/*
 * Loads a RAM table from a ".ram" file or a raw byte buffer. The bytes are decoded as UTF-8 and
 * split into lines, and ChipDSLParser parses those lines. Each definition block of the resulting
 * script becomes one RamTableItem, whose value comes from RamBufferGenerator.
 */
using RalsaTia.Common;
using RalsaTia.Data.Scripts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace RalsaTia.Data.Parsers
{
    static class RamTableParser
    {
        public static bool LoadRamTableFromScript(string scriptFileName, out RamTable ramTable)
        {
            // ramTable is assigned a new empty-named table before any check, so callers get a
            // non-null object even when false is returned.
            ramTable = new RamTable(string.Empty);
            // Only the text after the last '.' is compared, case-sensitively: "cfg.ram" passes,
            // while "cfg.RAM" and a name with no dot fail.
            if (!scriptFileName.Split('.').Last().Equals("ram"))
            {
                return false;
            }

            // 加载文件
            if (!FileUtils.ReadBytesFromFile(scriptFileName, out var fileBuffer))
            {
                return false;
            }
            return LoadRamTableFromBuffer(fileBuffer, out ramTable);
        }

        public static bool LoadRamTableFromBuffer(byte[] buffer, out RamTable ramTable)
        {
            ramTable = new RamTable(string.Empty);
            string bufferString = Encoding.UTF8.GetString(buffer);
            // Splitting on '\n' and trimming trailing '\r', spaces and tabs accepts both LF and
            // CRLF text. An empty buffer still yields one empty line, so First() does not throw.
            string[] lines = bufferString.Split('\n').Select(x => x.TrimEnd('\r',' ','\t')).ToArray();
            return ParseRamTable(lines, ref ramTable);
        }

        static bool ParseRamTable(IEnumerable<string> lines, ref RamTable ramTable)
        {
            if (!FileUtils.IsVaildRamTableFileLinesByOneLine(lines.First().Trim(' ', '\t')))
            {
                return false;
            }

            // 声明脚本对象
            if (!ChipDSLParser.ParseLines(lines, out var script, "RamTable"))
                return false;
            foreach (DefBlock defBlock in script.DefBlocks)
            {
                string name = defBlock.Tag;
                bool isLocked = false;
                string data = string.Empty;
                foreach (var defItem in defBlock.Definitions)
                {
                    if (defItem.Name =="IsUse")
                    {
                        // bool.Parse throws FormatException for anything but "true" or "false" in
                        // any case. A later IsUse or Data line in the same block overwrites an
                        // earlier one.
                        isLocked = bool.Parse(defItem.Items[0]);
                    }
                    else if (defItem.Name == "Data")
                    {
                        data = defItem.Items[0];
                    }
                }
                var tableValue =  SingletonInternal<RamBufferGenerator>.Instance.GetRamTableValue(data);
                RamTableItem ramTableItem = new RamTableItem(name, isLocked, tableValue);
                ramTable.Items.Add(ramTableItem);
            }
            return true;
        }
    }
}
