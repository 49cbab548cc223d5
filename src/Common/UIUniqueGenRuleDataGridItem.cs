/*
 * Describes how to drive one concrete grid control class T through untyped calls: counting, adding
 * and clearing rows and columns, reading and writing cells, managing column headers, read-only
 * state and widths, and hooking a data-changed event. Each Set method converts strongly typed
 * delegates into object-based ones and returns this for chaining. Most wrappers quietly ignore an
 * object that is not a T, with getters returning 0, null or an empty string. The column wrappers
 * unpack their arguments by position from a params array.
 */
using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 表格数据网格项
    /// </summary>
    public sealed class UIUniqueGenRuleDataGridItem<T> : UIUniqueGenRuleItem<T>, IUIUniqueGenRuleDataGridItem
        where T : class
    {
        /// <summary>
        /// 获取行数方法
        /// </summary>
        public Func<object, int> RowsCountFunc { get; private set; }

        /// <summary>
        /// 获取列数方法
        /// </summary>
        public Func<object, int> ColumnsCountFunc { get; private set; }

        /// <summary>
        /// 获取添加行的方法
        /// </summary>
        public ParamsDelegate AddRowAction { get; private set; }

        /// <summary>
        /// 获取添加列的方法
        /// </summary>
        public ParamsDelegate AddColumnAction { get; private set; }

        /// <summary>
        /// 获取单元格值方法
        /// </summary>
        public Func<object, int, int, object> GetCellValueAction { get; private set; }

        /// <summary>
        /// 设置单元格的值方法
        /// </summary>
        public Action<object, int, int, object> SetCellValueAction { get; private set; }

        /// <summary>
        /// 获取清除列请求方法
        /// </summary>
        public ParamsDelegate ColumnsClearAction { get; private set; }

        /// <summary>
        /// 获取清除所有行请求方法
        /// </summary>
        public ParamsDelegate RowsClearAction { get; private set; }

        /// <summary>
        /// 获取列标题方法
        /// </summary>
        public ParamsFunc GetColumnHeaderFunc { get; private set; }
         
         
        /// <summary>
        /// 获取设置列标题方法
        /// </summary>
        public ParamsDelegate SetColumnHeaderAction { get; private set; }

        /// <summary>
        /// 获取设置列的只读状态方法
        /// </summary>
        public ParamsDelegate ReadonlyColumnAction { get; private set; }

        /// <summary>
        /// 获取设置单元宽度方法
        /// </summary>
        public ParamsDelegate ColumnWidthAction { get; private set; }

        /// <summary>
        /// 获取设置自动布局列的宽度请求方法
        /// </summary>
        public ParamsDelegate AutoColumnWidthAction { get; private set; }
 

        /// <summary>
        /// 获取数据项改变事件应用器
        /// </summary>
        public Action<object, DataGridDataChangedEventHandler> AddDataChangedEventHandlerMethod { get; private set; }

       
        /// <summary>
        /// 设置行方法
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetRowMethods(
            ParamsDelegate<T> addRowMethod,
            ParamsDelegate<T> rowsClearMethod,
            Func<T, int> getRowsCountMethod)
        {
            // The add and clear wrappers do nothing when the target is not a T; the params array
            // is passed through unchanged, so the meaning of its items is fixed by the supplied
            // delegates.
            AddRowAction = addRowMethod.ToNotGenericParamsDelegate();
            RowsClearAction = rowsClearMethod.ToNotGenericParamsDelegate();
            // For a non-T target the count is default(int), which is 0; the count delegate is
            // called without a null check, so it must be given.
            RowsCountFunc = getRowsCountMethod.ToNotGenericSourceFunc();
            return this;
        }

        /// <summary>
        /// 设置列方法
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetColumnsMethods(
            ParamsDelegate<T> addColumnMethod,
            ParamsDelegate<T> columnsClearMethod,
            Func<T, int> getColumnsCountMethod)
        {
            // Same conversions as for rows: a mismatched target is skipped and its column count
            // reads as 0.
            AddColumnAction = addColumnMethod.ToNotGenericParamsDelegate();
            ColumnsClearAction = columnsClearMethod.ToNotGenericParamsDelegate();
            ColumnsCountFunc = getColumnsCountMethod.ToNotGenericSourceFunc();
            return this;
        }

        /// <summary>
        /// 设置单元格值访问器集合
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetCellValueAccessor(SetDataGridValueDelegate<T> setCellValueAction, GetDataGridValueDelegate<T> getCellValueFunc)
        {
            // Uses the grid-specific overloads: the setter skips a non-T target and the getter
            // returns null for one; both forward the two ints and the value in the order they
            // arrive.
            SetCellValueAction = setCellValueAction.ToNotGenericSourceAction();
            GetCellValueAction = getCellValueFunc.ToNotGenericSourceFunc();
            return this;
        }

        /// <summary>
        /// 设置列标题访问器集合
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetColumnHeaderMethods(SetDataGridColumnHeaderDelegate<T> setColHeaderAction, GetDataGridColumnHeaderDelegate<T> getColHeaderFunc)
        {
            // ps[0] is the column index and ps[1] the header text, passed on as an object without
            // conversion; a non-T target is ignored.
            SetColumnHeaderAction = (dgv, ps) =>
             {
                 if (!(dgv is T))
                     return;
                 // Convert.ToInt32 accepts any convertible form, so 2, 2L or the string "2" all
                 // give column 2.
                 var colIndex = Convert.ToInt32(ps[0]);
                 var headerText = ps[1];
                 setColHeaderAction?.Invoke(dgv as T, colIndex, headerText);
             };

            // Expects ps[0] as the column index alone.
            GetColumnHeaderFunc = (dgv, ps) =>
            {
                // A non-T target gets an empty string rather than null; getColHeaderFunc has no
                // null check and must be supplied.
                if (!(dgv is T))
                    return string.Empty;
                var colIndex = Convert.ToInt32(ps[0]);
                return getColHeaderFunc.Invoke(dgv as T, colIndex);
            };

            return this;
        }

        /// <summary>
        /// 设置列只读状态的方法
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetReadonlyColumnMethod(
            SetDataGridColumnReadonlyDelegate<T> @delegate)
        {
            ReadonlyColumnAction = (dgv, ps) =>
            {
                if (!(dgv is T))
                    return;
                var colIndex = Convert.ToInt32(ps[0]);
                // ps[1] goes through Convert.ToBoolean, so true or the string "True" both mark the
                // column read-only, while "yes" throws a FormatException.
                var readonlyVal = Convert.ToBoolean(ps[1]);
                @delegate?.Invoke(dgv as T, colIndex, readonlyVal);
            };

            return this;
        }

        /// <summary>
        /// 设置列宽度设置方法
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetColumnWidthMethod(
             DataGridColumnWidthDelegate<T> @delegate)
        {
            ColumnWidthAction = (dgv, ps) =>
            {
                if (!(dgv is T))
                    return;
                var colIndex = Convert.ToInt32(ps[0]);
                // ps[1] becomes a whole-number width via Convert.ToInt32: a double 120.6 becomes
                // 121, and 120.5 rounds to even, giving 120.
                var width = Convert.ToInt32(ps[1]);
                @delegate?.Invoke(dgv as T, colIndex, width);
            };

            return this;
        }

        /// <summary>
        /// 设置自动列宽度
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetAutoColumnWidthMethod(
           SetDataGridAutoColumnWidthDelegate<T> @delegate)
        {
            AutoColumnWidthAction = (dgv, ps) =>
            {
                if (!(dgv is T))
                    return;
                var index = Convert.ToInt32(ps[0]);
                // ps[1] is turned into text and parsed as a member of
                // EDataGridColumnAutoWidthMode, so either an enum value or its name as a string
                // works; a name that is not a member makes Enum.Parse throw.
                var autoWidthMode = (EDataGridColumnAutoWidthMode)Enum.Parse(typeof(EDataGridColumnAutoWidthMode), ps[1].ToString());
                @delegate?.Invoke(dgv as T, index, autoWidthMode);
            };

            return this;
        }

        /// <summary>
        /// 设置数据改变事件处理程序
        /// </summary>
        public UIUniqueGenRuleDataGridItem<T> SetDataChangedEventHandler(
            Action<T, DataGridDataChangedEventHandler> evHandlerApplyer)
        {
            // The resulting applyer attaches the handler only when the target is a T.
            AddDataChangedEventHandlerMethod = evHandlerApplyer.ToNotGenericSourceAction();
            return this;
        }
    }
}
