/*
 * Gives shell code one lazily created entry point for reading and writing chip model data. It
 * reaches the active model through DomainCurrent and other models, by id and version, through
 * DataContainer. Property, register, gamma, Ram table, PMN/R, custom object, stored data and shell
 * method access are all delegated to RalsaTiaCore, DataContainer or the custom object storage.
 * Most methods report problems through MessageCenter and fall back to a default, zero, null or
 * empty array rather than throwing. Register and property calls take a callback that fills a fresh
 * getter or setter object, whose fields are read only after the callback returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using RalsaTia.Core;
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Diagnostics;
namespace RalsaTia.Shell
{
    /// <summary>
    /// 快速数据访问器类型
    /// </summary>
    public class QuickDataAccessor
    {
        /// <summary>
        /// Backing field for Instance, created on first read.
        /// </summary>
        private static QuickDataAccessor _Instance;
        /// <summary>
        /// 获取或设置类型实例
        /// </summary>
        public static QuickDataAccessor Instance
        { 
            get
            {
                // The constructor is private, so this is the only place an instance is made.
                if (_Instance == null) _Instance = new QuickDataAccessor();
                return _Instance;
            }
        }
        /// <summary>
        /// 获取当前域的接收卡芯片版本
        /// </summary>
        public ChipVersion CurrentChipVersion 
        {
            get 
            {
                // Both the model and its header are required; otherwise an error is logged and the
                // default ChipVersion is returned.
                if (DomainCurrent.CurrentChipModel == null || DomainCurrent.CurrentChipModel.Header == null) 
                {
                    MessageCenter.PushMessageByType("活动的芯片模型或模型的芯片头不存在", EMessageClass.Error);
                    return default(ChipVersion);
                }
                ChipHeader chipHeader = DomainCurrent.CurrentChipModel.Header;
                // The version index is looked up from the header's id and version string and kept
                // alongside them.
                return new ChipVersion(ChipDomainVersionsManager.Instance.FindVersionIndex(chipHeader.Id, chipHeader.Version), chipHeader.Id, chipHeader.Version);
            }
        }
        /// <summary>
        /// 获取指定芯片模型的数据
        /// </summary>
        /// <typeparam name="TData">定义的数据类型</typeparam>
        /// <param name="data">数据输出</param>
        /// <param name="chipId">用于获取的芯片的id</param>
        /// <param name="chipVersion">用于获取的芯片的版本</param>
        /// <param name="constructorParams">目标数据类型的构造器参数</param>
        /// <returns>返回数据构造操作是否成功</returns>
        public bool GetData<TData>(out TData data, int chipId, string chipVersion, params object[] constructorParams) where TData : class
        {
            try 
            {
                // Activator picks the public constructor matching constructorParams; with none
                // given, the parameterless one is used.
                data = (TData)Activator.CreateInstance(typeof(TData), constructorParams);
                // Fills the newly created object from the chip identified by chipId and
                // chipVersion.
                RalsaTiaCore.GetData(ref data, chipId, chipVersion);
            }
            catch (Exception ex) 
            {
                // Any failure, such as no matching constructor or an exception inside GetData,
                // leaves data null, logs the message and returns false.
                data = null;
                MessageCenter.PushMessageByType(ex.Message, EMessageClass.Error);
                return false;
            }
            return true;
        }
        /// <summary>
        /// 通过属性域名称检索通过域名长度检索。返回当前芯片对象中所有相关属性
        /// </summary>
        /// <param name="fieldName">属性域字段名</param>
        /// <returns>载入的属性组</returns>
        public string[] GetCurrentChipPropertiesByFieldName(string fieldName)
        {
            // Unlike most members here, this throws instead of logging.
            if (!DomainCurrent.CurrentChipModel.PropertyMapField.ContainsKey(fieldName)) throw Exceptions.KeyNotFound("未能在属性域中找到指定的属性域名", fieldName);
            // Returns the keys of the entries held under the field; a field with two entries
            // yields their two keys.
            return DomainCurrent.CurrentChipModel.PropertyMapField[fieldName].Select(x => x.Key).ToArray();
        }
        /// <summary>
        /// 获取当前芯片模型对象的指定类型的属性值
        /// </summary>
        /// <typeparam name="T">指定类型</typeparam>
        /// <param name="route">属性路由</param>
        /// <returns>属性值</returns>
        public T GetCurrentChipPropertyValue<T>(string route)
        {
            // A route that fails IsVaildRoute gives default(T) without touching the model.
            if (!route.IsVaildRoute()) return default(T);
            bool valueIsSwitch;
            object val;
            RalsaTiaCore.GetPropertyValueByRoute(DomainCurrent.CurrentChipModel, route, out valueIsSwitch, out val);
            // Switch properties become bool: a stored 1 gives true, while 0 or 2 give false.
            if (valueIsSwitch) val = Convert.ToDecimal(val) == decimal.One;
            // ValueConvert does the conversion to T, and the result is then cast.
            return (T)ValueConvert.ConvertToSpecifiedTypeValue<T>(val);
        }
        /// <summary>
        /// 获取日志芯片数据对象的指定类型的属性值
        /// </summary>
        /// <typeparam name="T">指定类型</typeparam>
        /// <param name="chipId">芯片Id</param>
        /// <param name="version">芯片版本</param>
        /// <param name="route">属性路由</param>
        /// <returns>属性值</returns>
        public T GetAnotherChipPropertyDefaultValue<T>(int chipId, string version, string route)
        {
            // A missing chip gives default(T) without a message, as does a route the model cannot
            // resolve.
            if (!RalsaTiaCore.IsChipExisted(chipId, version)) return default(T);
            ChipModel chipModel = DataContainer.GetChipModel(chipId, version);
            bool valueIsSwitch;
            object val;
            if (!RalsaTiaCore.GetPropertyValueByRoute(chipModel, route, out valueIsSwitch, out val))
                return default(T);
            if (valueIsSwitch) val = Convert.ToDecimal(val) == decimal.One;
            return (T)ValueConvert.ConvertToSpecifiedTypeValue<T>(val);
        }
        /// <summary>
        /// 获取指定芯片模型对象的寄存器值
        /// </summary>
        /// <param name="getterContext">寄存器数据获取的上下文</param>
        /// <returns>寄存器值</returns>
        public ushort GetAnotherChipRegisterValue(int chipId, string version, Action<IRegisterDataGetter> getterContext)
        {
            RegisterDataGetter dataGetter = new RegisterDataGetter();
            // The callback runs before the existence check, so it is called even when the chip is
            // missing.
            getterContext?.Invoke(dataGetter);
            // A missing chip returns 0 with nothing logged.
            if (!RalsaTiaCore.IsChipExisted(chipId, version)) return 0;
            // Index1 and Index2 are narrowed to byte; in an unchecked context 300 becomes 44.
            ushort val = RalsaTiaCore.GetRegisterValue(DataContainer.GetChipModel(chipId, version), dataGetter.RegIndex, dataGetter.RegName, (byte)dataGetter.Index1, (byte)dataGetter.Index2);
            // Logs the lookup with the value as four hex digits, so 255 shows as 0x00FF.
            MessageCenter.PushMessageByType(string.Format("寄存器值获取，Index:{0} RegName:{1} Index1:{2} Index2:{3} Value:{4}", dataGetter.RegIndex, dataGetter.RegName, (byte)dataGetter.Index1, (byte)dataGetter.Index2, string.Format("0x{0:X4}", val)), EMessageClass.Information);
            return val;
        }
        /// <summary>
        /// 设置当前芯片模型对象的指定类型的属性值
        /// </summary>
        /// <param name="setterContext">寄存器设定值的上下文</param>
        /// <typeparam name="T">属性值的类型</typeparam>
        /// <returns>指示数据设置是否成功</returns>
        public bool SetCurrentChipPropertyValue<T>(Action<IDataSetter<T>> setterContext)
        {
            DataSetter<T> dataSetter = new DataSetter<T>();
            // A null callback leaves Route null and Value at default(T).
            setterContext?.Invoke(dataSetter);
            RalsaTiaCore.SetPropertyValueByRoute(DomainCurrent.CurrentChipModel, dataSetter.Route, dataSetter.Value);
            // A route the current chip lacks was not written.
            return DomainCurrent.CurrentChipModel.IsPropertyRouteVaild(dataSetter.Route);
        }
        /// <summary>
        /// 获取当前芯片模型对象的寄存器值
        /// </summary>
        /// <typeparam name="T">寄存器类型</typeparam>
        /// <param name="getterContext">寄存器数据获取的上下文</param>
        /// <returns>寄存器值</returns>
        public T GetCurrentChipRegisterValue<T>(Action<IRegisterDataGetter> getterContext)
        {
            RegisterDataGetter dataGetter = new RegisterDataGetter();
            getterContext?.Invoke(dataGetter);
            // Index1 and Index2 are narrowed to byte here too, and there is no existence check on
            // the current model.
            object regVal = RalsaTiaCore.GetRegisterValue(DomainCurrent.CurrentChipModel, dataGetter.RegIndex, dataGetter.RegName, (byte)dataGetter.Index1, (byte)dataGetter.Index2);
            // Unboxing does not convert, so T must be the exact runtime type of the returned value
            // or the cast throws InvalidCastException.
            T val = (T)regVal;
            MessageCenter.PushMessageByType(string.Format("寄存器值获取，Index:{0} RegName:{1} Index1:{2} Index2:{3} Value:{4}", dataGetter.RegIndex, dataGetter.RegName, (byte)dataGetter.Index1, (byte)dataGetter.Index2, string.Format("0x{0:X4}", val)), EMessageClass.Information);
            return val;
        }
        /// <summary>
        /// 获取当前芯片模型对象的寄存器集合
        /// </summary>
        /// <returns>寄存器集合值</returns>
        public HexRGBVItem[] GetCurrentChipRegisters()
        {
            // Both a null model and an empty register set come back as an empty array.
            return this.GetChipRegisters(DomainCurrent.CurrentChipModel);
        }
        /// <summary>
        /// 设置当前芯片模型对象的的寄存器集合值
        /// </summary>
        /// <param name="items">寄存器组</param>
        /// <returns>指示设置是否成功</returns>
        public bool SetCurrentChipRegisters(IEnumerable<HexRGBVItem> items)
        {
            if (DomainCurrent.CurrentChipModel == null)
            {
                MessageCenter.PushMessageByType("当前芯片为空，无法写入寄存器。", EMessageClass.Error);
                return false;
            }
            // The result is whatever UpdateAllRegisters reports.
            return DomainCurrent.UpdateAllRegisters(items);
        }
        /// <summary>
        /// 直接将自定义对象的属性值与芯片模型属性域的属性值对象向模型方向进行数据同步
        /// </summary>
        /// <param name="src">自定义对象</param>
        /// <param name="routes">指定需要校正的的路由列表，如果为null或长度为零将对自定义对象的全部路由进行校正</param>
        /// <returns>指示数据校正是否成功完成</returns>
        public bool CustomObjectSynchronizationForward(object src, params string[] routes)
        {
            // Fails when src is null or its runtime type has no registered custom object
            // component.
            if (!this.CheckCustomObjectVaild(src)) return false;
            CustomObjectComponent customObjectComponent;
            // Null or empty routes are passed on as null, meaning every route.
            if (SingletonInternal<ChipDomainCustomObjectStorage>.Instance.GetCustomObjectComponent(src.GetType(), out customObjectComponent))
                return customObjectComponent.RecvcardSynchronizationBack(src, routes == null || routes.Length == 0 ? null : routes);
            return false;
        }
        /// <summary>
        /// 直接将芯片模型属性域的属性值与自定义对象的属性值对象向自定义对象方向进行数据同步
        /// </summary>
        /// <param name="src">自定义对象</param>
        /// <param name="routes">指定需要校正的的路由列表，如果为null或长度为零将对模型属性域的全部路由进行校正</param>
        /// <returns>指示数据校正是否成功完成</returns>
        public bool CustomObjectSynchronizationBackward(object src, params string[] routes)
        {
            if (!this.CheckCustomObjectVaild(src)) return false;
            CustomObjectComponent customObjectComponent;
            // Applies the same checks and route normalisation as the other direction.
            if (SingletonInternal<ChipDomainCustomObjectStorage>.Instance.GetCustomObjectComponent(src.GetType(), out customObjectComponent))
                return customObjectComponent.SynchronizationForward(src, routes == null || routes.Length == 0 ? null : routes);
            return false;
        }
        /// <summary>
        /// 设置自定义对象所属类型的指定属性名的属性值
        /// </summary>
        /// <param name="src">自定义对象</param>
        /// <param name="propertyName">定义属性名称</param>
        /// <param name="val">设置的值</param>
        public void SetCustomObjectPropertyValue(ref object src, string propertyName, object val) 
        {
            // A null source is ignored; src is passed by ref, so the component may replace the
            // caller's reference.
            if (src == null) return;
            CustomObjectComponent customObjectComponent;
            // A type without a registered component is ignored without a message.
            if (SingletonInternal<ChipDomainCustomObjectStorage>.Instance.GetCustomObjectComponent(src.GetType(), out customObjectComponent))
                customObjectComponent.SetPropertyValue(propertyName, ref src, val);
        }
        /// <summary>
        /// 获取的自定义对象所属类型的指定属性名的属性值
        /// </summary>
        /// <param name="src">自定义对象</param>
        /// <param name="propertyName">定义属性名称</param>
        /// <returns>属性值</returns>
        public object GetCustomObjectPropertyValue(object src, string propertyName) 
        {
            if (src == null) return null;
            CustomObjectComponent customObjectComponent;
            // Gives null both for a null source and for an unregistered type, so a null result
            // does not tell these apart from a null property value.
            if (SingletonInternal<ChipDomainCustomObjectStorage>.Instance.GetCustomObjectComponent(src.GetType(), out customObjectComponent))
                return customObjectComponent.GetPropertyValue(propertyName, src);
            return null;
        }
        /// <summary>
        /// 获取的自定义对象所属类型的指定属性名的属性值
        /// </summary>
        /// <typeparam name="T">指定的值类型</typeparam>
        /// <param name="src">自定义对象</param>
        /// <param name="propertyName">定义属性名称</param>
        /// <returns>属性值</returns>
        public T GetCustomObjectPropertyValue<T>(object src, string propertyName) 
        {
            object val = this.GetCustomObjectPropertyValue(src, propertyName);
            // No conversion is made: a stored int requested as long gives 0.
            if (val is T) return (T)val;
            return default(T);
        }
        /// <summary>
        /// 获取当前芯片模型的gamma指定数据对象
        /// </summary>
        /// <param name="gamma">数字Gamma</param>
        /// <returns>指示获取是否成功</returns>
        public bool GetGamma(out Gamma gamma)
        {
            // gamma is always assigned, even on the failure path.
            gamma = new Gamma();
            if (DomainCurrent.CurrentGammaConfigs?.GetGammaMethod == null) 
            {
                MessageCenter.PushMessageByType("gamma获取失败 gamma获取方法未配置", EMessageClass.Error);
                return false;
            }
            List<decimal> vals = new List<decimal>();
            // Collects one value per configured route, in route order.
            foreach (var route in DomainCurrent.CurrentGammaConfigs.Routes) 
            {
                object val;
                bool resolved = RalsaTiaCore.GetPropertyValueByRoute(DomainCurrent.CurrentChipModel, route, out _, out val);
                // An unresolved route counts as 0, so three routes with the middle one unresolved
                // give [a, 0, c].
                vals.Add(Convert.ToDecimal(resolved ? val : "0"));
            }
            // The configured method turns the values into the Gamma and decides whether the call
            // succeeds.
            return DomainCurrent.CurrentGammaConfigs.GetGammaMethod(out gamma, vals.ToArray());
        }
        /// <summary>
        /// 设置当前芯片gamma至当前芯片模型
        /// </summary>
        /// <param name="gamma">gamma数据</param>
        /// <returns>指示gamma设置是否成功</returns>
        public bool SetGamma(Gamma gamma) 
        {
            // Without a configured setter nothing is written.
            if (DomainCurrent.CurrentGammaConfigs?.SetGammaMethod == null)
            {
                MessageCenter.PushMessageByType("gamma设置失败 gamma设置方法未配置", EMessageClass.Error);
                return false;
            }
            return DomainCurrent.CurrentGammaConfigs.SetGammaMethod(gamma);
        }
        /// <summary>
        /// 获取当前芯片的Ram表对象
        /// </summary>
        /// <returns>Ram表对象</returns>
        public RamTable GetCurrentRamTable() 
        {
            if (DomainCurrent.CurrentChipModel == null) 
            {
                MessageCenter.PushMessageByType("获取Ram表对象出错： 当前配置接收卡对象为空", EMessageClass.Error);
                return null;
            }
            // Returns Clone's result through an as cast, which gives null if Clone does not
            // produce a RamTable.
            return DomainCurrent.CurrentChipModel.Ram.Clone() as RamTable;
        }
        /// <summary>
        /// 获取指定芯片的Ram表对象
        /// </summary>
        /// <param name="chipId">芯片id</param>
        /// <param name="version">芯片的加密Id</param>
        /// <returns>Ram表对象</returns>
        public RamTable GetRamTable(int chipId, string version) 
        {
            // The model is looked up by id and version, and a missing one is logged with both.
            ChipModel chipModel = DataContainer.GetChipModel(chipId, version);
            if (chipModel == null) 
            {
                MessageCenter.PushMessageByType($"获取Ram表对象出错： 找不到Id为{chipId} 版本为{version} 的芯片模型", EMessageClass.Error);
                return null;
            }
            return chipModel.Ram.Clone() as RamTable;
        }
        /// <summary>
        /// 返回全部芯片模型名称和Id的映射
        /// </summary>
        /// <returns>映射字典</returns>
        public IDictionary<int, string> GetAllChipNameMap() 
        {
            return DataContainer.GetAllChipModelNames();
        }
        /// <summary>
        /// 获取当前芯片模型对象的全部属性域映射
        /// </summary>
        /// <param name="index">加载布局的索引</param>
        /// <returns>属性值映射字典</returns>
        public IDictionary<string, object> GetCurrentChipPropertiesMapping(int index)
        {
            // Every route of the current model becomes a dictionary key, so ToDictionary throws
            // ArgumentException if a route repeats.
            IEnumerable<string> routes = DomainCurrent.CurrentChipModel.GetChipModelAllRoutes();
            return routes.ToDictionary(x => x, x => 
            {
                bool valueIsSwitch;
                object val;
                // An unresolved route maps to boxed int 0, not decimal.
                if (!RalsaTiaCore.GetPropertyValueByRoute(DomainCurrent.CurrentChipModel, x, out valueIsSwitch, out val)) return 0;
                // Switches use Convert.ToBoolean, so any nonzero value such as 2 is true here,
                // while the anonymous getters below treat only 1 as true.
                return valueIsSwitch ? Convert.ToBoolean(val) : val;
            });
        }
        /// <summary>
        /// 快速获取日志接收卡模型的寄存器列表
        /// </summary>
        /// <param name="chipId">芯片id</param>
        /// <param name="version">芯片版本</param>
        /// <returns>寄存器列表</returns>
        public HexRGBVItem[] GetAnotherChipRegisters(int chipId, string version) 
        {
            // A missing model reaches GetChipRegisters as null and yields an empty array.
            return this.GetChipRegisters(DataContainer.GetChipModel(chipId, version));
        }
        /// <summary>
        /// 快速获取当前接收卡模型的全部属性和值，在属性值是开关值时，使用装箱bool类型返回，可通过object.GetType()识别类型。
        /// </summary>
        /// <param name="route">属性路由</param>
        /// <returns>属性的对象值</returns>
        public object GetCurrentChipPropertyAnonymous(string route)
        {
            // An invalid route gives boxed decimal 0 rather than null.
            if (!route.IsVaildRoute()) return 0m;
            bool valueIsSwitch;
            object val;
            RalsaTiaCore.GetPropertyValueByRoute(DomainCurrent.CurrentChipModel, route, out valueIsSwitch, out val);
            // A switch value becomes boxed bool, true only for 1; other values are returned as
            // stored.
            return valueIsSwitch ? Convert.ToDecimal(val).Equals(decimal.One) : val;
        }
        /// <summary>
        /// 快速获取当前接收卡模型的全部属性和值，在属性值是开关值时，使用装箱bool类型返回，可通过object.GetType()识别类型。
        /// </summary>
        /// <param name="chipId">芯片Id</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <param name="route">属性路由</param>
        /// <returns>属性的对象值</returns>
        public object GetAnotherChipPropertyAnonymous(int chipId, string chipVersion, string route)
        {
            if (!route.IsVaildRoute()) return 0m;
            ChipModel chipModel = DataContainer.GetChipModel(chipId, chipVersion);
            if (chipModel == null)
            {
                MessageCenter.PushMessageByType($"获取不到指定的芯片模型，芯片id：{chipId}  version：{chipVersion}", EMessageClass.Error);
                // A missing model and an unresolved route both give 0m, but only the missing model
                // is logged.
                return 0m;
            }
            bool valueIsSwitch;
            object val;
            if (!RalsaTiaCore.GetPropertyValueByRoute(chipModel, route, out valueIsSwitch, out val)) return 0m;
            return valueIsSwitch ? Convert.ToDecimal(val).Equals(decimal.One) : val;
        }
        /// <summary>
        /// 获取芯片域的存储数据对象
        /// </summary>
        /// <param name="key">存储标记的键</param>
        /// <returns>存储的数据对象，若不存在则返回空</returns>
        public object GetStoredDynamicObject(string key)
        {
            return RalsaTiaCore.GetStoredDynamicData(key);
        }
        /// <summary>
        /// 将Shell方法或对象存储到公共域，Shell方法是一类比较特殊的轻量级方法型存储对象委托，
        /// 共享区域存储Shell方法时，如果某芯片在域中未定义，那么会加载域中共享资源的该对象，
        /// 从而实现减少公共方法重复编写和维护成本的效果
        /// </summary>
        /// <param name="key">定义的Shell方法名称</param>
        /// <param name="shellMethodDelegate">Shell方法的实现，这和一类特殊的技能，该类技能可以执行一系列方法时相同行为方法的快捷调用，具体功能要通过Shell层实现</param>
        public void StoreShellMethod(string key, ShellMethodConstructDelegate shellMethodDelegate)
        {
            // Wraps the delegate in a ShellMethod named by the same key before storing it.
            RalsaTiaCore.StoreShellMethod(key, new ShellMethod(key, shellMethodDelegate));
        }
        /// <summary>
        /// 储存芯片域动态对象，以带有标识键的字典对象进行存储
        /// </summary>
        /// <param name="key">标识键</param>
        /// <param name="dynamicObj">需要存储的动态数据对象</param>
        public void StoreDynamicObject(string key, object dynamicObj)
        {
            RalsaTiaCore.StoreDynamicData(key, dynamicObj);
        }
        /// <summary>
        /// 获取一个储存的Shell方法
        /// </summary>
        /// <param name="key">方法指定的键</param>
        /// <returns>方法</returns>
        public ShellMethod GetStoredShellMethod(string key) 
        {
            ShellMethod m = RalsaTiaCore.GetStoredShellMethod(key);
            // A missing method is logged and returned as null, so callers must check the result.
            if (m == null) MessageCenter.PushMessageByType("寻找公共域方法时出现了异常，异常key：" + key, EMessageClass.Error);
            return m;
        }
        /// <summary>
        /// 获取一个芯片方法对象
        /// </summary>
        /// <param name="chipId">芯片id</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <param name="key">方法键</param>
        /// <returns>方法</returns>
        public ShellMethod GetStoredChipShellMethod(int chipId, string chipVersion, string key)
        {
            ShellMethod m = RalsaTiaCore.GetStoredChipShellMethod(chipId, chipVersion, key);
            // Works like the shared lookup but is scoped to one chip id and version.
            if (m == null) MessageCenter.PushMessageByType("寻找芯片域方法时出现了异常，异常key：" + key, EMessageClass.Error);
            return m;
        }
        /// <summary>
        /// 获取芯片配置指定的P,M,N参数，采样数据在馈入芯片寄存器之前要经过P,M,N处理（通常发生在调屏逻辑或回读逻辑），
        /// 其需要正确的P,M,N参数才能求得的一个正确的R值，回读所得的数据也需要P,M,N参数处理才能转化成显示屏上的可用数据，
        /// 有时亮度，频率，显示模式等也会受P,M,N参数影响，所以P,M,N参数常用于通过显示屏配置所需的一系列寄存器参数量
        /// </summary>
        /// <param name="chipId">芯片id</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <param name="shiftClock">影响P,M,N参数选取的移位时钟频率</param>
        /// <param name="rVal">影响P,M,N参数选取的R值</param>
        /// <param name="p">P参数(out)</param>
        /// <param name="m">M参数(out)</param>
        /// <param name="n">N参数(out)</param>
        /// <param name="enhanceMode">增强模式（扩大范围模式），以牺牲精确度作为代价来扩大范围样本选择范围(out)</param>
        /// <param name="tag">用于区分P,M,N域的tag</param>
        public void GetPMN(int chipId, string chipVersion, float shiftClock, float rVal, out byte p, out byte m, out byte n, bool enhanceMode = false, string tag = "")
        {
            // The outputs are zeroed first, so a missing PMNR set leaves p, m and n at 0.
            p = 0;
            m = 0;
            n = 0;
            PMNRDataSet pmnrDataSet = DataContainer.GetPMNRSet(chipId, chipVersion);
            if (pmnrDataSet == null) return;
            // A null or empty tag selects the untagged lookup, and any other tag selects that
            // tagged domain.
            if (string.IsNullOrEmpty(tag))
            {
                pmnrDataSet.GetPMNValue(shiftClock, rVal, out p, out m, out n, enhanceMode);
            }
            else 
            {
                pmnrDataSet.GetPMNValue(shiftClock, rVal, out p, out m, out n, tag, enhanceMode);
            }
        }
        /// <summary>
        /// 获取芯片配置指定R参数，采样数据在馈入芯片寄存器之前要经过R,M,N处理（通常发生在调屏逻辑或回读逻辑），
        /// 其需要正确的R,M,N参数才能求得一个正确的R值，回读所得的数据也需要R,M,N参数处理才能转化成显示屏上的可用数据，
        /// 有时亮度，频率，显示模式等也会受R,M,N参数影响，所以R,M,N参数常用于通过显示屏配置所需的一系列寄存器参数量
        /// </summary>
        /// <param name="chipId">芯片id</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <param name="shiftClock">影响P,M,N参数选取的移位时钟频率</param>
        /// <param name="p">P参数</param>
        /// <param name="m">M参数</param>
        /// <param name="n">N参数,(out)</param>
        /// <param name="enhanceMode">增强模式（扩大范围模式），以牺牲精确度作为代价来扩大范围样本选择范围</param>
        /// <param name="tag">用于区分P,M,N域的tag</param>
        public float GetR(int chipId, string chipVersion, float shiftClock, byte p, byte m, byte n, bool enhanceMode = false, string tag = "") 
        {
            PMNRDataSet pmnrDataSet = DataContainer.GetPMNRSet(chipId, chipVersion);
            // Returns 0 when the chip has no PMNR set.
            if (pmnrDataSet == null) return 0.0f;
            if (string.IsNullOrEmpty(tag)) return pmnrDataSet.GetRValue(shiftClock, p, m, n, enhanceMode);
            return pmnrDataSet.GetRValue(shiftClock, p, m, n, tag, enhanceMode);
        }
        /// <summary>
        /// 获取PMNR数据域的一个转化表数组，一个PMNR数据集合中可能存在多个（字符串格式设置符定义的）域，这些域中的数据可以做配置值转化
        /// </summary>
        /// <typeparam name="T">数组数值元素类型</typeparam>
        /// <param name="chipId">芯片id</param>
        /// <param name="chipVersion">芯片版本</param>
        /// <param name="shiftClock">影响P,M,N参数选取的移位时钟频率</param>
        /// <param name="tag">子域标签</param>
        /// <param name="arrType">数组类型</param>
        /// <param name="enhanceMode">R映射特性，增强模式启用时，具有更大的映射范围，更少的精度</param>
        /// <returns>数组</returns>
        public T[] GetAnyPMNRArray<T>(int chipId, string chipVersion, float shiftClock, string tag, string arrType, bool enhanceMode = false) 
        {
            var pmnrDataSet = DataContainer.GetPMNRSet(chipId, chipVersion);
            // Returns an empty array, not null, when the chip has no PMNR set.
            if (pmnrDataSet == null) return Enumerable.Empty<T>().ToArray();
            return pmnrDataSet.GetArray<T>(shiftClock, tag, arrType, enhanceMode);
        }
        /// <summary>
        /// 获取据模型数据子域获取其他数据模型中大部分公共的数据子域，以联合的数据存储结构实现属性域与数据模型的同步
        /// </summary>
        /// <param name="chipId">指定芯片模型的id</param>
        /// <param name="chipVersion">指定芯片模型的版本</param>
        /// <param name="key">指定键</param>
        /// <typeparam name="T">指定类型</typeparam>
        /// <returns>数据</returns>
        public T GetChipCustomData<T>(int chipId, string chipVersion, string key) 
        {
            object val = DataContainer.GetChipCustomData(chipId, chipVersion, key);
            // Type test without conversion, so a missing key and a mismatched type both give
            // default(T).
            if (val is T) return (T)val;
            return default(T);
        }

        public CurrentGainStepInfoGen3To4 GetCurrentGainStepInfoGen3To4(int chipId, string chipVersion) => DataContainer.GetCurrentGainStepInfoGen3To4(chipId, chipVersion);

        public HexRGBVItem[] GetDefaultChipRegisters(int chipId, string chipVersion) => DataContainer.GetChipDefaultRegistersData(chipId, chipVersion);
        /// <summary>
        /// 私有或默认构造器
        /// </summary>
        private QuickDataAccessor() { }
        /// <summary>
        /// 检查自定义类型指定ID的实例是否已经存在，这个实例包含自定义映射逻辑
        /// </summary>
        /// <param name="src">源对象，若为空则返回不存在</param>
        /// <returns>自定义类型</returns>
        private bool CheckCustomObjectVaild(object src) 
        {
            // True only when src is non-null and its runtime type is registered in the custom
            // object storage.
            return !(src == null || !SingletonInternal<ChipDomainCustomObjectStorage>.Instance.CustomObjectTypeExists(src.GetType()));
        }
        /// <summary>
        /// 获取寄存器数据
        /// </summary>
        /// <param name="chipModel">芯片模型对象</param>
        /// <returns>寄存器组</returns>
        private HexRGBVItem[] GetChipRegisters(ChipModel chipModel)
        {
            // A null model short-circuits to null registers.
            var registers = chipModel?.GetAllRegisters();
            if (registers == null)
            {
                MessageCenter.PushMessageByType("当前芯片为空，无法获取寄存器。", EMessageClass.Error);
                return Enumerable.Empty<HexRGBVItem>().ToArray();
            }
            else if (registers.Length == 0)
            {
                // An empty register set is only informational, but the caller still gets an empty
                // array, never null.
                MessageCenter.PushMessageByType("未能寻找到芯片", EMessageClass.Information);
                return Enumerable.Empty<HexRGBVItem>().ToArray();
            }
            return registers;
        }
    }
}
