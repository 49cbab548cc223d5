/*
 * Loads chip packages from the internal resource folder, either as unpacked directories or as .bin
 * files that ChipPackagesSupports turns into zip bytes. For each package it builds a ChipModel,
 * attaches its RAM table, private formulas and operators and UI configuration, and registers them
 * with DataContainer; .bin packages also carry registers and may carry a DLL whose
 * ChipDllExtraBase subclass supplies shell methods, UI commands, converters and other per-chip
 * data. InternalResDir must be set before LoadChipPackages runs, because its setter is what fixes
 * the chippackages folder. Progress and failures go to MessageCenter rather than being thrown.
 * MappingRoute turns a property route string into a PropertyFieldKey.
 */
using Ionic.Zip;
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Data.Parsers;
using RalsaTia.Data.Scripts;
using RalsaTia.Shell;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Xml;

namespace RalsaTia.Core
{
    /// <summary>
    /// Singleton that owns the internal resource location and drives every chip package import,
    /// both from folders and from packed .bin files.
    /// </summary>
    internal class InternalResource : SingletonInternal<InternalResource>
    {
        #region Members

        /// <summary>
        /// Set only by the InternalResDir setter, always to "&lt;InternalResDir&gt;/chippackages";
        /// it stays null until that setter has run.
        /// </summary>
        private string chipPackagesFolder;

        private string m_InternalResDir;

        #endregion Members

        #region Properties

        public bool Enabled { get; internal set; } = false;

        public string InternalResDir
        {
            get { return m_InternalResDir; }

            set
            {
                m_InternalResDir = value;
                // Recomputing the subfolder here keeps chipPackagesFolder in step with the root,
                // so changing InternalResDir also moves where packages are looked up.
                chipPackagesFolder = Path.Combine(m_InternalResDir, "chippackages");

                // Both the root and the chippackages subfolder are passed in, so that
                // LoadChipPackages can list the subfolder straight after this assignment.
                FileUtils.CheckDirIsExistedAndCreate(m_InternalResDir, chipPackagesFolder);
            }
        }
        /// <summary>
        /// Base names of .bin packages to skip when loading; null disables filtering. It applies
        /// only to .bin files, not to package directories.
        /// </summary>
        public string[] ChipPackagesFilter { get; internal set; }

        #endregion Properties

        #region  Public Methods

        /// <summary>
        /// 加载内部资源
        /// </summary>
        public bool LoadInternalResource()
        {
            // Guards the load: without a root, chipPackagesFolder was never set, so nothing is
            // loaded and false is returned.
            if (string.IsNullOrEmpty(InternalResDir))
                return false;

            // Passing false selects the uncompressed path, which imports every package directory
            // and every .bin file in chippackages.
            if (!LoadChipPackages(false))
            {
                MessageCenter.PushMessageByType("读取芯片工程异常", EMessageClass.Error);
            }

            return true;
        }

        /// <summary>
        /// 通过芯片工程目录来导入芯片配置
        /// </summary>
        /// <param name="chipPackageFolder">芯片工程目录</param>
        public bool ImportChipPackageFromDir(string chipPackageFolder, out ChipHeader header)
        {
            // Assigned before any check so the out parameter is set even when the folder is not a
            // valid package.
            header = new ChipHeader("Unknown Chip", 597, "", "", "");
            // Validation of the folder's required files happens inside GetChipModelFromPackageDir,
            // which already reports an invalid folder.
            if (!GetChipModelFromPackageDir(chipPackageFolder, out ChipModel chipModel))
                return false;

            // From here on the caller receives the real header, even if a later step fails and
            // false is returned.
            header = chipModel.Header;
            MessageCenter.PushMessageByType("添加芯片模型成功：" + header.Name, EMessageClass.Information);
            // 更新芯片模型
            DataContainer.UpdateChipModel(chipModel);

            /* 加载相关内容
             *      1. 芯片通用Ram表
             *      2. 芯片私有表达式和算子
             */
            if (!GetChipRamTableFromPackageDir(chipPackageFolder, out RamTable ramtable))
            {
                // By this point UpdateChipModel has already been called, so this false return
                // comes after the model was handed to DataContainer.
                MessageCenter.PushMessageByType("读取ram表失败 芯片名：" + chipModel.Header.Name, EMessageClass.Error);

                return false;
            }
            else
            {
                // Only a successfully parsed RAM table is attached; formulas, operators and UI
                // configs are loaded only on this branch.
                chipModel.SetRamTable(ramtable);
                MessageCenter.PushMessageByType("读取芯片模型Ram表成功：" + chipModel.Header.Name, EMessageClass.Information);

                // This helper always returns true; the counts reflect only files that both parsed
                // as DSL and parsed as a formula or operator.
                if (LoadChipFormulasAndOperatorsFromPackageDir(chipModel, chipPackageFolder, out int _fCount, out int _oCount))
                {
                    MessageCenter.PushMessageByType(string.Format("读取芯片私有公式和算子 公式数：{0} 算子数：{1}", _fCount, _oCount), EMessageClass.Information);

                }

                // A UI config failure is logged as an error but does not change the true result of
                // the import.
                if (GetChipUIConfigsFromPackageDir(chipPackageFolder, out UIConfigData uiConfigData))
                    DataContainer.UpdateChipUIConfigs(chipModel.Header.Id, chipModel.Header.Version, uiConfigData);
                else
                    MessageCenter.PushMessageByType("读取芯片UI配置失败 芯片名：" + chipModel.Header.Name, EMessageClass.Error);
            }

            return true;
        }

        /// <summary>
        /// 通过芯片打包文件来导入芯片配置
        /// </summary>
        /// <param name="filename">芯片打包文件</param>
        public bool ImportChipPackageFromBin(string filename, out ChipHeader header)
        {
            // Set before reading so callers get a header on every return path, including a failed
            // read or an exception.
            header = new ChipHeader("Unknown Chip", 597, "", "", "");
            bool readSuccessed = ChipPackagesSupports.Instance.ChipPackageBinToBuffer(filename, out byte[] bytes);
            RamTable ramtable = null;
            ZipFile zipFile = null;
            ChipModel chipModel;
            try
            {
                if (readSuccessed)
                {
                    using (MemoryStream packageStream = new MemoryStream(bytes))
                    {
                        // The zip is read from the in-memory copy; entries are then extracted
                        // while packageStream is still open inside this using block.
                        zipFile = ZipFile.Read(packageStream);

                        // Every .dsl and .op entry is collected, while only the first entry ending
                        // in each of the other suffixes is used. Note that "registers" and
                        // "uidesigner" are matched as plain name endings, not extensions.
                        var dsls = zipFile.Entries.Where(x => x.FileName.EndsWith(".dsl"));
                        var ops = zipFile.Entries.Where(x => x.FileName.EndsWith(".op"));
                        var ramEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith(".ram"));
                        var ctsEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith(".ct"));
                        var registersEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith("registers"));
                        var uidesEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith("uidesigner"));
                        var dllEntry = zipFile.Entries.FirstOrDefault(x => x.FileName.EndsWith(".dll"));

                        using (MemoryStream mms = new MemoryStream())
                        {
                            // The chip model must be parsed first, because the RAM table,
                            // registers, formulas and UI configs are all attached to it or keyed
                            // by its header.
                            ctsEntry.Extract(mms);

                            // The entry's file name is passed along with its bytes to the parser.
                            if (!ChipDataParser.LoadChipModelFromBuffer(mms.ToArray(), ctsEntry.FileName, out chipModel))
                            {
                                MessageCenter.PushMessageByType("添加芯片模型失败：" + header.Name, EMessageClass.Information);
                                // This return still runs the finally block, so the zip is
                                // disposed.
                                return false;
                            }

                            header = chipModel.Header;
                        }

                        using (MemoryStream mms = new MemoryStream())
                        {
                            ramEntry.Extract(mms);

                            // A failed RAM table only logs a message; the import continues and the
                            // model simply has no RAM table set here.
                            if (!GetChipRamTableFromPackageBuffer(mms.ToArray(), out ramtable))
                            {
                                MessageCenter.PushMessageByType("添加芯片Ram表失败：" + header.Name, EMessageClass.Information);
                            }
                            else
                            {
                                chipModel.SetRamTable(ramtable);
                            }
                        }


                        using (MemoryStream mms = new MemoryStream())
                        {
                            registersEntry.Extract(mms);

                            // Registers are applied directly to chipModel by the parser; a failure
                            // is logged and the import goes on.
                            if (!ChipDataParser.LoadChipRegistersConfigByBuffer(mms.ToArray(), chipModel))
                            {
                                MessageCenter.PushMessageByType("添加芯片寄存器失败：" + header.Name, EMessageClass.Information);
                            }
                        }


                        if (LoadChipFormulasAndOperatorsFromZipEntries(chipModel, dsls, ops, out int fCount, out int oCount))
                        {
                            MessageCenter.PushMessageByType(string.Format("读取芯片私有公式和算子 公式数：{0} 算子数：{1}", fCount, oCount), EMessageClass.Information);
                        }


                        using (MemoryStream mms = new MemoryStream())
                        {
                            uidesEntry.Extract(mms);

                            // The uidesigner entry is decoded as UTF-8 and parsed as XML;
                            // malformed XML throws and is handled by the catch below, which makes
                            // the whole import return false.
                            string xml = Encoding.UTF8.GetString(mms.ToArray());
                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(xml);

                            if (UIEngineConfigParser.LoadChipUIConfigsFromXml(doc, out UIConfigData uiConfigData))
                                DataContainer.UpdateChipUIConfigs(chipModel.Header.Id, chipModel.Header.Version, uiConfigData);
                            else
                                MessageCenter.PushMessageByType("读取芯片UI配置失败 芯片名：" + chipModel.Header.Name, EMessageClass.Error);
                        }

                        // The DLL is optional; packages without one skip straight to registering
                        // the model.
                        if (dllEntry != null)
                        {
                            using (MemoryStream mms = new MemoryStream())
                            {
                                dllEntry.Extract(mms);

                                var buffer = mms.ToArray();
                                // The assembly is loaded from the package bytes, and only the
                                // first type deriving from ChipDllExtraBase is used; it is created
                                // through its parameterless constructor.
                                var assembly = Assembly.Load(buffer);
                                Type t = assembly.GetTypes().FirstOrDefault(x => x.IsSubclassOf(typeof(ChipDllExtraBase)));
                                if (t != null)
                                {
                                    ChipDllExtraBase extraBase = (ChipDllExtraBase)Activator.CreateInstance(t);
                                    // ChipId and Version are set before LoadChipExtraDllConfigs,
                                    // which keys everything it registers by this pair.
                                    extraBase.ChipId = chipModel.Header.Id;
                                    extraBase.Version = chipModel.Header.Version;
                                    LoadChipExtraDllConfigs(extraBase);
                                    MessageCenter.PushMessageByType(string.Format("读取额外芯片Dll配置成功，类型：{0}", t), EMessageClass.Information);
                                }
                            }
                        }
                    }
                    // Here the model is registered only after all of its parts were attached,
                    // unlike the directory import, which registers it before loading the RAM
                    // table.
                    DataContainer.UpdateChipModel(chipModel);

                    return true;
                }
                else
                    return false;
            }
            catch (Exception e)
            {
                // Any exception while extracting, parsing or loading the DLL is reduced to its
                // message and a false result.
                MessageCenter.PushMessageByType(e.Message, EMessageClass.Error);
                return false;
            }
            finally
            {
                // Disposed here rather than in a using block so that every return path, including
                // early returns and exceptions, releases the zip.
                zipFile?.Dispose();
            }

        }

        /// <summary>
        /// Zip counterpart of LoadChipFormulasAndOperatorsFromPackageDir: entries that fail either
        /// parsing stage are dropped silently, the model's custom lists are replaced even when
        /// empty, and true is always returned.
        /// </summary>
        private bool LoadChipFormulasAndOperatorsFromZipEntries(ChipModel chipModel, IEnumerable<ZipEntry> dsls, IEnumerable<ZipEntry> ops, out int fCount, out int oCount)
        {

            fCount = 0; oCount = 0;
            List<FormulaData> customformulas = new List<FormulaData>();
            List<FormulaOperatorData> customoperators = new List<FormulaOperatorData>();

            foreach (var fileEntry in dsls)
            {
                using (MemoryStream mms = new MemoryStream())
                {
                    fileEntry.Extract(mms);
                    // Text is split on '\n' and each line trimmed of '\r', spaces and tabs, so
                    // Windows line endings do not reach the DSL parser.
                    var script = Encoding.UTF8.GetString(mms.ToArray()).Split('\n').Select(x => x.Trim('\r', ' ', '\t'));
                    if (ChipDSLParser.ParseLines(script, out DSLScript dslScript, "privateformula"))
                    {
                        if (ChipFormulaParser.Parse(dslScript, out FormulaData tFormula))
                        {
                            customformulas.Add(tFormula);
                        }
                    }
                }
            }

            foreach (var fileEntry in ops)
            {
                using (MemoryStream mms = new MemoryStream())
                {
                    fileEntry.Extract(mms);
                    // Unlike formulas, operator lines are split on '\n' only and passed on without
                    // trimming.
                    var script = Encoding.UTF8.GetString(mms.ToArray()).Split('\n');
                    if (ChipDSLParser.ParseLines(script, out DSLScript dslScript, "privateoperator"))
                    {
                        if (ChipFormulaOperatorParser.Parse(dslScript, out FormulaOperatorData tOperator))
                        {
                            customoperators.Add(tOperator);
                        }
                    }
                }
            }
            // Setting both lists after the loops means a package with no .dsl or .op entries
            // leaves the model with empty custom lists.
            chipModel.SetCustomFormulas(customformulas);
            chipModel.SetCustomOperators(customoperators);
            fCount = customformulas.Count;
            oCount = customoperators.Count;
            return true;
        }

        /// <summary>
        /// 通过芯片打包文件来导入芯片（压缩包or目录）
        /// </summary>
        public bool LoadChipPackages(bool isCompressedFiles)
        {
            // All the work happens when isCompressedFiles is false; the method returns true in
            // every case.
            if (!isCompressedFiles)
            {
                // Subfolders are treated as unpacked packages, and files ending in ".bin" as
                // packed ones.
                var dirs = Directory.GetDirectories(chipPackagesFolder);
                var packages = Directory.GetFiles(chipPackagesFolder).Where(x => x.EndsWith(".bin"));
                if (ChipPackagesFilter != null)
                {
                    // Each path is cut at its first '.' and the part before it compared with the
                    // filter names; a match drops that .bin file.
                    packages = packages.Where(x => !ChipPackagesFilter.Contains(x.Split('.')[0]));
                }
                // Directories are imported before .bin files; a failed directory gets no message
                // here because ImportChipPackageFromDir reports its own failures.
                foreach (var dir in dirs)
                {
                    if (ImportChipPackageFromDir(dir, out ChipHeader header))
                    {
                        // The domain version is recorded only for packages that imported
                        // successfully.
                        ChipDomainVersionsManager.Instance.UpdateChipVersion(header.Id, header.Version);
                        MessageCenter.PushMessageByType("读取芯片模型成功：ChipName: " + header.Name, EMessageClass.Information);

                    }
                }

                foreach (var binpath in packages)
                {
                    if (ImportChipPackageFromBin(binpath, out ChipHeader header))
                    {
                        ChipDomainVersionsManager.Instance.UpdateChipVersion(header.Id, header.Version);
                        MessageCenter.PushMessageByType("读取芯片模型成功：ChipName: " + header.Name, EMessageClass.Information);

                    }
                    else
                    {
                        MessageCenter.PushMessageByType("读取芯片模型失败：ChipBinName: " + binpath, EMessageClass.Information);
                    }
                }
            }



            return true;
        }

        #endregion  Public Methods

        #region  Internal Methods

        private bool LoadChipFormulasAndOperatorsFromPackageDir(ChipModel chipModel, string dir, out int readSuccessedFormulasCount, out int readSuccessedOperatorsCount)
        {
            // Both lists skip any path listed in Define.ChipPackageIncludeFiles, so only the
            // package's extra .dsl and .op files count as private formulas and operators.
            var filteredFiles = Directory.GetFiles(dir).Where(x => x.EndsWith(".dsl") && !Define.ChipPackageIncludeFiles.Contains(x));
            var filteredOperatorFiles = Directory.GetFiles(dir).Where(x => x.EndsWith(".op") && !Define.ChipPackageIncludeFiles.Contains(x));

            List<FormulaData> formulas = new List<FormulaData>();
            List<FormulaOperatorData> operators = new List<FormulaOperatorData>();

            foreach (var filteredFile in filteredFiles)
            {
                // The second argument tags the parsed script as a private formula; a file must
                // pass both ChipDSLParser and ChipFormulaParser to be kept.
                if (ChipDSLParser.ParseLines(File.ReadAllLines(filteredFile), out DSLScript dslScript, "privateformula"))
                {
                    if (ChipFormulaParser.Parse(dslScript, out FormulaData tFormula))
                    {
                        formulas.Add(tFormula);
                    }
                }
            }

            foreach (var filteredFile in filteredOperatorFiles)
            {
                if (ChipDSLParser.ParseLines(File.ReadAllLines(filteredFile), out DSLScript dslScript, "privateoperator"))
                {
                    if (ChipFormulaOperatorParser.Parse(dslScript, out FormulaOperatorData formulaOperator))
                    {
                        operators.Add(formulaOperator);
                    }
                }
            }
            // The model's custom formulas and operators are replaced by these lists, even if they
            // are empty.
            chipModel.SetCustomFormulas(formulas);
            chipModel.SetCustomOperators(operators);
            readSuccessedFormulasCount = formulas.Count;
            readSuccessedOperatorsCount = operators.Count;
            return true;
        }

        private bool GetChipRamTableFromPackageDir(string dir, out RamTable ramtable)
        {

            var files = Directory.GetFiles(dir);
            // The RAM file is the first path containing Define.ChipPackageIncludeFiles[3]; if none
            // matches, null is handed to the parser.
            var ramfile = files.FirstOrDefault(x => x.Contains(Define.ChipPackageIncludeFiles[3]));

            return RamTableParser.LoadRamTableFromScript(ramfile, out ramtable);

        }

        /// <summary>
        /// Used by the .bin import, where the RAM entry has already been extracted to bytes.
        /// </summary>
        private bool GetChipRamTableFromPackageBuffer(byte[] buffer, out RamTable ramtable)
        {
            return RamTableParser.LoadRamTableFromBuffer(buffer, out ramtable);
        }

        private bool GetChipUIConfigsFromPackageDir(string dir, out UIConfigData uiConfigData)
        {

            var files = Directory.GetFiles(dir);

            uiConfigData = null;

            // The UI config file is the first path containing Define.ChipPackageIncludeFiles[2].
            var file = files.FirstOrDefault(x => x.Contains(Define.ChipPackageIncludeFiles[2]));

            return UIEngineConfigParser.LoadChipUIConfigsFromFile(file, out uiConfigData);
        }

        /// <summary>
        /// Public so other code can read a chip model from a folder without importing the rest of
        /// the package.
        /// </summary>
        public bool GetChipModelFromPackageDir(string dir, out ChipModel chipModel)
        {
            var files = Directory.GetFiles(dir);

            chipModel = null;
            // The whole file list is checked before anything is parsed; a folder that fails is
            // logged and yields a null model.
            if (!CoreMethods.IsVaildChipPackageIncludeFiles(files))
            {
                MessageCenter.PushMessageByType("无效的芯片工程目录：" + dir, EMessageClass.Error);
                return false;
            }

            // Entry 0 of Define.ChipPackageIncludeFiles names the chip model file; the first path
            // containing it is parsed.
            var chipFile = files.FirstOrDefault(x => x.Contains(Define.ChipPackageIncludeFiles[0]));

            return ChipDataParser.LoadChipModelFromFile(chipFile, out chipModel);
        }

        /// <summary>
        /// Applies every hook of the DLL's ChipDllExtraBase in turn: each Apply call fills a fresh
        /// context, and the result is registered under the chip's (ChipId, Version).
        /// </summary>
        internal void LoadChipExtraDllConfigs(ChipDllExtraBase chipDllExtraBase)
        {
            var shellMethodsContext = new ChipShellMethodsContext(chipDllExtraBase.ChipId, chipDllExtraBase.Version);
            chipDllExtraBase.ApplyShellMethods(shellMethodsContext);
            RalsaTiaCore.StoreChipShellMethods(chipDllExtraBase.ChipId, chipDllExtraBase.Version, shellMethodsContext.ShellMethods);

            var cmds = new ChipDllExtraCmdsContext();
            chipDllExtraBase.ApplyExtraUICommands(cmds);
            CommandManager.Instance.UpdateUIBindCommands(chipDllExtraBase.ChipId, chipDllExtraBase.Version, cmds.UICommands.ToArray());

            var interops = new ChipPropertiesInteropConfigs();
            // The converter callback stamps the context with this chip's id and version before
            // delegating to ApplyRouteInterops, so converters are tied to this chip.
            interops.AddRegisterConverters(context =>
            {
                context.ChipId = chipDllExtraBase.ChipId;
                context.ChipVersion = chipDllExtraBase.Version;
                chipDllExtraBase.ApplyRouteInterops(context);
            });
            RalsaTiaCore.RegistChipPropertyConverterConfigs(interops._ChipConvertersItems);

            var pmnrsettings = new ChipDllExtraPMNRSettingsContext();
            chipDllExtraBase.ApplyPMNRSettings(pmnrsettings);
            // The enhance-mode flag goes into the constructor, and the tables the DLL supplied are
            // then copied in with SetTables.
            var pmnrdataset = new PMNRDataSet(pmnrsettings.EnhanceModeEnabled);
            pmnrdataset.SetTables(pmnrsettings._Tables);
            DataContainer.RegistPMNRSet(chipDllExtraBase.ChipId, chipDllExtraBase.Version, pmnrdataset);

            var initMethods = new ChipDllExtraUIElementsInitContext();
            chipDllExtraBase.ApplyUIElementInitActions(initMethods);
            DataContainer.RegistUIElementInitActions(chipDllExtraBase.ChipId, chipDllExtraBase.Version, initMethods.InitMethods);

            var cds = new ChipDllExtraCustomDataStorageContext();
            chipDllExtraBase.ApplyCustomDataStorage(cds);
            DataContainer.RegistCustomData(chipDllExtraBase.ChipId, chipDllExtraBase.Version, cds.CustomDataMap);

            var cgsinfogen3to4 = new ChipDllExtraCGSInfoGen3To4Context();
            chipDllExtraBase.ApplyCurrentGainStepInfoGen3To4(cgsinfogen3to4);
            // TotalStep is read only after GenCurrentGainStepInfo has run; a total of zero means
            // no gain step info is registered for this chip.
            cgsinfogen3to4.GenCurrentGainStepInfo();
            if (cgsinfogen3to4.TotalStep > 0)
            {
                // A clone is registered so that DataContainer receives its own copy of InfoGen3To4
                // rather than the context's instance.
                DataContainer.RegistCurrentGainStepInfoGen3To4(chipDllExtraBase.ChipId, chipDllExtraBase.Version, cgsinfogen3to4.InfoGen3To4.Clone());
            }
        }
        #endregion
    }


    /// <summary>
    /// Parses property routes written as "group/field" or just "field".
    /// </summary>
    internal static class MappingRoute
    {
        public static PropertyFieldKey GetPropertyFieldKeyByBuffer(string buffer)
        {
            // Example: "regs/gain" gives ["regs", "gain"] and the key ("regs", "gain"); "gain"
            // gives ["gain"], which falls under "chipheader"; "a/b/c" has three parts and throws.
            var fields = buffer.Split('/');
            if (fields.Length != 2 && fields.Length != 1)
            {
                throw new ArgumentException("错误的属性路由");
            }

            if (fields.Length == 1)
            {
                // A single-part route is taken as a chip header field; an empty string also lands
                // here, as ("chipheader", "").
                return new PropertyFieldKey("chipheader", fields[0]);
            }
            else
            {
                return new PropertyFieldKey(fields[0], fields[1]);
            }
        }
    }
}
