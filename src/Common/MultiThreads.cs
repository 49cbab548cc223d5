using System.Threading;

namespace RalsaTia.Common
{
    /// <summary>
    /// 多线程支持
    /// </summary>
    static class MultiThreads
    {
        /// <summary>
        /// 设置主线程ID
        /// </summary>
        public static void SetMainThreadId(int tId)
        {
            // Until this is called the id stays -1, which no managed thread id matches, so
            // IsCurrentThread returns false.
            MainThreadId = tId;
        }

        /// <summary>
        /// 检测当前编码环境是否在主线程
        /// </summary>
        public static bool IsCurrentThread() => Thread.CurrentThread.ManagedThreadId == MainThreadId;

        /// <summary>
        /// 获取主线程ID
        /// </summary>
        public static int MainThreadId { get; private set; } = -1;

        /// <summary>
        /// 是否启用多线程支持
        /// </summary>
        public static bool Enabled { get; internal set; } = false;
    }
}
