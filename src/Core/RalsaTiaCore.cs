/*
 * A static facade keeps the current chip's state and moves values between a chip model's
 * properties and its registers. SwitchChip fetches a chip's model, register config, UI configs,
 * gamma configs and data interops from DataContainer and makes them current in DomainCurrent.
 * SetRegisterValue writes register bits and copies the affected slices into every property route
 * bound to them. SetPropertyValueByRoute writes a property, pushes it into its interop or first
 * register binding, runs formulas and refreshes UI elements. The two changed-value maps are shared
 * scratch state for each property write, and the remaining dictionaries are plain keyed stores for
 * dynamic data and shell methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Data;
using RalsaTia.Diagnostics;

namespace RalsaTia.Core
{
    /// <summary>
    /// RalsaTia Core 接口类（提供给 .Net FrameWork环境）
    /// </summary>
    internal static class RalsaTiaCore
    {
        /// <summary>
        /// RouteAccessorExceptionEnabled decides whether an invalid route throws or fails quietly,
        /// both in GetPropertyValueByRoute and in SetPropertyValueByRoutePrivate.
        /// </summary>
        public static ChipDomainSettings GlobalSettings { get; internal set; } = new ChipDomainSettings();

        /// <summary>
        /// 载入能够在相关域中共享的数据
        /// 共享数据的目录信息默认从 /Assets/SharedResource 中提取
        /// </summary>
        public static void LoadSharedResource()
        {
            // A false result from the loader becomes an exception; success only pushes an
            // information message.
            if (!SharedResource.Instance.LoadSharedResource())
            {
                throw Exceptions.InvalidOperation("读取共享资源目录失败");
            }
            MessageCenter.PushMessageByType("读取共享资源目录成功", EMessageClass.Information);
        }

        /// <summary>
        /// 载入内部资源
        /// </summary>
        public static void LoadInternalResource()
        {
            if (!InternalResource.Instance.LoadInternalResource())
            {
                throw Exceptions.InvalidOperation("读取内部资源目录失败");
            }
            MessageCenter.PushMessageByType("读取内部资源目录成功", EMessageClass.Information);
        }

        /// <summary>
        /// 注册一个用于构造芯片数据的数据构造规则
        /// </summary>
        public static void RegistDataConstructorRule<TSource>(DataConstructorRule<TSource> rule) where TSource : class
        {
            // The chip model for the rule's id and version must already be in DataContainer, so
            // models have to be loaded before rules are registered.
            if (!IsChipExisted(rule.ChipId, rule.ChipVersion))
            {
                throw Exceptions.NullReference("未能找到所需注入的芯片数据类型，请检查芯片版本和芯片Id", nameof(DataConstructorRule<TSource>) + " rule");
            }

            // 构造一个IDataConstructorItem类型的列表，用来表示该规则下的所有数据构造项
            var itemsList = new List<IDataConstructorItem>();
            // An item that does not implement IDataConstructorItem throws InvalidCastException
            // here, and nothing is registered because the list is handed over only after the loop.
            foreach (var constructorItem in rule.DataConstructors)
            {
                // 强制类型转换
                itemsList.Add((IDataConstructorItem)constructorItem);
            }
            // 创建一个新的数据构造者对象
            var constructorObj = new DataConstructorInternal(rule.ChipId, typeof(TSource), rule.ChipVersion, itemsList.ToArray());

            // 将其加入到数据容器中
            DataContainer.RegistChipConstructor(constructorObj);
        }

        /// <summary>
        /// 根据芯片ID和芯片版本获取目标芯片数据对象
        /// </summary>
        /// <typeparam name="TData">目标类型数据</typeparam>
        /// <param name="data">需要进行数据初始化的目标数据对象</param>
        /// <param name="chipId">芯片ID</param>
        /// <param name="chipVersion">芯片版本</param>
        public static void GetData<TData>(ref TData data, int chipId, string chipVersion) where TData : class
        {
            // The constructor is looked up by the static type TData, not by the runtime type of
            // data; the ref argument itself is never reassigned in this method.
            var type = typeof(TData);
            // 根据相关约束条件从数据容器中找到满足条件的第一个数据构造者
            var dataConstructor = DataContainer.GetChipConstructor(chipId, type, chipVersion);
            if (dataConstructor == null)
            {
                throw Exceptions.NullReference("未能找到满足芯片数据构造约束条件的数据构造者", nameof(DataConstructorInternal) + " dataConstructor");
            }
            // 把芯片约束所需的模型绑定到数据构造者对象
            dataConstructor.AttachChipModel(chipId, chipVersion);
            dataConstructor.Constructor(data);
        }

        /// <summary>
        /// 根据芯片ID和芯片版本判断目标芯片数据对象是否存在
        /// </summary>
        /// <param name="chipId">芯片ID</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <returns>目标芯片数据对象是否存在</returns>
        public static bool IsChipExisted(int chipId, string chipVersion)
        {
            // 获取目标芯片模型
            var model = DataContainer.GetChipModel(chipId, chipVersion);
            // 如果对象为空，则该芯片模型不存在
            return model != null;
        }

        /// <summary>
        /// The model and UI configs are required and either failure returns false, while a null
        /// register config or gamma config is still made current; UI state is set inside
        /// InitUIConfigs before the model is set here.
        /// </summary>
        internal static bool SwitchChip(int chipId, string version)
        {
            // Only a null model fails this check, even though the message also names the register
            // config.
            var model = DataContainer.GetChipModel(chipId, version);
            // The register config is optional. When it is null, the chip has no current register
            // config.
            var regConfig = DataContainer.GetChipRegisterConfig(chipId, version);
            if (model == null)
            {
                MessageCenter.PushMessageByType($"切换芯片时未能找到芯片模型或芯片寄存器配置对象 ChipID:{chipId} Version:{version}", EMessageClass.Error);
                return false;
            }
            // The UI configs are checked before anything is set, so a failed switch leaves the
            // previous chip current.
            if (!InitUIConfigs(chipId, version))
            {
                MessageCenter.PushMessageByType($"获取UI配置出现了异常 ChipID:{chipId} Version:{version}", EMessageClass.Error);
                return false;
            }

            DomainCurrent.SetCurrentChipModel(model);
            DomainCurrent.SetCurrentChipRegistersConfigs(regConfig);
            // The register grid shown so far belongs to the previous chip; it takes writes again
            // once a container with a grid is injected.
            DomainCurrent.SetCurrentRegistersDataGridEnabled(false);

            // A missing gamma config is logged but does not fail the switch, unlike a missing
            // model or missing UI config; the chip then has no current gamma config.
            var gammaConfigs = DataContainer.GetGammaDataConfigs(chipId, version);
            if (gammaConfigs == null)
            {
                MessageCenter.PushMessageByType($"获取gamma配置出现了异常 ChipID:{chipId} Version:{version}", EMessageClass.Error);
            }
            DomainCurrent.SetCurrentGammaConfigs(gammaConfigs);

            // When the chip has no interop map, the current interops are cleared so the previous
            // chip's entries do not stay active.
            DataContainer.GetChipDataInteropsMap(chipId, version, out var conversionsMap);
            if (conversionsMap != null) DomainCurrent.SetCurrentChipDataInterops(conversionsMap);
            else DomainCurrent.CurrentDataInterops.Clear();

            // True is returned even when the register config or gamma configs are missing.
            return true;
        }

        /// <summary>
        /// The data-driven item class is refreshed first, then the UI configs and the generate rule
        /// named by their UI reference must both be found; only then are the rule name, configs,
        /// rule, bind commands and init actions written into DomainCurrent.
        /// </summary>
        internal static bool InitUIConfigs(int chipId, string version)
        {
            DataContainer.UpdateUIDataDrivenItemsClass(chipId, version);
            var uiConfigs = DataContainer.GetChipUIConfigs(chipId, version);
            if (uiConfigs == null)
            {
                MessageCenter.PushMessageByType($"未能找到芯片对应的UI配置信息。芯片ID：{chipId}  芯片版本：{version}", EMessageClass.Error);
                return false;
            }
            var chipUIRuleReference = uiConfigs.ConfigParams.UIReference;
            var uiGenerateRule = DataContainer.GetUIGenerateRule(chipUIRuleReference.ReferenceName);
            if (uiGenerateRule == null)
            {
                MessageCenter.PushMessageByType("未能找到参考名关联的UI生成规则。参考名：" + chipUIRuleReference.ReferenceName, EMessageClass.Error);
                return false;
            }
            DomainCurrent.CurrentChipUIRuleName = chipUIRuleReference.ReferenceName;
            DomainCurrent.CurrentUIConfigs = uiConfigs;
            DomainCurrent.CurrentUIGenerateRule = uiGenerateRule;

            // Bind commands come from CommandManager, filled by ApplyChipCommandsCollections or
            // ApplyChipCommandsCollection.
            DomainCurrent.CurrentUIBindCommands = CommandManager.Instance.GetUIBindCommands(chipId, version);
            DomainCurrent.InitUIElementInitActions(chipId, version);

            return true;
        }

        /// <summary>
        /// Resetting means switching again to the current model's own id and version, so every
        /// current config is fetched from DataContainer again; it throws when no chip has been made
        /// current yet.
        /// </summary>
        internal static bool RecoverCurrentChipToDefault()
        {
            if (DomainCurrent.CurrentChipModel == null)
            {
                throw Exceptions.NullReference("当前芯片模型未能初始化", nameof(DomainCurrent.CurrentChipModel));
            }
            var chipId = DomainCurrent.CurrentChipModel.Header.Id;
            var chipVersion = DomainCurrent.CurrentChipModel.Header.Version;
            if (!SwitchChip(chipId, chipVersion))
            {
                MessageCenter.PushMessageByType("重置默认参数失败", EMessageClass.Error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 通过芯片模型获取条件路由对应的属性值
        /// 当设置的是简单寄存器时会进行强制转换
        /// </summary>
        /// <param name="model">芯片模型对象</param>
        /// <param name="route">属性路由</param>
        /// <param name="isBoolean">是否是布尔变量</param>
        /// <param name="result">获取到的数据</param>
        /// <returns>是否成功获取到数据</returns>
        internal static bool GetPropertyValueByRoute(ChipModel model, string route, out bool isBoolean, out object result)
        {
            if (model == null)
            {
                throw Exceptions.NullReference("指定的芯片模型未能初始化", nameof(DomainCurrent.CurrentChipModel));
            }
            isBoolean = false;
            // With exceptions disabled, an invalid route yields decimal 0 with false; isBoolean is
            // already false at that point.
            var isVaild = model.IsPropertyRouteVaild(route);
            if (!isVaild)
            {
                if (GlobalSettings.RouteAccessorExceptionEnabled)
                    throw Exceptions.InvalidOperation("无效的属性路由");
                result = 0m;
                return false;
            }
            var header = model.Header;

            // A route has the form group/name: the first segment selects the group and the second
            // the property.
            var target = route.Split('/');
            var accessor = new ChipDataAccessor();
            accessor.SetChipModel(model);
            // The raw value and its value type evt are read first; when an interop exists for the
            // route, its getter (Item2) replaces the value using an accessor on the same model,
            // and a null getter leaves data null.
            object data = model.GetPropertyValue(target[0], target[1], out var evt);
            // 【转换】
            if (DataContainer.GetChipDataInterop(header.Id, header.Version, route, out var interop))
            {
                data = interop.Item2?.Invoke(accessor);
            }
            // Boolean properties come back as the int 1 or 0 with isBoolean true; for example
            // "True" gives 1, and a null data gives 0 because Convert.ToBoolean returns false for
            // null.
            if (evt == EValueTypes.Boolean)
            {
                isBoolean = true;
                result = Convert.ToBoolean(data) ? 1 : 0;
                return true;
            }
            else
            {
                isBoolean = false;
                try
                {
                    // A null value is parsed as "0"; if BufferToValue cannot convert, the raw data
                    // is returned and the result is still true.
                    if (data == null)
                        data = "0";
                    if (data.ToString().BufferToValue(evt, out var buf))
                    {
                        result = buf;
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    MessageCenter.PushMessageByType("数值转换时发生了异常 路由名：" + route, EMessageClass.Error);
                    throw ex;
                }
                result = data;
                return true;
            }
        }

        #region  属性转换相关
        /// <summary>
        /// The property key and its list of forward and backward conversion pairs are wrapped in
        /// one RegisterConverter and added to DataContainer.
        /// </summary>
        internal static void RegistRegisterConverter(PropertyFieldKey propertyFieldKey, List<Tuple<Func<object, object>, Func<object, object>>> convFunctionTuples)
        {
            var converter = new RegisterConverter(propertyFieldKey, convFunctionTuples);
            DataContainer.AddRegisterConverter(converter);
        }
        #endregion


        internal static void ApplyUIEngineConstructorRules()
        {
            UIEngineCore.Instance.Init();
        }
        /// <summary>
        /// Commands are added only when RegisterUIBindCommandClass reports success, whereas
        /// ApplyChipCommandsCollection below updates the commands whatever that call returns.
        /// </summary>
        internal static void ApplyChipCommandsCollections(List<IChipCommandsCollection> chipCommandsCollections)
        {
            foreach (var c in chipCommandsCollections)
            {
                var result = CommandManager.Instance.RegisterUIBindCommandClass(c.ChipId, c.ChipVersion);
                if (result)
                {
                    CommandManager.Instance.AddUIBindCommands(c.ChipId, c.ChipVersion, c.Commands.ToArray());
                }
            }
        }
        internal static void ApplyChipCommandsCollection(IChipCommandsCollection collection)
        {
            CommandManager.Instance.RegisterUIBindCommandClass(collection.ChipId, collection.ChipVersion);
            CommandManager.Instance.UpdateUIBindCommands(collection.ChipId, collection.ChipVersion, collection.Commands.ToArray());
        }
        /// <summary>
        /// Clones are registered instead of the caller's instances; a Clone result that is not a
        /// GammaDataConfigs turns into null through the as cast. The container's success flag is
        /// returned.
        /// </summary>
        internal static bool SetGammaConfigs(IEnumerable<GammaDataConfigs> gammaDataConfigsList)
        {
            return DataContainer.RegistGammaDataConfigs(gammaDataConfigsList.Select(x => x.Clone() as GammaDataConfigs).ToArray());
        }


        /// <summary>
        /// Cleared at the start of every SetPropertyValueByRoute call and passed by ref to
        /// FormulasAttachLogic, which may fill it.
        /// </summary>
        private static Dictionary<RegisterTargetKey, ushort> changedRegisterValues = new Dictionary<RegisterTargetKey, ushort>();


        /// <summary>
        /// Holds each route written during one SetPropertyValueByRoute call with its last value; it
        /// decides whether formulas run, which UI items update and which routes the change message
        /// lists.
        /// </summary>
        private static Dictionary<string, object> changedRouteValues = new Dictionary<string, object>();

        /// <summary>
        /// This is a lazy iterator that yields only the items whose bit range overlaps customRange,
        /// clipped to the overlap; unlike the single-item version below, it sets no lowest-bit
        /// Value.
        /// </summary>
        private static IEnumerable<RegisterRangeValueItem> CastToRegisterRangeValueItems(IEnumerable<RegisterRangeItem> regRangeItems, CustomRange customRange)
        {
            foreach (var regRangeItem in regRangeItems)
            {
                if (regRangeItem.GetIntersectionBetweenRanges((byte)customRange.Min, (byte)customRange.Max, out var intersection))
                {
                    yield return new RegisterRangeValueItem(regRangeItem.RegisterType, regRangeItem.RegisterIndex, (byte)intersection.Min, (byte)intersection.Max);
                }
            }
        }

        /// <summary>
        /// Value holds the binding's lowest bit. For example, a binding on bits 4..11 and a write
        /// of bits 8..15 give the item 8..11 with Value 4; without any overlap, null is returned.
        /// </summary>
        private static RegisterRangeValueItem CastToRegisterRangeValueItem(RegisterRangeItem regRangeItem, CustomRange customRange)
        {
            if (regRangeItem.GetIntersectionBetweenRanges((byte)customRange.Min, (byte)customRange.Max, out var intersection))
            {
                return new RegisterRangeValueItem(regRangeItem.RegisterType, regRangeItem.RegisterIndex, (byte)intersection.Min, (byte)intersection.Max, regRangeItem.BitRange.Min);
            }
            return null;
        }

        /// <summary>
        /// 写寄存器值的核心方法
        /// 寄存器值的范围默认为完整的0-15bits
        /// </summary>
        internal static void SetRegisterValue(ChipModel model, int regIndex, string regName, byte beginIndex, byte endIndex, ushort val)
        {
            // The steps are: find the bindings touched by the written bits, write the model and
            // mirror the grid, read back the whole register word, rebuild every bound property
            // from its slices and write it through SetPropertyValueByRoute. The register config is
            // taken from DomainCurrent even when model is not the current chip.
            var regConfig = DomainCurrent.CurrentChipRegistersConfig;
            if (regConfig == null)
            {
                MessageCenter.PushMessageByType("该芯片没有寄存器配置", EMessageClass.Error);
                return;
            }
            // The return value only decides whether the count is logged; passiveRegItems is used
            // below either way.
            if (ChipModelMethods.GetAttachedRegisterItems(regName, regIndex, beginIndex, endIndex, regConfig, out var passiveRegItems))
            {
                MessageCenter.PushMessageByType($"成功读取寄存器影响的范围项，项数为{passiveRegItems.Length}", EMessageClass.Information);
            }

            try
            {
                // The model takes the high bit before the low bit, while this method and the grid
                // take begin before end. A failed write is only logged, and the read-back below
                // shows whatever the model then holds.
                model.SetRegisterValue(regName, regIndex, endIndex, beginIndex, val);
                if (model == DomainCurrent.CurrentChipModel)
                {
                    DomainCurrent.ForceSetCurrentRegistersDataGridValue(regName, regIndex, beginIndex, endIndex, val);
                }
            }
            catch (Exception ex)
            {
                MessageCenter.PushMessageByType("\r\n" + ex.Message, EMessageClass.Error);
            }

            // 将寄存器写入芯片模型，由此，我们就可以从芯片模型来读取寄存器值
            // 现在的目的，是将理清所有寄存器的关系：尤其是那些需要多寄存器数值来拼接完整值的属性

            // 开始寻找关联并添加至读取队列
            var registerValue = model.GetRegisterValue(regName, regIndex, 15, 0);
            // Reading bits 15..0 gives the full word, so the slices below use absolute bit
            // positions.
            MessageCenter.PushMessageByType($"寄存器值改变：RegName:{regName} RegIndex:{regIndex} Value:0x{registerValue:X4}", EMessageClass.Information);
            var caseRange = new CustomRange(beginIndex, endIndex);
            var regRangeValueItemList = new List<Tuple<string, RegisterRangeValueItem>>();
            foreach (var item in passiveRegItems)
            {
                // A binding counts only if it overlaps the written bits, has the same register
                // index and has a register type that includes regName.
                if (!item.RangeItem.BitRange.IsExistIntersection(caseRange))
                {
                    continue;
                }
                if (item.RangeItem.RegisterIndex != regIndex || !item.RangeItem.RegisterType.IsSourceRegTypeIncludeTargetRegType(regName))
                {
                    continue;
                }
                regRangeValueItemList.Add(new Tuple<string, RegisterRangeValueItem>(item.Route, CastToRegisterRangeValueItem(item.RangeItem, caseRange)));
            }

            // Grouping by route gathers every slice of one property, so a property spread over
            // several registers is rebuilt and written only once.
            var regRangeValueItemsGroups = regRangeValueItemList.GroupBy(i => i.Item1)
                .Select(newGroup => new Tuple<string, IEnumerable<RegisterRangeValueItem>>(newGroup.Key, newGroup.Select(x => x.Item2)));
            foreach (var item in regRangeValueItemsGroups)
            {
                // The property's current value is the starting point, so bits outside the written
                // slices keep their values.
                var prop = ChipModelMethods.GetDValueByRoute(model, item.Item1);
                var valueFromProp = prop.Value;
                // 考虑存在多寄存器影响数值的情况
                foreach (var regRangeValueItem in item.Item2)
                {
                    // https://stackoverflow.com/questions/7217822/generic-c-sharp-value-cast-and-properties-normal-or-strange-behavior

                    ushort propBits = Convert.ToUInt16(valueFromProp);
                    // The slice is read from the register as written and put into the property
                    // below the binding's lowest bit (Value), as a switch reads it.
                    var newBitsValue = NumberUtils.GetBitsValue(registerValue, (byte)regRangeValueItem.BitRange.Max, (byte)regRangeValueItem.BitRange.Min);
                    // Each slice is shifted down by Value. For example, with binding bits 4..11
                    // (Value 4), a write of bits 8..11 and a register word of 0x0A50, bits 11..8
                    // give 0xA, which goes into property bits 7..4. propBits is re-read from
                    // valueFromProp on each pass, so the slices accumulate. Convert.ToUInt16
                    // throws OverflowException for values outside 0..65535.
                    valueFromProp = NumberUtils.SetBitsValue(ref propBits, (byte)(regRangeValueItem.BitRange.Max - (decimal)regRangeValueItem.Value), (byte)(regRangeValueItem.BitRange.Min - (decimal)regRangeValueItem.Value), newBitsValue);
                }
                // When the route's first binding covers the whole property, the write-back
                // comparison in SetPropertyValueByRoutePrivate finds the register slice already
                // equal to the new value and skips a second register write.
                SetPropertyValueByRoute(model, item.Item1, valueFromProp);
            }
        }

        /// <summary>
        /// A null model gives 0 after an error message, which looks the same as a register that
        /// holds zero; the model again takes the end bit before the begin bit.
        /// </summary>
        internal static ushort GetRegisterValue(ChipModel model, int regIndex, string regName, byte beginIndex, byte endIndex)
        {
            if (model == null)
            {
                MessageCenter.PushMessageByType($"寄存器值获取失败 Index:{regIndex} RegName:{regName} BeginIndex:{beginIndex} EndIndex:{endIndex}", EMessageClass.Error);
                return 0;
            }
            return model.GetRegisterValue(regName, regIndex, endIndex, beginIndex);
        }

        internal static void RegistChipPropertyConverterConfigs(List<ChipConvertersItem> chipConvertersItems)
        {
            DataContainer.RegistChipDataInteropItems(chipConvertersItems);
        }


        /// <summary>
        /// 设定路由对应的目标属性的值
        /// </summary>
        /// <param name="chipModel"></param>
        /// <param name="route"></param>
        /// <param name="value"></param>
        internal static void SetPropertyValueByRoute(ChipModel chipModel, string route, object value)
        {
            // The scratch maps are reset here, and only the private write fills
            // changedRouteValues. Formulas are skipped in register-init mode, or when the route
            // was not recorded, as happens for an invalid route with exceptions off.
            changedRegisterValues.Clear();
            changedRouteValues.Clear();
            SetPropertyValueByRoutePrivate(chipModel, route, value);
            if (DomainCurrent.IsRegInitToProperties || !changedRouteValues.ContainsKey(route)) return;
            var target = route.Split('/');
            // Formulas run for any model and may add dependent routes and registers to both maps;
            // UI refresh and the change message below happen only for the current chip model.
            DataSynchronous.FormulasAttachLogic(chipModel, target[0], target[1], ref changedRouteValues, ref changedRegisterValues);
            if (chipModel != DomainCurrent.CurrentChipModel) return;
            // The changed routes are copied to a list before the UI setters run, and each item
            // list is copied too, so the setters never iterate the live collections.
            var changed = changedRouteValues.ToList();
            foreach (var pair in changed.Where(x => DataContainer.IsUIDataDrivenItemsExisting(chipModel.Header.Id, chipModel.Header.Version, x.Key)))
            {
                foreach (var item in DataContainer.FindUIDataDrivenItems(chipModel.Header.Id, chipModel.Header.Version, pair.Key).ToList())
                    item.Setter(item.UIElement, pair.Value);
            }
            // The message lists the changed routes joined by commas, for example
            // "Group/A,Group/B".
            MessageCenter.PushMessageByType(string.Join(",", changed.Select(x => x.Key)), EMessageClass.ChipPropertyChanged);
        }

        private static void SetPropertyValueByRoutePrivate(ChipModel chipModel, string route, object value)
        {
            if (chipModel == null)
            {
                throw Exceptions.NullReference("当前芯片模型未能初始化", nameof(chipModel));
            }
            // An invalid route returns silently unless exceptions are enabled; nothing is
            // recorded, so the public caller stops before formulas run.
            var isVaild = chipModel.IsPropertyRouteVaild(route);
            if (!isVaild)
            {
                if (GlobalSettings.RouteAccessorExceptionEnabled)
                    throw Exceptions.InvalidOperation("无效的属性路由");
                return;
            }

            var target = route.Split('/');
            var evt = chipModel.GetRouteValueType(route);
            var convertedValue = value;
            try
            {
                // The value is converted through its string form to the route's value type. A null
                // value makes ToString throw here; the exception is logged and rethrown.
                value.ToString().BufferToValue(evt, out convertedValue);
            }
            catch (Exception ex)
            {
                MessageCenter.PushMessageByType("数值转换时发生了异常 路由名：" + route, EMessageClass.Error);
                throw ex;
            }
            value = convertedValue;


            // 存在回调的寄存器类型，需要同时修改相邻的寄存器数值
            // 在ChipModel构造时就确认

            // 由于遍历寄存器复位，所以无需触发属性变化回调
            // 应当判断是否是初始化修改，而不是记录事件激活与否的状态，因为“状态”不一定会被设置
            if (DomainCurrent.IsRegInitToProperties)
            {
                // During register-to-property initialisation only the property is written, with no
                // interop, no register write-back and no entry in changedRouteValues.
                chipModel.SetPropertyValue(target[0], target[1], value);
            }
            else
            {
                var header = chipModel.Header;
                var accessor = new ChipDataAccessor();
                accessor.SetChipModel(chipModel);
                // An interop setter (Item1) takes precedence over any register binding and
                // receives an accessor on the same model; a null setter writes nothing
                // register-side, but the property is still set below.
                if (DataContainer.GetChipDataInterop(header.Id, header.Version, route, out var interop))
                {
                    var setter = interop.Item1;
                    setter?.Invoke(accessor, value);
                }
                else
                {
                    // 找到目标属性路由对应的寄存器
                    var regConfig = DomainCurrent.CurrentChipRegistersConfig;
                    // If no interop exists, the first register binding for the route is used. When
                    // there is none, or no register config, only the property below is updated.
                    var attachItem = regConfig?.RegAttachItems.FirstOrDefault(x => x.Route == route);
                    // The register and the grid are written only when the binding's current slice
                    // differs from the new value. The model is given Max then Min and the grid Min
                    // then Max. Convert.ToUInt16 throws for values outside 0..65535.
                    if (attachItem != null)
                    {
                        ushort curVal = chipModel.GetRegisterValue(attachItem.RangeItem.RegisterType, attachItem.RangeItem.RegisterIndex, (byte)attachItem.RangeItem.BitRange.Max, (byte)attachItem.RangeItem.BitRange.Min);
                        var desVal = Convert.ToUInt16(value);
                        MessageCenter.PushMessageByType($"寻找到路由关联的简单寄存器配置：路由名：{route}，对应简单寄存器：{attachItem.RangeItem}", EMessageClass.Information);
                        MessageCenter.PushMessageByType($"进行简单寄存器数值对比 Src:{desVal} Dst:{curVal}", EMessageClass.Information);
                        if (curVal != desVal)
                        {
                            chipModel.SetRegisterValue(attachItem.RangeItem.RegisterType, attachItem.RangeItem.RegisterIndex, (byte)attachItem.RangeItem.BitRange.Max, (byte)attachItem.RangeItem.BitRange.Min, desVal);
                            DomainCurrent.ForceSetCurrentRegistersDataGridValue(attachItem.RangeItem.RegisterType, attachItem.RangeItem.RegisterIndex, (byte)attachItem.RangeItem.BitRange.Min, (byte)attachItem.RangeItem.BitRange.Max, desVal);
                            MessageCenter.PushMessageByType($"简单寄存器设置完毕", EMessageClass.Information);
                        }
                    }
                }
                // 设置芯片模型的属性值
                chipModel.SetPropertyValue(target[0], target[1], value);

                // Repeated writes to the same route during one call keep only the last value.
                if (changedRouteValues.ContainsKey(route))
                {
                    changedRouteValues[route] = value;
                }
                else
                {
                    changedRouteValues.Add(route, value);
                }
            }
        }

        /// <summary>
        /// This path does no route check and no interop lookup; the raw property is converted by
        /// BufferToValue and falls back to the raw value. A null property value makes ToString
        /// throw, and the exception is logged and rethrown.
        /// </summary>
        internal static object GetCurrentChipPropertyByModel(ChipModel chipModel, string route)
        {

            var target = route.Split('/');
            var result = chipModel.GetPropertyValue(target[0], target[1], out var evt);
            try
            {
                if (result.ToString().BufferToValue(evt, out var buf))
                {
                    return buf;
                }
                return result;
            }
            catch (Exception ex)
            {
                MessageCenter.PushMessageByType("数值转换时发生了异常 路由名：" + route, EMessageClass.Error);
                throw ex;
            }
        }

        /// <summary>
        /// The last write to a key wins; a missing key reads as null, so a stored null cannot be
        /// told apart from a missing key.
        /// </summary>
        private static readonly Dictionary<string, object> dynamicDataMap = new Dictionary<string, object>();

        internal static void StoreDynamicData(string key, dynamic data)
        {
            if (dynamicDataMap.ContainsKey(key))
            {
                dynamicDataMap[key] = data;
            }
            else
            {
                dynamicDataMap.Add(key, data);
            }
        }
        internal static object GetStoredDynamicData(string key)
        {
            if (!dynamicDataMap.ContainsKey(key))
            {
                return null;
            }
            return dynamicDataMap[key];
        }

        /// <summary>
        /// This store behaves like dynamicDataMap: the last store wins and a missing key gives
        /// null.
        /// </summary>
        private static readonly Dictionary<string, ShellMethod> shellMethodsMap = new Dictionary<string, ShellMethod>();
        internal static void StoreShellMethod(string key, ShellMethod method)
        {
            if (shellMethodsMap.ContainsKey(key))
            {
                shellMethodsMap[key] = method;
            }
            else
            {
                shellMethodsMap.Add(key, method);
            }
        }
        internal static ShellMethod GetStoredShellMethod(string key)
        {
            if (shellMethodsMap.ContainsKey(key))
            {
                return shellMethodsMap[key];
            }
            return null;
        }
        /// <summary>
        /// Each chip key maps to a dictionary of shell methods keyed by their Name; a lookup
        /// returns null when the chip or the name is absent.
        /// </summary>
        private static readonly Dictionary<ChipVersionKey, Dictionary<string, ShellMethod>> chipMethodsMap = new Dictionary<ChipVersionKey, Dictionary<string, ShellMethod>>();
        internal static ShellMethod GetStoredChipShellMethod(int chipId, string version, string key)
        {
            var chipKey = new ChipVersionKey(chipId, version);
            if (!chipMethodsMap.ContainsKey(chipKey))
            {
                return null;
            }
            var dict = chipMethodsMap[chipKey];
            if (!dict.ContainsKey(key))
            {
                return null;
            }
            return dict[key];
        }
        /// <summary>
        /// A chip's dictionary is created on first use, even for an empty sequence; a later method
        /// with the same Name replaces an earlier one, and names not in this call are kept.
        /// </summary>
        internal static void StoreChipShellMethods(int chipId, string version, IEnumerable<ShellMethod> shellMethods)
        {
            var chipKey = new ChipVersionKey(chipId, version);
            if (!chipMethodsMap.ContainsKey(chipKey))
            {
                chipMethodsMap.Add(chipKey, new Dictionary<string, ShellMethod>());
            }
            var dict = chipMethodsMap[chipKey];
            foreach (var item in shellMethods)
            {
                if (dict.ContainsKey(item.Name))
                {
                    dict[item.Name] = item;
                }
                else
                {
                    dict.Add(item.Name, item);
                }
            }
        }
    }
}
