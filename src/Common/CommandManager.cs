/*
 * Keeps commands in two static dictionaries, so every CommandManager instance reads and changes
 * the same state. Simple commands sit in named lists, and the constructor registers the
 * "ServicesInit" and "SharedCommands" lists and the shared UI entry. Many methods index these keys
 * directly, so the keys must exist when those methods are called. UI-bound commands are keyed
 * first by chip id and version, then by event name. A lookup for one chip merges the shared UI
 * commands under the chip's own. Service-init commands run once through
 * ExecuteAllServiceInitCommand, which then drops their list.
 */
using RalsaTia.Common;
using RalsaTia.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Common {
    /// <summary>
    /// Wraps a parameterless Action as an ICommand. Arguments passed to Execute are ignored, and a
    /// null action makes Execute do nothing.
    /// </summary>
    internal class CommandCoreBase : ICommand {
        public CommandCoreBase(Action action) {
            innerAction = action;
        }
        /// <summary>
        /// Name stays null unless it is set, and AddSharedCommand and GetSharedCommand match
        /// commands by this Name.
        /// </summary>
        public string Name { get; set; }
        private Action innerAction;
        public void Execute(params object[] objects) {
            innerAction?.Invoke();
        }
    }
    internal class CommandManager : SingletonInternal<CommandManager> {
        #region CommonCommandMethods
        /// <summary>
        /// Each Register call returns false when its key already exists, so building more instances
        /// leaves the static maps unchanged.
        /// </summary>
        public CommandManager() {
            RegisterSimpleCommandClass("ServicesInit");
            RegisterSimpleCommandClass("SharedCommands");
            RegisterUIBindCommandClass(_SharedUICommandsKey.ChipId, _SharedUICommandsKey.ChipVersion);
        }
        /// <summary>
        /// Returns false and changes nothing if the class name is already registered; a new class
        /// starts with an empty list.
        /// </summary>
        public bool RegisterSimpleCommandClass(string clsName) {
            if (_SimpleCommandsMap.ContainsKey(clsName)) return false;
            _SimpleCommandsMap.Add(clsName, new List<ICommand>());
            return true;
        }
        /// <summary>
        /// Adds only to a registered class and returns false otherwise; the same command may be
        /// added to a class more than once.
        /// </summary>
        public bool AddSimpleCommand(string clsName, ICommand command) {
            if (_SimpleCommandsMap.ContainsKey(clsName) == false) return false;
            _SimpleCommandsMap[clsName].Add(command);
            return true;
        }
        /// <summary>
        /// Rejects a command whose Name matches a shared command already stored, which keeps shared
        /// names unique. It throws KeyNotFoundException once AllSimpleCommandsClear has removed the
        /// "SharedCommands" class.
        /// </summary>
        public bool AddSharedCommand(ICommand command) {
            if (_SimpleCommandsMap["SharedCommands"].Exists(x => x.Name == command.Name))
                return false;
            _SimpleCommandsMap["SharedCommands"].Add(command);
            return true;
        }
        /// <summary>
        /// Unlike AddSharedCommand, this replaces a shared UI command that has the same name, so it
        /// always reports success.
        /// </summary>
        public bool AddSharedUICommand(UICommand command) {
            UpdateUISharedBindCommands(command);
            return true;
        }
        /// <summary>
        /// When no command matches, it reports an error through MessageCenter and still returns
        /// null, so callers must check the result.
        /// </summary>
        public ICommand GetSharedCommand(string cmdName) {
            ICommand cmd = _SimpleCommandsMap["SharedCommands"].FirstOrDefault(x => x.Name == cmdName);
            if (cmd == null) {
                MessageCenter.PushMessageByType("获取到的共享命令为空 命令名：" + cmdName, EMessageClass.Error);
            }
            return cmd;
        }
        public IEnumerable<ICommand> GetSharedCommands() {
            return _SimpleCommandsMap["SharedCommands"];
        }
        public void AddServiceInitCommand(Action action) {
            _SimpleCommandsMap["ServicesInit"].Add(new CommandCoreBase(action));
        }
        /// <summary>
        /// Runs only once: after it removes "ServicesInit", a later AddServiceInitCommand or a
        /// second call throws KeyNotFoundException.
        /// </summary>
        public void ExecuteAllServiceInitCommand() {
            foreach (ICommand item in _SimpleCommandsMap["ServicesInit"]) {
                item.Execute();
            }
            _SimpleCommandsMap.Remove("ServicesInit");
        }
        public void SimpleCommandsClear(string clsName) {
            _SimpleCommandsMap[clsName].Clear();
        }
        /// <summary>
        /// Clears each list and then drops every class, including those the constructor registered.
        /// Until they are registered again, methods that index "SharedCommands" or "ServicesInit"
        /// directly will throw.
        /// </summary>
        public void AllSimpleCommandsClear() {
            foreach (var item in _SimpleCommandsMap) {
                item.Value?.Clear();
            }
            _SimpleCommandsMap.Clear();
        }
        /// <summary>
        /// SelectMany is lazy, so enumeration sees the maps as they are at that moment.
        /// </summary>
        public IEnumerable<ICommand> GetSimpleCommands() => _SimpleCommandsMap.SelectMany(x => x.Value);
        public IEnumerable<ICommand> GetSimpleCommands(string cmdClass) {
            // An unknown class yields an empty sequence instead of throwing; a known class returns
            // its live list.
            if (_SimpleCommandsMap.ContainsKey(cmdClass) == false) return Enumerable.Empty<ICommand>();
            return _SimpleCommandsMap[cmdClass];
        }
        #endregion CommonCommandMethods

        #region UIBindCommandMethods
        /// <summary>
        /// Chip id -1 with version "Shared" is the key for UI commands that apply to every chip.
        /// </summary>
        static readonly ChipVersionKey _SharedUICommandsKey = new ChipVersionKey(-1, "Shared");
        public bool RegisterUIBindCommandClass(int chipId, string ver) {
            ChipVersionKey key = new ChipVersionKey(chipId, ver);
            if (_UICommandsMap.ContainsKey(key)) return false;
            _UICommandsMap.Add(key, new Dictionary<string, UICommand>());
            return true;
        }

        /// <summary>
        /// Builds a new dictionary, so callers can change it without touching the registry. Shared
        /// commands go in first, and the chip's own entries then replace them by name: shared
        /// {Read→A} with chip {Read→B, Write→C} gives {Read→B, Write→C}. An unknown chip key gets
        /// only the shared commands.
        /// </summary>
        public IDictionary<string, UICommand> GetUIBindCommands(int chipId, string ver) {
            ChipVersionKey key = new ChipVersionKey(chipId, ver);
            Dictionary<string, UICommand> res = new Dictionary<string, UICommand>();
            foreach (UICommand sharedCommand in GetSharedUICommands()) {
                res.Add(sharedCommand.Name, sharedCommand);
            }
            if (_UICommandsMap.ContainsKey(key) == false) {
                return res;
            }
            foreach (KeyValuePair<string, UICommand> entry in _UICommandsMap[key]) {
                if (res.ContainsKey(entry.Key)) {
                    res[entry.Key] = entry.Value;
                } else {
                    res.Add(entry.Key, entry.Value);
                }
            }
            return res;
        }
        public IEnumerable<UICommand> GetSharedUICommands() => _UICommandsMap[_SharedUICommandsKey].Values;
        /// <summary>
        /// A key that is registered but has an empty map counts as not existing.
        /// </summary>
        public bool IsUIBindCommandsExisted(int chipId, string ver) {
            ChipVersionKey key = new ChipVersionKey(chipId, ver);
            return _UICommandsMap.ContainsKey(key) && _UICommandsMap[key].Count > 0;
        }
        /// <summary>
        /// Looks only in the chip's own map, so shared UI commands are not found here, unlike in
        /// GetUIBindCommands.
        /// </summary>
        public UICommand GetUIBindCommand(int chipId, string chipVer, string evName) {
            ChipVersionKey key = new ChipVersionKey(chipId, chipVer);
            if (!IsUIBindCommandsExisted(chipId, chipVer)) {
                throw Exceptions.InvalidOperation($"未能找到UI绑定的命令 芯片Id:{chipId}");
            }
            if (_UICommandsMap[key].ContainsKey(evName) == false) {
                throw Exceptions.KeyNotFound($"未能找到UI绑定的命令 芯片Id:{chipId} 事件名：{evName}", evName);
            }
            return _UICommandsMap[key][evName];

        }
        /// <summary>
        /// Creates the chip entry when it is missing. A name already in the map makes
        /// Dictionary.Add throw ArgumentException, and any commands before it in the array stay
        /// added.
        /// </summary>
        public void AddUIBindCommands(int chipId, string chipVersion, params UICommand[] commands) {
            ChipVersionKey key = new ChipVersionKey(chipId, chipVersion);
            if (_UICommandsMap.ContainsKey(key) == false) {
                _UICommandsMap.Add(key, new Dictionary<string, UICommand>());
            }
            Dictionary<string, UICommand> cmdsMap = _UICommandsMap[key];
            foreach (var command in commands) {
                cmdsMap.Add(command.Name, command);
            }
        }
        /// <summary>
        /// Works like AddUIBindCommands, except that an existing name is overwritten instead of
        /// throwing.
        /// </summary>
        public void UpdateUIBindCommands(int chipId, string chipVersion, params UICommand[] commands) {
            ChipVersionKey key = new ChipVersionKey(chipId, chipVersion);
            if (_UICommandsMap.ContainsKey(key) == false) {
                _UICommandsMap.Add(key, new Dictionary<string, UICommand>());
            }
            Dictionary<string, UICommand> cmdsMap = _UICommandsMap[key];
            foreach (var command in commands) {
                if (cmdsMap.ContainsKey(command.Name)) {
                    cmdsMap[command.Name] = command;
                } else {
                    cmdsMap.Add(command.Name, command);
                }
            }
        }
        public void UpdateUISharedBindCommands(params UICommand[] commands) {
            foreach (var command in commands) {
                if (_UICommandsMap[_SharedUICommandsKey].ContainsKey(command.Name)) {
                    _UICommandsMap[_SharedUICommandsKey][command.Name] = command;
                } else {
                    _UICommandsMap[_SharedUICommandsKey].Add(command.Name, command);
                }
            }
        }
        #endregion UIBindCommandMethods
        /// <summary>
        /// Static, so these maps are shared by all instances.
        /// </summary>
        static readonly Dictionary<string, List<ICommand>> _SimpleCommandsMap = new Dictionary<string, List<ICommand>>();
        static readonly Dictionary<ChipVersionKey, Dictionary<string, UICommand>> _UICommandsMap = new Dictionary<ChipVersionKey, Dictionary<string, UICommand>>();
    }
    /// <summary>
    /// Serves as the UI map key, where equality needs both chip id and version to match. CompareTo
    /// orders by ChipId alone, so two versions of one chip compare as 0.
    /// </summary>
    internal struct ChipVersionKey : IEquatable<ChipVersionKey>, IComparable<ChipVersionKey> {
        public ChipVersionKey(int chipId, string version) {
            this.ChipId = chipId;
            this.ChipVersion = version;
        }
        public int ChipId { get; private set; }
        public string ChipVersion { get; private set; }
        public int CompareTo(ChipVersionKey other) {
            if (other.ChipId == this.ChipId) return 0;
            else if (other.ChipId > this.ChipId) return -1;
            else return 1;
        }
        public bool Equals(ChipVersionKey other) => ChipId.Equals(other.ChipId) && ChipVersion.Equals(other.ChipVersion);

        public override string ToString() => string.Format("[ChipId:{0},Version:{1}]", ChipId, ChipVersion);
    }
}
