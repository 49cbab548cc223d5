/*
 * Fills objects from the properties of a loaded ChipModel. DataConstructorInternal looks up the
 * model in DataContainer by chip id and version. Constructor then walks its IDataConstructorItem
 * list, fetches each item's value by field and property name, and passes it to that item's Apply.
 * Values in the "chipheader" field are read from the header through a fixed table, and the others
 * from the model's PropertyMapField; DValue wrappers are unwrapped to their Value first.
 * DataConstructorItem<TSource> stores getter and setter delegates, set fluently, and checks the
 * source type before invoking them.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using RalsaTia.Common;
using RalsaTia.Diagnostics;


namespace RalsaTia.Data
{
  /// <summary>
  /// 属性解析器私有类
  /// </summary>
  internal class DataConstructorInternal
  {
    /// <summary>
    /// The model is looked up immediately and may be null when none is registered; Constructor and
    /// both getters then throw until AttachChipModel finds a model.
    /// </summary>
    public DataConstructorInternal(int chipID, Type targetDataType, string chipVersion,
                                   params IDataConstructorItem[] dataConstructorMappingItems)
    {
      m_ChipId = chipID;
      m_TargetType = targetDataType;
      m_ChipVersion = chipVersion;
      m_ConstructorMappingItems.AddRange(dataConstructorMappingItems);
      innerChipModel = DataContainer.GetChipModel(ChipId,chipVersion);
    }

    private int m_ChipId;

    /// <summary>
    /// 芯片模型
    /// </summary>
    ChipModel innerChipModel;

    readonly Type m_TargetType;
    private string m_ChipVersion;
    /// <summary>
    /// Items are applied in the order given to the constructor.
    /// </summary>
    readonly List<IDataConstructorItem> m_ConstructorMappingItems = new List<IDataConstructorItem>();

    /// <summary>
    /// 依附芯片模型
    /// </summary>
    /// <param name="chipId"></param>
    /// <param name="chipVersion"></param>
    public bool AttachChipModel(int chipId,string chipVersion)
    {
      // The id and version are stored even when the lookup fails; the return value tells whether a
      // model was found.
      m_ChipId = chipId;
      m_ChipVersion = chipVersion;
      innerChipModel = DataContainer.GetChipModel(m_ChipId, m_ChipVersion);
      return innerChipModel != null;
    }

    public int ChipId => m_ChipId;
    public Type TargetType => m_TargetType;

    public string ChipVersion => m_ChipVersion;

    /// <summary>
    /// Maps header property names to accessors on ChipModel.Header; ChipId yields a boxed int, and
    /// the other entries yield the header's stored values.
    /// </summary>
    static readonly Dictionary<string, Func<ChipModel, object>> _ChipModelHeaderInfosMap =
      new Dictionary<string, Func<ChipModel, object>>()
      {
        {"Name",chip=>chip.Header.Name},
        {"Desc",chip=>chip.Header.Desc},
        {"ChipId",chip=>chip.Header.Id},
        {"Version",chip=>chip.Header.Version},
        {"Comments",chip=>chip.Header.Comments}
      };

    #region 构造方法接口函数
    /// <summary>
    /// 构造方法
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public void Constructor(object source)
    {
      // The assertion flags a missing model in debug output, and the throw stops the call in every
      // build.
      Debug.Assert(innerChipModel != null, "未能寻找到芯片模型。");
      if (innerChipModel == null)
      {
        throw new ArgumentNullException("未能寻找到芯片模型");
      }

      foreach (var item in m_ConstructorMappingItems)
      {
        // Properties that cannot be found are logged by GetPropertyValue and skipped, so those
        // items leave the target unchanged.
        if (GetPropertyValue(item.PropFieldKey, out object val))
        {
          var arg = val;
          var dval = val as DValue;
          if (dval != null)
          {
            // Property-map values that are DValue are passed as their raw Value, while header
            // values are passed as they are.
            arg = dval.Value;
          }
          //使用指定的函数进行转换
          item.Apply(source, arg);
        }
      }
    }

    #endregion

    /// <summary>
    /// 获取属性值
    /// </summary>
    /// <param name="propertyFieldKey">属性域值对</param>
    /// <returns>属性默认值</returns>
    public bool GetPropertyValue(PropertyFieldKey propertyFieldKey, out object resObj)
    {
      if (innerChipModel == null)
      {
        throw new ArgumentNullException("芯片模型为空");
      }
      resObj = null;
      var fieldsMap = innerChipModel.PropertyMapField;
      // Header properties are resolved before PropertyMapField is consulted, because no
      // "chipheader" map exists there: RegChipModelOtherProperties skips that tag.
      if (propertyFieldKey.FieldName.Equals("chipheader"))
      {
        if (_ChipModelHeaderInfosMap.ContainsKey(propertyFieldKey.PropertyName))
        {
          resObj=_ChipModelHeaderInfosMap[propertyFieldKey.PropertyName]
    (innerChipModel);
          return true;
        }
        else
        {
          Debug.Log("未能寻找到芯片头部信息 属性名为[" + propertyFieldKey.PropertyName + "] 的属性。");
          return false;
        }
      }

      if (!fieldsMap.ContainsKey(propertyFieldKey.FieldName))
      {
        Debug.Log("未能寻找到属性域名为[" + propertyFieldKey.FieldName + "]的属性域。");
        return false;
      }
      if (!fieldsMap[propertyFieldKey.FieldName].ContainsKey(propertyFieldKey.PropertyName))
      {
        Debug.Log("未能寻找到属性域名为[" + propertyFieldKey.FieldName + "] 属性名为[" + propertyFieldKey.PropertyName + "] 的属性。");
        return false;
      }
      // The stored object, typically a DValue, is returned unconverted; Constructor unwraps it.
      resObj = fieldsMap[propertyFieldKey.FieldName][propertyFieldKey.PropertyName];
      return true;
    }

    /// <summary>
    /// 获取泛型参数
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="propertyFieldKey"></param>
    /// <returns></returns>
    public T GetPropertyValueGeneric<T>(PropertyFieldKey propertyFieldKey)
    {
      if (innerChipModel == null)
      {
        throw new ArgumentNullException("芯片模型为空");
      }
      // Unlike GetPropertyValue, this variant throws instead of returning false: an unknown header
      // name gives KeyNotFoundException, and a mismatched T gives InvalidCastException, for
      // example ChipId read as string.
      if (propertyFieldKey.FieldName.Equals("chipheader"))
      {
        return (T)_ChipModelHeaderInfosMap[propertyFieldKey.PropertyName](innerChipModel);
      }
      var fieldsMap = innerChipModel.PropertyMapField;
      if (!fieldsMap.ContainsKey(propertyFieldKey.FieldName))
      {
        throw new KeyNotFoundException("未能寻找到属性域名为[" + propertyFieldKey.FieldName + "]的属性域。");
      }
      if (!fieldsMap[propertyFieldKey.FieldName].ContainsKey(propertyFieldKey.PropertyName))
      {
        throw new KeyNotFoundException("未能寻找到属性域名为[" + propertyFieldKey.FieldName + "] 属性名为[" + propertyFieldKey.PropertyName + "] 的属性。");
      }
      return fieldsMap[propertyFieldKey.FieldName].Get<T>(propertyFieldKey.PropertyName);
    }
  }

  /// <summary>
  /// 芯片数据定义项
  /// </summary>
  /// <typeparam name="TSource"></typeparam>
  internal sealed class DataConstructorItem<TSource> : IDataConstructorItem where TSource : class
  {
    /// <summary>
    /// Both delegates may stay null: with no setter, Apply does nothing, and with no getter,
    /// GetValue throws.
    /// </summary>
    internal Func<TSource, object> _Getter;
    internal Action<TSource, object> _Setter;

    internal DataConstructorItem(PropertyFieldKey propFieldKey, Type valueType)
    {
      PropFieldKey = propFieldKey;
      ValueType = valueType;
    }

    #region IConstructorIterm接口成员

    public PropertyFieldKey PropFieldKey { get; private set; }

    public Type ValueType { get; private set; }

    /// <summary>
    /// 应用到指定源对象
    /// </summary>
    /// <typeparam name="TParam"></typeparam>
    /// <param name="source"></param>
    /// <param name="param"></param>
    public void Apply<TParam>(object source, TParam param)
    {
      // A source of the wrong type throws InvalidCastException, whereas Match reports the same
      // check as a bool.
      if (source is TSource)
      {
        _Setter?.Invoke(source as TSource, param);
      }
      else
      {
        throw new System.InvalidCastException("无效的源类型");
      }
    }

    /// <summary>
    /// 获取指定源对象的值
    /// </summary>
    /// <typeparam name="TValue"></typeparam>
    /// <param name="source"></param>
    /// <returns></returns>
    public TValue GetValue<TValue>(object source)
    {
      if (source is TSource)
      {
        // A null result from the getter, or a missing getter, fails the is-check and throws, even
        // when TValue is a reference type.
        var val = _Getter?.Invoke(source as TSource);
        if (val is TValue)
        {
          return (TValue)val;
        }
        else
        {
          throw new System.InvalidCastException("无效的属性类型");
        }
      }
      else
      {
        throw new System.InvalidCastException("无效的源类型");
      }
    }

    /// <summary>
    /// 判断指定源对象是否匹配
    /// </summary>
    /// <param name="source"></param>
    /// <returns></returns>
    public bool Match(object source)
    {
      return source is TSource;
    }

    #endregion


    /// <summary>
    /// Returns this so that UseGetter and UseSetter can be chained.
    /// </summary>
    internal DataConstructorItem<TSource> UseGetter(Func<TSource, object> getter)
    {
      _Getter = getter;
      return this;
    }

    internal DataConstructorItem<TSource> UseSetter(Action<TSource, object> setter)
    {
      _Setter = setter;
      return this;
    }
  }
}
