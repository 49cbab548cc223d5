/*
 * Collects register-value converter sets for chips. Each AddRegisterConverters call runs the
 * callback on a fresh context and records its chip id, version and converter tuples as one item,
 * even when the callback is null. It returns this, so calls can be chained.
 */
using RalsaTia.Common;
using System;
using System.Collections.Generic;


namespace RalsaTia.Shell
{
    public sealed class ChipPropertiesInteropConfigs
    {
        internal readonly List<ChipConvertersItem> _ChipConvertersItems = new List<ChipConvertersItem>();

        /// <summary>
        /// 添加属性获取与设置时调用的转化函数
        /// </summary>
        /// <param name="context">一个包含带回调的方法，是上传A或B形值的操作，在这个回调中如果是读取即将读取A值，否则写入B值</param>
        /// <returns>对象本身</returns>
        public ChipPropertiesInteropConfigs AddRegisterConverters(Action<IChipPropertiesInteropContext> context)
        {
            RegisterValueInteropContext interop = new RegisterValueInteropContext();
            context?.Invoke(interop);

            _ChipConvertersItems.Add(
                new ChipConvertersItem(
                    interop.ChipId,
                    interop.ChipVersion,
                    interop.ConvFunctionTuples
                    ));
            return this;
        }

    }
}
