using System;
using System.Collections.Generic;
using RalsaTia;
using RalsaTia.Common;

namespace RalsaTia.Tests.Host
{
    /// <summary>
    /// Small host controls, as a host program's UI toolkit would give them.
    /// </summary>
    public class HostControl
    {
        public string Name { get; set; }
        public float X { get; set; }
        public float Y { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
        public EAnchors Anchors { get; set; }
        public UIElementPadding Padding { get; set; }
        public EDockStyle Dock { get; set; }
        public bool IsDisposed { get; set; }
        public HostPanel Parent { get; private set; }
        public event CustomEventHandler ParentChanged;

        internal void SetParent(HostPanel parent)
        {
            Parent = parent;
            ParentChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class HostPanel : HostControl
    {
        public List<HostControl> Controls { get; } = new List<HostControl>();

        /// <summary>Adds a child; like a desktop toolkit, the child raises ParentChanged.</summary>
        public void Add(HostControl control)
        {
            Controls.Add(control);
            control.SetParent(this);
        }
    }

    public class HostTextBox : HostControl
    {
        public string Text { get; set; }
        public string Caption { get; set; }
        public event CustomEventHandler Committed;

        /// <summary>The user types a value and commits it.</summary>
        public void Commit(string text)
        {
            Text = text;
            Committed?.Invoke(this, EventArgs.Empty);
        }
    }

    public class HostButton : HostControl
    {
        public string Caption { get; set; }
        public event CustomEventHandler Click;

        public void PerformClick() => Click?.Invoke(this, EventArgs.Empty);
    }

    public class HostDataGrid : HostControl
    {
        public List<string> Columns { get; } = new List<string>();
        public List<List<object>> Rows { get; } = new List<List<object>>();
        public HashSet<int> ReadonlyColumns { get; } = new HashSet<int>();
        public event DataGridDataChangedEventHandler DataChanged;

        /// <summary>The user edits a cell.</summary>
        public void EditCell(int column, int row, string text)
        {
            Rows[row][column] = text;
            DataChanged?.Invoke(this, new DataGridDataChangedEventArgs(column, row, text));
        }
    }

    /// <summary>The grid of the register part of multi-instance model 0: its Name is the designer's element type.</summary>
    public class PART_REGISTERS_INST0 : HostDataGrid
    {
    }
}
