using System;
using System.Collections.Generic;

namespace RalsaTia.Common
{
    /// <summary>
    /// 宿主的Gamma数据，由宿主的获取与设置方法传递
    /// </summary>
    public class Gamma
    {
    }

    /// <summary>
    /// 芯片的Gamma数据配置
    /// </summary>
    public sealed class GammaDataConfigs : ICloneable
    {
        /// <summary>
        /// Internal: hosts cannot create a config and only fill one handed to them.
        /// </summary>
        internal GammaDataConfigs(int chipId, string chipVersion)
        {
            ChipId = chipId;
            ChipVersion = chipVersion;
        }

        public int ChipId { get; }

        public string ChipVersion { get; }

        /// <summary>
        /// 其值依次传给获取方法的属性路由
        /// </summary>
        public List<string> Routes { get; private set; } = new List<string>();

        public GetGammaDelegate GetGammaMethod { get; set; }

        public SetGammaDelegate SetGammaMethod { get; set; }

        public object Clone()
        {
            // MemberwiseClone shares the get and set delegates. Routes is copied, so adding a
            // route to the clone leaves this config unchanged.
            var clone = (GammaDataConfigs)MemberwiseClone();
            clone.Routes = new List<string>(Routes);
            return clone;
        }
    }
}
