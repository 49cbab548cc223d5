/*
 * Forwards a command call to a UI event handler, taking the sender and the event data from its two
 * arguments.
 */
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    /// <summary>
    /// 触发UI相关事件
    /// </summary>
    public sealed class UICommand : ICommand
    {
        private CustomEventHandler _evHandler;
        
        public UICommand(string name,CustomEventHandler evHandler)
        {
            Name = name;
            _evHandler = evHandler;
        }

        public string Name { get; set; }

        public void Execute(params object[] objects)
        {
            // Exactly two arguments are required, and other counts throw before the handler runs.
            // A null handler is skipped silently.
            if (objects.Length != 2)
                throw Exceptions.ArgumentInvaild("无效的UI命令", Name);
            _evHandler?.Invoke(objects[0], objects[1]);
        }
    }
}
