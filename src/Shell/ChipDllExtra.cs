/*
 * Defines the extension points a chip plug-in overrides and the context objects passed to them.
 * Each virtual Apply method on ChipDllExtraBase receives a context. The plug-in calls that
 * context's public Add or Store methods, which append to internal collections the host reads
 * afterwards. The base implementations do nothing, so a plug-in overrides only the hooks it needs.
 */
using RalsaTia.Common;
using System;
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    /// <summary>
    /// 此类类型中的所有成员都包涵一定的可拓展性，当<seealso cref="ChipDomainShellServices.LoadChipExtraDllConfigs(ChipDllExtraBase)"/>
    /// 方法被有效调用时将自动载入相关拓展.
    /// </summary>
    public abstract class ChipDllExtraBase
    {
        /// <summary>
        /// ChipId, Version and PMNRDataSet are internal, so only this assembly can read or set
        /// them.
        /// </summary>
        internal int ChipId { get; set; }
        internal string Version { get; set; }


        /// <summary>
        /// 芯片值整数AB转换拓展.
        /// </summary>
        /// <param name="interopContext">拓展上下文</param>
        public virtual void ApplyRouteInterops(IChipPropertiesInteropContext interopContext)
        {
        }

        internal PMNRDataSet PMNRDataSet { get; set; }

        /// <summary>
        /// Shell调用方拓展 声明Shell暴露接口拓展
        /// </summary>
        public virtual void ApplyShellMethods(ChipShellMethodsContext methodsContext) { }

        /// <summary>
        /// Shell调用方拓展 声明Shell界面拓展
        /// </summary>
        public virtual void ApplyExtraUICommands(ChipDllExtraCmdsContext cmdsContext) { }

        /// <summary>
        /// Shell调用方拓展 声明PMNR配置项
        /// </summary>
        public virtual void ApplyPMNRSettings(ChipDllExtraPMNRSettingsContext context) { }

        /// <summary>
        /// Shell调用方拓展 声明自定义加载方法
        /// </summary>
        public virtual void ApplyUIElementInitActions(ChipDllExtraUIElementsInitContext context) { }

        public virtual string Comments { get; }




        /// <summary>
        /// Shell调用方自定义数据与本地存储拓展.
        /// </summary>
        /// <param name="context"></param>
        public virtual void ApplyCustomDataStorage(ChipDllExtraCustomDataStorageContext context) { }
        public virtual void ApplyCurrentGainStepInfoGen3To4(ChipDllExtraCGSInfoGen3To4Context context) { }

    }

    public class ChipDllExtraCGSInfoGen3To4Context
    {
        internal ChipDllExtraCGSInfoGen3To4Context()
        {
        }

        public int TotalStep { get; set; } = 0;
        internal List<Tuple<int, int, float>> GainStepMappings { get; } = new List<Tuple<int, int, float>>();
        internal CurrentGainStepInfoGen3To4 InfoGen3To4 { get; } = new CurrentGainStepInfoGen3To4();
        public void AddGainStepMapping(int key, int registorValue, float gainValue)
        {
            GainStepMappings.Add(new Tuple<int, int, float>(key, registorValue, gainValue));
        }

        public void TotalStepLoop(Action<int, ChipDllExtraCGSInfoGen3To4Context> action)
        {
            // Mappings are cleared before the loop, so each call replaces the list built by the
            // previous call. With TotalStep 3 the action runs for i = 0, 1, 2 and can call
            // AddGainStepMapping for each step.
            GainStepMappings.Clear();
            if (TotalStep <= 0)
            {
                return;
            }
            for (int i = 0; i < TotalStep; i++)
            {
                // The null check sits inside the loop, so a null action makes the loop run
                // TotalStep times with no effect.
                if (action==null)
                {
                    continue;
                }
                action.Invoke(i, this);
            }
        }
        /// <summary>
        /// Copies TotalStep and the collected mappings into InfoGen3To4. Nothing is copied while
        /// TotalStep is 0 or negative.
        /// </summary>
        internal void GenCurrentGainStepInfo()
        {
            if (TotalStep <= 0)
            {
                return;
            }
            this.InfoGen3To4.TotalStep = this.TotalStep;
            foreach (var item in GainStepMappings)
            {
                // The first mapping for a key wins. Adding (2, 16, 1.5) and then (2, 20, 2.0)
                // keeps register value 16 and gain 1.5, and keys already stored by an earlier call
                // are kept too.
                if (InfoGen3To4.GainStepMapping.ContainsKey(item.Item1))
                {
                    continue;
                }
                InfoGen3To4.GainStepMapping.Add(item.Item1, new RegistorGainMappingItem 
                {
                     RegistorValue = item.Item2,
                     CurrentGain = item.Item3
                });
            }
        }
    }
    public sealed class ChipDllExtraCmdsContext
    {
        internal List<UICommand> UICommands { get; } = new List<UICommand>();

        /// <summary>
        /// Commands are appended in call order, and duplicate names are not checked.
        /// </summary>
        public void AddUICommand(string cmdName, CustomEventHandler eventHandler)
        {
            UICommands.Add(new UICommand(cmdName, eventHandler));
        }
    }

    public sealed class ChipDllExtraCustomDataStorageContext
    {
        internal ChipDllExtraCustomDataStorageContext()
        {
        }

        /// <summary>
        /// 保存自定义数据
        /// </summary>
        /// <param name="key">此项数据存储的键值</param>
        /// <param name="data">要保存的数据</param>
        public void StoreCustomData(string key, object data)
        {
            // A repeated key overwrites the earlier value, and a null key makes the dictionary
            // throw ArgumentNullException.
            if (CustomDataMap.ContainsKey(key))
            {
                CustomDataMap[key] = data;
            }
            else
            {
                CustomDataMap.Add(key, data);
            }
        }

        internal Dictionary<string, object> CustomDataMap { get; } = new Dictionary<string, object>();
    }

    public class ChipDllExtraPMNRSettingsContext
    {
        internal ChipDllExtraPMNRSettingsContext()
        {
        }

        internal readonly List<PMNRDataTable> _Tables = new List<PMNRDataTable>();
        public bool EnhanceModeEnabled { get; set; } = false;
        /// <summary>
        /// This overload forwards a null tag. Its enhanceMode applies to the one table and is
        /// independent of EnhanceModeEnabled.
        /// </summary>
        public PMNRDataTable AddPMNRDataTable(float dclkMin,float dclkMax,bool enhanceMode=false)
        {
            return AddPMNRDataTable(dclkMin, dclkMax, null, enhanceMode);
        }
        public PMNRDataTable AddPMNRDataTable(float dclkMin, float dclkMax, string tag, bool enhanceMode=false)
        {
            // The table is registered before it is returned, so the caller fills a table that is
            // already in the list.
            var table = new PMNRDataTable(dclkMin,dclkMax,enhanceMode, tag);
            _Tables.Add(table);
            return table;
        }
    }
    public sealed class ChipDllExtraUIElementsInitContext
    {
        internal List<UIElementInitMethod> InitMethods { get; } = new List<UIElementInitMethod>();


        /// <summary>
        ///添加某控件的元素.
        /// </summary>
        /// <param name="elementRoute">控件的路由</param>
        /// <param name="action">调用的方法</param>
        public void AddElementInitAction(string elementRoute, Action<object> action)
        {
            // Only the first action for a route is kept; later calls with the same route are
            // ignored silently.
            if (InitMethods.Exists(x => x.ElementRoute == elementRoute))
            {
                return;
            }
            InitMethods.Add(new UIElementInitMethod(elementRoute, action));
        }
    }

    public sealed class ChipShellMethodsContext
    {
        internal List<ShellMethod> ShellMethods { get; } = new List<ShellMethod>();

        internal ChipShellMethodsContext(int chipId, string chipVersion)
        {
            this.ChipId = chipId;
            this.ChipVersion = chipVersion;
        }

        internal int ChipId { get; }
        internal string ChipVersion { get; }

        /// <summary>
        /// 添加自定义方法，在您的逻辑中可以通过方法名称和参数调用并返回一个对象，
        /// 请确保您要声明的方法要合法并且能够返回预期的值.
        /// </summary>
        /// <param name="name">方法名称</param>
        /// <param name="delegate">方法提供者</param>
        public void AddMethod(string name, ShellMethodConstructDelegate @delegate)
        {
            // Methods are appended without a name check, so two entries may share a name.
            ShellMethods.Add(new ShellMethod(name, @delegate));
        }
    }
}
