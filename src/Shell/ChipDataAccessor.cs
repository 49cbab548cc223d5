/*
 * Gives shell code read and write access to a chip model's registers and properties. The model is
 * injected through SetChipModel on the shared instance exposed by Proto. Register calls forward to
 * RalsaTiaCore and property calls to ChipModel, so every method depends on SetChipModel having run
 * first.
 */
using RalsaTia.Common;
using RalsaTia.Core;
using RalsaTia.Data;
using System;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 芯片寄存器部分数据访问器.
    /// </summary>
    public sealed class ChipDataAccessor
    {
        private ChipModel innerChipModel;

        internal ChipDataAccessor()
        {
        }

        /// <summary>
        /// 获取寄存器值
        /// </summary>
        /// <param name="regName">寄存器组名称</param>
        /// <param name="regIndex">寄存器组的列号，若不实现多列寄存器组时请为<code>0</code></param>
        /// <param name="beginIndex">寄存器的开始域</param>
        /// <param name="endIndex">寄存器的结束域</param>
        /// <returns>当传入参数有误时或寄存器非法时抛出异常，查询寄存器结果成功时返回获得的寄存器值</returns>
        public object GetRegisterValue(string regName, int regIndex, byte beginIndex, byte endIndex)
        {
            // RalsaTiaCore takes regIndex before regName, the reverse of this method's parameter
            // order.
            return RalsaTiaCore.GetRegisterValue(innerChipModel, regIndex, regName, beginIndex, endIndex);
        }
        /// <summary>
        /// 设置寄存器值
        /// </summary>
        /// <param name="regName">寄存器组名称</param>
        /// <param name="regIndex">寄存器组的列号，若不实现多列寄存器组时请为<code>0</code></param>
        /// <param name="beginIndex">寄存器的开始域</param>
        /// <param name="endIndex">寄存器的结束域</param>
        /// <param name="regValue">要写入的寄存器值</param>
        /// <exception cref="System.ArgumentNullException"></exception>
        /// <exception cref="NullReferenceException"></exception>
        /// <exception cref="System.ArgumentOutOfRangeException"></exception>
        public void SetRegisterValue(string regName, int regIndex, byte beginIndex, byte endIndex, object regValue)
        {

            // Convert.ToUInt16 turns a null regValue into 0 and throws OverflowException outside 0
            // to 65535, for example for 70000. Strings are parsed as decimal.
            RalsaTiaCore.SetRegisterValue(innerChipModel, regIndex, regName, beginIndex, endIndex, Convert.ToUInt16(regValue));
        }


        /// <summary>
        /// 获得当前芯片属性的值
        /// </summary>
        /// <typeparam name="TPropertyValue">想要获得的属性值类型,数值A，并不是数值B</typeparam>
        /// <param name="route">像要获得的属性值的路由名，该名称需要在芯片属性域中声明。</param>
        /// <returns>想要获得的值，当获得错误时直接抛出异常</returns>
        public TPropertyValue GetPropertyValue<TPropertyValue>(string route)
        {
            // The route must be "group/name": "Power/Gain" reads group "Power" and name "Gain".
            // Segments after the second are ignored, and a route without '/' throws
            // IndexOutOfRangeException.
            string[] names = route.Split('/');
            object value = innerChipModel.GetPropertyValue(names[0], names[1], out _);
            return (TPropertyValue)ValueConvert.ConvertToSpecifiedTypeValue<TPropertyValue>(value);
        }

        /// <summary>
        /// 设置当前芯片属性的值
        /// </summary>
        /// <param name="route">你想修改的属性值路由，该路由需要在芯片属性域中声明.</param>
        /// <param name="propertyValue">想要修改成的值，该值必须是数值A，而不是数值B</param>
        public void SetPropertyValue(string route, object propertyValue)
        {
            string[] names = route.Split('/');
            innerChipModel.SetPropertyValue(names[0], names[1], propertyValue);
        }

        /// <summary>
        /// Proto always returns the same static instance. Code outside this assembly cannot create
        /// another one, because the constructor is internal.
        /// </summary>
        public static ChipDataAccessor Proto => chipDataAccessor;

        private static readonly ChipDataAccessor chipDataAccessor = new ChipDataAccessor();


        internal void SetChipModel(ChipModel chipModel)
        {
            innerChipModel = chipModel;
        }
    }
}
