using System;
using System.Collections.Generic;

namespace RalsaTia.Diagnostics
{
    /// <summary>
    /// 异常工厂：返回（不抛出）领域内使用的异常，调用方写作 throw Exceptions.X(...)
    /// </summary>
    internal static class Exceptions
    {
        /// <summary>
        /// Each factory returns the exception and never throws it.
        /// </summary>
        public static Exception ArgumentInvaild(string message, string paramName) => new ArgumentException(message, paramName);

        /// <summary>
        /// " Key:" and the key are appended to the message.
        /// </summary>
        public static Exception KeyNotFound(string message, string key) => new KeyNotFoundException(message + " Key:" + key);

        public static Exception InvalidOperation(string message) => new InvalidOperationException(message);

        public static Exception NullReference(string message, string name) => new NullReferenceException(message + " Name:" + name);

        /// <summary>
        /// Takes paramName first and message second, unlike ArgumentInvaild.
        /// </summary>
        public static Exception ArgumentNull(string paramName, string message) => new ArgumentNullException(paramName, message);

        public static Exception NotFound(string message) => new KeyNotFoundException(message);

        /// <summary>
        /// ChipDomainShellServices.Start 尚未调用
        /// </summary>
        public static Exception ServiceNotInit() => new InvalidOperationException("芯片域服务尚未初始化，请先调用 ChipDomainShellServices.Start()");

        /// <summary>
        /// The message-first arguments are swapped into the constructor's (paramName, message)
        /// order.
        /// </summary>
        public static Exception ArgumentOutOfRange(string message, string paramName) => new ArgumentOutOfRangeException(paramName, message);
    }
}
