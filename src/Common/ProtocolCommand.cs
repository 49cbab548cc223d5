/*
 * Wraps a named delegate as a command. ProtocolCommand passes a source and arguments to a
 * RequestDelegate and returns its result data, while SimpleCommand passes only the arguments to a
 * ParamsDelegate.
 */
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    /// <inheritdoc cref="IProtocolCommand"/>
    internal class ProtocolCommand : IProtocolCommand
    {
        private readonly RequestDelegate _delegate;
        public ProtocolCommand(string name, RequestDelegate reqDelegate)
        {
            Name = name;
            _delegate = reqDelegate;
        }
        public string Name { get; set; }
        public IResultData Execute(object source, params object[] objects)
        {
            // A missing delegate is reported to MessageCenter and turned into a failed ResultData
            // instead of a null return.
            if (_delegate == null)
            {
                MessageCenter.PushMessageByType($"命令中的委托为空，命令名：{Name}", EMessageClass.Error);
                return new ResultData(false, $"命令中的委托为空，命令名：{Name}", null);
            }
            return _delegate?.Invoke(source, objects);
        }
        /// <summary>
        /// This overload passes null as the source and discards the result; with no delegate it
        /// does nothing.
        /// </summary>
        public void Execute(params object[] objects)
        {
            _delegate?.Invoke(null, objects);
        }
    }
    /// <summary>
    /// 简单委托命令
    /// </summary>
    public class SimpleCommand : ICommand
    {   
        readonly ParamsDelegate innerDelegate;
        public SimpleCommand(string name,ParamsDelegate @delegate)
        {
            Name = name;
            innerDelegate = @delegate;
        }
        public string Name { get; set; }
        /// <summary>
        /// Does nothing when no delegate was given.
        /// </summary>
        public void Execute(params object[] objects) => innerDelegate?.Invoke(objects);
    }
    
}
