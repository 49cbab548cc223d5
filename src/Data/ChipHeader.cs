namespace RalsaTia.Data
{
    /// <summary>
    /// 芯片头信息；Id 与 Version 相同即相等
    /// </summary>
    public sealed class ChipHeader
    {
        public ChipHeader(string name, int id, string version, string desc, string comments)
        {
            Name = name;
            Id = id;
            Version = version;
            Desc = desc;
            Comments = comments;
        }

        public string Name { get; }

        public int Id { get; }

        public string Version { get; }

        public string Desc { get; }

        public string Comments { get; }

        public string SimpleInfo => $"芯片：{Name} Id：0x{Id:X2} 版本：{Version}";

        /// <summary>
        /// Name, Desc and Comments play no part, so two headers with the same id and version are
        /// equal.
        /// </summary>
        public override bool Equals(object obj) => obj is ChipHeader other && Id == other.Id && Version == other.Version;

        /// <summary>
        /// Built from the same two fields as Equals, so equal headers hash alike.
        /// </summary>
        public override int GetHashCode() => Id ^ (Version?.GetHashCode() ?? 0);
    }
}
