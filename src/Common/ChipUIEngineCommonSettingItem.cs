/*
 * Collects, through chained Set calls, the per-element callbacks the UI engine uses to read and
 * write an element's identity, position, size, anchors, padding, dock style and disposed state.
 * Each Set method takes delegates typed to a concrete element class TCommon and stores
 * object-typed wrappers that cast the incoming element back to TCommon before forwarding. Every
 * Set method returns this so calls can be chained, and calling one again replaces the wrappers it
 * stored earlier. A property stays null until its Set method has been called.
 */
using System;


namespace RalsaTia.Common
{
    /// <summary>
    /// 引擎公共设置项
    /// </summary>
    public class ChipUIEngineCommonSettingItem
    {
        /// <summary>
        /// 设置唯一标识方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetIdentifyMethods<TCommon>(
            Action<TCommon, object> identifySetter,
            Func<TCommon, object> identifyGetter)
            where TCommon : class
        {
            // The wrapper casts with as, so an element of any other class raises the
            // invalid-argument exception rather than being skipped; a null identifySetter makes
            // the wrapper a no-op once that check passes.
            IdentifySetter = (common, val) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共标识项类型", $"{common.GetType()}");
                identifySetter?.Invoke(cmm, val);
            };

            // Same type check as the setter; when identifyGetter is null the wrapper returns null
            // instead of a value.
            IdentifyGetter = common =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共标识项类型", $"{common.GetType()}");

                return identifyGetter?.Invoke(cmm);
            };

            return this;
        }

        /// <summary>
        /// 设置边界方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetBoundsMethods<TCommon>(
            Action<TCommon, float, float> locationMethod,
            Action<TCommon, float, float> sizeMethod) where TCommon : class
        {
            // Location and size share the (element, float, float) shape, so both wrappers get the
            // same cast-and-throw check; the two floats mean whatever the supplied delegates give
            // them, and a null delegate is skipped.
            LocationMethod = (common, val1, val2) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                locationMethod?.Invoke(cmm, val1, val2);
            };

            SizeMethod = (common, val1, val2) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                sizeMethod?.Invoke(cmm, val1, val2);
            };

            return this;
        }

        /// <summary>
        /// 设置边界获取方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetBoundsGetters<TCommon>(
            Func<TCommon, UIElementLocation> locGetter,
            Func<TCommon, UIElementSize> sizeGetter) where TCommon : class
        {
            // These getter wrappers call the delegates without a null check, so both locGetter and
            // sizeGetter must be supplied for the wrappers to return a value.
            GetLocationMethod = (common) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                return locGetter.Invoke(cmm);
            };

            GetSizeMethod = (common) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                return sizeGetter.Invoke(cmm);
            };

            return this;
        }

        /// <summary>
        /// 设置锚定方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetAnchorsMethods<TCommon>(
            Action<TCommon, EAnchors> anchorsAction,
            Func<TCommon, EAnchors> anchorsFunc)
            where TCommon : class
        {
            // As with the bounds getters, anchorsAction and anchorsFunc are invoked directly and
            // must both be given; an element of the wrong class throws before either is reached.
            SetAnchorsMethod = (common, archors) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                anchorsAction.Invoke(cmm, archors);
            };

            GetAnchorsMethod = (common) =>
            {
                var cmm = common as TCommon;
                if (cmm == null)
                    throw Diagnostics.Exceptions.ArgumentInvaild($"错误的公共元素类型", $"{common.GetType()}");

                return anchorsFunc.Invoke(cmm);
            };

            return this;
        }

        /// <summary>
        /// 设置外边距方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetPaddingMethod<TCommon>(
            Action<TCommon, UIElementPadding> paddingAction)
            where TCommon : class
        {
            // Unlike the methods above, this conversion does not throw on a wrong element class:
            // the wrapper simply does nothing when the element is not a TCommon.
            PaddingMethod = paddingAction.ToNotGenericSourceAction();
            return this;
        }

        /// <summary>
        /// 设置停靠模式
        /// </summary>
        public ChipUIEngineCommonSettingItem SetDockMethod<TCommon>(
           Action<TCommon, EDockStyle> dockAction)
           where TCommon : class
        {
            // Same silent-skip behaviour as the padding wrapper.
            DockMethod = dockAction.ToNotGenericSourceAction();
            return this;
        }
        /// <summary>
        /// 设置销毁判断方法
        /// </summary>
        public ChipUIEngineCommonSettingItem SetDisposeJudgeMethod<TCommon>(
           Func<TCommon, bool> disposeJudgeMethod)
           where TCommon : class
        {
            DisposeJudgeMethod = (obj) =>
           {
               var commItem = obj as TCommon;
               // A non-TCommon element and a null delegate both yield false; comparing the
               // nullable result with true turns a missing answer into false.
               return commItem == null ? false : disposeJudgeMethod?.Invoke(commItem) == true;
           };

            return this;
        }

        /// <summary>
        /// 获取销毁判断方法
        /// </summary>
        internal Func<object, bool> DisposeJudgeMethod { get; private set; }

        /// <summary>
        /// 获取唯一标识设置方法
        /// </summary>
        internal Action<object, object> IdentifySetter { get; private set; }

        /// <summary>
        /// 获取唯一标识获取方法
        /// </summary>
        internal Func<object, object> IdentifyGetter { get; private set; }

        /// <summary>
        /// 获取位置设置方法
        /// </summary>
        internal Action<object, float, float> LocationMethod { get; private set; }

        /// <summary>
        /// 获取大小设置方法
        /// </summary>
        internal Action<object, float, float> SizeMethod { get; private set; }

        /// <summary>
        /// 位置获取方法
        /// </summary>
        internal Func<object, UIElementLocation> GetLocationMethod { get; private set; }

        /// <summary>
        /// 大小获取方法
        /// </summary>
        internal Func<object, UIElementSize> GetSizeMethod { get; private set; }

        /// <summary>
        /// 获取锚定设置方法
        /// </summary>
        internal Action<object, EAnchors> SetAnchorsMethod { get; private set; }

        /// <summary>
        /// 获取锚定值方法
        /// </summary>
        internal Func<object, EAnchors> GetAnchorsMethod { get; private set; }

        /// <summary>
        /// 边距方法
        /// </summary>
        internal Action<object, UIElementPadding> PaddingMethod { get; private set; }

        /// <summary>
        /// 停靠模式
        /// </summary>
        internal Action<object, EDockStyle> DockMethod { get; private set; }

    }
}
