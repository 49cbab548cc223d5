using System;
using System.Collections.Generic;
using System.IO;

namespace RalsaTia.Common
{
    /// <summary>
    /// 领域常量
    /// </summary>
    internal static class Define
    {
        /// <summary>
        /// 芯片包必需的文件：0 芯片模板，1 寄存器配置，2 UI设计文件，3 Ram表
        /// </summary>
        public static readonly string[] ChipPackageIncludeFiles = { "chipfile.ct", "registers", "uidesigner", "ramtable.ram" };

        /// <summary>
        /// 寄存器表格第 i 列显示寄存器 RegsNameList[i]
        /// </summary>
        public static readonly List<string> RegsNameList = new List<string> { "Index", "R", "G", "B", "VR", "RGB", "All" };
    }

    /// <summary>
    /// 默认目录，均位于应用程序目录下；包目录与缓存目录在首次使用时创建
    /// </summary>
    internal static class DefineDirectories
    {
        /// <summary>
        /// Static field initializers run in text order before this body, so both paths are already
        /// set when the directories are created.
        /// </summary>
        static DefineDirectories()
        {
            FileUtils.CheckDirIsExistedAndCreate(DefaultChipPackagesDir, ChipDomainCacheDir);
        }

        public static readonly string DefaultDataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "InternalResource");

        public static readonly string DefaultSharedDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "SharedResource");

        /// <summary>
        /// Declared after DefaultDataDir on purpose: an initializer that reads a field declared
        /// later sees null, and Path.Combine throws on null.
        /// </summary>
        public static readonly string DefaultChipPackagesDir = Path.Combine(DefaultDataDir, "chippackages");

        public static readonly string ChipDomainCacheDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Assets", "Cache");

        /// <summary>
        /// Depends on ChipDomainCacheDir, which is declared above it.
        /// </summary>
        public static readonly string ChipCacheFileName = Path.Combine(ChipDomainCacheDir, "chippackage.cache");
    }
}
