namespace RalsaTia.Common
{
    /// <summary>
    /// UI元素位置
    /// </summary>
    public struct UIElementLocation
    {
        /// <summary>
        /// 构造体
        /// </summary>
        public UIElementLocation(float x, float y)
        {
            // Coordinates are floats, matching the bounds setter delegates, which take two floats
            // for position and size.
            X = x;
            Y = y;
        }

        /// <summary>
        /// 获取默认为0的对象
        /// </summary>
        public static UIElementLocation Zero => new UIElementLocation(0, 0);

        /// <summary>
        /// 横坐标
        /// </summary>
        public float X { get; set; }

        /// <summary>
        /// 纵坐标
        /// </summary>
        public float Y { get; set; }

    }
}
