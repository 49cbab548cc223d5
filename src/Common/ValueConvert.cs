using System;
using System.Globalization;
using RalsaTia.Data;
using RalsaTia.Diagnostics;

namespace RalsaTia.Common
{
    /// <summary>
    /// 数值转换工具
    /// </summary>
    internal static class ValueConvert
    {
        /// <summary>
        /// Returns an object that casts to T; a value that does not convert throws InvalidCastException.
        /// </summary>
        public static object ConvertToSpecifiedTypeValue<T>(object value)
        {
            if (value is T) return value;
            if (value == null) return default(T);
            return Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Parses the text as the given type; false for Undefined or text that does not parse,
        /// with the text itself as the result.
        /// </summary>
        public static bool BufferToValue(this string buffer, EValueTypes type, out object result)
        {
            result = buffer;
            var text = buffer?.Trim() ?? string.Empty;
            if (type == EValueTypes.Boolean)
            {
                if (bool.TryParse(text, out var b)) { result = b; return true; }
                if (!decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var n)) return false;
                result = n != 0; return true;
            }
            if (type == EValueTypes.Single || type == EValueTypes.Double)
            {
                if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var d)) return false;
                result = type == EValueTypes.Single ? (object)(float)d : d; return true;
            }
            if (type == EValueTypes.Undefined || !decimal.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var m)) return false;
            try
            {
                switch (type)
                {
                    case EValueTypes.Int: result = Convert.ToInt32(m); break;
                    case EValueTypes.Long: result = Convert.ToInt64(m); break;
                    case EValueTypes.Byte: result = Convert.ToByte(m); break;
                    case EValueTypes.Short: result = Convert.ToInt16(m); break;
                    case EValueTypes.UInt: result = Convert.ToUInt32(m); break;
                    case EValueTypes.UShort: result = Convert.ToUInt16(m); break;
                    case EValueTypes.ULong: result = Convert.ToUInt64(m); break;
                }
                return true;
            }
            catch (OverflowException)
            {
                return false;
            }
        }

        public static decimal BufferToDecimal(string buffer) => decimal.Parse(buffer, NumberStyles.Float, CultureInfo.InvariantCulture);

        /// <summary>
        /// Hex text with or without 0x.
        /// </summary>
        public static int HexStringToInt(string buffer) => Convert.ToInt32(buffer.Trim(), 16);

        /// <summary>
        /// Builds the value of a definition line "Name:Type,Value" from its items.
        /// </summary>
        public static DValue BuffersToDValue(string[] items, string tag)
        {
            if (items.Length < 2)
            {
                throw Exceptions.ArgumentInvaild("属性定义需要类型和值两项", tag);
            }
            if (!Enum.TryParse(items[0].Trim(), out EValueTypes type))
            {
                type = EValueTypes.Undefined;
            }
            items[1].BufferToValue(type, out var value);
            return new DValue(value, type);
        }
    }
}
