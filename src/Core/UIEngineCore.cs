/*
 * Builds UI controls from configuration data and places them into host containers. Init turns each
 * registered constructor rule into a generate rule and stores it in DataContainer. Callers
 * register a host object per container name with SetContainerOverloads, then call
 * ApplyUIConfigsToContainer. That call clears the host, creates each configured element through
 * its rule item, lays it out, binds it to the chip model and to commands, and records it in
 * elementsMap for later lookup by GetUIElement. While an injection runs, the injecting flags
 * suppress command handlers, so events fired during the rebuild do not execute commands.
 */
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Diagnostics;
using RalsaTia.Shell;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace RalsaTia.Core
{
    internal class UIEngineCore : SingletonInternal<UIEngineCore>
    {
        #region Fields

        /// <summary>
        /// Chip id and version of the injection in progress; GenElementObject reads them to key the
        /// data-driven items it registers for route bindings.
        /// </summary>
        private int currentChipId;
        private string currentChipVersion;
        private bool isContainerInjecting = false;
        private string currentInjectingContainerName;

        /// <summary>
        /// One helper shared by every container; GenContainerElements resets it and loads the
        /// container's settings before laying out that container's elements.
        /// </summary>
        private readonly UIEngineLayoutHelper layoutHelper = new UIEngineLayoutHelper();
        /// <summary>
        /// Generated top-level controls, keyed by container name plus element name. Children of
        /// nested panels are never stored here, so GetUIElement cannot find them.
        /// </summary>
        private readonly Dictionary<UIElementKey, object> elementsMap = new Dictionary<UIElementKey, object>();

        #endregion Fields

        #region Properties

        /// <summary>
        /// 注册的UI引擎构造规则
        /// </summary>
        public List<IUIEngineConstructorRule> ConstructorRules { get; internal set; } = new List<IUIEngineConstructorRule>();

        public bool IsInit
        {
            get; private set;
        }

        #region 容器相关属性

        /// <summary>
        /// 领域容器相关属性 用于存放容器外覆层实例
        /// </summary>
        public ConcurrentDictionary<string, object> DomainContainerOverloads { get; } = new ConcurrentDictionary<string, object>();

        #endregion 容器相关属性

        public bool UIEventLocker
        {
            get; set;
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Sets IsInit before validating, so the flag is true even if the null check throws.
        /// </summary>
        public bool Init()
        {
            this.IsInit = true;
            if (ConstructorRules == null)
            {
                throw Exceptions.NullReference("UI引擎构造规则为空", "IUIEngineConstructorRule ConstructorRule");
            }
            UIGenerateRule useGenRule = null;

            // Each constructor rule yields one UIGenerateRule, with its items keyed by control
            // name.
            foreach (IUIEngineConstructorRule constructorRule in ConstructorRules)
            {
                useGenRule = new UIGenerateRule(constructorRule.Name, constructorRule.ConstructorRuleCommonSettingItem);
                IEnumerable<KeyValuePair<string, UIGenerateRuleItem>> genRuleItems = constructorRule.GenItems.Select(x => new KeyValuePair<string, UIGenerateRuleItem>(x.ControlName, CastToGenerateRuleItem(x)));
                foreach (KeyValuePair<string, UIGenerateRuleItem> ruleItemKV in genRuleItems)
                {
                    // The first item with a given control name wins; later duplicates are only
                    // reported.
                    if (useGenRule.RuleItems.ContainsKey(ruleItemKV.Key))
                    {
                        MessageCenter.PushMessageByType($"规则 {useGenRule.RuleName } 引入了已经存在的键，自动忽略添加 {ruleItemKV.Key}", EMessageClass.Exclamation);
                    }
                    else
                    {
                        useGenRule.RuleItems.Add(ruleItemKV.Key, ruleItemKV.Value);
                    }
                }

                //自动对默认数据表格方法进行修改匹配
                useGenRule.DefaultDataGridRule = useGenRule.RuleItems.Values.FirstOrDefault(x => x.RuleItemType == EUIRuleItemTypes.DataGrid);
                // The first DataGrid item in the dictionary's value order is also registered under
                // the PART_REGISTERS key, so part elements of that name resolve to the default
                // grid rule.
                if (useGenRule.DefaultDataGridRule != null)
                {
                    useGenRule.RuleItems.Add("PART_REGISTERS", useGenRule.DefaultDataGridRule);
                }
                DataContainer.AddUIGenerateRule(useGenRule);
            }

            // Returns true whenever no exception escapes; failures are reported by throwing.
            return true;
        }

        #region UI容器相关方法

        /// <summary>
        /// 设置领域容器的覆盖
        /// </summary>
        public void SetContainerOverloads<TContainer>(string containerName, TContainer dstOverload) where TContainer : class
        {
            // Adds the host under the name, or replaces any existing host, so the last call for a
            // name wins.
            DomainContainerOverloads.AddOrUpdate(containerName, dstOverload, (x, y) => dstOverload);
        }

        public void ClearContainerOverloads()
        {
            // After clearing, GetUIElement returns false and any later injection fails until hosts
            // are registered again.
            DomainContainerOverloads.Clear();
        }

        /// <summary>
        /// 获取引擎内存储的UI元素
        /// </summary>
        public bool GetUIElement<TUIElement>(string containerName, string elementName,out TUIElement element) where TUIElement : class
        {
            // With no host registered for the container, the method returns false without logging
            // anything; the other two failures are logged.
            var elementsOverload = GetOverload(containerName);
            element = null;
            if (elementsOverload == null)
            {
                return false;
            }

            var elementKey = new UIElementKey(containerName, elementName);
            if (!elementsMap.ContainsKey(elementKey))
            {
                MessageCenter.PushMessageByType($"未能寻找到指定的UI元素 Key:{elementKey}", EMessageClass.Error);
                return false;
            }
            // A stored null fails the type test and takes the mismatch branch, which then prints
            // the fallback text for the source type.
            if (elementsMap[elementKey] is TUIElement)
            {
                element = elementsMap[elementKey] as TUIElement;
                return true;
            }
            else
            {
                MessageCenter.PushMessageByType($"寻找的UI元素的类型不匹配：\r\ncontainerName:{containerName}\r\nelementName{elementName} \r\nSrcType:{elementsMap[elementKey]?.GetType()?.ToString() ?? "Known Element Type"} \r\nDstType:{ typeof(TUIElement)}", EMessageClass.Error);
                return false;
            }
        }

        /// <summary>
        /// 获取指定容器映射的宿主
        /// </summary>
        public object GetOverload(string containerName)
        {
            // Returns null for an unknown name instead of throwing, which GetUIElement relies on.
            if (!DomainContainerOverloads.ContainsKey(containerName))
            {
                return null;
            }
            return DomainContainerOverloads[containerName];
        }

        public string CurrentInjectingContainerName => currentInjectingContainerName;

        public bool IsContainerInjecting => isContainerInjecting;

        //根据数据配置 执行布局 (涉及数据模型的迭代)
        public void ApplyLayout(ChipUIEngineCommonSettingItem commonSetting, UIContainer container, UIElement e, float ew, float eh, ref object eObj)
        {
            // The container's layout type decides how the element's size and position are set.
            // Auto and Grid both take their positions from layoutHelper, so they depend on the
            // Reset and LoadSetting calls made earlier in GenContainerElements.
            switch (container.LayoutType)
            {
                case ELayoutType.Auto:
                    commonSetting.SetAnchorsMethod?.Invoke(eObj, e.Anchors);
                    commonSetting.SizeMethod?.Invoke(eObj, ew, eh);
                    // If no slot is available, the failure is logged and the location is still
                    // applied with whatever coordinates the helper returned.
                    if (!this.layoutHelper.NextElementLocation(out var ex, out var ey))
                    {
                        MessageCenter.PushMessageByType("自动布局生成失败 元素名：" + e.Name, EMessageClass.Exclamation);
                    }
                    commonSetting.LocationMethod?.Invoke(eObj, ex, ey);
                    break;

                case ELayoutType.Fill:
                    if (commonSetting.DockMethod != null)
                    {
                        commonSetting.DockMethod.Invoke(eObj, EDockStyle.Fill);
                    }
                    else
                    {
                        MessageCenter.PushMessageByType("UI配置的停靠方法不存在 无法应用 Layout.Fill 的布局类型枚举", EMessageClass.Exclamation);
                    }
                    break;

                case ELayoutType.Grid:
                    // In grid layout, X and Y are cell indexes, truncated to int, and the helper
                    // converts them to coordinates; for example X = 2.7 becomes column 2.
                    int xIndex = (int)e.X;
                    int yIndex = (int)e.Y;
                    UIElementLocation location = layoutHelper.GetActualGridLocation(xIndex, yIndex);
                    commonSetting.SizeMethod?.Invoke(eObj, ew, eh);
                    commonSetting.LocationMethod?.Invoke(eObj, location.X, location.Y);
                    break;

                // Explicit layout: the element's own dock, anchors, padding, size and position are
                // used. A positive Width or Height overrides the passed-in default size.
                default:
                    commonSetting.DockMethod?.Invoke(eObj, e.Dock);
                    ew = e.Width > 0 ? e.Width : ew;
                    eh = e.Height > 0 ? e.Height : eh;
                    commonSetting.SetAnchorsMethod?.Invoke(eObj, e.Anchors);
                    commonSetting.PaddingMethod?.Invoke(eObj, e.Padding);
                    commonSetting.SizeMethod?.Invoke(eObj, ew, eh);
                    commonSetting.LocationMethod?.Invoke(eObj, e.X, e.Y);
                    break;
            }
        }

        /// <summary>
        /// 以Json形式的配置数据向指定的容器进行子级对象构造
        /// </summary>
        /// <remarks>
        /// 注意！该操作是引擎级方法 方法内部与数据模型耦合
        /// </remarks>
        public bool ApplyUIConfigsToContainer<TContainer>(int chipId, string chipVersion, ref TContainer overload, string containerName = null) where TContainer : class
        {
            // Both injecting markers are cleared on every path by which an injection ends.
            try
            {
                // The core method sets the injecting flag and container name itself; this wrapper
                // only guarantees they are reset.
                return ApplyUIConfigsToContainerCore(chipId, chipVersion, ref overload, containerName);
            }
            finally
            {
                currentInjectingContainerName = string.Empty;
                isContainerInjecting = false;
            }
        }

        private bool ApplyUIConfigsToContainerCore<TContainer>(int chipId, string chipVersion, ref TContainer overload, string containerName) where TContainer : class
        {
            // Stored for GenElementObject, which keys data-driven items by this chip id and
            // version.
            currentChipId = chipId;
            currentChipVersion = chipVersion;
            isContainerInjecting = true;
            // Checks run in order: configs loaded, container in the data model, host registered
            // under the name, and host argument not null. Each failure is logged and returns
            // false.
            if (DomainCurrent.CurrentUIConfigs == null)
            {
                MessageCenter.PushMessageByType("初始化UI配置进容器时发生了异常 容器名：" + containerName, EMessageClass.Error);
                return false;
            }

            //获取容器相关数据
            IDictionary<string, UICommand> useUICmds = DomainCurrent.CurrentUIBindCommands;
            UIConfigData configs = DomainCurrent.CurrentUIConfigs;
            UIContainer container = FindContainer(containerName);
            if (container == null)
            {
                MessageCenter.PushMessageByType("应用UI配置进容器时发生了异常 未能在数据模型中找到指定的UI容器 容器名：" + containerName, EMessageClass.Error);
                return false;
            }
            if (!DomainContainerOverloads.ContainsKey(containerName))
            {
                MessageCenter.PushMessageByType("应用UI配置进容器时发生了异常 未能在UI宿主映射中中找到指定的UI容器宿主 容器名：" + containerName, EMessageClass.Error);
                return false;
            }
            if (overload == null)
            {
                MessageCenter.PushMessageByType("应用UI配置进容器时发生了异常 UI容器宿主为空 容器名：" + containerName, EMessageClass.Error);
                return false;
            }

            //生成容器内的制定UI元素
            UIGenerateRule genRule = DomainCurrent.CurrentUIGenerateRule;

            // Set only after validation passes. From here on, command handlers belonging to this
            // container return early.
            currentInjectingContainerName = containerName;
            if (!GenContainerElements(genRule, ref overload, container, configs.ConfigParams.DefaultParams, useUICmds))
            {
                MessageCenter.PushMessageByType("容器内元素生成失败。容器名：" + containerName, EMessageClass.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// 生成容器内的UI元素
        /// </summary>
        private bool GenContainerElements<TContainer>(UIGenerateRule genRule, ref TContainer overload, UIContainer container, in UIConfigParamsDefault uIConfigParamsDef, IDictionary<string, UICommand> useUICmds) where TContainer : class
        {
            // The host's runtime type name selects the rule item, which must be a Panel rule, so
            // the host type must match a registered control name.
            string targetOverloadTypeName = overload.GetType().Name;
            if (!genRule.RuleItems.ContainsKey(targetOverloadTypeName))
            {
                MessageCenter.PushMessageByType("未能在UI生成规则中找到匹配的容器宿主的容器控件规则 UI宿主类型名：" + targetOverloadTypeName, EMessageClass.Error);
                return false;
            }
            var ruleItem = genRule.RuleItems[targetOverloadTypeName];
            if (ruleItem.RuleItemType != EUIRuleItemTypes.Panel)
            {
                MessageCenter.PushMessageByType("该宿主类型对应的控件不匹配容器控件规则 UI宿主类型名：" + targetOverloadTypeName, EMessageClass.Error);
                return false;
            }
            // Both identify delegates must be present, even though only the setter is used below.
            if (genRule.CommonSettingItem.IdentifySetter == null || genRule.CommonSettingItem.IdentifyGetter == null)
            {
                MessageCenter.PushMessageByType("未能找到公共元素标识方法组 规则名：" + genRule.RuleName, EMessageClass.Error);
                return false;
            }
            var commonSetting = genRule.CommonSettingItem;
            var idSetter = commonSetting.IdentifySetter;
            var containerRuleItem = genRule.RuleItems[targetOverloadTypeName];
            // Empties the host and drops this container's old entries from elementsMap before
            // anything is rebuilt, so a repeat injection leaves no stale controls or keys.
            containerRuleItem.PanelClearAct?.Invoke(overload);
            var useKeys = elementsMap.Keys.Where(x => x.ContainerName == container.Name).ToList();//清理旧的需要关注的键
            foreach (var key in useKeys)
            {
                elementsMap.Remove(key);
            }

            //设置宿主清理后的默认值
            float ew = uIConfigParamsDef.ElementWidth;
            float eh = uIConfigParamsDef.ElementHeight;

            //重置布局辅助器设置
            layoutHelper.Reset();
            idSetter?.Invoke(overload, container.Name);
            layoutHelper.LoadSetting(container, uIConfigParamsDef);
            foreach (var e in container.Elements)
            {
                //生成元素对象
                if (!GenElementObject(genRule, e, container, useUICmds, idSetter, out object eObj))
                {
                    // An element whose type has no rule is skipped. The remaining elements are
                    // still generated, and the method still returns true.
                    continue;
                }

                //生成元素位置 并应用至元素
                ApplyLayout(commonSetting, container, e, e.Width > 0 ? e.Width : ew, e.Height > 0 ? e.Height : eh, ref eObj);
                MessageCenter.PushMessageByType("添加UI元素到宿主 元素名：" + e.Name, EMessageClass.Information);
                // The control is added to the host before the duplicate check, so a control whose
                // name repeats is still shown.
                containerRuleItem.PanelAddAct?.Invoke(overload, eObj);
                //存储生成UI的信息

                var key = new UIElementKey(container.Name, e.Name);
                // On a repeated element name the later control replaces the earlier map entry and
                // an error is logged.
                if (elementsMap.ContainsKey(key))
                {
                    elementsMap[key] = eObj;
                    MessageCenter.PushMessageByType($"元素UI自动构建时出现了重复的UI元素名称，UI元素位置：{key}", EMessageClass.Error);
                    continue;
                }
                elementsMap.Add(key, eObj);
            }
            return true;
        }

        /// <summary>
        /// 生成UI元素Object
        /// </summary>
        private bool GenElementObject(UIGenerateRule genRule, UIElement e, UIContainer container, IDictionary<string, UICommand> useUICmds, Action<object, object> commonIdSetter, out object eObj)
        {
            eObj = null;
            // The element's type string must match a control name registered in the rule.
            if (!genRule.RuleItems.ContainsKey(e.ElementType))
            {
                MessageCenter.PushMessageByType("未能在UI生成规则中找到匹配的目标控件名 容器名：" + container.Name + " 元素名：" + e.Name, EMessageClass.Error);
                return false;
            }
            var elemRule = genRule.RuleItems[e.ElementType];
            // Needs a public parameterless constructor on the rule's control type.
            eObj = Activator.CreateInstance(elemRule.GenControlType);
            elemRule.PerformAction?.Invoke(eObj);

            //部署元素是一种特殊情况 需要单独进行处理 直接使用genRule运作而不是基于genRule.RuleItems
            if (e.ElementType.Contains("PART"))//获取命名控件对象并进行设置
            {
                commonIdSetter?.Invoke(eObj, e.Name);
                return GenPartElement(genRule, container, e, ref eObj);
            }

            //构造对象状态及属性状态
            ConstructUIElement(elemRule, e, eObj, commonIdSetter);

            //执行UI对象的初始化设置
            var key = new UIElementKey(container.Name, e.Name);
            // An init action registered for this container and element name runs after properties
            // and the initial bound value are set.
            if (DomainCurrent.CurrentUIElementInitActionsMap.ContainsKey(key))
            {
                DomainCurrent.CurrentUIElementInitActionsMap[key]?.Call(eObj);
            }
            //UI控件 进行数据绑定
            if (!string.IsNullOrWhiteSpace(e.RouteBinding))
            {
                if (elemRule.EventRegistersMap.ContainsKey(elemRule.BindingBehaviourItem.BindEventName))
                {
                    EventRegisterItem eRegItem = elemRule.EventRegistersMap[elemRule.BindingBehaviourItem.BindEventName];
                    eRegItem.EvHandlerApplyer?.Invoke(eObj, (s, ev) =>
                    {
                        // Events from a control that the dispose check reports as disposed are
                        // ignored.
                        if (genRule.CommonSettingItem.DisposeJudgeMethod?.Invoke(s) ?? false)
                        {
                            return;
                        }
                        var fwdValue = GetForwardValueFromUIControl(s);
                        MessageCenter.PushMessageByType($"UI元素设置值 Route:{e.RouteBinding} Forward：{fwdValue}", EMessageClass.Information);
                        if (DomainCurrent.CurrentChipModel != null)
                        {
                            RalsaTiaCore.SetPropertyValueByRoute(DomainCurrent.CurrentChipModel, e.RouteBinding, fwdValue);
                        }
                    });
                }
                var dataDrivenItem = new UIEngineDataDrivenItem(eObj, (src, data) =>
                {
                    MessageCenter.PushMessageByType($"UI元素初始化设值：elementName:{e.Name}  Value:{data}", EMessageClass.Information);
                    elemRule.BindingBehaviourItem.Setter?.Invoke(src, data);
                }, GetForwardValueFromUIControl);
                DataContainer.AddUIDataDrivenItem(currentChipId, currentChipVersion, e.RouteBinding, dataDrivenItem);

                object GetForwardValueFromUIControl(object src) => elemRule.BindingBehaviourItem.Getter?.Invoke(src);
            }

            //控件事件注册(非操作器全控件包含文本框都是这种形式)
            foreach (var cmdName in e.Commands)
            {
                if (!container.Commands.Exists(x => x.Name == cmdName))
                {
                    MessageCenter.PushMessageByType("未能找到容器内匹配的目标命令名 容器名：" + container.Name + " 命令名：" + cmdName, EMessageClass.Error);
                    continue;
                }
                var cmdItem = container.Commands.Find(x => x.Name == cmdName);

                //控件事件注册
                if (!elemRule.EventRegistersMap.ContainsKey(cmdItem.EventType))
                {
                    MessageCenter.PushMessageByType("未能找到事件类型匹配的事件注册器 规则项名：" + elemRule.GenControlName, EMessageClass.Error);
                    continue;
                }
                var eRegItem = elemRule.EventRegistersMap[cmdItem.EventType];
                if (useUICmds.ContainsKey(cmdName))
                {
                    var cmd = useUICmds[cmdName];
                    string cName = container.Name;
                    eRegItem.EvHandlerApplyer?.Invoke(eObj, (s, ev) =>
                    {
                        //宿主刷新的时候 禁止执行任何事件
                        if (isContainerInjecting || cName == currentInjectingContainerName)
                        {
                            return;
                        }
                        cmd?.Execute(new object[] { s, ev });
                    });
                }
            }
            //嵌套面板元素的生成
            if (elemRule.RuleItemType == EUIRuleItemTypes.Panel)
            {
                foreach (var element in e.Elements)
                {
                    if (GenElementObject(genRule, element, container, useUICmds, commonIdSetter, out object subElemObj))
                    {
                        MessageCenter.PushMessageByType("添加元素 " + element.Name, EMessageClass.Information);
                        elemRule.PanelAddAct?.Invoke(eObj, subElemObj);
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 将生成器对象强制转化为UI生成规则项
        /// </summary>
        private UIGenerateRuleItem CastToGenerateRuleItem(IUIUniqueGenRuleItem genItem)
        {
            // A rule item is a Panel if the generator item implements the panel interface, or a
            // DataGrid if it implements the grid interface. Any other item keeps the item type set
            // by UIGenerateRuleItem.
            var item = new UIGenerateRuleItem(genItem.ControlType, genItem.ControlName);
            if (genItem is IUIUniqueGenRulePaneltem paneltem)
            {
                item.RuleItemType = EUIRuleItemTypes.Panel;
                item.PanelAddAct = paneltem.PanelAddAction;
                item.PanelRemAct = paneltem.PanelRemoveAction;
                item.PanelClearAct = paneltem.PanelClearAction;
            }
            else if (genItem is IUIUniqueGenRuleDataGridItem dataGridItem)
            {
                item.RuleItemType = EUIRuleItemTypes.DataGrid;
                item.DataGridSetColumnHeaderAct = dataGridItem.SetColumnHeaderAction;
                item.DataGridGetColumnHeaderAct = dataGridItem.GetColumnHeaderFunc;
                item.DataGridAddRowAct = dataGridItem.AddRowAction;
                item.DataGridRowsClearAct = dataGridItem.RowsClearAction;
                item.DataGridAddColumnAct = dataGridItem.AddColumnAction;
                item.DataGridColumnsClearAct = dataGridItem.ColumnsClearAction;
                item.DataGridColumnReadonlyAct = dataGridItem.ReadonlyColumnAction;
                item.DataGridRowsCountAct = dataGridItem.RowsCountFunc;
                item.DataGridColumnsCountAct = dataGridItem.ColumnsCountFunc;
                item.DataGridColumnWidthAct = dataGridItem.ColumnWidthAction;
                item.DataGridAutoColumnWidthAct = dataGridItem.AutoColumnWidthAction;
                item.DataGridGetCellValueMethod = dataGridItem.GetCellValueAction;
                item.DataGridSetCellValueMethod = dataGridItem.SetCellValueAction;
                item.AddDataChangedEventHandlerMethod = dataGridItem.AddDataChangedEventHandlerMethod;
                // A grid item missing any required delegate throws, which aborts Init for all
                // rules.
                if (!CheckDataGridMethods(item, out var msg))
                {
                    throw Exceptions.InvalidOperation(msg);
                }
            }
            item.PerformAction = genItem.PerformAction;
            foreach (EventHanderApplyItem evhdAppItem in genItem.EventHanderApplyers)
            {
                item.EventRegistersMap.Add(evhdAppItem.EvName, new EventRegisterItem(genItem.ControlType, evhdAppItem.HandlerApplyer, evhdAppItem.Handler));
            }
            foreach (var propAccessor in genItem.PropertiesAccessors)
            {
                item.PropAccessorsMap.Add(propAccessor.Key, propAccessor.Value);
            }
            item.BindingBehaviourItem = genItem.BindingBehaviourItem;
            return item;
        }

        //构造器
        private bool ConstructUIElement(UIGenerateRuleItem ruleItem, UIElement element, object dst, Action<object, object> identifySetter)
        {
            // The identifier is set first, then custom properties. Unknown property names are only
            // written to the debug log.
            identifySetter?.Invoke(dst, element.Name);
            foreach (var customValue in element.CustomValues)
            {
                if (!ruleItem.PropAccessorsMap.ContainsKey(customValue.Name))
                {
                    Debug.Log("未能寻找到自定义UI元素属性 属性名：" + customValue.Name);
                    continue;
                }
                var accessor = ruleItem.PropAccessorsMap[customValue.Name];
                accessor.Setter?.Invoke(dst, customValue.Value);
            }

            // The route is expected as two segments split on a slash, such as Group/Name, which
            // become parts[0] and parts[1]. The model value is converted from its string form to
            // the type reported by GetPropertyValue before being applied.
            if (!string.IsNullOrWhiteSpace(element.RouteBinding) && DomainCurrent.CurrentChipModel.IsPropertyRouteVaild(element.RouteBinding))
            {
                string[] parts = element.RouteBinding.Split('/');
                var value = DomainCurrent.CurrentChipModel.GetPropertyValue(parts[0], parts[1], out var valueType);
                MessageCenter.PushMessageByType($"UI元素数据路由绑定设值：{element.RouteBinding} value：{value}", EMessageClass.Information);
                try
                {
                    if (ValueConvert.BufferToValue(value.ToString(), valueType, out value))
                    {
                        ruleItem.BindingBehaviourItem.Setter?.Invoke(dst, value);
                    }
                    else
                    {
                        MessageCenter.PushMessageByType("在数据绑定设值时出现了异常 设值失败 binding名：" + element.RouteBinding, EMessageClass.Information);
                    }
                }
                catch (Exception ex)
                {
                    MessageCenter.PushMessageByType("在数据绑定设值时出现了异常 设值失败 binding名：" + element.RouteBinding + " \r\nexception：" + ex.Message, EMessageClass.Error);
                    // Conversion exceptions are logged and rethrown, so they abort the whole
                    // container injection.
                    throw ex;
                }
            }
            return true;
        }

        //生成部署元素
        private bool GenPartElement(UIGenerateRule genRule, UIContainer container, UIElement e, ref object eObj)
        {
            //获取部件类型名 及其相关索引
            string eType = e.ElementType;
            // The text after the first underscore is the part type. For PART_Table_Item1 this
            // gives Table_Item1, and typeNameRaw becomes Table.
            string typeName = eType.Substring(eType.IndexOf('_') + 1);//表示去掉Part_的类型名字符串
            string typeNameRaw = typeName.Split('_').First();
            //表示附加类型名去掉原类型名的部分并得出的数值//如果长度大于1则判定为存在索引
            int typeIndex = typeName.Count(x => x == '_') == 1 ? int.Parse(typeName.Split('_').Last().Substring(4)) + 1 : 0;
            var applyer = SingletonInternal<PartElementsApplyFactory>.Instance.GetApplyer(typeNameRaw);
            // An unknown part type gives no applyer, so nothing is applied, but the method still
            // reports success.
            applyer?.Apply(genRule, container, e, typeIndex, ref eObj);
            return true;
        }

        /// <summary>
        /// 检查数据表格的方法组是否配置完全
        /// </summary>
        private bool CheckDataGridMethods(UIGenerateRuleItem generateRuleItem, out string msg)
        {
            // Each delegate is paired with its property name, so the message can name the unset
            // entries.
            List<KeyValuePair<string, object>> dataGridMethods = new List<KeyValuePair<string, object>>
            {
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridAddColumnAct) , generateRuleItem.DataGridAddColumnAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridAddRowAct) , generateRuleItem.DataGridAddRowAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridAutoColumnWidthAct) , generateRuleItem.DataGridAutoColumnWidthAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridColumnReadonlyAct) , generateRuleItem.DataGridColumnReadonlyAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridColumnsClearAct) , generateRuleItem.DataGridColumnsClearAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridColumnsCountAct) , generateRuleItem.DataGridColumnsCountAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridRowsCountAct) , generateRuleItem.DataGridRowsCountAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridSetColumnHeaderAct) , generateRuleItem.DataGridSetColumnHeaderAct),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridGetCellValueMethod) , generateRuleItem.DataGridGetCellValueMethod),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.DataGridSetCellValueMethod) , generateRuleItem.DataGridSetCellValueMethod),
                new KeyValuePair<string, object>(nameof(UIGenerateRuleItem.AddDataChangedEventHandlerMethod),generateRuleItem.AddDataChangedEventHandlerMethod),
            };
            var isValid = DiagnosticsMethods.CheckIEnumerableAllNotNull(dataGridMethods, out msg);
            if (!isValid)
            {
                string strHeader = "数据网格方法组存在为未配置的项\r\n";
                msg = strHeader + msg;
            }
            return isValid;
        }

        #region 内部工具方法函数

        internal bool IsContainerExisted(string containerName)
        {
            return FindContainer(containerName) != null;
        }

        /// <summary>
        /// 寻找指定的UI容器
        /// </summary>
        private UIContainer FindContainer(string containerName)
        {
            var configs = DomainCurrent.CurrentUIConfigs;
            // Returns the first container with that exact name, or null.
            return configs.UIContainers.FirstOrDefault(x => x.Name == containerName);
        }

        #endregion 内部工具方法函数

        #endregion UI容器相关方法

        #endregion Methods
    }
}
