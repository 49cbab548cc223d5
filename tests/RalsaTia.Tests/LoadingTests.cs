/*
 * Checks the chip state that the Domain collection's shared fixture has already loaded. It
 * confirms that the test package is listed by the versions manager. It confirms that switching to
 * the test chip exposes its info, property fields, default values, registers and RAM table. It
 * confirms that switches to unknown versions or incompletely configured chips return false. All
 * the tests use the static ChipDomainShellServices, so a test that needs a particular current chip
 * switches to it first instead of relying on what an earlier test left.
 */
using System;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;
using Xunit;

namespace RalsaTia.Tests
{
    /// <summary>
    /// Build issue: resources load at Start and chips switch.
    /// </summary>
    [Collection("Domain")]
    public class LoadingTests
    {
        /// <summary>
        /// Injected by xUnit for the Domain collection; here only the error-path test reads it, for
        /// outcomes the fixture captured while it set up.
        /// </summary>
        private readonly DomainFixture fixture;

        public LoadingTests(DomainFixture fixture) => this.fixture = fixture;

        [Fact]
        public void Start_LoadsThePackageHeaderAndVersion()
        {
            // Single throws on zero or several matches, so this also proves the id and version
            // pair is listed exactly once.
            var header = ChipDomainShellServices.VersionsManager.ChipInfos.Single(x => x.Id == DomainFixture.ChipId && x.Version == DomainFixture.Version);
            Assert.Equal("TestChip", header.Name);
            Assert.True(ChipDomainShellServices.VersionsManager.ChipExist(DomainFixture.ChipId, out var versions));
            Assert.Contains(versions, v => v.Version == DomainFixture.Version);
            Assert.True(ChipDomainShellServices.VersionsManager.IsChipVersionVaild(DomainFixture.ChipId, DomainFixture.Version));
            // A known chip with an unlisted version is rejected, so validity depends on the pair
            // and not on the id alone.
            Assert.False(ChipDomainShellServices.VersionsManager.IsChipVersionVaild(DomainFixture.ChipId, "V9.9"));
        }

        [Fact]
        public void SwitchCurrentChip_DescribesTheChipAndItsDefaults()
        {
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version));

            Assert.Contains("TestChip", ChipDomainShellServices.CurrentChipInfo);
            // Sequence equality is ordered, so the fields must come back in this order.
            Assert.Equal(new[] { "infos_base", "params_recvcard_cap", "params_extendproperty", "gamma" }, ChipDomainShellServices.CurrentChipPropertyFields);
            var accessor = ChipDomainShellServices.DataAccessor;
            Assert.Equal(128, accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal(512, accessor.GetCurrentChipPropertyValue<int>("params_recvcard_cap/MaxWidth"));
            Assert.True(accessor.GetCurrentChipPropertyValue<bool>("params_extendproperty/Enabled"));

            var registers = accessor.GetCurrentChipRegisters();
            Assert.Equal(4, registers.Length);
            // The first register's first component holds 0x0080, which is 128, the Brightness
            // default read above; the 0x8000 in the third component is cleared when Enabled is set
            // to false in the property tests.
            Assert.Equal(new HexRGBVItem(0x0080, 0, 0x8000, 0), registers[0]);
            Assert.Equal(new HexRGBVItem(0x0010, 1, 2, 3), registers[1]);

            var ram = accessor.GetCurrentRamTable();
            // The RAM items are compared by name and in order; the first one is locked and carries
            // three bytes.
            Assert.Equal(new[] { "gammatable", "spare" }, ram.Items.Select(x => x.Name));
            Assert.True(ram.Items[0].IsLocked);
            Assert.Equal(new byte[] { 0x00, 0xFF, 0x10 }, ram.Items[0].Value);
        }

        [Fact]
        public void SwitchCurrentChip_UnknownChipReturnsFalse()
        {
            // One id has no loaded package at all, and the other call uses the loaded chip with a
            // version that was never listed.
            Assert.False(ChipDomainShellServices.SwitchCurrentChip(0x7F, "V1.0"));
            Assert.False(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, "V9.9"));
        }

        [Fact]
        public void SwitchCurrentChip_WithoutUIRuleFails_WithoutRegisterConfigSetsPropertiesAlone()
        {
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version));
            // NoRule's UI rule is not registered: the switch fails and TestChip stays current.
            Assert.False(ChipDomainShellServices.SwitchCurrentChip(0x3D, DomainFixture.Version));
            Assert.Contains("TestChip", ChipDomainShellServices.CurrentChipInfo);
            // NoRam is loaded without a UI config: the switch fails the same way.
            Assert.False(ChipDomainShellServices.SwitchCurrentChip(0x3F, DomainFixture.Version));

            // NoRegs has no register config, so TestChip's bindings no longer apply.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(0x3C, DomainFixture.Version));
            var accessor = ChipDomainShellServices.DataAccessor;
            // NoRegs is now current, so this write is stored and read back as a property only,
            // with no register config behind it.
            accessor.SetCurrentChipPropertyValue<int>(s => { s.Route = "gamma/Brightness"; s.Value = 77; });
            Assert.Equal(77, accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            // Makes the test chip current again so later tests start from it.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version));
        }

        [Fact]
        public void ErrorPaths_SwitchBeforeStartThrows_IncompletePackageIsSkipped()
        {
            // The fixture stored what a switch attempted before Start produced; IsType requires
            // exactly InvalidOperationException and not a subclass.
            Assert.IsType<InvalidOperationException>(fixture.SwitchBeforeStart);

            // The broken package folder is named in a logged message.
            Assert.Contains(fixture.Messages, m => m.Contains(fixture.BrokenDir));
            // The test chip is still listed once, so loading went on past the broken package
            // without adding a duplicate.
            Assert.Single(ChipDomainShellServices.VersionsManager.ChipInfos, x => x.Id == DomainFixture.ChipId && x.Version == DomainFixture.Version);
        }
    }
}
