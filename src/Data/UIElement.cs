using System.Collections.Generic;
using Newtonsoft.Json;
using RalsaTia.Common;

namespace RalsaTia.Data
{

  /// <summary>
  /// UI元素
  /// </summary>
  public sealed class UIElement
  {
    public UIElement()
    {
      Commands = new List<string>();
      CustomValues = new List<ConfigValue>();
      Elements = new List<UIElement>();
    }

    #region 类的成员

    /// <summary>
    /// 名字
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 元素类型
    /// </summary>
    public string ElementType { get; set; }

    /// <summary>
    /// 自定义值
    /// </summary>
    public List<ConfigValue> CustomValues { get; }

    /// <summary>
    /// 命令
    /// </summary>
    public List<string> Commands { get; }

    /// <summary>
    /// 路由绑定
    /// </summary>
    public string RouteBinding { get; set; }

    /// <summary>
    /// 水平坐标
    /// </summary>
    [JsonIgnore]
    public float X { get; internal set; }

    /// <summary>
    /// 垂直坐标值
    /// </summary>
    [JsonIgnore]
    public float Y { get; internal set; }

    /// <summary>
    /// 宽度
    /// </summary>
    [JsonIgnore]
    public float Width { get; internal set; }

    /// <summary>
    /// 高度
    /// </summary>
    [JsonIgnore]
    public float Height { get; internal set; }

    /// <summary>
    /// 锚定方式
    /// </summary>
    [JsonIgnore]
    public EAnchors Anchors { get; internal set; }

    /// <summary>
    /// 边距
    /// </summary>
    [JsonIgnore]
    public UIElementPadding Padding { get; internal set; }

    /// <summary>
    /// 停靠样式
    /// </summary>
    [JsonIgnore]
    public EDockStyle Dock { get; internal set; }

    /// <summary>
    /// 内部子元素
    /// </summary>
    [JsonIgnore] public List<UIElement> Elements { get; }
    #endregion
  }
}
