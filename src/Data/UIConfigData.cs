/*
 * Holds UI configuration: a parameters object and a container list, both created in the
 * constructor and exposed without setters, so they are never null while their contents stay
 * changeable.
 */
using System.Collections.Generic;

namespace RalsaTia.Data
{

  /// <summary>
  /// UI配置数据
  /// </summary>
  internal class UIConfigData
  {
    public UIConfigData()
    {
      m_ConfigParams = new UIConfigParams();
      m_Containers = new List<UIContainer>();
    }

    readonly UIConfigParams m_ConfigParams;
    readonly List<UIContainer> m_Containers;


    /// <summary>
    /// UI 配置参数
    /// </summary>
    public UIConfigParams ConfigParams => m_ConfigParams;

    /// <summary>
    /// 容器
    /// </summary>
    public List<UIContainer> UIContainers => m_Containers;
  }
}
