/*
 * Defines the two UI engine rules the fixture registers, which uidesigner files choose by Name.
 * TestRule tells the engine how to name, place, anchor, pad, dock and dispose-check any
 * HostControl. It also tells the engine how to build and wire panels, text boxes, buttons and data
 * grids. BareRule sets only naming and bounds but reuses TestRule's element items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;

namespace RalsaTia.Tests.Host
{
    /// <summary>
    /// The host's UI rule "TestRule", named by the test package's uidesigner.
    /// </summary>
    public sealed class TestUIRule : IUIEngineConstructorRule
    {
        public string Name => "TestRule";

        /// <summary>
        /// The common methods are registered against HostControl, so they serve every control type
        /// in GenItems. The identify setter stores the id's string form, and a null id sets Name to
        /// null.
        /// </summary>
        public ChipUIEngineCommonSettingItem ConstructorRuleCommonSettingItem { get; } = new ChipUIEngineCommonSettingItem()
            .SetIdentifyMethods<HostControl>((c, id) => c.Name = id?.ToString(), c => c.Name)
            .SetBoundsMethods<HostControl>((c, x, y) => { c.X = x; c.Y = y; }, (c, w, h) => { c.Width = w; c.Height = h; })
            .SetBoundsGetters<HostControl>(c => new UIElementLocation(c.X, c.Y), c => new UIElementSize(c.Width, c.Height))
            .SetAnchorsMethods<HostControl>((c, a) => c.Anchors = a, c => c.Anchors)
            .SetPaddingMethod<HostControl>((c, p) => c.Padding = p)
            .SetDockMethod<HostControl>((c, d) => c.Dock = d)
            .SetDisposeJudgeMethod<HostControl>(c => c.IsDisposed);

        /// <summary>
        /// The panel item adds, removes and clears through Controls; adding raises the child's
        /// ParentChanged, which the button item exposes as an event. Text boxes bind through Text
        /// and Committed. The grid adds each row from the given parameters and takes a new column's
        /// name from the second parameter. It reads and writes cells as Rows[row][col] and keeps
        /// read-only columns in a set. Its width methods do nothing.
        /// </summary>
        public IEnumerable<IUIUniqueGenRuleItem> GenItems { get; } = new IUIUniqueGenRuleItem[]
        {
            new UIUniqueGenRulePanelItem<HostPanel, HostControl>((p, c) => p.Add(c), (p, c) => p.Controls.Remove(c), p => p.Controls.Clear()),
            new UIUniqueGenRuleItem<HostTextBox>()
                .SetBindingBehaviour("Committed", t => t.Text, (t, v) => t.Text = v?.ToString())
                .AddEventHandlerApplyer("Committed", (t, h) => t.Committed += h)
                .AddCustomProperty<string>("Caption", (t, v) => t.Caption = v, t => t.Caption),
            new UIUniqueGenRuleItem<HostButton>()
                .AddEventHandlerApplyer("Click", (b, h) => b.Click += h)
                .AddEventHandlerApplyer("ParentChanged", (b, h) => b.ParentChanged += h)
                .AddCustomProperty<string>("Caption", (b, v) => b.Caption = v, b => b.Caption),
            new UIUniqueGenRuleDataGridItem<HostDataGrid>()
                .SetRowMethods((g, ps) => g.Rows.Add(ps.Select(x => x).ToList()), (g, ps) => g.Rows.Clear(), g => g.Rows.Count)
                .SetColumnsMethods((g, ps) => g.Columns.Add(ps[1].ToString()), (g, ps) => g.Columns.Clear(), g => g.Columns.Count)
                .SetCellValueAccessor((g, col, row, v) => g.Rows[row][col] = v, (g, col, row) => g.Rows[row][col])
                .SetColumnHeaderMethods((g, col, header) => g.Columns[col] = header.ToString(), (g, col) => g.Columns[col])
                .SetReadonlyColumnMethod((g, col, ro) => { if (ro) g.ReadonlyColumns.Add(col); else g.ReadonlyColumns.Remove(col); })
                .SetColumnWidthMethod((g, col, w) => { })
                .SetAutoColumnWidthMethod((g, col, mode) => { })
                .SetDataChangedEventHandler((g, h) => g.DataChanged += h),
            // PART_REGISTERS_INST0 elements need an item of that name; the grid methods come from the DataGrid item.
            new UIUniqueGenRuleItem<PART_REGISTERS_INST0>(),
        };
    }

    /// <summary>
    /// The host's UI rule "BareRule": TestRule's controls, with no dock method.
    /// </summary>
    public sealed class BareUIRule : IUIEngineConstructorRule
    {
        public string Name => "BareRule";

        /// <summary>
        /// With no anchors, padding, dock or dispose-check methods, a chip that names BareRule,
        /// such as BareUI, builds the same controls without docking.
        /// </summary>
        public ChipUIEngineCommonSettingItem ConstructorRuleCommonSettingItem { get; } = new ChipUIEngineCommonSettingItem()
            .SetIdentifyMethods<HostControl>((c, id) => c.Name = id?.ToString(), c => c.Name)
            .SetBoundsMethods<HostControl>((c, x, y) => { c.X = x; c.Y = y; }, (c, w, h) => { c.Width = w; c.Height = h; });

        /// <summary>
        /// A new TestRule supplies the item instances, so BareRule differs only in its common
        /// settings.
        /// </summary>
        public IEnumerable<IUIUniqueGenRuleItem> GenItems { get; } = new TestUIRule().GenItems;
    }
}
