/*
 * Holds one register address, given by name, index and two sub-indexes, together with a value. The
 * value is accepted only as ushort or byte; anything else logs an error and keeps the previous
 * value.
 */
using RalsaTia.Core;
using RalsaTia.Data;
using RalsaTia.Common;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 寄存器数据设置器
    /// </summary>
    /// <typeparam name="T">寄存器值</typeparam>
    internal sealed class RegisterDataSetter<T> : IRegisterDataSetter<T>, IRegisterDataAccessorBase
    {
        private T m_Value;
        #region 属性声明
        public string RegName { get; set; }
        public int RegIndex { get; set; }
        public int Index1 { get; set; }
        public int Index2 { get; set; }
        public T Value 
        {
            get { return this.m_Value; }
            set 
            {
                // Only an incoming ushort or byte is stored.
                if (!(value is ushort || value is byte)) MessageCenter.PushMessageByType("设置的寄存器值无效", EMessageClass.Error);
                else this.m_Value = value;
            }
        }
        /// <summary>
        /// Also true when T is ushort and nothing has been set yet, since the default 0 is a
        /// ushort.
        /// </summary>
        public bool IsVaildValue => this.Value is ushort || this.Value is byte;
        #endregion
    }
}
