/*
 * Wraps the internal engines behind shell-facing entry points: a context that collects
 * per-property conversion delegates, a singleton facade over UIEngineCore for injecting UI
 * containers, a list of UI constructor rules, a chip version manager, and protocol proxies with a
 * registry. The version manager keeps static state shared by every caller: a local version table,
 * a chip-id-to-cloud-folder map and a cloud version table. Importing a chip bin copies it into the
 * packages folder and records its version locally. Cloud downloads go through a cache file and
 * then the same import path. Uploads read the cloud lists first, then write the merged version
 * table and name map back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalsaTia;
using RalsaTia.Core;
using RalsaTia.Common;
using RalsaTia.Shell;

#region Shell for Register

namespace RalsaTia.Shell
{
    /// <summary>
    /// 寄存器交互上下文
    /// </summary>
    sealed class RegisterValueInteropContext : IChipPropertiesInteropContext
    {
        public int ChipId { get; set; }

        public string ChipVersion { get; set; }

        #region InteropFunc

        /// <summary>
        /// Turns a typed pair of delegates into object-typed delegates, so properties of different
        /// value types can share one list. The write delegate converts the incoming object to
        /// TPropertyValue before calling convBackFunc. If convBackFunc is null, that write does
        /// nothing. The read delegate boxes whatever convForwardFunc returns.
        /// </summary>
        public void AddInteropFunc<TPropertyValue>(string propertyName, Action<ChipDataAccessor, TPropertyValue> convBackFunc, Func<ChipDataAccessor, TPropertyValue> convForwardFunc)
        {
            ConvFunctionTuples.Add(new Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>
                (propertyName, (accessor, propertyValue) =>
                {
                    // The converter's result is cast again to TPropertyValue, so a result of
                    // another type fails here with InvalidCastException before convBackFunc runs.
                    TPropertyValue value = (TPropertyValue)ValueConvert.ConvertToSpecifiedTypeValue<TPropertyValue>(propertyValue);
                    convBackFunc?.Invoke(accessor, value);
                }, (accessor) => convForwardFunc(accessor)));
        }

        /// <summary>
        /// The list is created on first read. Each entry holds the property name, the writer and
        /// the reader, in the order AddInteropFunc was called. A repeated name is appended as a
        /// second entry rather than replacing the first.
        /// </summary>
        internal List<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> ConvFunctionTuples
        {
            get { if (m_ConvFunctionTuples == null) { m_ConvFunctionTuples = new List<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>>(); } return m_ConvFunctionTuples; }
        } List<Tuple<string, Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> m_ConvFunctionTuples;
        #endregion
    }
}

#endregion

namespace RalsaTia.Shell
{
    /// <summary>
    /// UIEngine对外引擎
    /// </summary>
    public class UIEngineExternal
    {
        /// <summary>
        /// The instance is created on first access. The private constructor leaves this property as
        /// the only way to obtain one.
        /// </summary>
        public static UIEngineExternal Instance { get { if (m_Instance == null) m_Instance = new UIEngineExternal(); return m_Instance; } }

        static UIEngineExternal m_Instance;

        private UIEngineExternal() { }

        /// <summary>
        /// 添加用于宿主容器Owner参数覆盖的参数，当被使用者订阅的芯片配置文件中，宿主容器的参数值为“{Overload}时，
        /// 引擎将调用此处传入的覆盖值      <para />
        ///    使用引擎时，若不设置此参数，则所有该类型的参数的值都为“{Overload}，此类型的芯片配置文件将被忽略。
        /// </summary>
        /// <typeparam name="TContainer">容器类型，可以通过自定义容器设置参数覆盖</typeparam>
        /// <param name="containerName">设置覆盖参数的容器名称 <para/>与此处覆盖值匹配的参数将应用当芯片切换至指定容器时</param>
        /// <param name="overload">当在芯片文件中宿主容器Owner类型为“{Overload}”时，应当使用此处为单个宿主容器设置的覆盖值</param> 
        public void SetContainerOverloads<TContainer>(string containerName, TContainer overload) where TContainer : class
        { SingletonInternal<UIEngineCore>.Instance.SetContainerOverloads(containerName, overload); }

        /// <summary>
        /// 查询ui引擎是否处于宿主容器的注入阶段
        /// </summary>
        /// <param name="containerName"></param>
        /// <returns></returns>
        public bool IsContainerInjecting(string containerName = null)
        {
            // A null or blank name means "any container", so only the engine's global injecting
            // flag is reported.
            if (string.IsNullOrWhiteSpace(containerName))
            {
                return SingletonInternal<UIEngineCore>.Instance.IsContainerInjecting;
            }

            // For a named container, both conditions must hold: the engine's current injecting
            // name must equal this name exactly (a case-sensitive string comparison), and
            // injection must be in progress.
            return SingletonInternal<UIEngineCore>.Instance.CurrentInjectingContainerName == containerName
                && SingletonInternal<UIEngineCore>.Instance.IsContainerInjecting;
        }

        /// <summary>
        /// 在引擎中注入UI容器宿主，从而使得引擎可以将使用创建该容器的芯片文件中配置的UI元素注入到此容器中
        /// </summary>
        /// <typeparam name="TContainer">UI容器宿主类型，若为自定义的容器宿主类型，需要通过<see cref="SetContainerOverloads{Container}(string, Container)"/>方法设置覆盖参数</typeparam>
        /// <param name="containerOverload">UI容器宿主实例</param>
        /// <returns></returns>
        public bool InjectContainer<TContainer>(string containerName, ref TContainer containerOverload) where TContainer : class
        {
            // Without a current chip there is no id or version to look up UI configs for. Nothing
            // is registered, and the call fails with an error message.
            if (DomainCurrent.CurrentChipModel == null)
            {
                MessageCenter.PushMessageByType("需要注入UI容器宿主的当前芯片信息不存在", EMessageClass.Error);
                return false;
            }

            // The overload is registered before the configs are applied, so owners written as
            // "{Overload}" in the chip file resolve to this instance during the apply. Passing the
            // container by ref lets the core swap the reference, and the caller then sees the new
            // instance.
            SetContainerOverloads(containerName, containerOverload);
            return SingletonInternal<UIEngineCore>.Instance.ApplyUIConfigsToContainer(DomainCurrent.CurrentChipModel.Header.Id,
                DomainCurrent.CurrentChipModel.Header.Version, ref containerOverload, containerName);
        }

        public bool IsContainerExisted(string containerName)
        {
            // This uses the same current-chip guard as InjectContainer, because container names
            // only exist for a switched-to chip.
            if (DomainCurrent.CurrentChipModel == null)
            {
                MessageCenter.PushMessageByType("未切换芯片情况下无法查找存在的容器名。", EMessageClass.Error);
                return false;
            }
            return SingletonInternal<UIEngineCore>.Instance.IsContainerExisted(containerName);
        }

        /// <summary>
        /// 当容器注入完成时，获取创建Ui的元素
        /// </summary>
        /// <typeparam name="TUIElement">UI元素类型</typeparam>
        /// <param name="containerName">创建UI元素时的容器名称</param>
        /// <param name="elementName">UI元素配置中的元素标识名称</param>
        /// <param name="element">out参数： <typeparamref name="TUIElement"/>类型的UI元素实例</param>
        /// <returns></returns>
        public bool GetUIElement<TUIElement>(string containerName, string elementName, out TUIElement element) where TUIElement : class
        { return SingletonInternal<UIEngineCore>.Instance.GetUIElement(containerName, elementName, out element); }
    }

    /// <summary>
    /// UIEngine构造规则上下文
    /// </summary>
    public sealed class UIEngineSettingContext
    {
        /// <summary>
        /// The rule list is created on first use and can only be read inside this assembly.
        /// </summary>
        internal List<IUIEngineConstructorRule> UIEngineConstructorRules { get { if (m_UIEngineConstructorRules == null) m_UIEngineConstructorRules = new List<IUIEngineConstructorRule>(); return m_UIEngineConstructorRules; } }
        List<IUIEngineConstructorRule> m_UIEngineConstructorRules;

        /// <summary>
        /// The new() constraint lets each rule be built with its parameterless constructor. Every
        /// call adds a fresh instance, so registering the same type twice yields two rules.
        /// </summary>
        public void RegistUIEngineConstructorRule<TUIRule>() where TUIRule : IUIEngineConstructorRule, new()
        {
            UIEngineConstructorRules.Add(new TUIRule());
        }
    }
}

namespace RalsaTia.Shell
{
    /// <summary>
    /// Tracks which chip versions exist locally and on the cloud store. The version table and the
    /// id-to-folder map are static, so all users of the singleton share and change the same data.
    /// </summary>
    public class ChipDomainVersionsManager
    {
        /// <summary>
        /// 芯片版本表
        /// </summary>
        static ChipVersionsTable _VersionsTable = new ChipVersionsTable();

        /// <summary>
        /// Created on first access. The constructor is private, so this is the only instance.
        /// </summary>
        public static ChipDomainVersionsManager Instance { get { if (m_Instance == null) m_Instance = new ChipDomainVersionsManager(); return m_Instance; } } static ChipDomainVersionsManager m_Instance;

        /// <summary>
        /// 芯片文件下载路径的映射表，Key为芯片ID，Value为芯片下载路径
        /// </summary>
        static readonly Dictionary<int, string> _DownloadChipTypePathMap = new Dictionary<int, string>();

        /// <summary>
        /// 云端芯片信息
        /// </summary>
        public ChipVersionsTable CloudChipVersions { get; private set; } = new ChipVersionsTable();

        static readonly object _locker = new object();

        /// <summary>
        /// 芯片信息表
        /// </summary>
        public IEnumerable<RalsaTia.Data.ChipHeader> ChipInfos { get => Data.DataContainer.GetAllChipHeaders(); }

        /// <summary>
        /// 导入芯片文件
        /// </summary>
        /// <param name="chipBinFileName">芯片文件路径</param>
        /// <param name="chipHeader">获取芯片头信息</param>
        /// <returns>返回导入结果</returns>
        public bool ImportChipBin(string chipBinFileName, out Data.ChipHeader chipHeader)
        {
            try
            {
                string[] chipBinFileNameParts = chipBinFileName.Replace('/', '\\').Split('\\');
                string chipBinFileNameDest = chipBinFileNameParts.Last();

                // The copy and version update run only when the package itself imported. A failed
                // import returns false with whatever header the importer set.
                if (SingletonInternal<InternalResource>.Instance.ImportChipPackageFromBin(chipBinFileName, out chipHeader))
                {
                    // Both kinds of slash in the chip name become '&' so the name stays a single
                    // file name instead of creating subfolders. For example "A/B" gives "A&B.bin".
                    // An existing file of that name is overwritten.
                    string destFileName = System.IO.Path.Combine(DefineDirectories.DefaultChipPackagesDir, chipHeader.Name.Replace('\\', '&').Replace('/', '&') + ".bin");

                    // The third argument allows overwriting, so re-importing the same chip name
                    // replaces the stored bin.
                    System.IO.File.Copy(chipBinFileName, destFileName, true);

                    // Recording the version in the shared table makes it visible to
                    // IsChipVersionVaild, ChipVersionCompare and FindVersionIndex.
                    UpdateChipVersion(chipHeader.Id, chipHeader.Version);

                    MessageCenter.PushMessageByType(string.Format("导入芯片成功 Id:{0} Version:{1}", chipHeader.Id, chipHeader.Version), EMessageClass.Information);

                    return true;
                }

                return false;
            }

            catch (Exception e)
            {
                // Any exception lands here, including one from the copy or the version update
                // after the package import already succeeded. The header is then reset to null and
                // false is returned.
                MessageCenter.PushMessageByType("导入芯片失败 " + chipBinFileName + " \r\n Exception:" + e.Message, EMessageClass.Information);
                chipHeader = null; return false;
            }
        }

        /// <summary>
        /// The id is resolved to its cloud folder name through the shared map. That map is only
        /// filled by InitCloudChipVersionsTable, SyncCloudAndLocalChipDownloadPath or a successful
        /// upload, so before any of these run, every id gives the sentinel name and false.
        /// </summary>
        public bool DownloadChipPackageFromCloud(int chipId, string chipVersion, out Data.ChipHeader chipHeader)
        {
            chipHeader = null;
            if (!ChipDomainShellServices.Cloud.IsCloudEnable)
            {
                return false;
            }

            var chipName = GetCloudChipName(chipId);

            if(chipName == "Unknown Chip")
            {
                return false;
            }

            return DownloadChipPackageFromCloud(chipName, chipVersion, out chipHeader);
        }

        /// <summary>
        /// 从服务器上下载指定名字和版本的芯片文件，并自动导入
        /// </summary>
        /// <param name="chipName">芯片文件名</param>
        /// <param name="chipVersion">版本号</param>
        /// <param name="chipHeader"></param>
        /// <returns></returns>
        public bool DownloadChipPackageFromCloud(string chipName, string chipVersion, out Data.ChipHeader chipHeader)
        {
            if (!ChipDomainShellServices.Cloud.IsCloudEnable)
            {
                chipHeader = null;
                return false;
            }

            chipHeader = null;

            // This uses the same slash to '&' mapping as the cloud folder names, so the path is
            // ChipPkgPath/<name>/<version>.bin.
            chipName = chipName.Replace('\\', '&').Replace('/', '&');

            // Info: 注意命名规范，防止重复命名库覆盖
            var path = System.IO.Path.Combine(Common.ChipDomainWeb.OSS.GetStoredInfo("ChipPkgPath"), chipName, chipVersion + ".bin");

            // Checking existence first turns a missing chip or version into a plain false instead
            // of a failed download.
            if (!Common.ChipDomainWeb.OSS.IsFileExist(path))
            {
                return false;
            }
            
            // The whole package is fetched into memory before anything is written locally.
            if (Common.ChipDomainWeb.OSS.GetResponseBuffer(path, out byte[] buffer) == false)
                return false;

            if (!System.IO.Directory.Exists(DefineDirectories.ChipDomainCacheDir))
            {
                System.IO.Directory.CreateDirectory(DefineDirectories.ChipDomainCacheDir);
            }

            // The cache file is named by chip only, not by version. FileMode.Create truncates it,
            // so each download for a chip replaces the previous cached file.
            var destPath = System.IO.Path.Combine(DefineDirectories.ChipDomainCacheDir, chipName + ".bin");

            using (var cacheStream = new System.IO.FileStream(destPath, System.IO.FileMode.Create))
            {
                cacheStream.Write(buffer, 0, buffer.Length);
            }

            // Importing the cache file copies it into the packages folder under the header's name
            // and records the version, just as a manual import does.
            return ImportChipBin(destPath, out chipHeader);
        }

        /// <summary>
        /// 将本地芯片文件上传至服务器云
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public bool UploadChipPackageToCloud(string fileName, out Data.ChipHeader chipHeader)
        {
            if (!ChipDomainShellServices.Cloud.IsCloudEnable)
            {
                chipHeader = null;
                return false;
            }

            // The header is checked without importing the package. An invalid file stops the
            // upload before any cloud call.
            if (!SingletonInternal<ChipPackagesSupports>.Instance.CheckChipBin(fileName, out chipHeader))
            {
                return false;
            }

            // The cloud's lists are read first, so the sync below keeps what others uploaded.
            InitCloudChipVersionsTable();

            // The upload target is ChipPkgPath/<name>/<version>.bin, the same layout the download
            // method reads from.
            string chipPath = Common.ChipDomainWeb.OSS.GetStoredInfo("ChipPkgPath");
            string cloudChipName = chipHeader.Name.Replace('\\', '&').Replace('/', '&');
            string chipVersion = chipHeader.Version;

            var postPath = System.IO.Path.Combine(chipPath, cloudChipName, chipVersion + ".bin");

            bool putResult = false;

            using (var fs = System.IO.File.OpenRead(fileName))
            {
                // The buffer is sized to the full file length, so the file is sent as one request
                // body.
                var buffer = new byte[fs.Length];

                fs.Read(buffer, 0, buffer.Length);

                putResult = Common.ChipDomainWeb.OSS.PutRequest(buffer, postPath);
            }


            if (putResult)
            {
                // Only an unmapped id gets a folder entry. An id that is already mapped keeps its
                // earlier folder name even if this header's name differs.
                if (!_DownloadChipTypePathMap.ContainsKey(chipHeader.Id))
                {
                    _DownloadChipTypePathMap.Add(chipHeader.Id, cloudChipName);
                }

                // The cloud table changes only after a successful put, so a failed upload does not
                // list a version that is not stored.
                CloudChipVersions?.Update(chipHeader.Id, chipHeader.Version);
            }

            // The sync runs whether or not the put succeeded, rewriting both cloud lists from the
            // current in-memory state.
            SyncCloudAndLocalChipDownloadPath();

            return putResult;
        }

        /// <summary>
        /// 比较两个版本
        /// </summary>
        /// <param name="chipId">芯片Id</param>
        /// <param name="version1">版本1</param>
        /// <param name="version2">版本2</param>
        /// <returns>若Version1较高，返回true</returns>
        public bool ChipVersionCompare(int chipId, string version1, string version2)
        {
            // Version order is taken from position in the chip's version list: a later entry
            // counts as higher. For example, with [V1.0, V1.1], comparing V1.1 with V1.0 gives
            // indices 1 > 0, so the result is true. Equal versions give false.
            if (!_VersionsTable.GetChipVersions(chipId, out var chipVersions))
            {
                return false;
            }

            // Both versions must be present. Otherwise FindIndex would return -1 and a missing
            // version would always compare as lowest.
            if (!chipVersions.Exists(x => x.Version == version1)
              || !chipVersions.Exists(x => x.Version == version2))
            {
                return false;
            }

            var v1Index = chipVersions.FindIndex(x => x.Version == version1);
            var v2Index = chipVersions.FindIndex(x => x.Version == version2);

            return v1Index > v2Index;
        }

        /// <summary>
        /// 检查是否有指定版本的芯片
        /// </summary>
        /// <param name="chipId">芯片Id</param>
        /// <param name="version">芯片版本</param>
        /// <returns></returns>
        public bool IsChipVersionVaild(int chipId, string version = "V1.0")
        {
            if (!_VersionsTable.GetChipVersions(chipId, out var chipVersions))
            {
                return false;
            }

            // Entries must match both the id and the version. A version list with no "V1.0" fails
            // the default check.
            return chipVersions.Exists(x => x.Id == chipId && x.Version == version);
        }

        public bool UpdateChipVersion(int chipId, string chipVersion)
        {
            return _VersionsTable.Update(chipId, chipVersion);
        }

        public bool ChipExist(int chipId, out List<Common.ChipVersion> chipVersions)
        {
            // The chip counts as existing only if the table reports it and also hands back a
            // non-null list.
            return _VersionsTable.GetChipVersions(chipId, out chipVersions) && chipVersions != null;
        }

        internal string GetCloudChipName(int chipId)
        {
            // Unmapped ids return a fixed sentinel string, which DownloadChipPackageFromCloud(int,
            // …) tests for.
            if (!_DownloadChipTypePathMap.ContainsKey(chipId))
            {
                return "Unknown Chip";
            }

            return _DownloadChipTypePathMap[chipId];
        }

        /// <summary>
        /// 检查芯片文件表是否有效
        /// </summary>
        /// <param name="versionsTable"></param>
        internal static void CheckChipTableVaild(ChipVersionsTable versionsTable)
        {
            // Removals are collected first and applied after the loops, because removing entries
            // from the table while enumerating it would break the enumeration.
            var removeChipVersions = new List<Tuple<int, string>>();

            foreach (var chipEntry in versionsTable)
            {
                foreach (var chipVersion in chipEntry.Value)
                {
                    // Each (id, version) pair is checked against the core. Every missing pair is
                    // reported and then dropped from the given table.
                    if (!Core.RalsaTiaCore.IsChipExisted(chipEntry.Key, chipVersion.Version))
                    {
                        MessageCenter.PushMessageByType(
                            $"扫描芯片异常，发现了无效的芯片版本，Id：{chipEntry.Key} Version：{chipVersion.Version} 已删除。", EMessageClass.Exclamation);

                        removeChipVersions.Add(new Tuple<int, string>(chipEntry.Key, chipVersion.Version));
                    }
                }
            }

            foreach (var removeInfo in removeChipVersions)
            {
                versionsTable.Remove(removeInfo.Item1, removeInfo.Item2);
            }
        }

        internal void InitCloudChipVersionsTable()
        {
            if (!ChipDomainShellServices.Cloud.IsCloudEnable)
            {
                return;
            }

            var chipVersionPath = Common.ChipDomainWeb.OSS.GetStoredInfo("ChipListFile");

            byte[] buffer;

            // If there is no cloud version list yet, an empty table is created and uploaded, so
            // the file exists for later reads.
            if (!Common.ChipDomainWeb.OSS.IsFileExist(chipVersionPath))
            {
                CloudChipVersions = new ChipVersionsTable();

                ChipCloudVersionsSync();
            }

            else
            {
                // If the download fails, the previous CloudChipVersions is kept unchanged.
                if (Common.ChipDomainWeb.OSS.GetResponseBuffer(chipVersionPath, out buffer))
                {
                    var strJson = System.Text.Encoding.UTF8.GetString(buffer);

                    CloudChipVersions = ChipVersionsTable.FromJson(strJson);
                }
            }

            var chipTypeMapPath = Common.ChipDomainWeb.OSS.GetStoredInfo("ChipTypeListFile");

            // If the cloud name map is missing, the local map is uploaded to create it.
            if (!Common.ChipDomainWeb.OSS.IsFileExist(chipTypeMapPath))
            {
                ChipTypeMapSync();
            }
            else
            {
                if (Common.ChipDomainWeb.OSS.GetResponseBuffer(chipTypeMapPath, out buffer))
                {
                    var strJson = System.Text.Encoding.UTF8.GetString(buffer);

                    var cloudTypeMap = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<int, string>>(strJson);

                    // Cloud entries are merged in only for ids not already known locally, so on a
                    // conflict the local folder name wins.
                    foreach (var kv in cloudTypeMap)
                    {
                        if (!_DownloadChipTypePathMap.ContainsKey(kv.Key))
                            _DownloadChipTypePathMap.Add(kv.Key, kv.Value);
                    }
                }
            }
        }

        /// <summary>
        /// 同步云端与本地的芯片下载路径映射表信息
        /// </summary>
        internal void SyncCloudAndLocalChipDownloadPath()
        {
            // Local chip names get '/' turned into '&', matching the folder naming used for cloud
            // paths.
            var localChipTypeMap = ChipDomainShellServices.DataAccessor.GetAllChipNameMap().ToDictionary(x => x.Key, x => x.Value.Replace('/', '&'));

            // These are ids known to the local data but absent from the download map. The query is
            // deferred and is evaluated again by the loop below.
            var neededAddedChipTypes = localChipTypeMap.Where(x => !_DownloadChipTypePathMap.ContainsKey(x.Key)).Select(x => x.Key);

            if (neededAddedChipTypes.Count() != 0)
            {
                foreach (var chipTypeId in neededAddedChipTypes)
                {
                    _DownloadChipTypePathMap.Add(chipTypeId, localChipTypeMap[chipTypeId]);
                }
            }

            // Both lists are uploaded after the merge, the version table first and then the name
            // map.
            ChipCloudVersionsSync();

            ChipTypeMapSync();
        }

        private ChipDomainVersionsManager() { }

        /// <summary>
        /// Returns -1 both for an unknown id and for a version missing from that id's list.
        /// </summary>
        internal int FindVersionIndex(int id, string version)
        {
            if (!_VersionsTable.GetChipVersions(id, out var chipVersions))
            {
                return -1;
            }

            return chipVersions.FindIndex(x => x.Version == version);
        }

        /// <summary>
        /// 上传芯片类型映射表至OSS云服务器中
        /// </summary>
        private void ChipTypeMapSync()
        {
            var path = Common.ChipDomainWeb.OSS.GetStoredInfo("ChipTypeListFile");

            // Json序列化 Dictionary
            var jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(_DownloadChipTypePathMap);

            var byteArray = System.Text.Encoding.UTF8.GetBytes(jsonStr);

            if (Common.ChipDomainWeb.OSS.PutRequest(byteArray, path))
            {
                MessageCenter.PushMessageByType("同步芯片类型映射至云端完成", EMessageClass.Information);
            }
        }

        /// <summary>
        /// 上传版本表至OSS云服务器中
        /// </summary>
        private void ChipCloudVersionsSync()
        {
            var path = Common.ChipDomainWeb.OSS.GetStoredInfo("ChipListFile");

            // The full cloud table is uploaded each time, replacing the remote list.
            var json = CloudChipVersions.ToJson();

            var byteArray = System.Text.Encoding.UTF8.GetBytes(json);

            if (Common.ChipDomainWeb.OSS.PutRequest(byteArray, path))
            {
                MessageCenter.PushMessageByType("同步芯片云端版本完成", EMessageClass.Information);
            }
        }
    }
}

namespace RalsaTia.Shell.Protocol
{
    /// <summary>
    /// Holds the commands of one named protocol, looked up by command name.
    /// </summary>
    sealed class ProtocolProxyInternal : IProtocolProxy
    {
        readonly Dictionary<string, IProtocolCommand> commandsMap = new Dictionary<string, IProtocolCommand>();

        public ProtocolProxyInternal(string name) { this.Name = name; }

        public string Name { get; }

        /// <summary>
        /// An unknown command name returns null rather than throwing.
        /// </summary>
        public IProtocolCommand GetCommand(string cmdName)
        {
            if (commandsMap.ContainsKey(cmdName))
            {
                return commandsMap[cmdName];
            }

            return null;
        }

        internal void AddCommand(IProtocolCommand command)
        {
            // A null command is reported and ignored.
            if (command == null)
            {
                MessageCenter.PushMessageByType("添加的命令为空", EMessageClass.Error);
                return;
            }

            // A command whose name is already present replaces the earlier one, so the last one
            // added wins.
            if (commandsMap.ContainsKey(command.Name))
            {
                commandsMap[command.Name] = command;
            }
            else
            {
                commandsMap.Add(command.Name, command);
            }
        }
    }

    /// <summary>
    /// 内部协议上下文
    /// </summary>
    public sealed class ProtocolsContext
    {
        internal List<IProtocolProxy> Protocols { get; } = new List<IProtocolProxy>();

        /// <summary>
        /// Builds one proxy per call from the configs' custom methods. Proxies are only appended
        /// here, and duplicate names are resolved when the factory registers them.
        /// </summary>
        public void AddProtocol(IProtocolConfigs configs)
        {
            ProtocolProxyInternal instance = new ProtocolProxyInternal(configs.Name);

            foreach (var methodItem in configs.CustomProtocolMethods)
            {
                instance.AddCommand(
                    new ProtocolCommand(methodItem.Name, (source, withParams) =>
                    {
                        // Each command's delegate calls that method's ResultFunc. The foreach
                        // variable is captured afresh on each iteration, so every command calls
                        // its own method. The outcome's success flag, message and result are
                        // copied into a ResultData.
                        var result = methodItem.ResultFunc(source, withParams);
                        return new ResultData(result.Successed, result.Message, result.Result);
                    }));
            }

            // A proxy is added even when the configs define no custom methods.
            Protocols.Add(instance);
        }
    }


    /// <summary>
    /// <para>方言代理工厂 - 通过订阅配置尝试获取方言代理对象</para>
    /// </summary>
    public class ProtocolProxyFactory : SingletonInternal<ProtocolProxyFactory>
    {
        /// <summary>
        /// The name-to-proxy map is static, so every factory instance sees the same registrations.
        /// </summary>
        static readonly Dictionary<string, IProtocolProxy> _protocolsMap = new Dictionary<string, IProtocolProxy>();

        /// <summary>
        /// 获取订阅的协议实例 - 如果订阅并且加载扩展程序成功
        /// </summary>
        /// <returns></returns>
        public IProtocolProxy GetProtocolProxy(string protocolName)
        {
            // An unknown protocol name throws instead of returning null, unlike GetCommand on a
            // proxy.
            if (!_protocolsMap.ContainsKey(protocolName))
            {
                throw Diagnostics.Exceptions.KeyNotFound("未能通过指定的协议名寻找到协议", protocolName);
            }

            return _protocolsMap[protocolName];
        }

        internal void RegistProtocolProxy(IProtocolProxy protocolProxy)
        {
            // Re-registering a name replaces the earlier proxy, so the last registration wins.
            if (_protocolsMap.ContainsKey(protocolProxy.Name))
            {
                _protocolsMap[protocolProxy.Name] = protocolProxy;
            }
            else
            {
                _protocolsMap.Add(protocolProxy.Name, protocolProxy);
            }
        }

        internal void RegistProtocolProxys(IEnumerable<IProtocolProxy> protocols)
        {
            // Proxies are registered in sequence order, so a later proxy with a repeated name
            // overrides an earlier one.
            foreach (var protocol in protocols)
            {
                RegistProtocolProxy(protocol);
            }
        }
    }
}
