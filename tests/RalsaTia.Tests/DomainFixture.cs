using System;
using System.Collections.Generic;
using System.IO;
using RalsaTia.Shell;
using RalsaTia.Tests.Host;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RalsaTia.Tests
{
    /// <summary>
    /// The domain is process-wide: this fixture does the host's part once, registering everything
    /// the tests use before the single Start. Each issue's tests add their registrations through
    /// the partial methods below.
    /// </summary>
    public sealed partial class DomainFixture
    {
        public const int ChipId = 0x1A;
        public const string Version = "V1.0";

        public DomainFixture()
        {
            WorkDir = Path.Combine(Path.GetTempPath(), "RalsaTiaTests-" + Guid.NewGuid().ToString("N"));
            CopyDir(Path.Combine(AppContext.BaseDirectory, "TestData"), WorkDir);
            ResourceDir = Path.Combine(WorkDir, "resource");
            SharedDir = Path.Combine(WorkDir, "shared");
            PackageDir = Path.Combine(ResourceDir, "chippackages", "TestChip");

            // A package folder without its uidesigner: skipped at Start, the others still load.
            BrokenDir = Path.Combine(ResourceDir, "chippackages", "Broken");
            Directory.CreateDirectory(BrokenDir);
            foreach (var name in new[] { "chipfile.ct", "registers", "ramtable.ram" })
                File.Copy(Path.Combine(PackageDir, name), Path.Combine(BrokenDir, name));

            // Chips that load with a part changed: NoRegs's registers file lacks its bindings, NoRule
            // names a UI rule no host registers, BareUI names the rule without a dock method, NoRam's RAM
            // table is not one, so its UI config is never read.
            Variant("NoRegs", 0x3C, "registers", "def attach_properties", "def other_properties");
            Variant("NoRam", 0x3F, "ramtable.ram", "[novaramtable]", "[broken]");
            Variant("NoRule", 0x3D, "uidesigner", "\"TestRule\"", "\"NoRule\"");
            Variant("BareUI", 0x3E, "uidesigner", "\"TestRule\"", "\"BareRule\"");

            ChipDomainShellServices.AddChipDomainMessageHandler(msg => Messages.Add(msg.Message));
            try { ChipDomainShellServices.SwitchCurrentChip(ChipId, Version); }
            catch (Exception ex) { SwitchBeforeStart = ex; }

            PrepareResources();
            ChipDomainShellServices.UseResource(s => s.InternalResDir = ResourceDir);
            ChipDomainShellServices.UseSharedResource(s => s.SharedDir = SharedDir);
            ChipDomainShellServices.UseUIEngine(s => { s.RegistUIEngineConstructorRule<TestUIRule>(); s.RegistUIEngineConstructorRule<BareUIRule>(); });
            RegisterUIParts();
            RegisterHostParts();
            ChipDomainShellServices.Start();
        }

        public string WorkDir { get; }
        public string ResourceDir { get; }
        public string SharedDir { get; }
        public string PackageDir { get; }
        public string BrokenDir { get; }
        public Exception SwitchBeforeStart { get; }
        public List<string> Messages { get; } = new List<string>();

        /// <summary>Files put into the resource folder before Start (packages tests).</summary>
        partial void PrepareResources();

        /// <summary>UI commands registered before Start (UI engine tests).</summary>
        partial void RegisterUIParts();

        /// <summary>Host parts registered before Start (host plug-in tests).</summary>
        partial void RegisterHostParts();

        private void Variant(string name, int id, string file, string from, string to)
        {
            var dir = Path.Combine(ResourceDir, "chippackages", name);
            CopyDir(PackageDir, dir);
            var ct = Path.Combine(dir, "chipfile.ct");
            File.WriteAllText(ct, File.ReadAllText(ct).Replace("Name:TestChip", "Name:" + name).Replace("ChipId:0x1A", "ChipId:0x" + id.ToString("X2")));
            File.WriteAllText(Path.Combine(dir, file), File.ReadAllText(Path.Combine(dir, file)).Replace(from, to));
        }

        public static void CopyDir(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (var file in Directory.GetFiles(from)) File.Copy(file, Path.Combine(to, Path.GetFileName(file)), true);
            foreach (var dir in Directory.GetDirectories(from)) CopyDir(dir, Path.Combine(to, Path.GetFileName(dir)));
        }
    }

    [CollectionDefinition("Domain")]
    public sealed class DomainCollection : ICollectionFixture<DomainFixture>
    {
    }
}
