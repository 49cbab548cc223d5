/*
 * Identifies a bit range within a register by its type name and index; RegisterRangeValueItem adds
 * a settable value, which defaults to a boxed 0.
 */
using System;
using RalsaTia.Common;

namespace RalsaTia.Data
{
  /// <summary>
  /// 寄存器Range项
  /// </summary>
  class RegisterRangeItem:IEquatable<RegisterRangeItem>
  {
    public RegisterRangeItem(string registerType,int regIndex , byte bitMin,byte bitMax)
    {
      RegisterType = registerType;
      RegisterIndex = regIndex;
      BitRange = new CustomRange(bitMin, bitMax);
    }
    #region 类的成员

    /// <summary>
    /// 寄存器类型
    /// </summary>
    public string RegisterType { get; private set; }

    /// <summary>
    /// 寄存器序号
    /// </summary>
    public int RegisterIndex { get; private set; }

    /// <summary>
    /// Bit范围
    /// </summary>
    public CustomRange BitRange { get; private set; }

    #endregion

    #region 类的方法

    public bool Equals(RegisterRangeItem other)
    {
      // Only the type and index are compared and BitRange is ignored, so type "R" index 3 with
      // bits 0 to 3 equals type "R" index 3 with bits 4 to 7.
      return RegisterType.Equals(other.RegisterType) && RegisterIndex.Equals(other.RegisterIndex);
    }

    public override string ToString()=> $"RegIndex:{RegisterIndex} RegType:{RegisterType} BitRange:{BitRange}";

    #endregion
  }

  /// <summary>
  /// 寄存器带值范围项
  /// </summary>
  internal class RegisterRangeValueItem : RegisterRangeItem
  {
    public RegisterRangeValueItem(string registerType, int regIndex, byte bitMin, byte bitMax, object val)
      : base(registerType, regIndex, bitMin, bitMax)
    {
      Value = val;
    }
    public RegisterRangeValueItem(string registerType, int regIndex, byte bitMin, byte bitMax)
      : this(registerType, regIndex, bitMin, bitMax, 0) { }

    public object Value { get; set; }
  }
}
