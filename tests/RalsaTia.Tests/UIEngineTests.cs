/*
 * Exercises the UI engine end to end against test host controls. Containers are injected into
 * HostPanel instances and their elements are fetched by container and name. The tests check
 * layout, two-way bindings, command dispatch, register grids and error reporting. All tests share
 * the DomainFixture through the Domain collection, so the current chip, the fixture's command log
 * and its message list carry over from one test to the next. For that reason the constructor makes
 * the fixture's chip current before each test. Tests that read messages search only the entries
 * added after a count they saved first.
 */
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Tests.Host;
using Xunit;

namespace RalsaTia.Tests
{
    /// <summary>
    /// UI engine issue: containers built into host panels, bindings, commands and register grids.
    /// </summary>
    [Collection("Domain")]
    public class UIEngineTests
    {
        private readonly DomainFixture fixture;

        public UIEngineTests(DomainFixture fixture)
        {
            this.fixture = fixture;
            // xUnit builds a new instance for each test, so this switch runs before every test and
            // undoes any test that leaves another chip current, such as the register grid test.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version));
        }

        private static UIEngineExternal UI => ChipDomainShellServices.UIInterops;
        private static QuickDataAccessor Data => ChipDomainShellServices.DataAccessor;

        /// <summary>
        /// InjectContainer takes the host by ref. The helper asserts success so that a failed
        /// injection stops the test here, not later on an empty Controls list.
        /// </summary>
        private static HostPanel Inject(string container)
        {
            var panel = new HostPanel();
            Assert.True(UI.InjectContainer(container, ref panel));
            return panel;
        }

        private static T Element<T>(string container, string name) where T : HostControl
        {
            // Lookup goes by container name and element name, and the Assert.Same check below
            // shows that it returns the very control built into the panel.
            Assert.True(UI.GetUIElement(container, name, out T element));
            return element;
        }

        /// <summary>
        /// Comparing one tuple makes a failure report all four values at once.
        /// </summary>
        private static void Bounds(HostControl c, float x, float y, float w, float h) =>
            Assert.Equal((x, y, w, h), (c.X, c.Y, c.Width, c.Height));

        [Fact]
        public void Inject_BuildsEachElementAndLaysOutTheContainer()
        {
            Assert.True(UI.IsContainerExisted("Auto"));
            Assert.False(UI.IsContainerExisted("Nope"));

            // Auto: named controls of the rule's types, properties applied, two per row.
            var auto = Inject("Auto");
            Assert.Equal(new[] { "A1", "A2", "A3" }, auto.Controls.Select(c => c.Name));
            Assert.Equal(new[] { typeof(HostTextBox), typeof(HostButton), typeof(HostTextBox) }, auto.Controls.Select(c => c.GetType()));
            Assert.Same(auto.Controls[1], Element<HostButton>("Auto", "A2"));
            Assert.Equal("First", Element<HostTextBox>("Auto", "A1").Caption);
            // The expected values fit a 10 margin and a 10 gap. The second element sits at x = 10
            // + 80 + 10 = 100, and the third wraps to y = 10 + 28 + 10 = 48.
            Bounds(auto.Controls[0], 10, 10, 80, 28);
            Bounds(auto.Controls[1], 100, 10, 80, 28);
            Bounds(auto.Controls[2], 10, 48, 80, 28);

            // Grid: cell (2,1) of 100x40 cells, centred, after the gaps.
            Bounds(Inject("Grid").Controls.Single(), 215, 51, 80, 28);

            Assert.Equal(EDockStyle.Fill, Inject("Fill").Controls.Single().Dock);

            // Custom: the element's own bounds, dock, anchors and padding; nested elements go into their panel.
            var custom = Inject("Custom");
            var c1 = Element<HostTextBox>("Custom", "C1");
            Bounds(c1, 5, 6, 120, 30);
            Assert.Equal((EDockStyle.Top, EAnchors.Left | EAnchors.Right, new UIElementPadding(1, 2, 3, 4)), (c1.Dock, c1.Anchors, c1.Padding));
            var box = Element<HostPanel>("Custom", "Box");
            Assert.Equal(new[] { "C1", "Box" }, custom.Controls.Select(c => c.Name));
            Assert.Equal(new[] { "Inner", "InnerText" }, box.Controls.Select(c => c.Name));
            Assert.IsType<HostButton>(box.Controls[0]);

            // A rule without a dock method still places Custom elements.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(0x3E, DomainFixture.Version));
            Inject("Custom");
            Bounds(Element<HostTextBox>("Custom", "C1"), 5, 6, 120, 30);
            Assert.Equal(EDockStyle.None, Element<HostTextBox>("Custom", "C1").Dock);
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(DomainFixture.ChipId, DomainFixture.Version));
        }

        [Fact]
        public void HostHelpers_HeaderLookupTakesTheColumnAlone_DataSourceItemsHashByData()
        {
            var grid = new HostDataGrid { Columns = { "Index", "R" } };
            var gridItem = new TestUIRule().GenItems.OfType<UIUniqueGenRuleDataGridItem<HostDataGrid>>().Single();
            // Column index 1 yields only that column's header, "R", without the Index column.
            Assert.Equal("R", gridItem.GetColumnHeaderFunc(grid, 1));

            var items = new HashSet<SimpleDataSourceItem> { new SimpleDataSourceItem("a", 5) };
            // An item with a different name but equal data 5 counts as contained, so equality and
            // hashing go by the data alone.
            Assert.Contains(new SimpleDataSourceItem("b", 5), items);
        }

        [Fact]
        public void Binding_ShowsTheModelWritesTheRouteAndFollowsLaterWrites()
        {
            Inject("Main");
            var bright = Element<HostTextBox>("Main", "Bright");
            var scaled = Element<HostTextBox>("Main", "Scaled");
            // The expected 128 matches register R[0] = 0x0080, which the register grid test reads
            // in its first row.
            Assert.Equal("128", bright.Text);

            bright.Commit("66");
            Assert.Equal(66, Data.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            // 66 is 0x42, so the commit reaches register R[0] through the property's route.
            Assert.Equal(0x0042, Data.GetCurrentChipRegisters()[0].r);
            Assert.Equal("43", scaled.Text);

            Data.SetCurrentChipPropertyValue<int>(s => { s.Route = "gamma/Brightness"; s.Value = 100; });
            Assert.Equal("100", bright.Text);

            // EditCell takes the column, then the row. Column 1 is R and row 0 is the first
            // register, so 0x20 = 32 flows back to the bound text box.
            Inject("Registers").Controls.OfType<HostDataGrid>().Single().EditCell(1, 0, "0020");
            Assert.Equal("32", bright.Text);

            // A control the host reports disposed no longer writes.
            bright.IsDisposed = true;
            bright.Commit("7");
            // The value stays at 32 from the grid edit, so the commit after the disposal flag was
            // ignored.
            Assert.Equal(32, Data.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
        }

        [Fact]
        public void Commands_RunSharedAndChipCommandsButNotWhileInjecting()
        {
            // The log lives in the shared fixture, so it is cleared before any commands are
            // counted.
            fixture.CommandLog.Clear();
            var go = (HostButton)Inject("Commands").Controls.Single();
            // Being added to the host raised ParentChanged while injecting: "Placed" did not run.
            Assert.Empty(fixture.CommandLog);
            Assert.False(UI.IsContainerInjecting());

            // In the expected order the shared command runs first, then the chip's own command,
            // then the chip's override, each for element Go.
            var ran = new[] { "shared:SharedApply:Go", "chip:ChipApply:Go", "chip:Override:Go" };
            go.PerformClick();
            Assert.Equal(ran, fixture.CommandLog);

            // A failed injection ends injecting: the click still runs the commands.
            var other = new HostPanel();
            Assert.False(UI.InjectContainer("Nope", ref other));
            fixture.CommandLog.Clear();
            go.PerformClick();
            Assert.Equal(ran, fixture.CommandLog);

            // Adding the button to a new panel after injection raises ParentChanged again, and
            // this time the Placed command runs.
            new HostPanel().Add(go);
            Assert.Equal("shared:Placed:Go", fixture.CommandLog.Last());
        }

        [Fact]
        public void RegisterGrid_ShowsEditsAndFollowsTheRegisters()
        {
            var grid = (HostDataGrid)Inject("Registers").Controls.Single();
            Assert.Equal(new[] { "Index", "R", "G", "B" }, grid.Columns);
            // Each row starts with its index, followed by the R, G and B registers as four-digit
            // hex.
            Assert.Equal(new object[] { 0, "0080", "0000", "8000" }, grid.Rows[0]);
            Assert.Equal(new object[] { 1, "0010", "0001", "0002" }, grid.Rows[1]);
            Assert.Equal(4, grid.Rows.Count);

            grid.EditCell(1, 0, "0142");
            Assert.Equal(0x0142, Data.GetCurrentChipRegisters()[0].r);
            // Text that is not hex is not written, and the cell shows the register again.
            grid.EditCell(1, 0, "XYZ");
            Assert.Equal(("0142", 0x0142), (grid.Rows[0][1], (int)Data.GetCurrentChipRegisters()[0].r));
            // Brightness reads 0x42 from a register that holds 0x0142, so the property covers only
            // part of that register.
            Assert.Equal(0x42, Data.GetCurrentChipPropertyValue<int>("gamma/Brightness"));
            Assert.Equal((ushort)43, Data.GetCurrentChipPropertyValue<ushort>("gamma/Scaled"));
            // Enabled is bit 15 of B[0]: clearing the cell clears the property and stays cleared.
            grid.EditCell(3, 0, "0000");
            Assert.False(Data.GetCurrentChipPropertyValue<bool>("params_extendproperty/Enabled"));
            Assert.Equal(("0000", 0), (grid.Rows[0][3], (int)Data.GetCurrentChipRegisters()[0].b));

            Data.SetCurrentChipPropertyValue<ushort>(s => { s.Route = "gamma/Contrast"; s.Value = 0x33; });
            // Contrast is bound to R in row 1, so setting the property updates that cell.
            Assert.Equal("0033", grid.Rows[1][1]);

            Data.SetCurrentChipRegisters(Enumerable.Repeat(new HexRGBVItem(1, 2, 3, 4), 4));
            // Each HexRGBVItem fills one row, with its second to fourth values shown as R, G and
            // B. The expected rows show that its first value does not appear in the grid.
            Assert.Equal(new object[] { 3, "0001", "0002", "0003" }, grid.Rows[3]);

            // Once another chip is current, its writes stay out of this chip's grid.
            Assert.True(ChipDomainShellServices.SwitchCurrentChip(0x3E, DomainFixture.Version));
            Data.SetCurrentChipPropertyValue<ushort>(s => { s.Route = "gamma/Contrast"; s.Value = 0x44; });
            Data.SetCurrentChipRegisters(Enumerable.Repeat(new HexRGBVItem(5, 6, 7, 8), 4));
            // Row 1 still shows the values written before the switch.
            Assert.Equal(new object[] { 1, "0001", "0002", "0003" }, grid.Rows[1]);
        }

        [Fact]
        public void RegisterGrid_OfInstanceZero_ShowsAndEditsThatInstanceOnly()
        {
            var instances = ChipDomainShellServices.MultiInstances;
            Assert.True(instances.CreateMoreModel(2));
            // Instance 0's R register in the first row is given 0x0055 before the grid is built,
            // so the grid must show that instance and not the current chip.
            Assert.True(instances.SetInstanceRegisterValue(0, 0, "R", 0, 15, 0x0055));

            var grid = (HostDataGrid)Inject("Instances").Controls.Single();
            Assert.Equal("0055", grid.Rows[0][1]);

            grid.EditCell(1, 1, "0077");
            Assert.Equal(0x77, instances.GetInstanceRegisterValue(0, 1, "R", 0, 15));
            Assert.Equal((ushort)0x77, instances.GetInstancePropertyValue<ushort>(0, "gamma/Contrast"));
            // Instance 1 and the current chip keep 0x10 in R[1], the value seen in row 1 of the
            // main register grid.
            Assert.Equal(0x10, instances.GetInstanceRegisterValue(1, 1, "R", 0, 15));
            Assert.Equal(0x10, Data.GetCurrentChipRegisters()[1].r);
        }

        [Fact]
        public void ErrorPaths_UnknownContainerAndNonPanelHostFail_UnlistedElementIsSkipped()
        {
            // Messages persist across tests, so only entries past this count are searched.
            int seen = fixture.Messages.Count;
            var panel = new HostPanel();
            Assert.False(UI.InjectContainer("Nope", ref panel));
            Assert.Contains(fixture.Messages.Skip(seen), m => m.Contains("Nope"));

            seen = fixture.Messages.Count;
            var textBox = new HostTextBox();
            // A host that is not a panel fails, and the message names the host's type.
            Assert.False(UI.InjectContainer("Skips", ref textBox));
            var plain = new HostControl();
            Assert.False(UI.InjectContainer("Skips", ref plain));
            Assert.Contains(fixture.Messages.Skip(seen), m => m.Contains(nameof(HostTextBox)));
            Assert.Contains(fixture.Messages.Skip(seen), m => m.Contains(nameof(HostControl)));

            // The element of type HostSlider is skipped; the rest is built.
            var skips = Inject("Skips");
            Assert.Equal("Kept", skips.Controls.Single().Name);
            // Odd was never built, so looking it up fails, and a message names it.
            Assert.False(UI.GetUIElement("Skips", "Odd", out HostControl _));
            Assert.Contains(fixture.Messages, m => m.Contains("Odd"));
        }
    }
}
