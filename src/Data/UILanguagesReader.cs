/*
 * A reader class that has only an empty parameterless constructor.
 */
using Newtonsoft.Json;
using RalsaTia.Common;


namespace RalsaTia.Data
{
  /// <summary>
  /// 用户界面语言读取器
  /// </summary>
  internal sealed class UILanguagesReader
  {
    public UILanguagesReader()
    {

    }
  }
}
