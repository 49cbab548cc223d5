/*
 * Holds shared enums for grid column auto-width, message kinds, UI rule item kinds, anchoring,
 * layout and docking, receiver-card and protocol-proxy modes and value types, plus the
 * MessageCallback delegate. Some members are composites built from others, so their numbers are
 * not sequential.
 */
using RalsaTia.Data;
using System;

namespace RalsaTia {
    public delegate void MessageCallback(CommonMessage msg);            // 消息回调
    public enum EDataGridColumnAutoWidthMode {
        NotSet = 0,
        None = 1,
        AllCellsExceptHeader = 4,
        /// <summary>
        /// This refers to ColumnHeader, which is declared below; C# allows that, and the value is 4
        /// | 2 = 6.
        /// </summary>
        AllCells = AllCellsExceptHeader | ColumnHeader,
        ColumnHeader = 2,
        DisplayedCellsExceptHeader = 8,
        /// <summary>
        /// 8 | 2 = 10, meaning the displayed cells plus the header.
        /// </summary>
        DisplayedCells = DisplayedCellsExceptHeader | ColumnHeader,
        Fill = 16
    }
    /// <summary>
    /// MessageCenter.PushMessageByType takes these values, for example Error for a failed download
    /// and Information for an invalid layout setting.
    /// </summary>
    internal enum EMessageClass {       // 消息类型.
        Error,          // 错误
        Information,    // 信息
        Exclamation,    // Exclamation
        Assert,         // 断言
        ChipPropertyChanged,
    }
    internal enum EUIRuleItemTypes {    // UI元素规格模板类型.
        Normal,         // 一般规格元素
        Panel,          // 含有布局信息的元素
        DataGrid,       // 表格元素
    }
    /// <summary>
    /// 锚定方向枚举：竖直方向：上、下；水平方向：左、右
    /// </summary>
    [Flags]
    public enum EAnchors {
        Top = 1,            // 锚定上
        Bottom = 2,         // 锚定下
        Left = 4,           // 锚定左
        Right = 8,          // 锚定右
        Default = Top | Left,
        All = 0,
    }
    /// <summary>
    /// 布局类型枚举：自动、自定义、填满容器、网格布局
    /// </summary>
    public enum ELayoutType {
        Auto,           // 自动布局
        Custom,         // 自定义布局
        Fill,           // 填满容器
        Grid,           // 网格布局
    }
    public enum EChipDomainRecvcardUsingMode {
        Prototype,          // 使用原型
        CommandsCollection, // 使用命令
    }
    public enum EDockStyle { None, Top, Bottom, Left, Right, Fill }
    public enum EProtocolProxyMethodsType {
        UserDefine,     // 用户自定义
        APIInject,      // 调用API注入
    }
    public enum EValueTypes {
        Int,
        Long,
        Single,
        Double,
        Byte,
        Short,
        UInt,
        UShort,
        ULong,
        Boolean,
        Undefined
    }
}
