/*
 * Converts between a chip project folder and an encrypted .bin package. Packaging validates the
 * project header, zips the folder to a cache file, DES-encrypts the bytes and writes them out.
 * ChipPackageBinToBuffer reverses the encryption and is shared by CheckChipBin, which parses the
 * .ct header inside the zip, and by BinFileExtractToProject, which unpacks the zip into a folder.
 * Outcomes are reported as bool results plus MessageCenter messages.
 */
using Ionic.Zip;
using RalsaTia.Common;
using RalsaTia.Data;
using System;
using System.IO;
using System.Linq;

namespace RalsaTia.Shell
{

    public class ChipPackagesSupports : SingletonInternal<ChipPackagesSupports>
    {

        public bool ChipProjectToPackageBinFile(string projectDir, string outputDir)
        {
            // The first entry of Define.ChipPackageIncludeFiles is the header file that must exist
            // in projectDir.
            string headerFile = Path.Combine(projectDir, Define.ChipPackageIncludeFiles[0]);
            // 确保项目中有文件
            if (!File.Exists(headerFile))
            {
                return false;
            }
            if (!ChipDataParser.CheckChipTemplateFile(headerFile, out var chipHeader))
            {
                MessageCenter.PushMessageByType("检查工程芯片头时发生了异常", EMessageClass.Error);
                return false;
            }

            // 尝试取得项目名
            string projectName = chipHeader.Name.Replace('\\', '&').Replace('/', '&');
            // Separators in the name and version are replaced by '&' so they cannot add folders to
            // the output path. Name "A/B" with version "1.0" writes "A&B_1.0.bin".
            string versionString = chipHeader.Version.Replace('\\', '&').Replace('/','&');
            string outputBinFileName = Path.Combine(outputDir, projectName + "_" + versionString + ".bin");
            string cacheFileName = DefineDirectories.ChipCacheFileName;
            if (!Directory.Exists(DefineDirectories.ChipDomainCacheDir))
            {
                Directory.CreateDirectory(DefineDirectories.ChipDomainCacheDir);
            }

            // 借用Ionic.Zip库对工程文件打包到临时路径
            FileUtils.ZipFiles(projectDir, cacheFileName);

            // 从打包到的文件路径获取文件数据
            if (!FileUtils.ReadBytesFromFile(cacheFileName, out var buffer))
            {
                // 如果读取失败则返回
                return false;
            }

            // 借用DES（本团队自定义可更改），加密bin字节流
            byte[] encrypted = CryptUtils.DES.Encrypt(buffer, "RTchipPk", "RTbinIV8");

            // 将加密后的字节流写出到指定bin文件
            FileUtils.BytesToBinFile(encrypted, outputBinFileName);

            // 若项目缓存文件还在，则删了
            if (File.Exists(cacheFileName))
            {
                // The cache file is removed only after the .bin has been written.
                File.Delete(cacheFileName);
            }
            MessageCenter.PushMessageByType("工程打包bin文件成功", EMessageClass.Information);
            return true;
        }

        public bool CheckChipBin(string binFileName, out ChipHeader chipHeader)
        {
            chipHeader = null;

            //步骤1:读取芯片包
            if (!ChipPackageBinToBuffer(binFileName, out byte[] chipZipBuffer))
            {
                return false;
            }

            //步骤2，校验zip可解并且头文件可解
            using (MemoryStream ms = new MemoryStream(chipZipBuffer))
            using (var zfile = ZipFile.Read(ms))
            {
                // The first entry whose name ends in ".ct" is taken as the chip header, and no
                // other entry is examined.
                var entry = zfile.Entries.FirstOrDefault(x => x.FileName.EndsWith(".ct"));
                if (entry == null)
                {
                    // These failures use the Information class, while read or decryption failures
                    // are pushed as Error by ChipPackageBinToBuffer.
                    MessageCenter.PushMessageByType("芯片bin文件校验失败：" + binFileName, EMessageClass.Information);
                    return false;
                }
                using (MemoryStream headerStream = new MemoryStream())
                {
                    entry.Extract(headerStream);
                    if (!ChipDataParser.LoadChipModelFromBuffer(headerStream.ToArray(), entry.FileName, out var chip))
                    {
                        MessageCenter.PushMessageByType("芯片bin文件校验失败：" + binFileName, EMessageClass.Information);
                        return false;
                    }
                    chipHeader = chip.Header;
                }
            }
            return true;
        }

        /// <summary>
        /// 将bin文件读取成字节流.
        /// </summary>
        /// <param name="binFileName">Bin文件名</param>
        /// <param name="chipZipBuffer">字节流对象</param>
        /// <returns></returns>
        public bool ChipPackageBinToBuffer(string binFileName, out byte[] chipZipBuffer)
        {
            chipZipBuffer = null;
            //步骤1:取出Bin文件缓冲区
            try
            {
                using (FileStream fs = new FileStream(binFileName, FileMode.Open, FileAccess.Read))
                {
                    byte[] buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);

                    //借用DES（本团队自定义可更改），解密出bin字节流
                    chipZipBuffer = CryptUtils.DES.Decrypt(buffer, "RTchipPk", "RTbinIV8");
                    return true;
                }
            }
            catch (Exception e)
            {
                // Any exception while opening, reading or decrypting becomes a message and a false
                // return, so callers never see it thrown.
                MessageCenter.PushMessageByType(
                    "解析芯片bin出现了问题 FileName:" + binFileName + " \r\nExMesssage:" + e.Message, EMessageClass.Error);
                return false;
            }
        }

        public bool BinFileExtractToProject(string binFileName, string outputFolder)
        {
            // 声明缓存的zip流
            if (!ChipPackageBinToBuffer(binFileName, out byte[] buffer))
            {
                return false;
            }
            // Only the last path segment of binFileName is used, extension included.
            // "pkgs/A_1.0.bin" therefore unpacks into a folder named "A_1.0.bin" under
            // outputFolder.
            FileInfo fileInfo = new FileInfo(binFileName.Replace('/', '\\').Split('\\').Last());
            //步骤2：预处理，用于检查当前输出文件夹是否存在，不存在则新建.
            string projectDir = Path.Combine(outputFolder, fileInfo.Name);
            // The folder is created before the entries are checked, so it remains even when the
            // check below rejects the package.
            if (!Directory.Exists(projectDir))
            {
                Directory.CreateDirectory(projectDir);
            }
            using (MemoryStream ms = new MemoryStream(buffer))
            using (ZipFile zfile = ZipFile.Read(ms))
            {
                string baseDir = Path.GetFullPath(projectDir);
                // The trailing separator keeps the prefix test exact. Without it, a base of
                // "C:\out\A" would also match "C:\out\AB\file".
                if (!baseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    baseDir += Path.DirectorySeparatorChar;
                }
                foreach (ZipEntry entry in zfile.Entries)
                {
                    string targetPath = Path.GetFullPath(Path.Combine(baseDir, entry.FileName));
                    // Every entry is checked before anything is extracted. A single entry that
                    // resolves outside the project folder, for example through "..\" segments,
                    // stops the whole extraction.
                    if (!targetPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase))
                    {
                        MessageCenter.PushMessageByType(
                            "芯片bin文件中包含非法的文件路径 FileName:" + binFileName + " Entry:" + entry.FileName, EMessageClass.Error);
                        return false;
                    }
                }
                //步骤3：提取zip流中的文件到指定文件夹（已有的文件被替换）
                zfile.ExtractAll(projectDir, ExtractExistingFileAction.OverwriteSilently);
            }
            return true;
        }
    }
}
