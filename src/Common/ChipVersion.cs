namespace RalsaTia.Common
{
    /// <summary>
    /// 芯片类型，使用struct值类型
    /// </summary>
    public struct ChipVersion
    {
        /// <summary>
        /// 构造方法，
        /// </summary>
        /// <param name="index"></param>
        /// <param name="id"></param>
        /// <param name="version"></param>
        public ChipVersion(int index, int id, string version = "V1.0")
        {
            // Index is only a position label; ChipVersionsTable numbers it from 0.
            Index = index;
            Id = id;
            Version = version;
        }

        /// <summary>
        /// 芯片索引，一般而言为从0递增（每一个芯片的ID都不一样）
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// 芯片ID（唯一）
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// 芯片版本
        /// </summary>
        public string Version { get; set; }
    }
}
