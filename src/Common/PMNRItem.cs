namespace RalsaTia.Common {
    /// <summary>
    /// 乘法计算的最小单元的描述.
    /// </summary>
    public struct PMNRItem {
        /// <summary>
        /// Bytes limit P, M and N to 0–255; as a struct, each copy is independent.
        /// </summary>
        public float R;     // 颜色的浮点数值，更精确.
        public byte P;      // 第几个通道的像素值.
        public byte M;      // 第几个时钟周期.
        public byte N;      // 第几个GRB灯点上的灰度值.
    }
}
