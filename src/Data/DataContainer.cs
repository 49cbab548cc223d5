/*
 * Holds every piece of chip configuration the program registers at run time, in static maps that
 * loaders fill through the Regist/Add/Update methods and other code reads through the Get/Find/Is
 * methods. Most per-chip data is keyed by a ChipVersionKey built from chip id and version string,
 * so two versions of one chip are separate entries. Shared formulas, operators and UI rules are
 * keyed by name instead, and register converters by a two-part route. Registering the same key
 * again replaces the earlier value. The one required order is that UpdateUIDataDrivenItemsClass
 * must run for a chip version before AddUIDataDrivenItem can store anything under it.
 */
using RalsaTia.Common;
using RalsaTia.Diagnostics;
using RalsaTia.Shell;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Data
{
    /// <summary>
    /// 数据容器，以及添加或获取数据的方法都放在这里
    /// 
    /// 获取数据的方法也放在这里
    /// 
    /// 请不要在其它地方对数据容器的私有成员执行操作！
    /// </summary>
    internal static class DataContainer
    {
        /// <summary>
        /// Register converters, keyed by the PropertyFieldKey each converter carries; lookups
        /// rebuild that key from a route of the form "part/part".
        /// </summary>
        static readonly ConcurrentDictionary<PropertyFieldKey, RegisterConverter> _RegConverters = new ConcurrentDictionary<PropertyFieldKey, RegisterConverter>();
        /// <summary>
        /// Chip models, one per id and version pair; UpdateChipModel also keeps _ChipHeaders in
        /// step with this map.
        /// </summary>
        static readonly ConcurrentDictionary<ChipVersionKey, ChipModel> _ChipModels = new ConcurrentDictionary<ChipVersionKey, ChipModel>();
        static readonly ConcurrentDictionary<ChipVersionKey, ChipRegistersConfig> _ChipRegisterConfigs = new ConcurrentDictionary<ChipVersionKey, ChipRegistersConfig>();
        /// <summary>
        /// Construction rules, keyed by chip id, target type and chip version together, so one chip
        /// can hold a rule per target type and version.
        /// </summary>
        static readonly ConcurrentDictionary<ChipIdTargetTypeUnionKey, DataConstructorInternal> _ConstructorRules = new ConcurrentDictionary<ChipIdTargetTypeUnionKey, DataConstructorInternal>();
        static readonly ConcurrentDictionary<string, FormulaData> _SharedFormulas = new ConcurrentDictionary<string, FormulaData>();
        static readonly ConcurrentDictionary<string, FormulaOperatorData> _SharedFormulaOperators = new ConcurrentDictionary<string, FormulaOperatorData>();
        static readonly ConcurrentDictionary<ChipVersionKey, UIConfigData> _ChipUIConfigsMap = new ConcurrentDictionary<ChipVersionKey, UIConfigData>();
        static readonly ConcurrentDictionary<string, UIGenerateRule> _SharedUIGenerateRules = new ConcurrentDictionary<string, UIGenerateRule>();
        /// <summary>
        /// Per chip version, a plain Dictionary from route to the data-driven items bound to it;
        /// the inner dictionary is created only by UpdateUIDataDrivenItemsClass and filled by
        /// AddUIDataDrivenItem.
        /// </summary>
        static readonly ConcurrentDictionary<ChipVersionKey, Dictionary<string, List<UIEngineDataDrivenItem>>> _UIEngineDataDrivenItemsMap
            = new ConcurrentDictionary<ChipVersionKey, Dictionary<string, List<UIEngineDataDrivenItem>>>();
        static readonly ConcurrentDictionary<ChipVersionKey, GammaDataConfigs> _GammaDataConfigsMap = new ConcurrentDictionary<ChipVersionKey, GammaDataConfigs>();
        /// <summary>
        /// Per chip version, a map from route to a pair whose first item writes a value through a
        /// ChipDataAccessor and whose second item reads one.
        /// </summary>
        static readonly ConcurrentDictionary<ChipVersionKey, Dictionary<string, Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>>> _ChipPropertyInteropsMap
            = new ConcurrentDictionary<ChipVersionKey, Dictionary<string, Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>>>();
        static readonly ConcurrentDictionary<ChipVersionKey, PMNRDataSet> _ChipPMNRSetMap = new ConcurrentDictionary<ChipVersionKey, PMNRDataSet>();
        static readonly ConcurrentDictionary<ChipVersionKey, Dictionary<UIElementKey, UIElementInitMethod>> _UIElementActionsMap = new ConcurrentDictionary<ChipVersionKey, Dictionary<UIElementKey, UIElementInitMethod>>();
        static readonly ConcurrentDictionary<ChipVersionKey, IDictionary<string, object>> _ChipCustomDataMap = new ConcurrentDictionary<ChipVersionKey, IDictionary<string, object>>();
        static readonly ConcurrentDictionary<ChipVersionKey, CurrentGainStepInfoGen3To4> _CurrentGainStepInfoGen3To4Map = new ConcurrentDictionary<ChipVersionKey, CurrentGainStepInfoGen3To4>();
        /// <summary>
        /// Headers of registered models in order of first registration, a plain List rather than a
        /// concurrent map; only UpdateChipModel adds to it and only ChipModelClear empties it.
        /// </summary>
        static readonly List<ChipHeader> _ChipHeaders = new List<ChipHeader>();
        /// <summary>
        /// 获取所有分享的公共数据
        /// </summary>
        public static IEnumerable<FormulaData> AllSharedFormulas { get { return _SharedFormulas.Values; } }
        /// <summary>
        /// Reads the values of the shared operator map at call time, in the same way as
        /// AllSharedFormulas.
        /// </summary>
        public static IEnumerable<FormulaOperatorData> AllSharedFormulaOperators { get { return _SharedFormulaOperators.Values; } }

        /// <summary>
        /// 更新芯片模型
        /// </summary>
        /// <param name="chipModel"></param>
        public static void UpdateChipModel(ChipModel chipModel)
        {
            // Only the version is checked; the id is used as given, and a model without a version
            // is refused before anything is stored.
            if (string.IsNullOrWhiteSpace(chipModel.Header.Version)) throw new ArgumentException("注册的芯片模型版本不能为空，请检查芯片配置");
            var k = new ChipVersionKey(chipModel.Header.Id, chipModel.Header.Version);
            // A model with the same id and version as an earlier one replaces it.
            _ChipModels.AddOrUpdate(k, chipModel, (_k, val)=>chipModel);
            // The header is added only when the list holds no equal header yet, so registering a
            // model again leaves one entry rather than two.
            if (!_ChipHeaders.Contains(chipModel.Header))
                _ChipHeaders.Add(chipModel.Header);
            MessageCenter.PushMessageByType(string.Format("注册新的芯片模型，芯片名：{0}，芯片Id：{1}",
                        chipModel.Header.Name, chipModel.Header.Id), EMessageClass.Information);
            // The count is of id and version pairs, so one chip registered under two versions
            // counts 2.
            MessageCenter.PushMessageByType(string.Format("目前注册芯片总数：{0}", _ChipModels.Count), EMessageClass.Information);
        }
        /// <summary>
        /// 获取芯片模型
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static ChipModel GetChipModel(int id, string chipVersion)
        {
            var k = new ChipVersionKey(id, chipVersion);
            // An unregistered id and version pair gives null rather than an exception.
            return _ChipModels.ContainsKey(k) ? _ChipModels[k] : null;
        }
        /// <summary>
        /// 清空芯片模型配置
        /// </summary>
        public static void ChipModelClear()
        {
            // Models and headers are cleared together so GetAllChipHeaders never lists a header
            // whose model is gone; every other map in this class keeps its data.
            _ChipModels.Clear();
            _ChipHeaders.Clear();
        }
        /// <summary>
        /// 获取所有芯片名的字典
        /// </summary>
        /// <returns></returns>
        public static IDictionary<int, string> GetAllChipModelNames()
        {
            // Keyed by id alone: the versions of one chip id give one entry.
            return _ChipModels.Values.GroupBy(x => x.Header.Id).ToDictionary(x => x.Key, x => x.First().Header.Name);
        }
        /// <summary>
        /// 添加芯片构造规则函数
        /// </summary>
        /// <param name="dataConstructor"></param>
        public static void RegistChipConstructor(DataConstructorInternal dataConstructor)
        {
            if (dataConstructor == null) throw new ArgumentNullException("数据构造规则为空！");
            // The version is part of the key, so rules for the same chip id and target type but
            // different versions are kept side by side.
            var k = new ChipIdTargetTypeUnionKey(dataConstructor.ChipId, dataConstructor.TargetType, dataConstructor.ChipVersion);
            // A later rule for the same key replaces the earlier one.
            _ConstructorRules.AddOrUpdate(k, dataConstructor, (t, rule) => dataConstructor);
        }
        /// <summary>
        /// 获取芯片构造规则
        /// </summary>
        /// <param name="chipid"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public static DataConstructorInternal GetChipConstructor(int chipid, Type type, string chipVersion)
        {
            var k = new ChipIdTargetTypeUnionKey(chipid, type, chipVersion);

            // A missing rule gives null; callers must check for it.
            if (!_ConstructorRules.ContainsKey(k))
            {
                return null;
            }
            return _ConstructorRules[k];
        }
        /// <summary>
        /// 注册芯片寄存器配置
        /// </summary>
        /// <param name="chipid"></param>
        /// <param name="version"></param>
        /// <param name="chipRegistersConfig"></param>
        public static void RegistChipRegisterConfig(int chipid, string version, ChipRegistersConfig chipRegistersConfig)
        {
            if (chipRegistersConfig == null) throw new ArgumentNullException("寄存器配置对象为空！");
            var k = new ChipVersionKey(chipid, version);
            // A later config for the same id and version replaces the earlier one.
            _ChipRegisterConfigs.AddOrUpdate(k, chipRegistersConfig, (t, config) => chipRegistersConfig);
        }
        /// <summary>
        /// 查询芯片寄存器配置
        /// </summary>
        /// <returns></returns>
        public static ChipRegistersConfig GetChipRegisterConfig(int chipid, string version)
        {
            var k = new ChipVersionKey(chipid, version);
            if (!_ChipRegisterConfigs.ContainsKey(k))
                return null;
            return _ChipRegisterConfigs[k];
        }

        /// <summary>
        /// 添加寄存器数值转换器
        /// </summary>
        /// <param name="converter"></param>
        public static void AddRegisterConverter(RegisterConverter converter)
        {
            if (converter == null)
                throw Exceptions.ArgumentNull("RegisterConverter converter", "转换器对象为空！");
            // The converter supplies its own key, so the route later passed to
            // GetRegisterConverter must split into the same two parts.
            _RegConverters.AddOrUpdate(converter.PropertyFieldKey, converter, (t, config) => converter);
        }
        /// <summary>
        /// 查询寄存器数值转换器
        /// </summary>
        /// <returns></returns>
        public static RegisterConverter GetRegisterConverter(string route)
        {
            // Unlike most getters here, this one throws instead of returning null;
            // IsRegisterConverterExists gives the same answer without exceptions.
            if (string.IsNullOrWhiteSpace(route))
                throw Exceptions.ArgumentNull("string route", "查询寄存器数值转换器的路由字符串为空");
            // The route must hold exactly one slash: "Gamma/Red" gives the key ("Gamma", "Red"),
            // while "GammaRed" (one part) or "a/b/c" (three parts) is rejected below.
            var pair = route.Split('/');
            if (pair.Length != 2)
                throw Exceptions.ArgumentInvaild("string route", "路由非法");
            PropertyFieldKey pfk = new PropertyFieldKey(pair[0], pair[1]);
            // A well-formed route with no registered converter also throws, with KeyNotFound.
            if (!_RegConverters.ContainsKey(pfk))
                throw Exceptions.KeyNotFound("未能找到寄存器数值转换器", "PropertyFieldKey pfk");
            return _RegConverters[pfk];
        }

        /// <summary>
        /// 添加公式数据
        /// </summary>
        /// <param name="formulaData"></param>
        public static void AddSharedFormulaData(FormulaData formulaData)
        {
            // Formulas are keyed by UniqueSign, so GetSharedFormulaData finds one only when given
            // that same string; a later formula with the same sign replaces the earlier one.
            _SharedFormulas.AddOrUpdate(formulaData.UniqueSign, formulaData, (s, f) => formulaData);
        }
        /// <summary>
        /// 查询公式数据
        /// </summary>
        /// <param name="formulaName"></param>
        /// <returns></returns>
        public static FormulaData GetSharedFormulaData(string formulaName)
        {
            // A missing formula throws rather than returning null.
            if (!_SharedFormulas.ContainsKey(formulaName))
                throw Exceptions.KeyNotFound("寻找的公式Key不存在", formulaName);
            return _SharedFormulas[formulaName];
        }

        /// <summary>
        /// 添加公式算子数据
        /// </summary>
        /// <param name="formulaOperatorData"></param>
        public static void AddSharedFormulaOperatorData(FormulaOperatorData formulaOperatorData)
        {
            // Operators are keyed by Name; a later one with the same name replaces the earlier
            // one.
            _SharedFormulaOperators.AddOrUpdate(formulaOperatorData.Name, formulaOperatorData, (s, f) => formulaOperatorData);
        }
        /// <summary>
        /// 查询公式算子数据
        /// </summary>
        /// <param name="formulaOpName"></param>
        /// <returns></returns>
        public static FormulaOperatorData GetSharedFormulaOperatorData(string formulaOpName)
        {
            // A missing operator throws rather than returning null.
            if (!_SharedFormulaOperators.ContainsKey(formulaOpName))
                throw Exceptions.KeyNotFound("寻找的公式算子Key不存在", formulaOpName);
            return _SharedFormulaOperators[formulaOpName];
        }


        #region 数据转换器接口
        /// <summary>
        /// 查询数值转换器是否存在
        /// </summary>
        /// <param name="route"></param>
        /// <returns></returns>
        public static bool IsRegisterConverterExists(string route)
        {
            // Parses the route the same way as GetRegisterConverter, but every failure, whether
            // empty route, wrong number of parts or unknown key, gives false instead of an
            // exception.
            if (string.IsNullOrWhiteSpace(route)) return false;
            var pair = route.Split('/');
            if (pair.Length != 2)
                return false;
            PropertyFieldKey pfk = new PropertyFieldKey(pair[0], pair[1]);
            return _RegConverters.ContainsKey(pfk);
        }
        #endregion

        #region UI引擎相关接口
        /// <summary>
        /// 添加UI生成规则
        /// </summary>
        /// <param name="generateRule"></param>
        public static void AddUIGenerateRule(UIGenerateRule generateRule)
        {
            // Rules are keyed by RuleName; a later rule with the same name replaces the earlier
            // one.
            _SharedUIGenerateRules.AddOrUpdate(generateRule.RuleName, generateRule, (s, r) => generateRule);
        }
        /// <summary>
        /// 查询UI生成规则
        /// </summary>
        /// <param name="ruleName"></param>
        /// <returns></returns>
        public static UIGenerateRule GetUIGenerateRule(string ruleName)
        {
            // A rule no host registered gives null, which callers report.
            if (!_SharedUIGenerateRules.ContainsKey(ruleName))
                return null;
            return _SharedUIGenerateRules[ruleName];
        }
        /// <summary>
        /// 更新芯片UI配置数据
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="chipVersion"></param>
        /// <param name="configData"></param>
        public static void UpdateChipUIConfigs(int chipId,string chipVersion, UIConfigData configData)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // A later config for the same id and version replaces the earlier one.
            _ChipUIConfigsMap.AddOrUpdate(k, configData, (s, r) => configData);
        }
        /// <summary>
        /// 查询芯片UI配置数据
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="chipVersion"></param>
        /// <returns></returns>
        public static UIConfigData GetChipUIConfigs(int chipId, string chipVersion)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // A missing UI config gives null, as the gamma and register configs do; the switch
            // reports it.
            if (!_ChipUIConfigsMap.ContainsKey(k))
                return null;
            return _ChipUIConfigsMap[k];
        }
        #endregion

        #region UI引擎布局约束相关
        /// <summary>
        /// 更新芯片的数据驱动项类条目
        /// </summary>
        /// <param name="chipId"></param>
        public static void UpdateUIDataDrivenItemsClass(int chipId, string chipVersion)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // TryAdd leaves an existing entry alone, so calling this again for a chip version
            // keeps the items already added; it must run before AddUIDataDrivenItem for that
            // version.
            _UIEngineDataDrivenItemsMap.TryAdd(k, new Dictionary<string, List<UIEngineDataDrivenItem>>());
        }
        /// <summary>
        /// 添加UI引擎的派生运算约束
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="route"></param>
        /// <param name="dataDrivenItem"></param>
        public static bool AddUIDataDrivenItem(int chipId, string chipVersion, string route, UIEngineDataDrivenItem dataDrivenItem)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // False means the chip version was never prepared by UpdateUIDataDrivenItemsClass, and
            // the item is not stored.
            if (!_UIEngineDataDrivenItemsMap.ContainsKey(k))
                return false;
            var itemsByRoute = _UIEngineDataDrivenItemsMap[k];
            if (!itemsByRoute.ContainsKey(route))
            {
                // The list for a route is created on the first item added to it.
                itemsByRoute.Add(route, new List<UIEngineDataDrivenItem>());
            }
            var routeItems = itemsByRoute[route];
            // An item whose UIElement equals one already in the route's list is not added again,
            // yet the call still reports true; adding two items for the same element keeps only
            // the first.
            if (routeItems.Exists(x => x.UIElement == dataDrivenItem.UIElement))
            {
                return true;
            }
            routeItems.Add(dataDrivenItem);
            return true;
        }
        /// <summary>
        /// 是否存在UI引擎的派生运算约束
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="route"></param>
        /// <returns></returns>
        public static bool IsUIDataDrivenItemsExisting(int chipId, string chipVersion, string route)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            if (!_UIEngineDataDrivenItemsMap.ContainsKey(k))
                return false;
            var itemsByRoute = _UIEngineDataDrivenItemsMap[k];
            // A route whose list exists but is empty counts as having no items.
            return itemsByRoute.ContainsKey(route) && itemsByRoute[route].Count > 0;
        }
        /// <summary>
        /// 查询全部的数据驱动项
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public static IEnumerable<UIEngineDataDrivenItem> FindUIDataDrivenItems(int chipId, string chipVersion, string route)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            if (!_UIEngineDataDrivenItemsMap.ContainsKey(k))
            {
                // Both misses are logged as errors and return an empty sequence, so callers can
                // enumerate the result without a null check.
                MessageCenter.PushMessageByType(string.Format("未能寻找到芯片类型约束的数据驱动项列表 chipid:{0} chipVersion:{1}", chipId, chipVersion), EMessageClass.Error);
                return Enumerable.Empty<UIEngineDataDrivenItem>();
            }
            var itemsByRoute = _UIEngineDataDrivenItemsMap[k];
            if (!itemsByRoute.ContainsKey(route))
            {
                MessageCenter.PushMessageByType("未能寻找到路由约束的数据驱动项列表 route:" + route, EMessageClass.Error);
                return Enumerable.Empty<UIEngineDataDrivenItem>();
            }
            // The stored list itself is returned, so items added later under this route show up
            // through the same reference.
            return itemsByRoute[route];
        }
        #endregion

        #region 伽马数据配置相关接口
        /// <summary>
        /// 注册伽玛数据配置
        /// </summary>
        /// <param name="gammaDataConfigs"></param>
        /// <returns></returns>
        public static bool RegistGammaDataConfigs(params GammaDataConfigs[] gammaDataConfigs)
        {
            // Each config is keyed by its own ChipId and ChipVersion; when two in the array share
            // a key, the later one wins, and an empty array stores nothing; the result is true in
            // every case.
            foreach (var item in gammaDataConfigs)
            {
                _GammaDataConfigsMap.AddOrUpdate(new ChipVersionKey(item.ChipId, item.ChipVersion), item, (k,v)=> item);
            }
            return true;
        }
        /// <summary>
        /// 查询伽马数据配置
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public static GammaDataConfigs GetGammaDataConfigs(int chipId, string chipVersion)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            if (!_GammaDataConfigsMap.ContainsKey(k))
                return null;
            return _GammaDataConfigsMap[k];
        }
        #endregion

        #region 芯片数据交换相关接口
        /// <summary>
        /// 注册芯片配置代码片段
        /// </summary>
        /// <param name="chipConvertersItems"></param>
        public static void RegistChipDataInteropItems(List<ChipConvertersItem> chipConvertersItems)
        {
            // Any failure, such as a duplicate Item1 route inside one item making ToDictionary
            // throw, skips that item and is logged as an error; the other items are registered,
            // and the caller sees no exception.
            foreach (var chipConvertItem in chipConvertersItems)
            {
                try
                {
                    var k = new ChipVersionKey(chipConvertItem.ChipId, chipConvertItem.ChipVersion);
                    // Each tuple becomes one route entry: Item1 is the route, Item2 the writer and
                    // Item3 the reader.
                    var map = chipConvertItem._ConvFunctionTuples.ToDictionary(t => t.Item1, t =>
                        new Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>(t.Item2, t.Item3));
                    // The whole route map for the chip version is replaced, not merged, so routes
                    // from an earlier registration of the same key are dropped.
                    _ChipPropertyInteropsMap.AddOrUpdate(k, map, (_k, v)=> map);
                    MessageCenter.PushMessageByType(
                        string.Format("添加芯片属性交互数据集 芯片键：{0} 数据交互条数：{1}", k, map.Count), EMessageClass.Information);
                }
                catch (Exception ex)
                {
                    MessageCenter.PushMessageByType("注册芯片数据交互发生了错误：\r\nSource：" + ex.Source
                        + "\r\nMessage：" + ex.Message, EMessageClass.Error);
                }
            }
        }
        /// <summary>
        /// 查询芯片数据交换功能
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="chipVersion"></param>
        /// <param name="route"></param>
        /// <param name="convPair"></param>
        /// <returns></returns>
        public static bool GetChipDataInterop(int chipId, string chipVersion, string route, out Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>> convPair)
        {
            // convPair is null whenever the result is false.
            convPair = null;
            Dictionary<string, Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> values;
            if (!_ChipPropertyInteropsMap.TryGetValue(new ChipVersionKey(chipId, chipVersion), out values))
                return false;
            // A known chip version without this route also gives false.
            if (!values.ContainsKey(route)) return false;
            convPair = values[route];
            return true;
        }
        /// <summary>
        /// 查询芯片数据交互Map
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="chipVersion"></param>
        /// <param name="map"></param>
        /// <returns></returns>
        public static bool GetChipDataInteropsMap(int chipId, string chipVersion,
            out Dictionary<string, Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> map)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // On success the stored dictionary itself is handed out, so changes made to it are
            // seen by later GetChipDataInterop calls.
            return _ChipPropertyInteropsMap.TryGetValue(k, out map);
        }
        #endregion


        #region PMNR集合接口
        /// <summary>
        /// 注册PMNR集合
        /// </summary>
        /// <param name="pmnrSet"></param>
        public static void RegistPMNRSet(int chipId, string version, PMNRDataSet pmnrSet)
        {
            var k = new ChipVersionKey(chipId, version);
            // A later set for the same id and version replaces the earlier one.
            _ChipPMNRSetMap.AddOrUpdate(k, pmnrSet, (_k, _v) => pmnrSet);
        }
        /// <summary>
        /// 获取PMNR集合
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public static PMNRDataSet GetPMNRSet(int chipId, string version)
        {
            var k = new ChipVersionKey(chipId, version);
            PMNRDataSet val;
            // TryGetValue leaves val at null when the key is missing, so an unknown chip version
            // gives null.
            _ChipPMNRSetMap.TryGetValue(k, out val);
            return val;
        }
        #endregion

        #region UI初始化SDK动作项
        /// <summary>
        /// 添加UI初始化SDK动作项
        /// </summary>
        /// <param name="initMethods"></param>
        public static void RegistUIElementInitActions(int chipId, string chipVersion, IEnumerable<UIElementInitMethod> initMethods)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // Each method is keyed by its ElementRoute split at the slash: "Page/Button" gives
            // UIElementKey("Page", "Button"). A route without exactly two parts throws, and so
            // does ToDictionary when two methods give equal keys; either way nothing is stored for
            // this chip version.
            var newMap = initMethods.ToDictionary(x =>
                {
                    // 为当前芯片分组放置动作执行Map
                    var pair = x.ElementRoute.Split('/');
                    if (pair.Length != 2)
                    {
                        throw Exceptions.InvalidOperation("解析UI元素路由时出现了异常,UI元素路由：" + x.ElementRoute);
                    }
                    return new UIElementKey(pair[0], pair[1]);
                });
            // The new map replaces any earlier one for this chip version as a whole.
            _UIElementActionsMap.AddOrUpdate(k, newMap, (_k, _v) => newMap);
        }
        /// <summary>
        /// 获取UI初始化SDK动作项
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public static Dictionary<UIElementKey, UIElementInitMethod> GetUIElementInitActionsMap(int chipId, string chipVersion)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            if (!_UIElementActionsMap.ContainsKey(k))
                return new Dictionary<UIElementKey, UIElementInitMethod>();
            return _UIElementActionsMap[k];
        }
        #endregion

        /// <summary>
        /// 添加芯片定制数据
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="customDataMap"></param>
        public static void RegistCustomData(int chipId, string chipVersion, IDictionary<string, object> customDataMap)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            // The caller's dictionary is stored as given and replaces any earlier one for this
            // key.
            _ChipCustomDataMap.AddOrUpdate(k, customDataMap, (_k, _v) => customDataMap);
        }
        /// <summary>
        /// 获取芯片定制数据
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static object GetChipCustomData(int chipId, string chipVersion, string key)
        {
            var k = new ChipVersionKey(chipId, chipVersion);
            IDictionary<string, object> val;
            // A chip version with no custom data gives null.
            if (!_ChipCustomDataMap.TryGetValue(k, out val)) return null;

            // A missing key also gives null, so a caller cannot tell it from a key stored with a
            // null value.
            if (!val.ContainsKey(key)) return null;
            return val[key];
        }
        /// <summary>
        /// 添加电流步对象
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="version"></param>
        /// <param name="infoGen3To4"></param>
        public static void RegistCurrentGainStepInfoGen3To4(int chipId, string version, CurrentGainStepInfoGen3To4 infoGen3To4)
        {
            var k = new ChipVersionKey(chipId, version);
            // A later object for the same id and version replaces the earlier one.
            _CurrentGainStepInfoGen3To4Map.AddOrUpdate(k, infoGen3To4, (_k, _v) => infoGen3To4);
        }
        /// <summary>
        /// 获取电流步对象
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public static CurrentGainStepInfoGen3To4 GetCurrentGainStepInfoGen3To4(int chipId, string version)
        {
            var k = new ChipVersionKey(chipId, version);
            CurrentGainStepInfoGen3To4 val;
            // An unregistered id and version gives null.
            return _CurrentGainStepInfoGen3To4Map.TryGetValue(k, out val) ? val : null;
        }
        /// <summary>
        /// 获取所有芯片模型对象
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ChipModel> GetAllChipModels()
        {
            // Yields every registered model, one per id and version pair.
            return _ChipModels.Values;
        }
        /// <summary>
        /// 获取所有芯片头数据
        /// </summary>
        /// <returns></returns>
        public static IEnumerable<ChipHeader> GetAllChipHeaders()
        {
            // The header list is returned directly, in order of first registration.
            return _ChipHeaders;
        }
        /// <summary>
        /// 获取芯片默认寄存器数据集
        /// </summary>
        /// <param name="chipId"></param>
        /// <returns></returns>
        public static HexRGBVItem[] GetChipDefaultRegistersData(int chipId, string version)
        {
            var k = new ChipVersionKey(chipId, version);
            // Default registers come from the registered model itself; an unknown id and version
            // gives an empty array instead of null.
            if (_ChipModels.ContainsKey(k))
            {
                return _ChipModels[k].GetDefaultRegisters();
            }
            else return new HexRGBVItem[0];
        }
    }
}
