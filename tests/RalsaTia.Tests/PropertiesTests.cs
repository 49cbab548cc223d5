/*
 * Tests reading and writing the current chip's properties and registers through QuickDataAccessor
 * and ChipDataAccessor.Proto, and how the two stay in step. A property write changes only its
 * bound register bits, a register write changes its bound properties, and both kinds of write run
 * formulas that fill other properties. It also reads another chip without switching, restores
 * defaults, keeps separate values per instance in MultiInstances, and checks that bad routes,
 * indexes and chips fall back to defaults or false. The constructor switches to the test chip
 * before every test, and the tests rely on that to start from the chip's default values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;
using Xunit;

namespace RalsaTia.Tests
{
    /// <summary>
    /// Properties issue: reads, writes and what a write sets going.
    /// </summary>
    [Collection("Domain")]
    public class PropertiesTests
    {
        private const int Id = DomainFixture.ChipId;
        private const string Ver = DomainFixture.Version;
        private static QuickDataAccessor Accessor => ChipDomainShellServices.DataAccessor;

        public PropertiesTests(DomainFixture fixture) => Assert.True(ChipDomainShellServices.SwitchCurrentChip(Id, Ver));

        /// <summary>
        /// Wraps a route-based write and asserts that it reports success.
        /// </summary>
        private static void Set<T>(string route, T value) =>
            Assert.True(Accessor.SetCurrentChipPropertyValue<T>(s => { s.Route = route; s.Value = value; }));

        /// <summary>
        /// Reads bits from through to of the named register at the given index; the defaults 0 to
        /// 15 take the whole 16-bit value.
        /// </summary>
        private static ushort Register(string name, int index, int from = 0, int to = 15) =>
            Accessor.GetCurrentChipRegisterValue<ushort>(g => { g.RegName = name; g.RegIndex = index; g.Index1 = from; g.Index2 = to; });

        [Fact]
        public void PropertyWrite_IsReadBackAndSetsOnlyItsRegisterBits()
        {
            var before = Accessor.GetCurrentChipRegisters();
            Set("gamma/Brightness", 200);
            Set("params_extendproperty/Enabled", false);

            Assert.Equal(200, Accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal(false, Accessor.GetCurrentChipPropertyAnonymous("params_extendproperty/Enabled"));
            // Lists the gamma field's property names in order, including the two that the formulas
            // fill.
            Assert.Equal(new[] { "Brightness", "Contrast", "Scaled", "Doubled" }, Accessor.GetCurrentChipPropertiesByFieldName("gamma"));
            var mapping = Accessor.GetCurrentChipPropertiesMapping(0);
            Assert.Equal(200, mapping["gamma/Brightness"]);
            // The mapping is keyed by route and reflects both writes.
            Assert.Equal(false, mapping["params_extendproperty/Enabled"]);

            // Brightness 200 is 0x00C8, held in bits 0 to 7 of R at index 0.
            Assert.Equal(200, Register("R", 0, 0, 7));
            var after = Accessor.GetCurrentChipRegisters();
            // Enabled=false cleared the 0x8000 in the third component; the remaining registers
            // equal the snapshot taken before the writes.
            Assert.Equal(new HexRGBVItem(0x00C8, 0, 0, 0), after[0]);
            Assert.Equal(before.Skip(1), after.Skip(1));
        }

        [Fact]
        public void PropertyWrite_RunsPrivateAndSharedFormulasAndSendsOneMessage()
        {
            var messages = new List<string>();
            // Collects message text while the handler is registered; the finally block removes it
            // even if a write fails.
            MessageCallback callback = m => messages.Add(m.Message);
            ChipDomainShellServices.AddChipDomainMessageHandler(callback);
            try
            {
                Set("gamma/Brightness", 40);
                Set<ushort>("gamma/Contrast", 5);
            }
            finally
            {
                ChipDomainShellServices.RemoveChipMessageHandler(callback);
            }

            // For these writes, Brightness 40 gave Scaled 30 and Contrast 5 gave Doubled 11.
            Assert.Equal(30, Accessor.GetCurrentChipPropertyValue<int>("gamma/Scaled"));
            Assert.Equal(11, Accessor.GetCurrentChipPropertyValue<int>("gamma/Doubled"));
            // Assert.Single with a value counts the entries equal to it: each write sent exactly
            // one message, naming the written route and then the route its formula set, joined by
            // a comma.
            Assert.Single(messages, "gamma/Brightness,gamma/Scaled");
            Assert.Single(messages, "gamma/Contrast,gamma/Doubled");

            Set("gamma/Brightness", 255);
            // Brightness 255 gives Scaled 100.
            Assert.Equal(100, Accessor.GetCurrentChipPropertyValue<int>("gamma/Scaled"));
        }

        [Fact]
        public void RegisterWrite_ChangesTheRegisterAndItsBoundProperties()
        {
            // Writes the whole of R at index 0 through the register layer rather than through a
            // property.
            ChipDataAccessor.Proto.SetRegisterValue("R", 0, 0, 15, (ushort)0x1234);
            Assert.Equal((ushort)0x1234, ChipDataAccessor.Proto.GetRegisterValue("R", 0, 0, 15));
            // Brightness is bound to the low byte, so it reads 0x34 out of 0x1234, and Scaled is
            // 36, so formulas run on register writes too.
            Assert.Equal(0x34, Accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal(36, Accessor.GetCurrentChipPropertyValue<int>("gamma/Scaled"));

            var registers = Accessor.GetCurrentChipRegisters();
            registers[1].r = 0x0021;
            // Writes the edited register array back whole; R at index 1 and its bound Contrast
            // then read 0x21.
            Assert.True(Accessor.SetCurrentChipRegisters(registers));
            Assert.Equal(0x21, Register("R", 1));
            Assert.Equal(0x21, Accessor.GetCurrentChipPropertyValue<int>("gamma/Contrast"));
            Assert.Equal(registers, Accessor.GetCurrentChipRegisters());
        }

        [Fact]
        public void AnotherChip_IsReadWithoutSwitchingAndKeepsItsDefaults()
        {
            Set("gamma/Brightness", 99);
            ChipDataAccessor.Proto.SetRegisterValue("G", 1, 0, 15, (ushort)0x0F0F);

            // Asking for the current id and version as "another chip" returns the package
            // defaults, 128 here, and not the 99 just written.
            Assert.Equal(128, Accessor.GetAnotherChipPropertyDefaultValue<int>(Id, Ver, "gamma/Brightness"));
            Assert.Equal(true, Accessor.GetAnotherChipPropertyAnonymous(Id, Ver, "params_extendproperty/Enabled"));
            Assert.Equal(0x0001, Accessor.GetAnotherChipRegisterValue(Id, Ver, g => { g.RegName = "G"; g.RegIndex = 1; g.Index1 = 0; g.Index2 = 15; }));
            // The four default registers; the last two are all zero.
            var defaults = new[] { new HexRGBVItem(0x80, 0, 0x8000, 0), new HexRGBVItem(0x10, 1, 2, 3), default(HexRGBVItem), default(HexRGBVItem) };
            Assert.Equal(defaults, Accessor.GetAnotherChipRegisters(Id, Ver));
            Assert.Equal(defaults, Accessor.GetDefaultChipRegisters(Id, Ver));
            // The second RAM item, named spare in the loading test, holds the bytes 1 and 2.
            Assert.Equal(new byte[] { 1, 2 }, Accessor.GetRamTable(Id, Ver).Items[1].Value);
        }

        [Fact]
        public void RecoverCurrentChipToDefault_PutsPropertiesAndRegistersBack()
        {
            Set("gamma/Brightness", 200);
            // Changes a register bound to no property read here, so the comparison below also
            // covers registers without properties.
            ChipDataAccessor.Proto.SetRegisterValue("VR", 1, 0, 15, (ushort)0x7777);

            Assert.True(ChipDomainShellServices.RecoverCurrentChipToDefault());

            Assert.Equal(128, Accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            // Scaled reads 0 again after the recovery.
            Assert.Equal(0, Accessor.GetCurrentChipPropertyValue<int>("gamma/Scaled"));
            Assert.Equal(Accessor.GetDefaultChipRegisters(Id, Ver), Accessor.GetCurrentChipRegisters());
        }

        [Fact]
        public void MultiInstances_KeepTheirOwnValues()
        {
            var instances = ChipDomainShellServices.MultiInstances;
            // Creates two instances, indexes 0 and 1, each starting at the chip defaults.
            Assert.True(instances.CreateMoreModel(2));

            Assert.True(instances.SetInstancePropertyValue(0, "gamma/Brightness", 10));
            Assert.True(instances.SetInstanceRegisterValue(1, 0, "R", 0, 15, 0x00AA));

            Assert.Equal(10, instances.GetInstancePropertyValue<int>(0, "gamma/Brightness"));
            Assert.Equal(128, instances.GetInstancePropertyValue<int>(1, "gamma/Brightness"));
            Assert.Equal(0x00AA, instances.GetInstanceRegisterValue(1, 0, "R", 0, 15));
            Assert.Equal(0x0080, instances.GetInstanceRegisterValue(0, 0, "R", 0, 15));
            // Writes to instances leave the current chip's property and register at their
            // defaults.
            Assert.Equal(128, Accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal(0x0080, Register("R", 0));
        }

        [Fact]
        public void ErrorPaths_InvalidRoutesIndexesAndChips()
        {
            // An invalid route reads as default, and throws once the setting asks for it.
            Assert.Equal(0, Accessor.GetCurrentChipPropertyValue<int>("gamma/Missing"));
            Assert.Equal(0, Accessor.GetCurrentChipPropertyValue<int>("noslash"));
            Assert.Equal(0m, Accessor.GetCurrentChipPropertyAnonymous("noslash"));
            Assert.False(Accessor.SetCurrentChipPropertyValue<int>(s => { s.Route = "gamma/Missing"; s.Value = 1; }));
            // With this setting on, the same bad route throws on both reads and writes instead of
            // returning a default.
            ChipDomainShellServices.UseGlobalSetting(s => s.RouteAccessorExceptionEnabled = true);
            try
            {
                Assert.Throws<InvalidOperationException>(() => Accessor.GetCurrentChipPropertyValue<int>("gamma/Missing"));
                Assert.Throws<InvalidOperationException>(() => Set("gamma/Missing", 1));
            }
            finally
            {
                // Runs in finally, so null is passed to UseGlobalSetting even if an assert above
                // fails.
                ChipDomainShellServices.UseGlobalSetting(null);
            }

            // An instance index past the count, or a register index past the registers.
            var instances = ChipDomainShellServices.MultiInstances;
            // One instance exists, so index 1 is past the count: writes fail and reads give 0.
            Assert.True(instances.CreateMoreModel(1));
            Assert.False(instances.SetInstancePropertyValue(1, "gamma/Brightness", 1));
            Assert.Equal(0, instances.GetInstancePropertyValue<int>(1, "gamma/Brightness"));
            Assert.False(instances.SetInstanceRegisterValue(1, 0, "R", 0, 15, 1));
            // The chip has four registers, indexes 0 to 3, so register index 4 is rejected.
            Assert.False(instances.SetInstanceRegisterValue(0, 4, "R", 0, 15, 1));
            Assert.Equal(0, instances.GetInstanceRegisterValue(0, 4, "R", 0, 15));

            // An unknown chip gives default values and empty registers.
            Assert.Equal(0, Accessor.GetAnotherChipPropertyDefaultValue<int>(0x7F, Ver, "gamma/Brightness"));
            Assert.Equal(0m, Accessor.GetAnotherChipPropertyAnonymous(0x7F, Ver, "gamma/Brightness"));
            Assert.Equal(0, Accessor.GetAnotherChipRegisterValue(0x7F, Ver, g => g.RegName = "R"));
            Assert.Empty(Accessor.GetAnotherChipRegisters(0x7F, Ver));
            Assert.Empty(Accessor.GetDefaultChipRegisters(0x7F, Ver));
            Assert.Null(Accessor.GetRamTable(0x7F, Ver));
        }
    }
}
