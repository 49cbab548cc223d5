namespace RalsaTia.Common
{
    /// <summary>
    /// 一组寄存器值：R、G、B、VR
    /// </summary>
    public struct HexRGBVItem
    {
        /// <summary>
        /// As a struct, an item is copied on assignment, so change the array element itself, not a
        /// local copy.
        /// </summary>
        public ushort r;
        public ushort g;
        public ushort b;
        public ushort vr;

        public HexRGBVItem(ushort r, ushort g, ushort b, ushort vr)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.vr = vr;
        }
    }
}
