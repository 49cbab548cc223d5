using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTia;
using RalsaTia.Common;
using RalsaTia.Shell;

namespace RalsaTia.Example
{
    // Plain host controls, standing in for a host's UI toolkit.
    public class Control
    {
        public string Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public EAnchors Anchors { get; set; }
        public UIElementPadding Padding { get; set; }
        public EDockStyle Dock { get; set; }
    }

    /// <summary>
    /// Container control: the panel rule below adds, removes and clears children through its
    /// Controls list.
    /// </summary>
    public class Panel : Control
    {
        public List<Control> Controls { get; } = new List<Control>();
    }

    public class TextBox : Control
    {
        public string Caption { get; set; }
        public string Text { get; set; }
        public event CustomEventHandler Committed;

        // The user types a value: the engine's handler writes it to the bound route.
        public void Commit(string text)
        {
            // Text is set before the event fires, so a handler that reads back through the binding
            // getter sees the new value.
            Text = text;
            Committed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DataGrid : Control
    {
        public List<string> Columns { get; } = new List<string>();
        public List<List<object>> Rows { get; } = new List<List<object>>();
        public event DataGridDataChangedEventHandler DataChanged;

        // The user edits a cell: the engine's handler writes the register.
        public void EditCell(int column, int row, string text)
        {
            // The cell is written before DataChanged fires. The row and column must already exist,
            // or the indexer throws ArgumentOutOfRangeException.
            Rows[row][column] = text;
            DataChanged?.Invoke(this, new DataGridDataChangedEventArgs(column, row, text));
        }
    }

    // The rule the sample's uidesigner names: how the engine builds and sets these controls.
    public sealed class ExampleUIRule : IUIEngineConstructorRule
    {
        public string Name => "ExampleRule";

        /// <summary>
        /// These setters and getters are declared on Control, so they serve Panel, TextBox and
        /// DataGrid alike.
        /// </summary>
        public ChipUIEngineCommonSettingItem ConstructorRuleCommonSettingItem { get; } = new ChipUIEngineCommonSettingItem()
            .SetIdentifyMethods<Control>((c, id) => c.Name = id?.ToString(), c => c.Name)
            .SetBoundsMethods<Control>((c, x, y) => { c.X = x; c.Y = y; }, (c, w, h) => { c.Width = w; c.Height = h; })
            .SetBoundsGetters<Control>(c => new UIElementLocation(c.X, c.Y), c => new UIElementSize(c.Width, c.Height))
            .SetAnchorsMethods<Control>((c, a) => c.Anchors = a, c => c.Anchors)
            .SetPaddingMethod<Control>((c, p) => c.Padding = p)
            .SetDockMethod<Control>((c, d) => c.Dock = d);

        public IEnumerable<IUIUniqueGenRuleItem> GenItems { get; } = new IUIUniqueGenRuleItem[]
        {
            new UIUniqueGenRulePanelItem<Panel, Control>((p, c) => p.Controls.Add(c), (p, c) => p.Controls.Remove(c), p => p.Controls.Clear()),
            new UIUniqueGenRuleItem<TextBox>()
                .SetBindingBehaviour("Committed", t => t.Text, (t, v) => t.Text = v?.ToString())
                .AddEventHandlerApplyer("Committed", (t, h) => t.Committed += h)
                .AddCustomProperty<string>("Caption", (t, v) => t.Caption = v, t => t.Caption),
            new UIUniqueGenRuleDataGridItem<DataGrid>()
                .SetRowMethods((g, ps) => g.Rows.Add(ps.ToList()), (g, ps) => g.Rows.Clear(), g => g.Rows.Count)
                .SetColumnsMethods((g, ps) => g.Columns.Add(ps[1].ToString()), (g, ps) => g.Columns.Clear(), g => g.Columns.Count)
                .SetCellValueAccessor((g, col, row, v) => g.Rows[row][col] = v, (g, col, row) => g.Rows[row][col])
                .SetColumnHeaderMethods((g, col, header) => g.Columns[col] = header.ToString(), (g, col) => g.Columns[col])
                .SetReadonlyColumnMethod((g, col, ro) => { })
                .SetColumnWidthMethod((g, col, w) => { })
                .SetAutoColumnWidthMethod((g, col, mode) => { })
                .SetDataChangedEventHandler((g, h) => g.DataChanged += h),
        };
    }
}
