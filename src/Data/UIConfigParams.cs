namespace RalsaTia.Data
{
  /// <summary>
  /// UI配置参数
  /// </summary>
  internal class UIConfigParams
  {
    public UIConfigParams()
    {
      DefaultParams = new UIConfigParamsDefault();
    }
    /// <summary>
    /// 默认参数
    /// </summary>
    public UIConfigParamsDefault DefaultParams { get; }

    /// <summary>
    /// UI配置引用
    /// </summary>
    public UIConfigReference UIReference { get; set; }

    /// <summary>
    /// 语言解析器名字
    /// </summary>
    public string LanguageReaderName { get; set; }
  }


  /// <summary>
  /// UI配置引用
  /// </summary>
  internal struct UIConfigReference
  {
    /// <summary>
    /// 引用的名字
    /// </summary>
    public string ReferenceName { get; set; }
  }
}
