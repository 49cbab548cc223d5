/*
 * Exercises the package and version services in a temporary folder that belongs to each test. The
 * tests pack a chip project into a .bin, check and unpack it, import bins into the version list,
 * add and compare versions, and upload to and download from a cloud whose storage is a folder
 * named by the RALSATIA_OSS_ROOT environment variable. The constructor creates the folder and
 * makes the fixture's test chip current. Dispose switches back to that chip and deletes the
 * folder, so tests that switch to other versions leave the shared static services on the test
 * chip. The DES and zip helpers at the end build bins by hand for the error paths.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using RalsaTia.Shell;
using Xunit;

namespace RalsaTia.Tests
{
    /// <summary>
    /// Packages issue: .bin packages, versions and the cloud.
    /// </summary>
    [Collection("Domain")]
    public class PackagesTests : IDisposable
    {
        private readonly DomainFixture fixture;
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder; the "N"
        /// format gives 32 hex digits with no hyphens.
        /// </summary>
        private readonly string temp = Path.Combine(Path.GetTempPath(), "RalsaTiaPkg-" + Guid.NewGuid().ToString("N"));

        public PackagesTests(DomainFixture fixture)
        {
            this.fixture = fixture;
            Directory.CreateDirectory(temp);
            // The result is not checked here; the tests that depend on the current chip assert
            // their own switches.
            ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version);
        }

        /// <summary>
        /// xUnit calls this after each test; it switches back before deleting the folder, and the
        /// delete is recursive.
        /// </summary>
        public void Dispose()
        {
            ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version);
            Directory.Delete(temp, true);
        }

        private static ChipPackagesSupports Packages => ChipDomainShellServices.PackagesSupports;

        private static ChipDomainVersionsManager Versions => ChipDomainShellServices.VersionsManager;

        [Fact]
        public void Pack_CheckReadAndExtract()
        {
            // Packing writes the bin into temp under the name built from the chip name and
            // version, as the next line shows.
            Assert.True(Packages.ChipProjectToPackageBinFile(fixture.PackageDir, temp));
            var bin = Path.Combine(temp, "TestChip_V1.0.bin");

            Assert.True(Packages.CheckChipBin(bin, out var header));
            // The header is read from the bin itself and matches the project's name, id and
            // version.
            Assert.Equal(("TestChip", DomainFixture.ChipId, "V1.0"), (header.Name, header.Id, header.Version));

            // Both lists are sorted so that the comparison does not depend on the order of the zip
            // entries.
            var files = Directory.GetFiles(fixture.PackageDir).Select(Path.GetFileName).OrderBy(x => x).ToArray();
            // The buffer opens as a zip whose entries are exactly the project's file names at the
            // root, with no folders.
            Assert.True(Packages.ChipPackageBinToBuffer(bin, out var zip));
            using (var archive = new ZipArchive(new MemoryStream(zip)))
                Assert.Equal(files, archive.Entries.Select(x => x.FullName).OrderBy(x => x));

            // Extraction goes into a subfolder named after the bin file, out/TestChip_V1.0.bin, as
            // the path two lines below shows.
            Assert.True(Packages.BinFileExtractToProject(bin, Path.Combine(temp, "out")));
            // Extracting again into the same folder replaces its files.
            Assert.True(Packages.BinFileExtractToProject(bin, Path.Combine(temp, "out")));
            var extracted = Path.Combine(temp, "out", "TestChip_V1.0.bin");
            // The package's own files come back unchanged, so the folder loads as the package does.
            foreach (var file in files)
                Assert.Equal(File.ReadAllBytes(Path.Combine(fixture.PackageDir, file)), File.ReadAllBytes(Path.Combine(extracted, file)));
        }

        [Fact]
        public void Import_RegistersCopiesAndRecordsTheVersion_StartLoadsBins()
        {
            // V2.0 is already listed from the fixture's setup before anything is imported here.
            Assert.Contains(Versions.ChipInfos, x => x.Id == DomainFixture.ChipId && x.Version == "V2.0");
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, "V2.0"));

            // Builds a V4.0 bin of the test project; that version stays invalid until the import
            // on the next lines.
            var bin = DomainFixture.PackTestChip(fixture.PackageDir, "V4.0", Path.Combine(temp, "v4"), temp);
            Assert.False(Versions.IsChipVersionVaild(DomainFixture.ChipId, "V4.0"));
            Assert.True(Versions.ImportChipBin(bin, out var header));
            Assert.Equal("V4.0", header.Version);
            Assert.True(Versions.IsChipVersionVaild(DomainFixture.ChipId, "V4.0"));
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, "V4.0"));
            // The import keeps a byte-for-byte copy under the app's Assets folder, named by the
            // chip name alone with no version.
            var copy = Path.Combine(AppContext.BaseDirectory, "Assets", "InternalResource", "chippackages", "TestChip.bin");
            Assert.Equal(File.ReadAllBytes(bin), File.ReadAllBytes(copy));
        }

        [Fact]
        public void Versions_UpdateCompareExistAndCurrent()
        {
            Assert.True(Versions.UpdateChipVersion(0x6D, "V1.0"));
            // Adding the same id and version a second time returns false and does not list it
            // twice, as the Single below shows.
            Assert.False(Versions.UpdateChipVersion(0x6D, "V1.0"));
            Assert.True(Versions.ChipExist(0x6D, out var added));
            Assert.Equal("V1.0", Assert.Single(added).Version);

            // Returns true for V2.0 against V1.0 and false when reversed; it also returns false
            // when the first version is unlisted or the chip is unknown.
            Assert.True(Versions.ChipVersionCompare(DomainFixture.ChipId, "V2.0", "V1.0"));
            Assert.False(Versions.ChipVersionCompare(DomainFixture.ChipId, "V1.0", "V2.0"));
            Assert.False(Versions.ChipVersionCompare(DomainFixture.ChipId, "V9.9", "V1.0"));
            Assert.False(Versions.ChipVersionCompare(0x6E, "V2.0", "V1.0"));

            Assert.False(Versions.ChipExist(0x6E, out _));
            Assert.False(Versions.IsChipVersionVaild(0x6E));

            ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, "V2.0");
            var current = ChipDomainShellServices.DataAccessor.CurrentChipVersion;
            // The current version record reports the id, the version and an Index of 1 for V2.0.
            Assert.Equal((DomainFixture.ChipId, "V2.0", 1), (current.Id, current.Version, current.Index));
        }

        [Fact]
        public void Cloud_UploadRefreshExistAndDownload()
        {
            var root = Path.Combine(temp, "oss");
            var other = Path.Combine(temp, "oss2");
            Directory.CreateDirectory(root);
            var bin = DomainFixture.PackTestChip(fixture.PackageDir, "V5.0", Path.Combine(temp, "v5"), temp);
            // The variable is shared by the whole process, so its old value is saved here and
            // restored in finally.
            var saved = Environment.GetEnvironmentVariable("RALSATIA_OSS_ROOT");
            try
            {
                Environment.SetEnvironmentVariable("RALSATIA_OSS_ROOT", root);
                // The root exists but holds no bucket folder, so the cloud reads as disabled, both
                // kinds of download and the upload fail, and nothing is written under the root.
                Assert.False(ChipDomainShellServices.Cloud.IsCloudEnable);
                Assert.False(Versions.UploadChipPackageToCloud(bin, out _));
                Assert.False(Versions.DownloadChipPackageFromCloud("TestChip", "V5.0", out _));
                Assert.False(Versions.DownloadChipPackageFromCloud(DomainFixture.ChipId, "V5.0", out _));
                Assert.Empty(Directory.GetFileSystemEntries(root));

                var bucket = Directory.CreateDirectory(Path.Combine(root, "your-bucket-name")).FullName;
                // Enablement is re-evaluated on each read, so creating the bucket folder is enough
                // to turn the cloud on.
                Assert.True(ChipDomainShellServices.Cloud.IsCloudEnable);
                // Another host's chip on the cloud stays listed after this upload.
                var server = Directory.CreateDirectory(Path.Combine(bucket, "ChipToolChainFileServer")).FullName;
                // Seeds the version table with another chip's entry, so the test can show that an
                // upload merges into the table rather than replacing it.
                File.WriteAllText(Path.Combine(server, "chipversions"), "[{\"Key\":\"0x77\",\"Value\":[\"V1.0\"]}]");
                // A put that fails (a folder stands where the package goes) is no upload.
                var blocked = Directory.CreateDirectory(Path.Combine(bucket, "ChipToolChainFileServer", "chippackages", "TestChip", "V5.0.bin")).FullName;
                // The folder at the package's target path makes the put fail, and the upload then
                // reports false.
                Assert.False(Versions.UploadChipPackageToCloud(bin, out _));
                // The non-recursive delete works because the blocking folder is empty.
                Directory.Delete(blocked);
                // A successful upload writes the package to chippackages/<name>/<version>.bin,
                // adds V5.0 to chipversions while keeping 0x77, and records the name in
                // chiptypemap.
                Assert.True(Versions.UploadChipPackageToCloud(bin, out var header));
                Assert.Equal(File.ReadAllBytes(bin), File.ReadAllBytes(Path.Combine(server, "chippackages", "TestChip", "V5.0.bin")));
                Assert.Contains("V5.0", File.ReadAllText(Path.Combine(server, "chipversions")));
                Assert.Contains("0x77", File.ReadAllText(Path.Combine(server, "chipversions")));
                Assert.Contains("TestChip", File.ReadAllText(Path.Combine(server, "chiptypemap")));

                // Another (empty) cloud empties the table; back on the first, the refresh reads it again.
                Directory.CreateDirectory(Path.Combine(other, "your-bucket-name"));
                Environment.SetEnvironmentVariable("RALSATIA_OSS_ROOT", other);
                // The refresh reads the empty cloud, so the test chip has no cloud versions there.
                ChipDomainShellServices.Cloud.RefershCloudChipsInfo();
                Assert.False(Versions.CloudChipVersions.GetChipVersions(DomainFixture.ChipId, out _));
                Environment.SetEnvironmentVariable("RALSATIA_OSS_ROOT", root);
                ChipDomainShellServices.Cloud.RefershCloudChipsInfo();
                Assert.Contains(Versions.CloudChipVersions[DomainFixture.ChipId], x => x.Version == "V5.0");

                Assert.True(ChipDomainShellServices.Cloud.IsChipExistOnCloud(DomainFixture.ChipId, "V5.0"));
                Assert.False(ChipDomainShellServices.Cloud.IsChipExistOnCloud(DomainFixture.ChipId, "V9.9"));
                Assert.Equal("TestChip", ChipDomainShellServices.Cloud.GetCloudChipName(DomainFixture.ChipId));
                // An id that is not on the cloud gets the name "Unknown Chip" rather than an
                // error.
                Assert.Equal("Unknown Chip", ChipDomainShellServices.Cloud.GetCloudChipName(0x6E));

                // Downloading by name caches the bin under Assets/Cache, named by the chip name,
                // and V5.0 becomes switchable.
                Assert.True(Versions.DownloadChipPackageFromCloud("TestChip", "V5.0", out header));
                Assert.Equal("V5.0", header.Version);
                Assert.Equal(File.ReadAllBytes(bin), File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Assets", "Cache", "TestChip.bin")));
                Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, "V5.0"));
                Assert.True(Versions.DownloadChipPackageFromCloud(DomainFixture.ChipId, "V5.0", out header));
                Assert.Equal("V5.0", header.Version);
                // Downloading by an id that is not on the cloud fails.
                Assert.False(Versions.DownloadChipPackageFromCloud(0x6E, "V5.0", out _));
            }
            finally
            {
                // Passing the saved value restores it; passing null removes the variable if it was
                // not set before.
                Environment.SetEnvironmentVariable("RALSATIA_OSS_ROOT", saved);
            }
        }

        [Fact]
        public void ErrorPaths_NoPackageUndecryptableAndEscapingEntries()
        {
            var empty = Directory.CreateDirectory(Path.Combine(temp, "empty")).FullName;
            // A folder with no chipfile.ct cannot be packed.
            Assert.False(Packages.ChipProjectToPackageBinFile(empty, temp));
            File.WriteAllText(Path.Combine(empty, "chipfile.ct"), "[notachipfile]\n");
            // A chipfile.ct without valid template content is rejected as well.
            Assert.False(Packages.ChipProjectToPackageBinFile(empty, temp));
            // A template without one of its required blocks.
            File.WriteAllText(Path.Combine(empty, "chipfile.ct"), File.ReadAllText(Path.Combine(fixture.PackageDir, "chipfile.ct")).Replace("def params_recvcard_cap", "def other_cap"));
            Assert.False(Packages.ChipProjectToPackageBinFile(empty, temp));
            // GetFiles lists only files at the top level, so this shows that none of the failed
            // packs wrote a bin; the empty subfolder is not counted.
            Assert.Empty(Directory.GetFiles(temp));

            var wrongKey = Path.Combine(temp, "wrongkey.bin");
            // 40 zero bytes encrypted with a key other than the one used at 269.
            File.WriteAllBytes(wrongKey, Des("OtherKey", new byte[40]));
            // Each bad input, a plain text template and a bin with the wrong key, must fail all
            // three readers.
            foreach (var bad in new[] { Path.Combine(fixture.PackageDir, "chipfile.ct"), wrongKey })
            {
                Assert.False(Packages.CheckChipBin(bad, out _));
                Assert.False(Packages.ChipPackageBinToBuffer(bad, out _));
                Assert.False(Versions.ImportChipBin(bad, out _));
            }

            var evil = Path.Combine(temp, "evil.bin");
            // A correctly encrypted zip whose single entry path starts with "../", which leaves
            // the extraction folder.
            File.WriteAllBytes(evil, Des("RTchipPk", ZipOf("../evil.txt")));
            Assert.False(Packages.CheckChipBin(evil, out _));
            Assert.False(Packages.BinFileExtractToProject(evil, Path.Combine(temp, "out")));
            // Extraction would go into out/evil.bin, so "../evil.txt" would land at out/evil.txt;
            // that file must not exist.
            Assert.False(File.Exists(Path.Combine(temp, "out", "evil.txt")));
        }

        /// <summary>
        /// Builds a one-entry zip in memory for the escaping-path case.
        /// </summary>
        private static byte[] ZipOf(string entryName)
        {
            var ms = new MemoryStream();
            // leaveOpen keeps ms usable after the archive is disposed; disposing the archive is
            // what writes the zip's central directory before ToArray.
            using (var archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
            using (var writer = new StreamWriter(archive.CreateEntry(entryName).Open()))
                writer.Write("[novachipfile]");
            return ms.ToArray();
        }

        /// <summary>
        /// Encrypts with DES using .NET's defaults, CBC mode and PKCS7 padding, with the key and a
        /// fixed IV taken as UTF-8 bytes. Each string has 8 ASCII characters, so 8 bytes, the size
        /// DES needs. For example, 40 zero bytes come out as 48 bytes, because padding adds a full
        /// block when the length is a multiple of 8.
        /// </summary>
        private static byte[] Des(string key, byte[] content)
        {
            using (var des = DES.Create())
                return des.CreateEncryptor(Encoding.UTF8.GetBytes(key), Encoding.UTF8.GetBytes("RTbinIV8")).TransformFinalBlock(content, 0, content.Length);
        }
    }
}
