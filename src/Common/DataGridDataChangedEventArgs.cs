/*
 * Carries the column, row and new value of one data-grid cell change as read-only properties, with
 * a ToString form for logging.
 */
using System;

namespace RalsaTia.Common
{
    public class DataGridDataChangedEventArgs : EventArgs
    {
        public DataGridDataChangedEventArgs(int column, int row, object value)
        {
            Column = column;
            Row = row;
            Value = value;
        }

        private DataGridDataChangedEventArgs()
        {
        }

        public int Column { get; }
        public int Row { get; }
        public object Value { get; }

        /// <summary>
        /// Example: column 2, row 5 and value 7 give "[EvArgs:DataGridDataChangedEventArgs]
        /// Column:2 Row:5 Value:7".
        /// </summary>
        public override string ToString() =>
            $"[EvArgs:{this.GetType().Name}] Column:{Column} Row:{Row} Value:{Value}";
    }
}
