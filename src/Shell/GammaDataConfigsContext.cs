/*
 * Collects gamma data configuration sets. Each set is created for a chip id and version, filled by
 * a caller-supplied callback, and then added to an internal list.
 */
using RalsaTia.Common;
using System;
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    public sealed class GammaDataConfigsContext
    {
        internal GammaDataConfigsContext()
        {
            GammaDataConfigsList = new List<GammaDataConfigs>();
        }

        /// <summary>
        /// 添加一个新的伽马数据配置集合
        /// </summary>
        public void AddGammaDataConfigs(int chipId, string chipVersion, Action<GammaDataConfigs> configsContext)
        {
            var itemToAdd = new GammaDataConfigs(chipId, chipVersion);
            // A null callback still adds an empty set.
            configsContext?.Invoke(itemToAdd);
            GammaDataConfigsList.Add(itemToAdd);
        }

        internal List<GammaDataConfigs> GammaDataConfigsList { get; }
    }
}
