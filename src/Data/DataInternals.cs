/*
 * Turns designer-tool output into in-memory chip data. DSL scripts become FormulaData or
 * FormulaOperatorData, a UI designer XML document becomes UIConfigData with its containers,
 * elements and commands, and a register configuration fills a ChipModel. Both script parsers read
 * their info fields from the infos_base block and pass the params block to
 * DataMethods.CastToKVParams, which turns each definition line into a named, typed Param. The XML
 * path goes from a public entry point through LoadChipUIConfigs to the params and containers
 * parsers, and element parsing recurses for nested Elements. ChipRegisters holds one HexRGBVItem
 * per register and reads or writes its channels by name.
 */
namespace RalsaTia.Data {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml;

    using RalsaTia.Common;
    using RalsaTia.Data.Scripts;
    using RalsaTia.Diagnostics;
    

    #region ====Internal Used DataMethods And Records====
    internal static class DataMethods {

        /// <summary>
        /// Cached once so that each Enum.Parse call in CastToKVParams does not repeat the typeof
        /// lookup.
        /// </summary>
        private static readonly Type paramTypesType = typeof(EParamTypes);

        /// <summary>
        /// A lazy iterator: nothing is parsed until the caller enumerates, so a bad type name
        /// throws inside the caller's foreach rather than at this call. A line reads as Name, then
        /// Items[0] as the type, then Items[1] as the value; a line "Gain UShort 12" yields
        /// ("Gain", Param("12") typed UShort).
        /// </summary>
        public static IEnumerable<KeyValuePair<string, Param>> CastToKVParams(IEnumerable<DefinitionLine> definitionLines) {
            foreach (DefinitionLine definition in definitionLines) {
                // Lines with fewer than two items have no type/value pair and are skipped without
                // any message.
                if (definition.Items.Count < 2) { continue; }
                Param param = new Param(definition.Items[1]);
                // Enum.Parse is case-sensitive here and throws on a name that is not an
                // EParamTypes member, which stops the whole enumeration.
                param.ParamType = (EParamTypes)Enum.Parse(paramTypesType, definition.Items[0]);
                yield return new KeyValuePair<string, Param>(definition.Name, param);
            }

        }

    }
    #endregion


    /// <summary>
    /// 根据芯片设计工具输出的芯片寄存器配置色值阵列信息赋值芯片模型默认寄存器
    /// </summary>
    internal static class DefaultConfigs {
        //设定配置默认的芯片模型数据中的芯片寄存器状态
        public static bool LoadChipModelDefaultRegisters(ChipModel chipModel, ChipRegistersConfig chipRegistersConfig) {
            // The register count comes straight from the configured array, so an empty array gives
            // zero registers and takes the false branch below.
            int registerCount = chipRegistersConfig.DefaultRegisterValues.Length;
            // The size is applied before the check, so the model is resized even when the
            // configuration holds no registers.
            chipModel.SetRegisterSize(registerCount);//根据配置信息应用芯片寄存器数量
            if (registerCount > 0) {
                for (int i = 0; i < registerCount; i++) {
                    HexRGBVItem item = chipRegistersConfig.DefaultRegisterValues[i];
                    // Each channel of register i is written separately through the model by name,
                    // R, G, B and VR, so all four channels come from the same configured item.
                    chipModel.SetRegister("R", i, item.r); chipModel.SetRegister("G", i, item.g); chipModel.SetRegister("B", i, item.b); chipModel.SetRegister("VR", i, item.vr);
                }
                // The whole array is also stored as the defaults after the per-register writes, so
                // the model keeps both the current values and a reference set.
                chipModel.SetDefaultRegisters(chipRegistersConfig.DefaultRegisterValues);//借助ChipRegisterConfig保存默认寄存器值信息
                return true;
            } else {
                return false;
            }
        }

    }

    /// <summary>
    /// 公式解析时所暂存的数据
    /// </summary>
    internal sealed class FormulaData {
        /// <summary>
        /// Created on first read of Params, so a formula with no params block never allocates a
        /// map.
        /// </summary>
        private PropertiesMap m_Params = null;//公式本身的节点数据
        /// <summary>
        /// Only meaningful when IsUseRange is true; otherwise it holds the type's default value.
        /// </summary>
        private CustomRange m_Range;
        //------------------

        public FormulaData(string uniqueSign, EValueTypes resultValueType,
            FunctionBlock functionBlock, PropertyFieldKey resValAttKey = default(PropertyFieldKey)) {
            this.UniqueSign = uniqueSign;
            this.ResultValueType = resultValueType;
            this.FunctionBlock = functionBlock;
            // The attach key defaults to default(PropertyFieldKey) when no route is passed;
            // ChipFormulaParser always passes a parsed route.
            this.ResultValueAttachKey = resValAttKey;
        }
        /// <summary>
        /// Returns this so it can be chained after the constructor; setting the flag lets readers
        /// tell a range given in the script from an untouched default range.
        /// </summary>
        public FormulaData SetRange(decimal min, decimal max) {
            m_Range.Set(min, max);
            IsUseRange = true;//使用过了范围要记录
            return this;
        }
        public CustomRange Range { get { return m_Range; } }
        public bool IsUseRange { get; private set; } = false;
        public PropertiesMap Params {
            get {
                if (m_Params == null) m_Params = new PropertiesMap();
                return m_Params;
            }
        }
        #region ===Readonly Properties===
        public string UniqueSign { get; }
        public EValueTypes ResultValueType { get; }
        public FunctionBlock FunctionBlock { get; }
        public PropertyFieldKey ResultValueAttachKey { get; }
        #endregion
    }

    /// <summary>
    /// 芯片公式算子解析时所暂存的数据
    /// </summary>
    internal sealed class FormulaOperatorData {
        /// <summary>
        /// Lazily created like FormulaData.Params, so callers must add through Params rather than
        /// the field.
        /// </summary>
        private PropertiesMap m_Params = null;//公式本身的节点数据

        public FormulaOperatorData(string name, ExpressionBlock block) {
            this.Name = name;
            this.ExpBlock = block;
        }
        public PropertiesMap Params {
            get {
                if (m_Params == null) {
                    m_Params = new PropertiesMap();
                }
                return m_Params;
            }
        }

        #region ===Readonly Properties===
        public string Name { get; }
        public ExpressionBlock ExpBlock { get; }
        #endregion
    }
    /// <summary>
    /// 公式算子解析器
    /// </summary>
    internal static class ChipFormulaOperatorParser {
        /// <summary>
        /// Returns false only for a null script; every other problem either throws or returns true
        /// with opData filled. The infos_base block must hold a Name line and the expression block
        /// must exist, otherwise NotFound is thrown.
        /// </summary>
        public static bool Parse(DSLScript script, out FormulaOperatorData opData) {
            opData = null;
            if (script == null) return false;
            DefBlock infosBlock = script.FindBlock("infos_base") as DefBlock;//获取Infos节点
            // Existence is checked first so that the FirstOrDefault below cannot return null; the
            // name is then taken as the first item of that line.
            if (infosBlock.Definitions.Exists(x => x.Name == "Name") == false) {
                throw Exceptions.NotFound("公式算子所需要解析的脚本中未能搜寻到算子名");
            }

            string opName = infosBlock.Definitions.FirstOrDefault(x => x.Name == "Name").Items[0];
            //获取表达式所在的块
            ExpressionBlock expBlock = script.FindBlock("expression") as ExpressionBlock;
            if (expBlock == null) {
                throw Exceptions.NotFound("公式算子脚本 " + script.ScriptName + " 未能找到表达式块。");
            }
            // opData is created before the params are read, so the params are added into its
            // lazily created map.
            opData = new FormulaOperatorData(opName, expBlock);
            // Every params line goes through CastToKVParams; lines with fewer than two items are
            // dropped there.
            DefBlock paramsBlock = script.FindBlock("params") as DefBlock;
            foreach (KeyValuePair<string, Param> kv in DataMethods.CastToKVParams(paramsBlock.Definitions)) {
                opData.Params.Add(kv.Key, kv.Value);
            }

            return true;

        }
    }
    /// <summary>
    /// 公式解析器.
    /// 用于解析芯片工具导出的公式算法脚本
    /// </summary>
    internal static class ChipFormulaParser {
        private static readonly Type valueTypesType = typeof(EValueTypes);
        /// <summary>
        /// Returns false only for a null script. Info lines are applied in script order and a
        /// repeated name overwrites the earlier value. A missing or NotUsed route makes the method
        /// throw, because only a real route sets useResAttach.
        /// </summary>
        public static bool Parse(DSLScript script, out FormulaData formulaData) {
            formulaData = null;
            if (script == null) return false;
            DefBlock infosBlock = script.FindBlock("infos_base") as DefBlock;//获取Infos节点
            //-----
            string uniqueSign = string.Empty;
            // UShort is the return type when the script has no ReturnType line.
            EValueTypes resValType = EValueTypes.UShort;
            PropertyFieldKey resValAttachKey = default(PropertyFieldKey); bool useResAttach = false;

            // Range values are staged in locals and applied only after the FormulaData exists,
            // since its constructor takes no range.
            CustomRange dataRange = default(CustomRange); bool useRange = false;
            //获取公式的信息字段
            foreach (DefinitionLine definition in infosBlock.Definitions) {
                switch (definition.Name) {
                    case "Name":
                        //获取公式的唯一标识
                        uniqueSign = definition.Items[0];
                        break;
                    case "ReturnType":
                        //返回值类型
                        resValType = (EValueTypes)Enum.Parse(valueTypesType, definition.Items[0]);
                        break;
                    case "ReturnValueRoute":
                        //返回值路由：此信息可能为空或并且是NotUsed，空则返回值没有指定路径，是NotUsed则不需要使用
                        if (string.IsNullOrWhiteSpace(definition.Items[0])) {
                            throw Exceptions.ArgumentInvaild("公式的返回值路由无效", "公式 【"+ uniqueSign+"】");
                        }
                        //返回值时需要经过第一个返回属性的最终所绑定的UI控件的接收函数才算使用了返回
                        if (definition.Items[0] != "NotUsed") {
                            // The route is Group/Field; "Gamma/Value" becomes
                            // PropertyFieldKey("Gamma", "Value"). Parts after the second are
                            // ignored, and a route with no '/' has no second part, so
                            // routeParts[1] throws.
                            string[] routeParts = definition.Items[0].Split(separator: '/');
                            resValAttachKey = new PropertyFieldKey(routeParts[0], routeParts[1]);
                            useResAttach = true;
                        }
                        break;
                    case "Range":
                        // decimal.Parse follows the current culture, so the decimal separator in
                        // the script must match it; Items[0] is the minimum and Items[1] the
                        // maximum.
                        dataRange.Set(decimal.Parse(definition.Items[0]), decimal.Parse(definition.Items[1]));
                        useRange = true;
                        break;
                }
            } //end foreach

            // Reached with useResAttach false when the script has no ReturnValueRoute line or when
            // its value is NotUsed.
            if (useResAttach == false) {
                throw Exceptions.NotFound("该公式 【" + uniqueSign + "】 没有返回值路由");
            }

            //解析函数function节点
            FunctionBlock funcBlock = script.FindBlock("func") as FunctionBlock;


            //新建FormulaData
            formulaData = new FormulaData(uniqueSign, resValType, funcBlock, resValAttachKey);
            // SetRange is called only when a Range line was seen, so IsUseRange stays false
            // otherwise.
            if (useRange) formulaData.SetRange(dataRange.Min, dataRange.Max);
            //-----
            //解析出其params参数节点
            DefBlock paramsDefBlock = script.FindBlock("params") as DefBlock;
            foreach (KeyValuePair<string, Param> kv in DataMethods.CastToKVParams(paramsDefBlock.Definitions)) {
                formulaData.Params.Add(kv.Key, kv.Value);
            }

            return true;
        }
    }

    /// <summary>
    /// 芯片UI配置文件解析器.
    /// </summary>
    internal static class UIEngineConfigParser {

        /// <summary>
        /// Any failure, from loading the file or from parsing, is rethrown as InvalidOperation with
        /// the file name and the inner message, so callers get true or an exception, never false.
        /// </summary>
        internal static bool LoadChipUIConfigsFromFile(string chipUIConfigsFile, out UIConfigData uiConfigData) {
            uiConfigData = null;
            XmlDocument xml = new XmlDocument();
            try {
                xml.Load(chipUIConfigsFile);
                return LoadChipUIConfigs(xml, out uiConfigData);
            } catch (Exception ex) {
                throw Exceptions.InvalidOperation("解析芯片UiXml时发生了错误,FileName:" + chipUIConfigsFile + "，InnerExceptionMsg:" + ex.Message);
            }

        }
        /// <summary>
        /// Same wrapping as the file entry, for a document that is already loaded.
        /// </summary>
        internal static bool LoadChipUIConfigsFromXml(XmlDocument xml, out UIConfigData uiConfigData) {
            uiConfigData = null;
            try {
                return LoadChipUIConfigs(xml, out uiConfigData);
            } catch (Exception ex) {
                throw Exceptions.InvalidOperation("解析芯片UiXml时发生了错误,FileName:" + "，InnerExceptionMsg:" + ex.Message);
            }
        }
        /// <summary>
        /// 加载UI配置文件
        /// </summary>
        private static bool LoadChipUIConfigs(XmlDocument xml, out UIConfigData uiConfigData) {
            // The result object is created before any node is read, so a later failure leaves the
            // out value partly filled; the wrappers turn that failure into an exception anyway.
            uiConfigData = new UIConfigData();//获取xml指定项
            XmlNode root = xml.SelectSingleNode("CalviVikToolChainUIDesigner");
            XmlNode paramsNode = root.SelectSingleNode("UIParams");
            // Both node parsers only return true, so these logs are never written; a malformed
            // node surfaces as an exception instead.
            if (!ParseParamsNode(paramsNode, ref uiConfigData)) { Debug.Log("解析UI配置Xml节点" + paramsNode.Name + "出现了异常。"); }

            XmlNode containersNode = root.SelectSingleNode("UIContainers");
            if (!ParseContainersNode(containersNode, ref uiConfigData)) { Debug.Log("解析UI配置容器组Xml节点" + paramsNode.Name + "出现了异常。"); }
            return true;
        }
        /// <summary>
        /// 解析Params配置信息
        /// </summary>
        /// <returns></returns>
        /// <param name="node"></param>
        /// <param name="configData"></param>
        private static bool ParseParamsNode(XmlNode node, ref UIConfigData configData) {
            // DefaultParams, UIReference and LanguageReference must all exist and carry the
            // attributes read below; otherwise a null dereference ends parsing.
            XmlNode defaultParams = node.SelectSingleNode("DefaultParams");
            XmlNode uiReference = node.SelectSingleNode("UIReference");
            XmlNode languageReference = node.SelectSingleNode("LanguageReference");

            // float.Parse uses the current culture, so sizes such as "12.5" depend on the
            // machine's decimal separator.
            configData.ConfigParams.DefaultParams.ElementWidth = float.Parse(defaultParams.Attributes["ElementWidth"].Value);
            configData.ConfigParams.DefaultParams.ElementHeight = float.Parse(defaultParams.Attributes["ElementHeight"].Value);

            configData.ConfigParams.UIReference = new UIConfigReference { ReferenceName = uiReference.Attributes["Type"].Value };
            configData.ConfigParams.LanguageReaderName = languageReference.Attributes["Reader"].Value;

            return true;
        }
        /// <summary>
        /// 解析容器配置信息
        /// </summary>
        private static bool ParseContainersNode(XmlNode containersNode, ref UIConfigData uiConfigData) {
            // Each child container becomes a UIContainer; containers that have no Elements node,
            // or whose commands fail to parse, are reported through MessageCenter and left out
            // instead of aborting the whole file.
            foreach (XmlNode containerNode in containersNode.ChildNodes) {
                // Whitespace and comment nodes are skipped here, so only element children count as
                // containers.
                if (containerNode.NodeType != XmlNodeType.Element) { continue; }
                //--
                XmlAttributeCollection attrs = containerNode.Attributes;
                //创建容器
                UIContainer container = new UIContainer();
                // Name is required; a missing Layout attribute means Grid, and an unknown Layout
                // name makes Enum.Parse throw.
                container.Name = attrs["Name"].Value; container.LayoutType = attrs["Layout"]?.Value != null ? (ELayoutType)Enum.Parse(typeof(ELayoutType), attrs["Layout"].Value) : ELayoutType.Grid;
                // Fill containers skip the grid attributes, so their gap, origin and grid fields
                // keep whatever UIContainer sets by default.
                if (container.LayoutType == ELayoutType.Fill) { 
                    // 当前的容器脚本是铺满类的新脚本类型
                 } else {
                    // 当前的容器脚本还是旧的脚本类型,而旧的脚本不能在xml文件中记载按钮，而其他算法脚本直行所需要的参数配置数据[如:按钮名等]也不存在于该脚本
                    container.LayoutGapX = attrs["LayoutGapX"]?.Value != null ? float.Parse(attrs["LayoutGapX"]?.Value) : 10f;
                    // Every grid attribute is optional: gaps and origins default to 10, grid cells
                    // to 60 by 60, and two items per line.
                    container.LayoutGapY = attrs["LayoutGapY"]?.Value != null ? float.Parse(attrs["LayoutGapY"]?.Value) : 10f;
                    container.OriginX = attrs["OriginX"]?.Value != null ? float.Parse(attrs["OriginX"]?.Value) : 10f;
                    container.OriginY = attrs["OriginY"]?.Value != null ? float.Parse(attrs["OriginY"]?.Value) : 10f;
                    container.GridWidth = attrs["GridWidth"]?.Value != null ? float.Parse(attrs["GridWidth"]?.Value) : 60f;
                    container.GridHeight = attrs["GridHeight"]?.Value != null ? float.Parse(attrs["GridHeight"]?.Value) : 60f;
                    container.ItemsNumLine = attrs["ItemsNumLine"]?.Value != null ? int.Parse(attrs["ItemsNumLine"]?.Value) : 2;
                }
                //取到容器中的Elements子节点
                XmlNode elements = containerNode.SelectSingleNode("Elements");
                // The container is already built at this point but is dropped, and the loop moves
                // on to the next one.
                if (elements == null) {
                    MessageCenter.PushMessageByType("脚本中存在无效空容器，无法被添加进容器列表，容器名：" + container.Name, EMessageClass.Error);
                    continue;
                } else {
                    //解析出Elements中的所有的注册UI组件
                    List<UIElement> uiElementsList = new List<UIElement>();
                    // ParseElementsNode only returns true, so in practice this branch is not taken
                    // and the container continues.
                    if (!ParseElementsNode(elements, ref uiElementsList)) { MessageCenter.PushMessageByType("解析容器指令列表Xml节点" + elements.Name + "出现了异常。", EMessageClass.Error); continue; }
                    //容器下的所有UIElements解析完毕后加入到容器的Elements元素属性下
                    container.Elements.AddRange(uiElementsList);
                    //分类整理容器[数字格式的ValueTable的容器不读取其命令]
                    if (!(uiElementsList.Count >= 1 && uiElementsList.First().ElementType.Contains("PART"))) {
                        //解析出容器List中的所有的注册的指令信息
                        XmlNode cmds = containerNode.SelectSingleNode("Commands");
                        // Commands are optional; without them the container is added silently, and
                        // the success message is pushed only when a Commands node was parsed.
                        if (cmds != null) {
                            if (!ParseCommandsNode(cmds, ref container)) {
                                MessageCenter.PushMessageByType("解析容器指令列表Xml节点" + cmds.Name + "出现了异常。", EMessageClass.Error); continue;
                            } else { MessageCenter.PushMessageByType("读取UI配置容器成功 容器名:" + container.Name, EMessageClass.Information); }
                        }
                    }
                    //向UIConfigData添加该容器信息
                    uiConfigData.UIContainers.Add(container);
                }
            }

            return true;
        }

        /// <summary>
        /// 解析UI注册元素节点所有属性
        /// </summary>
        /// <param name="elementsNode"></param>
        /// <param name="elementsList"></param>
        private static bool ParseElementsNode(XmlNode elementsNode, ref List<UIElement> elementsList) {
            // Builds one UIElement per element child, in document order, and appends it to the
            // list passed in by the caller.
            foreach (XmlNode elementNode in elementsNode.ChildNodes) {
                if (elementNode.NodeType != XmlNodeType.Element) { continue; }
                //--
                UIElement uiElement = new UIElement();
                // Name and Type are required attributes; Anchors, Dock and Padding may be absent
                // and are passed on as null for the helpers to handle.
                uiElement.Name = elementNode.Attributes["Name"].Value;
                uiElement.ElementType = elementNode.Attributes["Type"].Value;
                uiElement.Anchors = EnumUtils.ParseAnchorsString(elementNode.Attributes["Anchors"]?.Value);
                uiElement.Dock = EnumUtils.ParseDockString(elementNode.Attributes["Dock"]?.Value);
                uiElement.Padding = StringUtils.ToPadding(elementNode.Attributes["Padding"]?.Value);
                // PART elements keep only name, type, anchors, dock and padding; their geometry,
                // commands, properties and children are never read.
                if (uiElement.ElementType.Contains("PART"))
                {
                }
                else
                {
                    // Missing geometry falls back to a 0,0 position and an 80 by 28 size, parsed
                    // with the current culture.
                    uiElement.X = float.Parse(elementNode.Attributes["X"]?.Value ?? "0");
                    uiElement.Y = float.Parse(elementNode.Attributes["Y"]?.Value ?? "0");
                    uiElement.Width = float.Parse(elementNode.Attributes["Width"]?.Value ?? "80");
                    uiElement.Height = float.Parse(elementNode.Attributes["Height"]?.Value ?? "28");
                    //可能是新旧不同的容器类型中均会存在，注意使用ElementType的条件需要将搜索条件提出.e.x -> InputField != Input.IndexOf(Field)
                    if (string.IsNullOrWhiteSpace(uiElement.ElementType))
                    {
                        MessageCenter.PushMessageByType("元素的类型名为空 元素名:" + uiElement.Name, EMessageClass.Error);
                        continue;
                    }
                    //--
                    if (!string.IsNullOrWhiteSpace(elementNode.Attributes["Commands"]?.Value)) { uiElement.Commands.AddRange(elementNode.Attributes["Commands"].Value.Split(',')); }
                    if (!string.IsNullOrWhiteSpace(elementNode.Attributes["Binding"]?.Value)) { uiElement.RouteBinding = elementNode.Attributes["Binding"].Value; }
                    //解析Properties子节点
                    XmlNode propertiesNode = elementNode.SelectSingleNode("Properties");
                    if (propertiesNode != null) {
                        foreach (XmlNode propertyNode in propertiesNode.ChildNodes) {
                            if (propertyNode.NodeType != XmlNodeType.Element) { continue; }
                            // Each property child must carry PropName and PropValue; properties
                            // are kept in document order and duplicate names are all kept.
                            uiElement.CustomValues.Add(new ConfigValue { Name = propertyNode.Attributes["PropName"].Value, Value = propertyNode.Attributes["PropValue"].Value });
                        }
                    }
                    //解析内层元素Elements
                    XmlNode innerElementsNode = elementNode.SelectSingleNode("Elements");
                    if (innerElementsNode != null) {
                        List<UIElement> innerUIElementsList = new List<UIElement>();
                        // Recurses with a fresh list, so nested elements go into this element's
                        // Elements and not into the container's list.
                        if (!ParseElementsNode(innerElementsNode, ref innerUIElementsList)) {
                            //详细提示内容在其调用流程的结束之前已经在内部消息传递机制中提前反馈了，不需要在此继续输出
                            continue;
                        }
                        uiElement.Elements.AddRange(innerUIElementsList);
                    }
                }

                // Also reached for PART elements, which are added without the steps above.
                elementsList.Add(uiElement);
            }
            return true;
        }
        /// <summary>
        /// 解析容器UI的所有指令节点
        /// </summary>
        /// <param name="cmdsNode"></param>
        /// <param name="container"></param>
        private static bool ParseCommandsNode(XmlNode cmdsNode, ref UIContainer container) {
            // Each element child must have Name and EventType attributes; a missing one ends
            // parsing with a null dereference that the entry points wrap.
            foreach (XmlNode cmd in cmdsNode.ChildNodes) {
                if (cmd.NodeType != XmlNodeType.Element) { continue; }
                UICommandDataItem cmdItem = new UICommandDataItem { Name = cmd.Attributes["Name"].Value, EventType = cmd.Attributes["EventType"].Value };
                container.Commands.Add(cmdItem);
            }
            return true;
        }
    }


    /// <summary>
    /// 对芯片的寄存器进行操作
    /// </summary>
    internal class ChipRegisters {
        /// <summary>
        /// m_Size mirrors the array length; its initial 1 is always overwritten by the constructor.
        /// </summary>
        HexRGBVItem[] m_Registers = null; int m_Size = 1;

        /// <summary>
        /// A count below 1 throws, so a constructed instance always has at least one register.
        /// </summary>
        public ChipRegisters(int count) {
            if (count < 1) {
                throw Exceptions.ArgumentOutOfRange("寄存器不能设置小于1的大小", "int count");
            }
            m_Registers = new HexRGBVItem[count];
            m_Size = count;
        }

        //--
        internal int Count { get { return m_Registers.Length; } }
        /// <summary>
        /// Setting Size replaces the array with a new, default-filled one, dropping current values;
        /// values below 1 are ignored and leave both size and array as they were.
        /// </summary>
        internal int Size { get { return m_Size; } set { if (value < 1) return; m_Size = value; m_Registers = new HexRGBVItem[m_Size]; } }
        public HexRGBVItem[] DefaultSetting { get; internal set; }
        /// <summary>
        /// No checks of its own; an index outside 0 to Count-1 throws from the array.
        /// </summary>
        internal HexRGBVItem this[int index] { get { return m_Registers[index]; } set { m_Registers[index] = value; } }

        /// <summary>
        /// Names other than R, G, B, VR and RGB, including unknown ones, fall to the default branch
        /// and write the value into all four channels; RGB leaves vr unchanged.
        /// </summary>
        internal void SetRegisterValue(string regName, int index, ushort val) {
            switch (regName) {
                case "R":
                    m_Registers[index].r = val; break;
                case "G":
                    m_Registers[index].g = val; break;
                case "B":
                    m_Registers[index].b = val; break;
                case "VR":
                    m_Registers[index].vr = val; break;
                case "RGB":
                    m_Registers[index].r = val; m_Registers[index].g = val; m_Registers[index].b = val; break;
                case "All":
                default:
                    m_Registers[index].r = val; m_Registers[index].g = val; m_Registers[index].b = val; m_Registers[index].vr = val; break;
            }
        }
        /// <summary>
        /// Selects the channels as SetRegisterValue does and passes hi, lo and val to SetBitsValue
        /// on each; unknown names also reach all four channels. Always returns true, and an invalid
        /// index throws from the array.
        /// </summary>
        internal bool SetRegisterValueByOffset(string regName, int regIndex, byte hi, byte lo, ushort val) {
            switch (regName) {
                case "R":
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val); break;
                case "G":
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val); break;
                case "B":
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val); break;
                case "VR":
                    m_Registers[regIndex].vr.SetBitsValue(hi, lo, val); break;
                case "RGB":
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val);
                    break;
                case "All":
                default:
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].vr.SetBitsValue(hi, lo, val);
                    break;
            }

            return true;
        }
        /// <summary>
        /// The byte overload has the same channel selection as the ushort one, so callers choose an
        /// overload only by the type of val.
        /// </summary>
        internal bool SetRegisterValueByOffset(string regName, int regIndex, byte hi, byte lo, byte val) {
            switch (regName) {
                case "R":
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val); break;
                case "G":
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val); break;
                case "B":
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val); break;
                case "VR":
                    m_Registers[regIndex].vr.SetBitsValue(hi, lo, val); break;
                case "RGB":
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val);
                    break;
                case "All":
                default:
                    m_Registers[regIndex].r.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].g.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].b.SetBitsValue(hi, lo, val);
                    m_Registers[regIndex].vr.SetBitsValue(hi, lo, val);
                    break;
            }
            return true;
        }
        /// <summary>
        /// Only one channel can be returned, so RGB, All and any unknown name fall through to the r
        /// channel's bits.
        /// </summary>
        internal ushort GetRegisterValueByOffset(string regName, int regIndex, byte hi, byte lo) {
            switch (regName) {
                case "R":
                    return m_Registers[regIndex].r.GetBitsValue(hi, lo);
                case "G":
                    return m_Registers[regIndex].g.GetBitsValue(hi, lo);
                case "B":
                    return m_Registers[regIndex].b.GetBitsValue(hi, lo);
                case "VR":
                    return m_Registers[regIndex].vr.GetBitsValue(hi, lo);
                case "RGB":
                    break;
                case "All":
                    break;
            }
            return m_Registers[regIndex].r.GetBitsValue(hi, lo);
        }

        /// <summary>
        /// Returns a new array, so resizing or reassigning entries here does not change an array
        /// already handed out.
        /// </summary>
        internal HexRGBVItem[] ToArray() { return m_Registers == null ? new HexRGBVItem[0] : m_Registers.ToArray(); }
    }
}
