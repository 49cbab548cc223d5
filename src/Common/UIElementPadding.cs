using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// UI元素外边距
    /// </summary>
    public struct UIElementPadding : IEquatable<UIElementPadding>
    {
        /// <summary>
        /// 构造体
        /// </summary>
        public UIElementPadding(int left, int right, int top, int bottom)
        {
            // The argument order is left, right, top, bottom, not the clockwise order; ToString
            // keeps the same order.
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        /// <summary>
        /// 获取默认值
        /// </summary>
        public static UIElementPadding Zero => new UIElementPadding(0, 0, 0, 0);

        /// <summary>
        /// 左边距
        /// </summary>
        public int Left { get; set; }

        /// <summary>
        /// 右边距
        /// </summary>
        public int Right { get; set; }

        /// <summary>
        /// 顶部边距
        /// </summary>
        public int Top { get; set; }

        /// <summary>
        /// 底部边距
        /// </summary>
        public int Bottom { get; set; }

        /// <summary>
        /// 是否与另一外边距相等
        /// </summary>
        public bool Equals(UIElementPadding other) => Left == other.Left
                && Right == other.Right
                && Top == other.Top
                && Bottom == other.Bottom;

        /// <summary>
        /// Prints the values in constructor order, e.g. new UIElementPadding(1, 2, 3, 4) gives
        /// "[1,2,3,4]".
        /// </summary>
        public override string ToString() => $"[{Left},{Right},{Top},{Bottom}]";


    }
}
