using System;

namespace RalsaTia.Common
{
    /// <summary>
    /// 属性域与属性名组成的键
    /// </summary>
    internal struct PropertyFieldKey : IEquatable<PropertyFieldKey>
    {
        public PropertyFieldKey(string field, string property)
        {
            FieldName = field;
            PropertyName = property;
        }

        public string FieldName { get; }

        public string PropertyName { get; }

        public string ToRoute() => FieldName + "/" + PropertyName;

        /// <summary>
        /// Both parts are compared ordinally and case-sensitively.
        /// </summary>
        public bool Equals(PropertyFieldKey other) => FieldName == other.FieldName && PropertyName == other.PropertyName;

        public override bool Equals(object obj) => obj is PropertyFieldKey other && Equals(other);

        /// <summary>
        /// Keys with equal parts give equal route text, so this hash agrees with Equals.
        /// </summary>
        public override int GetHashCode() => ToRoute().GetHashCode();
    }

    /// <summary>
    /// 芯片Id、目标类型与芯片版本组成的键
    /// </summary>
    internal struct ChipIdTargetTypeUnionKey : IEquatable<ChipIdTargetTypeUnionKey>
    {
        public ChipIdTargetTypeUnionKey(int chipId, Type targetType, string chipVersion)
        {
            ChipId = chipId;
            TargetType = targetType;
            ChipVersion = chipVersion;
        }

        public int ChipId { get; }

        public Type TargetType { get; }

        public string ChipVersion { get; }

        /// <summary>
        /// Types are compared by reference, and two null versions are equal.
        /// </summary>
        public bool Equals(ChipIdTargetTypeUnionKey other) => ChipId == other.ChipId && TargetType == other.TargetType && ChipVersion == other.ChipVersion;

        public override bool Equals(object obj) => obj is ChipIdTargetTypeUnionKey other && Equals(other);

        /// <summary>
        /// A null type or version counts as 0, matching Equals, where null equals null.
        /// </summary>
        public override int GetHashCode() => ChipId ^ (TargetType?.GetHashCode() ?? 0) ^ (ChipVersion?.GetHashCode() ?? 0);
    }
}
