/*
 * Exposes the shared singletons as static properties and collects startup registrations in one
 * static entry point. Most Use... methods create a fresh settings or context object, let the
 * caller's delegate fill it, and queue a deferred init command on the CommandManager singleton.
 * Start later runs every queued command once and then marks the services as initialised.
 * SwitchCurrentChip refuses to run before that point. Other calls take effect at once:
 * UseGlobalSetting, the shared command methods and LoadChipExtraDllConfigs. UseMultiThreads,
 * UseSharedResource, UseResource and UseUIEngine ignore repeat calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RalsaTia.Core;
using RalsaTia.Common;
using RalsaTia.Shell.Protocol;
using System.Threading;
using RalsaTia.Diagnostics;

namespace RalsaTia.Shell
{
    public static class ChipDomainShellServices
    {
        /// <summary>
        /// Set only by Start, and only after ExecuteAllServiceInitCommand returns. If a queued init
        /// command throws, this stays false.
        /// </summary>
        public static bool IsServicesInit { get; private set; }
        #region 基本信息相关
        /// <summary>
        /// Read through DomainCurrent.CurrentChipModel on every access, so it reflects whichever
        /// chip is current at the time of the call.
        /// </summary>
        public static string CurrentChipInfo => DomainCurrent.CurrentChipModel.Header.SimpleInfo;
        /// <summary>
        /// Builds a new array of the PropertyMapField keys on every access. The order follows the
        /// map's enumeration order.
        /// </summary>
        public static string[] CurrentChipPropertyFields => DomainCurrent.CurrentChipModel.PropertyMapField.Select(x => x.Key).ToArray();
        #endregion

        #region 子模块
        /// <summary>
        /// None of these submodule properties cache anything; each read returns the corresponding
        /// singleton instance.
        /// </summary>
        public static QuickDataAccessor DataAccessor => QuickDataAccessor.Instance;
        public static QuickDataCreator DataCreator => QuickDataCreator.Instance;
        public static UIEngineExternal UIInterops => UIEngineExternal.Instance;
        public static ProtocolProxyFactory Protocols => SingletonInternal<ProtocolProxyFactory>.Instance;
        public static ChipDomainVersionsManager VersionsManager => ChipDomainVersionsManager.Instance;
        public static MultiInstancesManager MultiInstances => SingletonInternal<MultiInstancesManager>.Instance;
        public static ChipPackagesSupports PackagesSupports => SingletonInternal<ChipPackagesSupports>.Instance;
        public static class Cloud
        {
            /// <summary>
            /// Makes a network request on every read by asking OSS for the info of the bucket
            /// stored under "BucName". Any exception becomes false plus an exclamation message
            /// instead of propagating.
            /// </summary>
            public static bool IsCloudEnable
            {
                get
                {
                    try
                    {
                        ChipDomainWeb.OSS.Client.GetBucketInfo(ChipDomainWeb.OSS.GetStoredInfo("BucName"));
                        MessageCenter.PushMessageByType("检测网络链接成功：", EMessageClass.Information);
                        return true;
                    }
                    catch (Exception e)
                    {
                        MessageCenter.PushMessageByType("检测网络失败：" + e.Message, EMessageClass.Exclamation);
                        return false;
                    }
                }
            }
            public static void RefershCloudChipsInfo() => ChipDomainShellServices.VersionsManager.InitCloudChipVersionsTable();
            /// <summary>
            /// The path is ChipPkgPath, then the cloud chip name for chipId, then the version plus
            /// ".bin". For example, version "V1.0" looks for "V1.0.bin" inside that chip's folder.
            /// </summary>
            public static bool IsChipExistOnCloud(int chipId, string version)
            {
                var cloudChipName = GetCloudChipName(chipId);
                var cloudFileName = System.IO.Path.Combine(ChipDomainWeb.OSS.GetStoredInfo("ChipPkgPath"), cloudChipName, $"{version}.bin");
                return ChipDomainWeb.OSS.IsFileExist(cloudFileName);
            }
            public static string GetCloudChipName(int chipId) => ChipDomainShellServices.VersionsManager.GetCloudChipName(chipId);
        }

        /// <summary>
        /// Returns whatever object UseGlobalSetting last assigned to RalsaTiaCore.GlobalSettings.
        /// </summary>
        public static ChipDomainSettings DomainSettings => RalsaTiaCore.GlobalSettings;
        #endregion

        #region 快速创建 ChipDomain 的业务相关实体 >>>

        #region Message Manager
        /// <summary>
        /// Subscribes to MessageCenter.MessageReceived. Pass the same delegate to
        /// RemoveChipMessageHandler to unsubscribe.
        /// </summary>
        public static void AddChipDomainMessageHandler(MessageCallback callback) => MessageCenter.MessageReceived += callback;
        public static void RemoveChipMessageHandler(MessageCallback callback) => MessageCenter.MessageReceived -= callback;
        #endregion
        #endregion

        #region Chip Domain Service 全局学方法


        #region 调试
        /// <summary>
        /// Reads and writes Debug.DebugVisibleOnConsole directly; no state is kept here.
        /// </summary>
        public static bool DebuggerEnabled { get => Debug.DebugVisibleOnConsole; set => Debug.DebugVisibleOnConsole = value; }

        #endregion

        #region 业务方法
        /// <summary>
        /// Runs all queued init commands exactly once. Later calls return immediately, so they do
        /// not run commands queued after the first call.
        /// </summary>
        public static void Start()
        {
            if (IsServicesInit) return;
            SingletonInternal<CommandManager>.Instance.ExecuteAllServiceInitCommand();
            IsServicesInit = true;
        }
        /// <summary>
        /// Unlike SwitchCurrentChip, this does not check IsServicesInit.
        /// </summary>
        public static bool RecoverCurrentChipToDefault() => RalsaTiaCore.RecoverCurrentChipToDefault();
        public static bool SwitchCurrentChip(int chipId, string version = "V1.0")
        {
            // Switching chips depends on the init commands queued by the Use... methods, so it
            // throws until Start has completed.
            if (!IsServicesInit) throw Exceptions.ServiceNotInit();
            return RalsaTiaCore.SwitchChip(chipId, version);
        }
        #endregion
        #endregion

        #region AddXXXX() 服务注册方法 >>>

        #region 注册配置
        /// <summary>
        /// 使用自定义的全局配置context
        /// </summary>
        /// <param name="context"></param>
        public static void UseGlobalSetting(Action<ChipDomainSettings> context)
        {
            // A new object is created on each call, so a later call replaces the earlier settings
            // instead of merging with them. A null delegate installs the defaults.
            var targetSetting = new ChipDomainSettings();
            context?.Invoke(targetSetting);

            // Applied immediately rather than queued for Start.
            RalsaTiaCore.GlobalSettings = targetSetting;
        }

        public static void UseCustomObjects(Action<ChipDomainCustomObjectConfigs> context)
        {
            var cfgs = new ChipDomainCustomObjectConfigs();
            // The caller's delegate runs now. The collected components are pushed to
            // ChipDomainCustomObjectStorage only when Start runs the queued command.
            context?.Invoke(cfgs);
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() =>
            {
                SingletonInternal<ChipDomainCustomObjectStorage>.Instance.PushComponents(cfgs.Components);
            });
        }
        /// <summary>
        /// 配置 Gamma 模块数据
        /// </summary>
        /// <param name="gammaContext"></param>
        public static void UseGamma(Action<GammaDataConfigsContext> gammaContext)
        {
            var context = new GammaDataConfigsContext();
            gammaContext?.Invoke(context);

            // The closure reads GammaDataConfigsList when Start executes it, not when UseGamma is
            // called.
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.SetGammaConfigs(context.GammaDataConfigsList));
        }


        /// <summary>
        /// 开启多线程调用
        /// </summary>
        public static void UseMultiThreads()
        {
            // A second call only logs an information message and queues nothing more.
            if (MultiThreads.Enabled)
                MessageCenter.PushMessageByType("多线程相关处理已经启用。", EMessageClass.Information);

            else
            {
                MultiThreads.Enabled = true;
                // The id is captured on the thread calling UseMultiThreads, not the thread calling
                // Start. The caller's thread is what gets recorded as the main thread.
                var id = Thread.CurrentThread.ManagedThreadId;
                SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => MultiThreads.SetMainThreadId(id));
            }
        }
        #endregion

        #region 注册事件
        /// <summary>
        /// 使用自定义的数据映射
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="constructorRuleContext"></param>
        public static void UseDataConstructorRule<TSource>(Action<IDataConstructorRule> constructorRuleContext) where TSource : class
        {
            // TSource is limited to reference types. The rule is configured now and registered
            // with RalsaTiaCore at Start.
            var constructorRule = new DataConstructorRule<TSource>();

            constructorRuleContext?.Invoke(constructorRule);

            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.RegistDataConstructorRule<TSource>(constructorRule));

        }

        /// <summary>
        /// 使用共享数据.
        /// </summary>
        public static void UseSharedResource(Action<SharedResourceSetting> sharedResourceContext = null)
        {
            // A repeat call returns silently, so the first call's directory stays in effect.
            if (SingletonInternal<SharedResource>.Instance.Enabled)
                return;

            if (sharedResourceContext == null)
            {
                SingletonInternal<SharedResource>.Instance.SharedDirectory = DefineDirectories.DefaultSharedDir;
            }
            else
            {
                var target = new SharedResourceSetting();
                sharedResourceContext?.Invoke(target);
                // A null SharedDir from the delegate falls back to DefaultSharedDir.
                SingletonInternal<SharedResource>.Instance.SharedDirectory = target.SharedDir ?? DefineDirectories.DefaultSharedDir;
            }
            // Enabled is set now, but the shared resource itself is loaded only when Start runs
            // the queued command.
            SingletonInternal<SharedResource>.Instance.Enabled = true;
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.LoadSharedResource());
        }


        public static void UseResource(Action<ResourceSetting> resourceSettingContext = null)
        {
            if (SingletonInternal<InternalResource>.Instance.Enabled)
                return;

            if (resourceSettingContext == null)
            {
                SingletonInternal<InternalResource>.Instance.InternalResDir = DefineDirectories.DefaultDataDir;
            }
            else
            {
                var target = new ResourceSetting();
                resourceSettingContext?.Invoke(target);
                SingletonInternal<InternalResource>.Instance.InternalResDir = target.InternalResDir ?? DefineDirectories.DefaultDataDir;
                // The package filter is assigned only when a delegate is given. With no delegate,
                // the filter keeps its previous value.
                SingletonInternal<InternalResource>.Instance.ChipPackagesFilter = target.ChipsLoadFilter;
            }
            SingletonInternal<InternalResource>.Instance.Enabled = true;
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.LoadInternalResource());
        }


        #endregion

        #region 注册 UIEngine

        /// <summary>
        /// Guards UseUIEngine so its constructor rules are added and queued only once.
        /// </summary>
        static bool isUIEngineUsed = false;
        public static void UseUIEngine(Action<UIEngineSettingContext> settingContext)
        {
            if (isUIEngineUsed)
                return;

            var target = new UIEngineSettingContext();
            settingContext?.Invoke(target);
            // The rules are appended to UIEngineCore immediately; only applying them is deferred
            // to Start.
            SingletonInternal<UIEngineCore>.Instance.ConstructorRules.AddRange(target.UIEngineConstructorRules);
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.ApplyUIEngineConstructorRules());
            isUIEngineUsed = true;
        }
        #endregion

        #region Commands 注册
        /// <summary>
        /// 不同模型对应的独立临时命令集模式
        /// </summary>
        /// <param name="chipCommandsContext"></param>
        public static void UseChipCommands(Action<ChipUICommandsContext> chipCommandsContext)
        {
            var context = new ChipUICommandsContext();
            chipCommandsContext?.Invoke(context);
            // The collections are read from the context when Start runs the command.
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.ApplyChipCommandsCollections(context.ChipCommandsCollections));
        }


        /// <summary>
        /// 使用协议
        /// </summary>
        /// <param name="configsAction"></param>
        public static void UseProtocols(Action<ProtocolsContext> configsAction)
        {
            var protocolsContext = new ProtocolsContext();
            configsAction?.Invoke(protocolsContext);
            // The protocols are registered with ProtocolProxyFactory only when Start runs the
            // queued command.
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => SingletonInternal<ProtocolProxyFactory>.Instance.RegistProtocolProxys(protocolsContext.Protocols));
        }


        #endregion

        #region 共享命令相关
        /// <summary>
        /// 插入共享命令数据进入命令管理器
        /// </summary>
        /// <param name="commandsCollection"></param>
        public static void UseSharedCommands(ICommandsCollection commandsCollection)
        {
            // A null collection is ignored without any message.
            if (commandsCollection == null) return;

            // Each command is added immediately, not queued for Start.
            foreach (var command in commandsCollection.Commands)
            {
                SingletonInternal<CommandManager>.Instance.AddSharedCommand(command);
            }

            MessageCenter.PushMessageByType($"共添加{commandsCollection.Commands.Count}条共享命令", EMessageClass.Information);
        }
        /// <summary>
        /// 插入UI命令进入命令管理器
        /// </summary>
        /// <param name="commandsCollection"></param>
        public static void UseSharedUICommands(ICommandsCollection commandsCollection)
        {
            if (commandsCollection == null) return;

            // OfType keeps only the UICommand instances; other command types in the collection are
            // not passed on.
            SingletonInternal<CommandManager>.Instance.UpdateUISharedBindCommands(
                 commandsCollection.Commands.OfType<UICommand>().ToArray());

            MessageCenter.PushMessageByType($"共添加{commandsCollection.Commands.Count}条UI共享命令", EMessageClass.Information);
        }

        #endregion

        #region ChipDomain 的专用命令
        /// <summary>
        /// 添加 芯片属性转换协议 
        /// </summary>
        /// <param name="context"></param>
        public static void UseChipPropertyInterops(Action<ChipPropertiesInteropConfigs> context)
        {
            var configs = new ChipPropertiesInteropConfigs();
            context?.Invoke(configs);
            // The converter items are handed to RalsaTiaCore when Start runs the queued command.
            SingletonInternal<CommandManager>.Instance.AddServiceInitCommand(() => RalsaTiaCore.RegistChipPropertyConverterConfigs(configs._ChipConvertersItems));
        }

        #endregion

        #region 加载芯片扩展DLL
        /// <summary>
        /// 加载芯片扩展DLL
        /// </summary>
        /// <param name="chipDllExtraBase"></param>
        public static void LoadChipExtraDllConfigs(ChipDllExtraBase chipDllExtraBase)
        {
            // Forwarded immediately to InternalResource rather than queued.
            SingletonInternal<InternalResource>.Instance.LoadChipExtraDllConfigs(chipDllExtraBase);
        }
        #endregion

        #endregion

    }
}
