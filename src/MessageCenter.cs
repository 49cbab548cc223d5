/*
 * Sends chip-domain messages to the host. PushMessageByType first passes each message, tagged with
 * its class, to Debug.Log. It then raises MessageReceived with a CommonMessage that carries the
 * text and the class.
 */
using RalsaTia.Diagnostics;

namespace RalsaTia
{
    /// <summary>
    /// 芯片域消息
    /// </summary>
    public sealed class CommonMessage
    {
        internal CommonMessage(string message, EMessageClass type)
        {
            Message = message;
            Type = type;
        }

        public string Message { get; }

        internal EMessageClass Type { get; }

        /// <summary>
        /// 属性改变消息，内容为以','连接的路由
        /// </summary>
        internal static CommonMessage ChipPropertyChanged(string routes) => new CommonMessage(routes, EMessageClass.ChipPropertyChanged);
    }

    /// <summary>
    /// 消息中心：宿主通过 ChipDomainShellServices.AddChipDomainMessageHandler 订阅
    /// </summary>
    internal static class MessageCenter
    {
        public static event MessageCallback MessageReceived;

        public static void PushMessageByType(string message, EMessageClass type)
        {
            Debug.Log($"[{type}] {message}");
            // The null-conditional call skips the event when no handler is subscribed, but the
            // Debug.Log call above still runs.
            MessageReceived?.Invoke(new CommonMessage(message, type));
        }
    }
}
