/*
 * Adapts delegates typed to a specific source class into delegates that accept object, and parses
 * comma-separated anchor text and dock-style text into their enums. The setting and rule items use
 * these adapters to store their callbacks; most adapters skip a mismatched source and return
 * default, while the ToNotGenericAction pair throws instead.
 */
using System;
using System.Linq;

namespace RalsaTia.Common
{
    static class DelegateUtils
    {
        /// <summary>
        /// The params array is forwarded untouched; a source that is not a T, including null, is
        /// ignored.
        /// </summary>
        public static ParamsDelegate ToNotGenericParamsDelegate<T>(this ParamsDelegate<T> @delegate) where T : class => (src, ps) =>
        {
            if (src is T)
                @delegate?.Invoke(src as T, ps);
        };

        /// <summary>
        /// Returns null for a mismatched source instead of calling func.
        /// </summary>
        public static ParamsFunc ToNotGenericParamsFunc<T>(this ParamsFunc<T> func) where T : class => (src, ps) =>
        {
            if (src is T)
                return func.Invoke(src as T, ps);
            return null;
        };

        /// <summary>
        /// Both checks use is, so a null value is rejected even when T2 is a reference type; a
        /// value that passes is cast and forwarded.
        /// </summary>
        public static Action<object, object> ToNotGenericAction<T1, T2>(this Action<T1, T2> action)
            where T1 : class
            => (src, val) =>
            {
                if (!(src is T1))
                    throw Diagnostics.Exceptions.ArgumentInvaild("源对象类型不匹配", "T1 src");

                if (!(val is T2))
                    throw Diagnostics.Exceptions.ArgumentInvaild("值类型不匹配", "T2 val;");

                action?.Invoke(src as T1, (T2)val);
            };

        /// <summary>
        /// T has no class constraint here, so the check also covers value types, and the cast
        /// unboxes them.
        /// </summary>
        public static Action<object> ToNotGenericAction<T>(this Action<T> action) => (src) =>
        {
            if (!(src is T))
                throw Diagnostics.Exceptions.ArgumentInvaild("源对象类型不匹配", "T1 src");
            action?.Invoke((T)src);
        };

        public static Action<object, T1, T2, T3> ToNotGenericSourceAction<TSource, T1, T2, T3>(
            this Action<TSource, T1, T2, T3> action) where TSource : class => (obj, val1, val2, val3) =>
        {
            if (obj is TSource)
                action?.Invoke(obj as TSource, val1, val2, val3);
        };

        /// <summary>
        /// The wrapper takes two arguments after the source and returns T3; a mismatched source
        /// gives default(T3), such as 0 for int.
        /// </summary>
        public static Func<object, T1, T2, T3> ToNotGenericSourceFunc<TSource, T1, T2, T3>(
            this Func<TSource, T1, T2, T3> func) where TSource : class => (obj, val1, val2) =>
        {
            if (obj is TSource)
                return func.Invoke(obj as TSource, val1, val2);
            return default(T3);
        };

        public static Func<object, int, int, object> ToNotGenericSourceFunc<TSource>(
            this GetDataGridValueDelegate<TSource> func) where TSource : class => (obj, col, row) =>
        {
            if (obj is TSource)
                return func.Invoke(obj as TSource, col, row);
            return null;
        };

        public static Action<object, int, int, object> ToNotGenericSourceAction<TSource>(
            this SetDataGridValueDelegate<TSource> action) where TSource : class => (obj, col, row, val) =>
        {
            if (obj is TSource)
                action?.Invoke(obj as TSource, col, row, val);
        };

        /// <summary>
        /// A mismatched source yields default(TValue), so a count getter reads as 0 and a
        /// reference-typed getter as null.
        /// </summary>
        public static Func<object, TValue> ToNotGenericSourceFunc<TSource, TValue>(
            this Func<TSource, TValue> func) where TSource : class => (src) =>
        {
            if (src is TSource)
                return func.Invoke(src as TSource);
            return default(TValue);
        };

        public static Action<object, TValue> ToNotGenericSourceAction<TSource, TValue>(
            this Action<TSource, TValue> action) where TSource : class => (src, val) =>
        {
            if (src is TSource)
                action?.Invoke(src as TSource, val);
        };
    }

    /// <summary>
    /// 枚举工具
    /// </summary>
    static class EnumUtils
    {
        /// <summary>
        /// 解析锚定字符串
        /// </summary>
        public static EAnchors ParseAnchorsString(string buffer)
        {
            if (string.IsNullOrWhiteSpace(buffer))
                return EAnchors.Default;

            var parts = buffer.Split(',');

            // A string made only of commas and spaces, such as " , ", also yields Default.
            if (!parts.Any(x => !string.IsNullOrWhiteSpace(x)))
                return EAnchors.Default;

            // The first part seeds the result and later parts are OR-ed in, so "A,B" for members A
            // and B gives A | B; every part must name a member, or Enum.Parse throws.
            var anchors = (EAnchors)Enum.Parse(typeof(EAnchors), parts[0]);

            if (parts.Length == 1)
                return anchors;

            for (int i = 1; i < parts.Length; i++)
                anchors |= (EAnchors)Enum.Parse(typeof(EAnchors), parts[i]);

            return anchors;
        }

        /// <summary>
        /// 处理停靠协议
        /// </summary>
        public static EDockStyle ParseDockString(string buffer)
        {
            // Blank text means None; anything else must name a single EDockStyle member, or
            // Enum.Parse throws.
            if (string.IsNullOrWhiteSpace(buffer))
                return EDockStyle.None;
            return (EDockStyle)Enum.Parse(typeof(EDockStyle), buffer);
        }
    }
}
