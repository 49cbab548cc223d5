using System;
using System.IO;
using Ionic.Zip;

namespace RalsaTia.Common
{
    /// <summary>
    /// 文件工具
    /// </summary>
    internal static class FileUtils
    {
        public static bool ReadBytesFromFile(string path, out byte[] bytes)
        {
            // No exception escapes: a failure is pushed as an error message and gives false with
            // bytes null.
            try
            {
                bytes = File.ReadAllBytes(path);
                return true;
            }
            catch (Exception ex)
            {
                MessageCenter.PushMessageByType("读取文件失败 FileName:" + path + " " + ex.Message, EMessageClass.Error);
                bytes = null;
                return false;
            }
        }

        public static void CheckDirIsExistedAndCreate(params string[] dirs)
        {
            foreach (var dir in dirs)
            {
                // Existing directories are left alone; CreateDirectory also creates missing parent
                // folders.
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
            }
        }

        /// <summary>
        /// Zips the folder's files at the zip's root.
        /// </summary>
        public static void ZipFiles(string folder, string zipFile)
        {
            using (var zip = new ZipFile())
            {
                // Only the folder's top-level files are added; subfolders are not included.
                // Passing false with an empty path puts each file at the zip root.
                zip.AddFiles(Directory.GetFiles(folder), false, string.Empty);
                zip.Save(zipFile);
            }
        }

        public static void BytesToBinFile(byte[] bytes, string path) => File.WriteAllBytes(path, bytes);

        /// <summary>
        /// Each file type is recognized by an exact first line. The comparison is case-sensitive
        /// and does no trimming.
        /// </summary>
        public static bool IsVaildChipFileLinesByOneLine(string line) => line == "[novachipfile]";

        public static bool IsVaildChipRegisterFileLinesByOneLine(string line) => line == "[novachipregistersconfigs]";

        public static bool IsVaildRamTableFileLinesByOneLine(string line) => line == "[novaramtable]";

        public static bool IsVaildFormulaFileLinesByOneLine(string line) => line == "[novaformula]";

        public static bool IsVaildFormulaOperatorFileLinesByOneLine(string line) => line == "[novaformulaoperator]";
    }
}
