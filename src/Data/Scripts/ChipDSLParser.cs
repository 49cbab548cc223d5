/*
 * Turns the lines of a chip script into a DSLScript of typed blocks. ParseLines requires the first
 * line to be a known file header. It then walks the lines, keeping a current tag taken from "def
 * <tag>" lines and one shared buffer of body lines. A single-word "end" line hands that buffer to
 * OneLenLineParse, which picks a block builder by the tag's prefix and then clears the buffer.
 * Tags with no known prefix become definition blocks.
 */
using RalsaTia.Common;
using RalsaTia.Data.Scripts;
using RalsaTia.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Data.Scripts
{
    /// <summary>
    /// 芯片的脚本解析器
    /// </summary>
    static class ChipDSLParser
    {
        /// <summary>
        /// These headers are compared after comment removal and are skipped wherever they appear.
        /// The first line must equal one of them exactly, in lower case and with brackets.
        /// </summary>
        static readonly List<string> chipFileHeaders = new List<string>
        {
            "[novaformulaoperator]",
            "[novaformula]",
            "[novachipfile]",
            "[novachipregistersconfigs]",
            "[novaramtable]"
        };


        /// <summary>
        /// 解析芯片文件脚本
        /// </summary>
        /// <param name="lines">输入脚本</param>
        /// <param name="script">输出解析出来的<see cref="DSLScript"/></param>
        /// <returns>成功或失败，如果输入的行无法识别则返回失败</returns>
        /// <exception cref="ArgumentNullException">传入的行是空指针时抛此异常</exception>
        public static bool ParseLines(IEnumerable<string> lines, out DSLScript script,
            string scriptName = "unknownScript")
        {
            // 拿到可枚举对象
            script = null;
            // This is checked before FirstOrDefault runs, so a null sequence throws instead of
            // returning false.
            if (lines == null)
                throw Exceptions.ArgumentNull("Enumerable<string> lines", "枚举器为空");

            // 预解析，通过首行声明判定文件是否可能为合法脚本.
            if (!IsVaildChipFileLinesByOneLine((lines.FirstOrDefault() ?? string.Empty).Trim()))
            {
                return false;
            }

            // 声明Script
            script = new DSLScript(scriptName);

            // 声明行内缓冲区
            string buffer;
            // 行段
            string[] words;
            // 当前标签
            string currentTag = string.Empty;
            // 行缓冲区，当现阶段解析到分块行的尾部，解析到一个分块声明之后，将缓冲区添加到对应的块中
            List<string> localLines = new List<string>();
            foreach (var line in lines)
            {
                // 拿到当前行，丢掉注释
                buffer = StringUtils.SplitFirstBufferBlockNoComments(line);
                // 当当前行为空或为chip解析需要忽略的行类型时跳过本次迭代
                if (string.IsNullOrWhiteSpace(buffer) || chipFileHeaders.Contains(buffer))
                {
                    continue;
                }
                // 拿头行数组长度
                words = buffer.Split(' ');
                // Words are split on single spaces, so "def regs" has two words. "def  regs" with
                // two spaces has three words and is buffered as a body line.
                if (words.Length == 2)
                {
                    // A "def" line only replaces the tag and does not clear the buffer. Body lines
                    // seen since the last "end" are therefore carried into the next block.
                    if (words[0] == "def")
                    {
                        currentTag = words[1];
                        continue;
                    }
                    localLines.Add(buffer);
                    continue;
                }
                else if (words.Length == 1)
                {
                    // A single-word line is either "end" or a body line without spaces, such as
                    // "0x1,0x2,0x3,0x4".
                    OneLenLineParse(script, localLines, buffer, currentTag, words);
                    continue;
                }
                else
                {
                    //用于fomula
                    localLines.Add(buffer);
                    continue;
                }
            }
            // Lines after the last "end" are never built into a block, and true is still returned.
            return true;
        }


        /// <summary>
        /// 检查<see cref="chipFileHeaders"/>中是否包含一行代码，用于预解析并捕获非法或无法解析的文件.
        /// </summary>
        /// <param name="oneLine">尝试检查的那一行代码</param>
        /// <returns>包含则为真否则为假</returns>
        public static bool IsVaildChipFileLinesByOneLine(string oneLine)
        {
            return chipFileHeaders.Contains(oneLine);
        }
        /// <summary>
        /// Prefixes are tested in the order "func", "regvalues_default", "attach_properties",
        /// "expression". A tag such as "funcTable" therefore always becomes a function block, and
        /// any other tag becomes a definition block.
        /// </summary>
        private static void OneLenLineParse(DSLScript script, List<string> localLines,
            string lineNoComments, string currentTag, string[] words)
        {
            // 声明代码块，用于下方结束块声明的转换
            if (words[0].Equals("end"))
            {
                // 认为当前是一个函数块
                if (currentTag.StartsWith("func"))
                {
                    // 最后添加到代码块中到Fuction中
                    script.FunctionBlocks.Add(GetFunctionBlock(currentTag, localLines));
                }
                ///现在认为当前是一个默认寄存器声明块.
                else if (currentTag.StartsWith("regvalues_default"))
                {
                    var regBlock = GetRegistersBlock(currentTag, localLines);
                    script.RegistersBlocks.Add(regBlock);
                }
                // 骨干Block;级联掩码寄存器块.
                else if (currentTag.StartsWith("attach_properties"))
                {
                    script.AttachRegItemsBlocks.Add(GetAttachRegItemsBlock(currentTag, localLines));
                }
                // 当前声明了一个计算表达式块
                else if (currentTag.StartsWith("expression"))
                {
                    script.ExpressionBlocks.Add(GetExpressionBlock(currentTag, localLines));
                }
                else
                {
                    // 没有找到此块类型，我们认为此块为定义块
                    // 最后添加到脚本中
                    script.DefBlocks.Add(GetDefBlock(currentTag, localLines));
                }
                // 在现阶段区块的分析已经完成，清空临时区块容器
                localLines.Clear();
            }
            else
            {
                localLines.Add(lineNoComments);
            }
        }

        private static AttachRegItemsBlock GetAttachRegItemsBlock(
            string tag, List<string> lines)
        {
            AttachRegItemsBlock block = new AttachRegItemsBlock(tag);
            foreach (var line in lines)
            {
                // Lines that RegisterAttachItem cannot parse are dropped without a message, so the
                // block may hold fewer items than it had lines.
                if (!GetAttachItemFromBuffer(line, out var attachItem))
                {
                    //如果转换失败，则认为脚本有问题，跳过当前转换
                    continue;
                }
                block.RegisterAttachItems.Add(attachItem);
            }
            return block;
        }

        private static DefBlock GetDefBlock(string tag, IEnumerable<string> lines)
        {
            DefBlock block = new DefBlock(tag);
            foreach (var line in lines)
            {
                // Each line has the form "Name:item,item". Only the text between the first and
                // second ':' is used, so "Data:1,2:3" gives Name "Data" and Items "1" and "2". A
                // line without ':' makes splitArray[1] throw IndexOutOfRangeException.
                var splitArray = line.Split(':');
                DefinitionLine definitionLine = new DefinitionLine
                {
                    Name = splitArray[0]
                };
                definitionLine.Items.AddRange(splitArray[1].Split(',') );
                block.Definitions.Add(definitionLine);
            }
            return block;
        }

        private static FunctionBlock GetFunctionBlock(string tag, IEnumerable<string> lines)
        {
            FunctionBlock block = new FunctionBlock(tag);
            foreach (var lineText in lines)
            {
                // 当RESULT行匹配时
                if (lineText.Contains("="))
                {
                    // Lines without '=' are ignored. The first line starting with "RESULT" sets
                    // the result and ends the scan, so later lines are dropped: "RESULT = a * 2"
                    // gives "a * 2".
                    var splitArray = lineText.Split(new[] { '=' }, 2);
                    if (lineText.StartsWith("RESULT"))
                    {
                        block.ResultExpression = splitArray[1].Trim(' ', '\t');
                        break;
                    }
                    else
                    {
                        FunctionBlockLine line = new FunctionBlockLine(lineText);
                        block.BlockLines.Add(line);
                        continue;
                    }
                }
                else
                {
                    continue;
                }

            }
            return block;
        }

        private static RegistersBlock GetRegistersBlock(string tag, IEnumerable<string> lines)
        {
            RegistersBlock registersBlock = new RegistersBlock(tag);
            foreach (var line in lines)
            {
                registersBlock.Registers.Add(GetDefaultRegisterItemFromBuffer(line));
            }
            return registersBlock;
        }

        private static ExpressionBlock GetExpressionBlock(string tag, IEnumerable<string> lines)
        {
            ExpressionBlock exp = new ExpressionBlock(tag);
            // Only the first buffered line is kept. An expression block with no body lines makes
            // First() throw InvalidOperationException.
            exp.Expression = lines.First();
            return exp;
        }



        static bool GetAttachItemFromBuffer(string buffer, out RegisterAttachItem attachItem)
        {
            var splitedBuffer = StringUtils.SplitFirstBufferBlockNoComments(buffer);
            return RegisterAttachItem.TryParseBuffer(splitedBuffer, out attachItem);
        }

        /// <summary>
        /// Convert.ToUInt16 with base 16 accepts an optional "0x" prefix, so "0x1,0x2,0x3,0x4"
        /// yields 1, 2, 3, 4. Parsing runs before the count check, so a value above 0xFFFF throws
        /// OverflowException first.
        /// </summary>
        static HexRGBVItem GetDefaultRegisterItemFromBuffer(string buffer)
        {
            // buffer => 0x1，0x2，0x3，0x4
            ushort[] values =
                buffer.Split(',').Select(x => Convert.ToUInt16(x, 16)).ToArray();
            if (values.Length != 4)
            {
                throw Exceptions.ArgumentInvaild(
                "默认寄存器值元组所需参数数量不匹配",
                $"string {buffer}");
            }

            return new HexRGBVItem(
                values[0], values[1], values[2], values[3]);
        }
    }
}
