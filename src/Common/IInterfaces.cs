/*
 * Defines the contracts for calculators, named commands, protocol proxies, result data and
 * rule-driven UI generation. A protocol proxy finds an IProtocolCommand by name, and that
 * command's Execute returns an IResultData carrying a success flag, a message and typed data. The
 * UI interfaces expose each grid or panel operation as a delegate that takes the control as
 * object. This lets a generator drive controls through these accessors without depending on their
 * concrete types.
 */
using RalsaTia.Data;
using System;
using System.Collections.Generic;

namespace RalsaTia.Common {
    /// <summary>
    /// Kinds of parameter: constant, route, operator or register.
    /// </summary>
    public enum EParamTypes {         // 参数类型.
        Const, Route, Operator, Register,
    }
    public interface ICalculator {  // 计算器接口.
        decimal Calc(params decimal[] decimals);    // 计算
    }
    public interface ICommand {     // 命令接口.
        string Name { get; set; } // 名称
        void Execute(params object[] objects);      // 执行.
    }
    public interface ICommandsCollection {
        List<ICommand> Commands { get; }
    }
    public interface IProtocolCommand : ICommand {
        /// <summary>
        /// An implementer has to provide both this overload and ICommand's void Execute(params
        /// object[]); only this one returns a result.
        /// </summary>
        IResultData Execute(object source, params object[] objects);
    }
    public interface IProtocolProxy {
        string Name { get; }        // 名称.
        IProtocolCommand GetCommand(string cmdName);
    }
    // 返回数据实体接口.
    public interface IResultData {
        bool Successed { get; }
        string Message { get; }
        /// <summary>
        /// The type T has to match what the implementation stored; the conversion rule is left to
        /// each implementer.
        /// </summary>
        T GetData<T>();
    }
    /// <summary>
    /// UI规格节点属性访问器.
    /// </summary>
    public interface IUIUniqueGenRuleDataGridItem {
        /// <summary>
        /// Like the other accessors here, this one receives the grid control as object.
        /// </summary>
        Func<object, int> RowsCountFunc { get; }    // 行数读取方法.
        Func<object, int> ColumnsCountFunc { get; } // 列数读取方法.
        ParamsDelegate AddRowAction { get; }    // 单行添加方法.
        ParamsDelegate AddColumnAction { get; } // 单列添加方法.
        Func<object, int, int, object> GetCellValueAction { get; }  // Cell值读取方法.
        Action<object, int, int, object> SetCellValueAction { get; }// Cell值设置方法.
        ParamsFunc GetColumnHeaderFunc { get; }   // Column表头获取方法.
        ParamsDelegate SetColumnHeaderAction { get; } // 表头设置方法.
        ParamsDelegate ColumnsClearAction { get; }  // 列清除方法.
        ParamsDelegate RowsClearAction { get; } // 行清除方法.
        ParamsDelegate ReadonlyColumnAction { get; }  // Column只读状态设置方法.
        ParamsDelegate ColumnWidthAction { get; }   // Column宽度设置方法.
        ParamsDelegate AutoColumnWidthAction { get; }   // Column自动宽度设置方法.
        /// <summary>
        /// Receives the grid control and the handler to attach for cell-value changes.
        /// </summary>
        Action<object, DataGridDataChangedEventHandler> AddDataChangedEventHandlerMethod { get; }  // Cell值改变事件注册方法.
    }

    /// <summary>
    /// 自定义规则UI元素.
    /// </summary>
    public interface IUIUniqueGenRuleItem {
        string ControlName { get; }   // 控件名
        Type ControlType { get; }     // 控件类型
        /// <summary>
        /// Runs against the control passed in as object.
        /// </summary>
        Action<object> PerformAction { get; }   // UI行为预定义 或 用户自定义.
        List<EventHanderApplyItem> EventHanderApplyers { get; }   // 事件处理器预定义
        UIBindingBehaviourItem BindingBehaviourItem { get; }      // 数据绑定预定义
        /// <summary>
        /// Keyed by property name as a string.
        /// </summary>
        Dictionary<string, PropertyAccessor> PropertiesAccessors { get; }  // 控件属性专用访问器.
    }
    /// <summary>
    /// 自定义布局规则UI元素.
    /// </summary>
    public interface IUIUniqueGenRulePaneltem {
        /// <summary>
        /// Each action receives two objects, for example a container and the element being added or
        /// removed.
        /// </summary>
        BetweenObjectsAction PanelAddAction { get; }        // 容器添加方法.
        BetweenObjectsAction PanelRemoveAction { get; }     // 容器移除方法.
        Action<object> PanelClearAction { get; }            // 容器清除方法.
    }
}
