/*
 * Loads shared formula and operator scripts from a root directory. Setting SharedDirectory derives
 * the formulas and operators subfolders and creates them, and this must happen before
 * LoadSharedResource, which returns false while the root is unset. Each loader reads UTF-8 files
 * of one extension, checks the header line, parses the script, converts it and registers the
 * result in DataContainer.
 */
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Data.Scripts;
using System;
using System.IO;
using System.Linq;
using System.Text;

namespace RalsaTia.Core
{
    internal class SharedResource : SingletonInternal<SharedResource>
    {

        private string m_SharedDirectory;

        private string sharedFormulasDir;
        private string sharedFormulaOperatorsDir;

        public bool Enabled { get; internal set; } = false;

        public string SharedDirectory 
        {
            get => m_SharedDirectory;
            // A null value is stored first and then Path.Combine throws, leaving the old subfolder
            // paths in place.
            set 
            {
                m_SharedDirectory = value;

                // A root of "root" gives "root/formulas" and "root/operators".
                sharedFormulasDir = Path.Combine(m_SharedDirectory, "formulas"); 
                sharedFormulaOperatorsDir= Path.Combine(m_SharedDirectory, "operators");

                FileUtils.CheckDirIsExistedAndCreate(m_SharedDirectory, sharedFormulasDir, sharedFormulaOperatorsDir);

            }
        }

        /// <summary>
        /// 加载应用程序相关资源
        /// </summary>
        /// <returns>加载完成返回<see langword="true"/>，加载失败返回<see langword="false"/></returns>
        public bool LoadSharedResource()
        {
            if (string.IsNullOrEmpty(SharedDirectory)) return false;

            if (!LoadFormulas())
            {
                MessageCenter.PushMessageByType("读取公式异常", EMessageClass.Error);
            }

            if (!LoadFormulaOperators())
            {
                MessageCenter.PushMessageByType("读取公式算子异常", EMessageClass.Error);
            }

            // Loader failures are only logged, so the result is true whenever a root is set and a
            // partial load is not reported.
            return true;
        }

        private bool LoadFormulas()
        {
            // Takes top-level files only and matches case-sensitively, so "a.DSL" is skipped.
            string[] formulaFilePaths = Directory.GetFiles(sharedFormulasDir).Where(x => x.EndsWith(".dsl")).ToArray();

            foreach (var fPath in formulaFilePaths)
            {
                byte[] fileBytes;
                // The first failing file ends the loop, and formulas registered from earlier files
                // stay registered.
                if (!FileUtils.ReadBytesFromFile(fPath, out fileBytes))
                {
                    return false;
                }

                string formulaText = Encoding.UTF8.GetString(fileBytes);
                // Splitting on \n and trimming trailing \r, spaces and tabs accepts both LF and
                // CRLF files; an empty file yields one empty line, so First does not throw.
                string[] lines = formulaText.Split('\n').Select(x => x.TrimEnd('\r', ' ', '\t')).ToArray();

                // Only the first line is checked as the header before the whole text is parsed.
                if (!FileUtils.IsVaildFormulaFileLinesByOneLine(lines.First().Trim()))
                {
                    return false;
                }

                DSLScript script;
                if (!ChipDSLParser.ParseLines(lines, out script, fPath))
                {
                    return false;
                }

                FormulaData fData;
                if (!ChipFormulaParser.Parse(script, out fData))
                {
                    return false;
                }

                DataContainer.AddSharedFormulaData(fData);
            }

            return true;
        }

        private bool LoadFormulaOperators()
        {
            // Follows the same pipeline as the formulas, using .op files and the operator header
            // check and parser.
            string[] oFilePaths = Directory.GetFiles(sharedFormulaOperatorsDir).Where(x => x.EndsWith(".op")).ToArray();

            foreach (var fPath in oFilePaths)
            {
                byte[] fileBytes;
                if (!FileUtils.ReadBytesFromFile(fPath, out fileBytes))
                {
                    return false;
                }

                string formulaText = Encoding.UTF8.GetString(fileBytes);
                string[] lines = formulaText.Split('\n').Select(x => x.TrimEnd('\r', ' ', '\t')).ToArray();

                if (!FileUtils.IsVaildFormulaOperatorFileLinesByOneLine(lines.First().Trim()))
                {
                    return false;
                }

                DSLScript script;
                if (!ChipDSLParser.ParseLines(lines, out script, fPath))
                {
                    return false;
                }

                FormulaOperatorData fData;
                if (!ChipFormulaOperatorParser.Parse(script, out fData))
                {
                    return false;
                }

                DataContainer.AddSharedFormulaOperatorData(fData);
            }

            return true;
        }
    }
}
