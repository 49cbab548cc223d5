/*
 * Pairs a protocol method name with a request function, and defines the SimpleResult value that
 * such functions return. SetRequestFunc accepts a function with a typed result and stores a
 * wrapper that boxes the result to object. Items with different result types can therefore be
 * called through one ResultFunc signature. It returns the item itself so that setup calls can be
 * chained.
 */
using System;
using RalsaTia.Common;

namespace RalsaTia.Common
{
    /// <summary>
    /// 自定义协议项（作为协议资源表中的表项）
    /// </summary>
    public sealed class CustomProtocolMethodItem
    {
        public CustomProtocolMethodItem(string name)
        { Name = name; }
        public string Name { get; }
        public CustomProtocolMethodItem SetRequestFunc<TResult>(Func<object, object[], SimpleResult<TResult>> resultFunc)
        {
            // Throws before anything is stored, so ResultFunc stays null until a function that is
            // not null is set.
            if (resultFunc is null)
                throw Diagnostics.Exceptions.ArgumentNull(nameof(resultFunc), "构造协议方法项的参数为空");

            ResultFunc = (src, objs) =>
            {
                // The typed function runs each time the wrapper is called, and its success flag
                // and message are copied unchanged.
                var simpResult = resultFunc(src, objs);
                return new SimpleResult<object>(simpResult.Successed, simpResult.Message, simpResult.Result);
            };
            return this;
        }
        internal Func<object, object[], SimpleResult<object>> ResultFunc { get; private set; }
    }

    /// <summary>
    /// 简单结果
    /// </summary>
    /// <typeparam name="TResult">结果类型</typeparam>
    public struct SimpleResult<TResult>
    {

        /// <summary>
        /// 简单结果
        /// </summary>
        /// <param name="successed">是否成功</param>
        /// <param name="message">信息</param>
        /// <param name="result">结果</param>
        public SimpleResult(bool successed, string message, TResult result)
        {
            Successed = successed;
            Message = message;
            Result = result;
        }

        /// <summary>
        /// 指示结果是否成功
        /// </summary>
        public bool Successed { get; }

        /// <summary>
        /// 信息
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// 结果
        /// </summary>
        public TResult Result { get; }
    }
}
