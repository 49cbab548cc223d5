/*
 * Returns a communication result: a success flag, a message and one payload object that is read
 * back as a chosen type.
 */
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    /// <summary>
    /// 通讯结果数据（包装一个Object）
    /// </summary>
    internal sealed class ResultData : IResultData
    {
        private readonly object data;

        public ResultData(bool successed, string msg, object data)
        {
            Successed = successed;
            Message = msg;
            this.data = data;
        }

        public bool Successed { get; }

        public string Message { get; }

        public T GetData<T>()
        {
            // A payload of another type, or a null payload, is reported to MessageCenter and
            // yields default(T), such as 0 for int.
            if (!(data is T anyData))
            {
                MessageCenter.PushMessageByType("获取数据的类型与返回数据的类型不一致", EMessageClass.Error);
                return default;
            }
            return anyData;
        }
    }
}
