using System.IO;
using RalsaTia.Shell;

namespace RalsaTia.Tests
{
    public sealed partial class DomainFixture
    {
        /// <summary>Before Start: TestChip V2.0 as a .bin in the resource folder's chippackages.</summary>
        partial void PrepareResources()
        {
            PackTestChip(PackageDir, "V2.0", Path.Combine(WorkDir, "v2"), Path.Combine(ResourceDir, "chippackages"));
        }

        /// <summary>Copies a package folder to <paramref name="copyDir"/> with another version and packs it; returns the .bin path.</summary>
        public static string PackTestChip(string packageDir, string version, string copyDir, string outputDir)
        {
            CopyDir(packageDir, copyDir);
            var ct = Path.Combine(copyDir, "chipfile.ct");
            File.WriteAllText(ct, File.ReadAllText(ct).Replace("Version:V1.0", "Version:" + version));
            Directory.CreateDirectory(outputDir);
            ChipDomainShellServices.PackagesSupports.ChipProjectToPackageBinFile(copyDir, outputDir);
            return Path.Combine(outputDir, "TestChip_" + version + ".bin");
        }
    }
}
