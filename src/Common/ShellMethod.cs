/*
 * Names a delegate and calls it with an argument array. The call either returns the raw object or
 * converts it with ValueConvert to a requested type.
 */
using System;
using System.Text;
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    public sealed class ShellMethod
    {     
        private readonly ShellMethodConstructDelegate _delegate;
        public ShellMethod(string name, ShellMethodConstructDelegate @delegate)
        {
            Name = name;
            _delegate = @delegate;
        }

        public string Name { get; }

        /// <summary>
        /// Returns null when no delegate was set.
        /// </summary>
        public object Call(params object[] args) => _delegate?.Invoke(args);

        public T Call<T>(params object[] args)
        {
            var invokeResult = _delegate?.Invoke(args);
            try
            {
                // Only InvalidCastException is caught. It is reported with the method name, the
                // target and returned types, the returned value and each argument, and default(T)
                // is returned; other exceptions propagate.
                return (T)ValueConvert.ConvertToSpecifiedTypeValue<T>(invokeResult);
            }
            catch (InvalidCastException e)
            {
                var argsText = new StringBuilder();           
                for (int i = 0; i < args.Length; i++)
                {
                    // Arguments are joined without a separator, for example "args0：1args1：null".
                    argsText.Append($"args{i}：{args[i]?.ToString() ?? "null"}");
                }
                MessageCenter.PushMessageByType(
                    $"调用域方法并对结果进行转换时发生了异常，异常域方法名：{Name}，\r\n异常信息：{e.Message}\r\n目标类型：{typeof(T)}\r\n返回值类型：{invokeResult?.GetType()}\r\n异常返回值：{invokeResult}\r\n异常参数列表：{argsText}",
                    EMessageClass.Error);
                return default(T);

            }
        }
    }
}
