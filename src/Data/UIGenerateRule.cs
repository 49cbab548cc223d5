using System;
using System.Collections.Generic;
using RalsaTia.Common;

namespace RalsaTia.Data
{

  /// <summary>
  /// UI生成规则
  /// </summary>
  internal sealed class UIGenerateRule
  {
    public UIGenerateRule(string name, ChipUIEngineCommonSettingItem commonSettingItem)
    {
      RuleName = name;
      CommonSettingItem = commonSettingItem;
    }

    /// <summary>
    /// Keyed by element type name; looking up a type with no entry throws, so DefaultDataGridRule
    /// or a prior check must cover missing types.
    /// </summary>
    readonly Dictionary<string, UIGenerateRuleItem> m_RuleItems = new Dictionary<string, UIGenerateRuleItem>();

    #region 类的成员

    /// <summary>
    /// 规则名字
    /// </summary>
    public string RuleName { get; }

    /// <summary>
    /// 默认表格规则
    /// </summary>
    public UIGenerateRuleItem DefaultDataGridRule { get; set; }

    /// <summary>
    /// 规则项集合
    /// </summary>
    public Dictionary<string, UIGenerateRuleItem> RuleItems => m_RuleItems;

    /// <summary>
    /// 芯片UI引擎设置项
    /// </summary>
    public ChipUIEngineCommonSettingItem CommonSettingItem { get; }
    #endregion
  }


  /// <summary>
  /// UI生成规则项
  /// </summary>
  internal class UIGenerateRuleItem
  {
    public UIGenerateRuleItem(Type genControlType, string name)
    {
      GenControlType = genControlType;
      GenControlName = name;
      EventRegistersMap = new Dictionary<string, EventRegisterItem>();
      PropAccessorsMap = new Dictionary<string, PropertyAccessor>();
    }

    #region 类的成员

    /// <summary>
    /// 元素类型
    /// </summary>
    public Type GenControlType { get; }

    /// <summary>
    /// 名字
    /// </summary>
    public string GenControlName { get; }

    /// <summary>
    /// 面板添加对应动作
    /// </summary>
    public BetweenObjectsAction PanelAddAct { get; internal set; }

    /// <summary>
    /// 面板移除对应动作
    /// </summary>
    public BetweenObjectsAction PanelRemAct { get; internal set; }

    /// <summary>
    /// 面板清空动作
    /// </summary>
    public Action<object> PanelClearAct { get; internal set; }

    /// <summary>
    /// 事件注册映射表
    /// </summary>
    public Dictionary<string, EventRegisterItem> EventRegistersMap { get; }

    /// <summary>
    /// 属性赋值器集合
    /// </summary>
    public Dictionary<string, PropertyAccessor> PropAccessorsMap { get; }

    /// <summary>
    /// 规则项类型
    /// </summary>
    public EUIRuleItemTypes RuleItemType { get; internal set; }

    /// <summary>
    /// 执行动作
    /// </summary>
    public Action<object> PerformAction { get; internal set; }

    /// <summary>
    /// UI引擎绑定项
    /// </summary>
    public UIBindingBehaviourItem BindingBehaviourItem { get; internal set; }

    /// <summary>
    /// 数据表格设置列头方法
    /// </summary>
    public ParamsDelegate DataGridSetColumnHeaderAct { get; internal set; }

    /// <summary>
    /// 数据表格获取列头方法
    /// </summary>
    public ParamsFunc DataGridGetColumnHeaderAct { get; internal set; }

    /// <summary>
    /// 数据表格添加行方法
    /// </summary>
    public ParamsDelegate DataGridAddRowAct { get; internal set; }

    /// <summary>
    /// 数据表格清空行 方法
    /// </summary>
    public ParamsDelegate DataGridRowsClearAct { get; internal set; }

    /// <summary>
    /// 数据表格添加列方法
    /// </summary>
    public ParamsDelegate DataGridAddColumnAct { get; internal set; }

    /// <summary>
    /// 数据表格清空列方法
    /// </summary>
    public ParamsDelegate DataGridColumnsClearAct { get; internal set; }

    /// <summary>
    /// 数据表格设置列是否只读方法
    /// </summary>
    public ParamsDelegate DataGridColumnReadonlyAct { get; internal set; }

    /// <summary>
    /// 数据表格获取行数方法
    /// </summary>
    public Func<object, int> DataGridRowsCountAct { get; internal set; }

    /// <summary>
    /// 数据表格获取列数方法
    /// </summary>
    public Func<object, int> DataGridColumnsCountAct { get; internal set; }

    /// <summary>
    /// 数据表格列宽设置
    /// </summary>
    public ParamsDelegate DataGridColumnWidthAct { get; internal set; }

    /// <summary>
    /// 数据表格自动列宽设置
    /// </summary>
    public ParamsDelegate DataGridAutoColumnWidthAct { get; internal set; }

    /// <summary>
    /// 数据改变事件添加方法
    /// </summary>
    public Action<object, DataGridDataChangedEventHandler> AddDataChangedEventHandlerMethod { get; internal set; }

    /// <summary>
    /// 数据表格获取单元格值方法
    /// </summary>
    public Func<object, int, int, object> DataGridGetCellValueMethod { get; internal set; }

    /// <summary>
    /// 数据表格设置单元格值方法
    /// </summary>
    public Action<object, int, int, object> DataGridSetCellValueMethod { get; internal set; }
    #endregion
  }
}
