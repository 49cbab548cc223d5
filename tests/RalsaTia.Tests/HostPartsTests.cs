/*
 * Checks the parts the host registered in DomainFixture before Start, and the ones it hands in
 * afterwards, through the public shell services. These are data rules, custom objects, register
 * interops, gamma, extras from an imported chip .bin, stored objects and methods, protocols,
 * message handlers and language tables, along with their failure paths. Tests switch to other
 * chips in the shared domain, so the constructor switches back to chip 0x1A V1.0 before each test.
 * The extra chip is packed and imported once for the whole class, and static fields keep the
 * outcome.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Shell;
using RalsaTia.Tests.Host;
using Xunit;

namespace RalsaTia.Tests
{
    /// <summary>
    /// Host plug-ins issue: what the host registers before Start (DomainFixture.Host.cs) and hands in later.
    /// </summary>
    [Collection("Domain")]
    public class HostPartsTests
    {
        private const int ExtraId = DomainFixture.ExtraChipId;
        private const string V = DomainFixture.Version;
        private const string Level = DomainFixture.Level;

        /// <summary>
        /// Container Extra places a text box Init and a button Run under TestRule. A click on Run
        /// runs ExtraCmd, the command the extras dll registers.
        /// </summary>
        private const string ExtraDesigner = @"<CalviVikToolChainUIDesigner>
  <UIParams><DefaultParams ElementWidth=""80"" ElementHeight=""28""/><UIReference Type=""TestRule""/><LanguageReference Reader=""none""/></UIParams>
  <UIContainers>
    <Container Name=""Extra"" Layout=""Auto"">
      <Elements>
        <Element Name=""Init"" Type=""HostTextBox""/>
        <Element Name=""Run"" Type=""HostButton"" Commands=""ExtraCmd""/>
      </Elements>
      <Commands><Command Name=""ExtraCmd"" EventType=""Click""/></Commands>
    </Container>
  </UIContainers>
</CalviVikToolChainUIDesigner>";

        /// <summary>
        /// Null until the first import, then the import's result.
        /// </summary>
        private static bool? extraImported;
        private static ChipHeader extraHeader;

        private readonly DomainFixture fixture;

        public HostPartsTests(DomainFixture fixture)
        {
            this.fixture = fixture;
            ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, V);
        }

        private static QuickDataAccessor Accessor => ChipDomainShellServices.DataAccessor;

        /// <summary>
        /// Packs a copy of TestChip as chip 0x2B, with its own uidesigner and the ChipExtra dll, and imports the .bin once.
        /// </summary>
        private void ImportExtraChip()
        {
            // Returns at once after the first call, whether that import succeeded or not, and
            // extraHeader keeps the header it got.
            if (extraImported.HasValue) return;
            var dir = Path.Combine(fixture.WorkDir, "ExtraChip");
            DomainFixture.CopyDir(Path.Combine(AppContext.BaseDirectory, "TestData", "resource", "chippackages", "TestChip"), dir);
            var ct = Path.Combine(dir, "chipfile.ct");
            // Gives the copy the name ExtraChip and id 0x2B. The version stays V1.0, so the packed
            // file is ExtraChip_V1.0.bin, the path the import below opens.
            File.WriteAllText(ct, File.ReadAllText(ct).Replace("Name:TestChip", "Name:ExtraChip").Replace("ChipId:0x1A", "ChipId:0x2B"));
            File.WriteAllText(Path.Combine(dir, "uidesigner"), ExtraDesigner);
            // The ChipExtra build output goes into the package as ExtraChip.dll, so the .bin
            // carries the ExtraChip extras.
            File.Copy(Path.Combine(AppContext.BaseDirectory, "ChipExtra", "RalsaTia.Tests.ChipExtra.dll"), Path.Combine(dir, "ExtraChip.dll"));
            var bins = Directory.CreateDirectory(Path.Combine(fixture.WorkDir, "ExtraBin")).FullName;
            Assert.True(ChipDomainShellServices.PackagesSupports.ChipProjectToPackageBinFile(dir, bins));
            extraImported = ChipDomainShellServices.VersionsManager.ImportChipBin(Path.Combine(bins, "ExtraChip_V1.0.bin"), out extraHeader);
        }

        [Fact]
        public void DataRule_GetDataFillsANewHostObject()
        {
            // 128 is the Brightness route's value in the test chip's data.
            Assert.True(Accessor.GetData(out HostChipInfo info, DomainFixture.ChipId, V));
            Assert.Equal(("TestChip", "V1.0", 128), (info.Name, info.Version, info.Brightness));

            // Chip 0x7F has no rule, so the call fails and leaves the output null. HostCard has no
            // rule for this chip, so that call fails too.
            Assert.False(Accessor.GetData(out HostChipInfo none, 0x7F, V));
            Assert.Null(none);
            Assert.False(Accessor.GetData(out HostCard _, DomainFixture.ChipId, V));
        }

        [Fact]
        public void CustomObjects_SyncWithTheModelAndMapProperties()
        {
            var card = new HostCard();
            // Backward copies chip values into the object: Brightness 128 and Contrast 16.
            Assert.True(Accessor.CustomObjectSynchronizationBackward(card));
            Assert.Equal((128, 16), (card.Bright, card.Contrast));

            card.Bright = 100;
            card.Contrast = 5;
            // Forward with one route writes only that route, so Contrast stays 16 in the model
            // although the object holds 5.
            Assert.True(Accessor.CustomObjectSynchronizationForward(card, "gamma/Brightness"));
            Assert.Equal(100, Accessor.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal(16, Accessor.GetCurrentChipPropertyValue<int>("gamma/Contrast"));
            // A null route list syncs every route back into the object.
            Assert.True(Accessor.CustomObjectSynchronizationBackward(card, null));
            // The full backward sync sets Contrast back from 5 to 16.
            Assert.Equal((100, 16), (card.Bright, card.Contrast));

            // SetCustomObjectPropertyValue takes the object by ref, so the card goes in through an
            // object variable. That variable still refers to the same card, so Label changes on
            // card.
            object boxed = card;
            Accessor.SetCustomObjectPropertyValue(ref boxed, "Caption", "front");
            Assert.Equal("front", card.Label);
            Assert.Equal("front", Accessor.GetCustomObjectPropertyValue<string>(card, "Caption"));
        }

        [Fact]
        public void Interops_GetterFillsAndReadsTheRoute_SetterWrites()
        {
            // The switch filled Level (0 in the chip file) from the getter: VR[1] = 3.
            Assert.Equal(30, ChipDataAccessor.Proto.GetPropertyValue<int>(Level));

            // Writing 75 stores 75 / 10 = 7 in VR[1]. ChipDataAccessor.Proto keeps the written 75,
            // while the current value read through the getter is 70.
            Accessor.SetCurrentChipPropertyValue<int>(s => { s.Route = Level; s.Value = 75; });
            Assert.Equal(7, Accessor.GetCurrentChipRegisters()[1].vr);
            Assert.Equal(75, ChipDataAccessor.Proto.GetPropertyValue<int>(Level));
            Assert.Equal(70, Accessor.GetCurrentChipPropertyValue<int>(Level));

            // A chip without interops does not run this chip's getter.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(0x3E, V));
            // Chip 0x3E has no interop registered, so after the registers are written back, Level
            // keeps 0.
            Assert.True(Accessor.SetCurrentChipRegisters(Accessor.GetCurrentChipRegisters()));
            Assert.Equal(0, Accessor.GetCurrentChipPropertyValue<int>(Level));
        }

        [Fact]
        public void Gamma_GetAndSetCallTheHostMethods()
        {
            // The config's routes, Contrast then Brightness, give the values 16 and 128.
            Assert.True(Accessor.GetGamma(out var gamma));
            Assert.Equal(new decimal[] { 16, 128 }, Assert.IsType<HostGamma>(gamma).Values);

            var toSet = new HostGamma(1m);
            // SetGamma hands this same instance to the host's method, which the fixture recorded.
            Assert.True(Accessor.SetGamma(toSet));
            Assert.Same(toSet, fixture.GammaSet);

            // A chip without a gamma config has none current.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(0x3E, V));
            Assert.False(Accessor.GetGamma(out _));
        }

        [Fact]
        public void ChipExtras_FromAnImportedBinApplyEveryHook()
        {
            // The one-time import is shared with the error-path test, so either test can run
            // first.
            ImportExtraChip();
            Assert.True(extraImported);
            Assert.Equal((ExtraId, "ExtraChip"), (extraHeader.Id, extraHeader.Name));
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(ExtraId, V));

            var sum = Accessor.GetStoredChipShellMethod(ExtraId, V, "Sum");
            // Call returns the int sum 3, and Call<long> converts 6 to long.
            Assert.Equal(3, sum.Call(1, 2));
            Assert.Equal(6L, sum.Call<long>(1, 2, 3));

            // 103 is VR[1]'s 3 plus 100. The extras' interop applies to this chip, not the host's
            // times-ten one.
            Assert.Equal(103, Accessor.GetCurrentChipPropertyValue<int>(Level));

            var panel = new HostPanel();
            // Injecting builds the container's controls into the panel. By the time GetUIElement
            // returns Init, the extras' init action has already set its Caption.
            Assert.True(ChipDomainShellServices.UIInterops.InjectContainer("Extra", ref panel));
            Assert.True(ChipDomainShellServices.UIInterops.GetUIElement("Extra", "Init", out HostTextBox init));
            Assert.Equal("set by extra", init.Caption);
            Assert.True(ChipDomainShellServices.UIInterops.GetUIElement("Extra", "Run", out HostButton run));
            // The click runs ExtraCmd, which stores the button itself under "ExtraCmd".
            run.PerformClick();
            Assert.Same(run, Accessor.GetStoredDynamicObject("ExtraCmd"));

            // A lookup value of 2.5 matches the untagged item (2, 3, 4, 2.5). With tag Hi, 3.5
            // matches (5, 6, 7).
            Accessor.GetPMN(ExtraId, V, 20f, 2.5f, out var p, out var m, out var n);
            Assert.Equal(new byte[] { 2, 3, 4 }, new[] { p, m, n });
            Accessor.GetPMN(ExtraId, V, 20f, 3.5f, out p, out m, out n, tag: "Hi");
            Assert.Equal(new byte[] { 5, 6, 7 }, new[] { p, m, n });
            // GetR goes the other way: P, M, N 1, 2, 3 give 1.5, and 8, 9, 10 in table Hi give
            // 4.5.
            Assert.Equal(1.5f, Accessor.GetR(ExtraId, V, 20f, 1, 2, 3));
            Assert.Equal(4.5f, Accessor.GetR(ExtraId, V, 20f, 8, 9, 10, tag: "Hi"));
            // Column M of table Hi lists each item's M in order: 6, then 9.
            Assert.Equal(new byte[] { 6, 9 }, Accessor.GetAnyPMNRArray<byte>(ExtraId, V, 20f, "Hi", "M"));

            Assert.Equal("Extra Ltd", Accessor.GetChipCustomData<string>(ExtraId, V, "Vendor"));
            var gain = Accessor.GetCurrentGainStepInfoGen3To4(ExtraId, V);
            Assert.Equal(2, gain.TotalStep);
            // Step 1 maps 0x10 * 2 = 0x20 to 0.5 * 2 = 1.0.
            Assert.Equal((0x20, 1.0f), (gain.GainStepMapping[1].RegistorValue, gain.GainStepMapping[1].CurrentGain));
        }

        [Fact]
        public void StoredObjects_AreFoundByTheirKeys()
        {
            var payload = new object();
            Accessor.StoreDynamicObject("HostPayload", payload);
            Assert.Same(payload, Accessor.GetStoredDynamicObject("HostPayload"));

            // Stored methods receive their arguments as an array, and Call<string> converts the
            // count 3 to "3".
            Accessor.StoreShellMethod("Count", args => args.Length);
            var count = Accessor.GetStoredShellMethod("Count");
            Assert.Equal(2, count.Call("a", "b"));
            Assert.Equal("3", count.Call<string>(1, 2, 3));
        }

        [Fact]
        public void Protocols_CommandExecutesTheHostRequest()
        {
            // Execute passes "src" as the source and 21 as args[0].
            var result = ChipDomainShellServices.Protocols.GetProtocolProxy("HostLink").GetCommand("Double").Execute("src", 21);
            Assert.True(result.Successed);
            Assert.Equal("src doubled", result.Message);
            Assert.Equal(42, result.GetData<int>());
        }

        [Fact]
        public void Messages_HandlerReceivesUntilRemoved_DebuggerEchoes_SharedCommandsReportCounts()
        {
            var got = new List<string>();
            MessageCallback handler = msg => got.Add(msg.Message);
            // The echo is captured by redirecting Console.Out. The finally block restores it, the
            // debugger flag and the handler list, so a failure leaves no process-wide state
            // changed.
            var console = Console.Out;
            var echo = new StringWriter();
            ChipDomainShellServices.AddChipDomainMessageHandler(handler);
            try
            {
                Console.SetOut(echo);
                ChipDomainShellServices.DebuggerEnabled = true;
                // Each Use call reports, as a domain message, how many commands it added: 2 shared
                // commands, then 1 UI command.
                ChipDomainShellServices.UseSharedCommands(new HostCommands(new SimpleCommand("HostA", null), new SimpleCommand("HostB", null)));
                ChipDomainShellServices.UseSharedUICommands(new HostCommands(new UICommand("HostUI", null)));
            }
            finally
            {
                ChipDomainShellServices.DebuggerEnabled = false;
                Console.SetOut(console);
                ChipDomainShellServices.RemoveChipMessageHandler(handler);
            }
            Assert.Equal(new[] { "共添加2条共享命令", "共添加1条UI共享命令" }, got);
            Assert.Contains("共添加1条UI共享命令", echo.ToString());

            // Once removed, the handler gets nothing more, so the count stays 2.
            ChipDomainShellServices.UseSharedCommands(new HostCommands(new SimpleCommand("HostC", null)));
            Assert.Equal(2, got.Count);
        }

        [Fact]
        public void Languages_HostTablesTranslateAndCount()
        {
            // en holds two entries and fr holds one. "??" is what failed lookups yield.
            var lang = new HostLanguage(new Dictionary<string, string> { ["en"] = "Hello=Hello!\nBye=Goodbye", ["fr"] = "Hello=Bonjour" }, "??");
            Assert.True(lang.UpdateLanguage("en", "fr"));
            Assert.Equal(2, lang.TablesCount);
            Assert.Equal(2, lang.GetTableItemsCount("en"));

            Assert.True(lang.Translate("fr", "Hello", out var hello, null));
            Assert.Equal("Bonjour", hello);
            // Bye is missing from fr, so Translate returns false and gives the not-found text.
            Assert.False(lang.Translate("fr", "Bye", out var bye, null));
            Assert.Equal("??", bye);

            // A buffer list translates each item in order. The missing key falls back to the "-"
            // given with its item.
            Assert.True(lang.UpdateBufferList("menu", "en", new[] { new TranslateItem("Bye", null), new TranslateItem("Missing", "-") }));
            Assert.True(lang.GetStoredBufferList("menu", out var buffers));
            Assert.Equal(new[] { "Goodbye", "-" }, buffers);
        }

        [Fact]
        public void ErrorPaths_UnconvertibleCall_UnknownProtocolOrCommand_OtherDataType_NoPMNRTable_GammaWithoutMethods()
        {
            var before = fixture.Messages.Count;
            // The method returns an object that cannot become an int, so Call<int> gives 0 and
            // posts a message that names the method.
            Accessor.StoreShellMethod("Unconvertible", args => new object());
            Assert.Equal(0, Accessor.GetStoredShellMethod("Unconvertible").Call<int>());
            Assert.Contains(fixture.Messages.Skip(before), x => x.Contains("Unconvertible"));

            // An unknown protocol name throws, but an unknown command on a known protocol gives
            // null.
            Assert.Throws<KeyNotFoundException>(() => ChipDomainShellServices.Protocols.GetProtocolProxy("Nope"));
            var proxy = ChipDomainShellServices.Protocols.GetProtocolProxy("HostLink");
            Assert.Null(proxy.GetCommand("Nope"));
            // Reading Double's int result as a string gives null.
            Assert.Null(proxy.GetCommand("Double").Execute(null, 1).GetData<string>());

            ImportExtraChip();
            // A lookup value of 99 matches no table: GetPMN leaves zeros, GetR returns 0 and the
            // array is empty.
            Accessor.GetPMN(ExtraId, V, 99f, 1.5f, out var p, out var m, out var n);
            Assert.Equal(new byte[3], new[] { p, m, n });
            Assert.Equal(0f, Accessor.GetR(ExtraId, V, 99f, 1, 2, 3));
            Assert.Empty(Accessor.GetAnyPMNRArray<byte>(ExtraId, V, 99f, "Hi", "P"));

            Assert.True(ChipDomainShellServices.SwitchCurrentChip(ExtraId, V));
            before = fixture.Messages.Count;
            // The extra chip's gamma config names a route but no methods, so both calls fail, and
            // each posts a message that starts with "gamma".
            Assert.False(Accessor.GetGamma(out _));
            Assert.False(Accessor.SetGamma(new HostGamma()));
            Assert.Equal(2, fixture.Messages.Skip(before).Count(x => x.StartsWith("gamma")));
        }
    }
}
