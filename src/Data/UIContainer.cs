using System.Collections.Generic;

namespace RalsaTia.Data
{

  /// <summary>
  /// 芯片UI容器
  /// </summary>
  internal sealed class UIContainer
  {
    public UIContainer()
    {
      Elements = new List<UIElement>();
      Commands = new List<UICommandDataItem>();
    }

    #region 类的成员

    /// <summary>
    /// 名字
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// 布局起始X坐标
    /// </summary>
    public float OriginX { get; set; }

    /// <summary>
    /// 布局起始Y坐标
    /// </summary>
    public float OriginY { get; set; }

    /// <summary>
    /// 物体行中的每个项数量
    /// </summary>
    public int ItemsNumLine { get; set; }

    /// <summary>
    /// 布局类型
    /// </summary>
    public ELayoutType LayoutType { get; set; }

    /// <summary>
    /// 布局X方向间隔
    /// </summary>
    public float LayoutGapX { get; set; }

    /// <summary>
    /// 布局Y方向间隔
    /// </summary>
    public float LayoutGapY { get; set; }

    /// <summary>
    /// 网格模式宽度
    /// </summary>
    public float GridWidth { get; set; }

    /// <summary>
    /// 网格模式高度
    /// </summary>
    public float GridHeight { get; set; }

    /// <summary>
    /// 元素
    /// </summary>
    public List<UIElement> Elements { get; }

    /// <summary>
    /// 命令列表
    /// </summary>
    public List<UICommandDataItem> Commands { get; }
    #endregion

  }
}
