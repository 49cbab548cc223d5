/*
 * Pairs a PropertyFieldKey with a list of object-to-object function pairs; the list reference is
 * stored exactly as passed in.
 */
using System;
using System.Collections.Generic;
using RalsaTia.Common;

namespace RalsaTia.Data
{

  /// <summary>
  /// 寄存器转换器
  /// </summary>
  internal sealed class RegisterConverter
  {
    public RegisterConverter(PropertyFieldKey propertyFieldKey, List<Tuple<Func<object, object>, Func<object, object>>> convFunctionTuples)
    {
      PropertyFieldKey = propertyFieldKey;
      ConvFunctionTuples = convFunctionTuples;
    }

    public PropertyFieldKey PropertyFieldKey { get; }

    public List<Tuple<Func<object , object>, Func<object, object>>> ConvFunctionTuples { get; }
  }
}
