/*
 * Holds the current chip's session state in static fields and evaluates formulas against a chip
 * model. The state is a cloned chip model, cloned register and gamma configs, UI commands, the
 * register grid object with its UI rule name, data interops and UI init actions.
 * SetCurrentChipDataInterops and UpdateAllRegisters both end in RefershChipData, which copies
 * register bit fields and interop getter results into chip model properties while
 * IsRegInitToProperties is true. A chip model and register config should therefore be set before
 * either of them runs. Grid writes go through the default data grid rule of the UI rule named by
 * CurrentChipUIRuleName and are guarded by per-instance event lock flags. DSLInterpreter turns a
 * formula's parameters into decimals, substitutes them as text into the formula's expressions and
 * evaluates them, then applies an optional calculator, a range clamp and the result type
 * conversion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using RalsaTia.Data;
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Diagnostics;
namespace RalsaTia.Core
{
    /// <summary>
    /// Every member is static, so all callers share one current chip, and each setter replaces what
    /// the previous call stored.
    /// </summary>
    internal class DomainCurrent
    {
        #region static

        //当前执行任务参数项
        public static ChipModel CurrentChipModel { get { return currentChipModel; } }

        /// <summary>
        /// Returns the same list instance every time; SetAttachedRegisterItems refills it in place,
        /// so a caller holding this enumerable sees later replacements, and enumerating it while a
        /// replacement runs throws InvalidOperationException.
        /// </summary>
        public static IEnumerable<RegisterAttachItem> CurrentRegisterAttachItems { get { return _RegisterAttachItems; } }

        public static ChipRegistersConfig CurrentChipRegistersConfig { get { return currentChipRegistersConfig; } }

        public static IEnumerable<UICommand> CurrentUICommands { get { return currentUICommands; } }

        public static GammaDataConfigs CurrentGammaConfigs { get { return currentGammaConfigs; } }

        /// <summary>
        /// When false, SetCurrentRegistersDataGridValue returns false and UpdateAllRegisters skips
        /// the grid, though UpdateAllRegisters still updates the model.
        /// </summary>
        public static bool CurrentRegisterDataGridEnabled { get; private set; }

        public static string CurrentChipUIRuleName { get; set; }

        public static Dictionary<string, Tuple<Action<ChipDataAccessor, object>, Func<ChipDataAccessor, object>>> CurrentDataInterops { get { return currentDataInterops; } }

        public static Object CurrentRegistersDataGrid { get { return currentRegisterDataGrid; } }

        public static UIConfigData CurrentUIConfigs { get; internal set; }

        public static UIGenerateRule CurrentUIGenerateRule { get; internal set; }

        public static IDictionary<string, UICommand> CurrentUIBindCommands { get; internal set; }

        public static Dictionary<UIElementKey, UIElementInitMethod> CurrentUIElementInitActionsMap { get { return uiElementInitActionsMap; } }

        /// <summary>
        /// Stores a clone, so later changes to the caller's object do not reach the current model;
        /// chipModel must not be null because Clone is called on it directly.
        /// </summary>
        public static void SetCurrentChipModel(ChipModel chipModel)
        {
            currentChipModel = chipModel.Clone() as ChipModel;
            // The accessor prototype is pointed at the clone, not at the argument, so both see the
            // same model that RefershChipData later writes to.
            ChipDataAccessor.Proto.SetChipModel(currentChipModel);
        }



        /// <summary>
        /// Does not refresh the chip model; the new attach items only take effect the next time
        /// RefershChipData runs through SetCurrentChipDataInterops or UpdateAllRegisters.
        /// </summary>
        public static void SetCurrentChipRegistersConfigs(ChipRegistersConfig registersConfig)
        {
            // A null config clears the current one, and the fallback below then empties the attach
            // item list.
            currentChipRegistersConfig = registersConfig?.Clone() as ChipRegistersConfig;

            SetAttachedRegisterItems(currentChipRegistersConfig?.RegAttachItems ?? new List<RegisterAttachItem>());
        }

        public static void SetCurrentChipUICommands(IEnumerable<UICommand> commands)
        {
            // The list is cleared before the add, so a null commands argument, on which AddRange
            // throws, leaves it empty.
            currentUICommands.Clear();
            currentUICommands.AddRange(commands);
        }

        public static void SetCurrentGammaConfigs(GammaDataConfigs gammaCfgs)
        {
            // A null config leaves the current chip without one.
            currentGammaConfigs = gammaCfgs?.Clone() as GammaDataConfigs;
        }

        /// <summary>
        /// 亮度寄存器表格初始化
        /// </summary>
        /// <param name="eObj"></param>
        public static void SetCurrentRegistersDataGrid(Object eObj)
        {
            // Kept as a plain object; it is only null-checked here and handed to the rule's
            // delegates, which work with its real type.
            currentRegisterDataGrid = eObj;
        }

        public static void SetCurrentRegistersDataGridEnabled(bool enabled)
        {
            CurrentRegisterDataGridEnabled = enabled;
        }

        /// <summary>
        /// 参数变更通知，外部调用时强制锁定界面事件刷新通知
        /// </summary>
        /// <param name="regName"></param>
        /// <param name="regIndex"></param>
        /// <param name="beginIndex"></param>
        /// <param name="endIndex"></param>
        /// <param name="value"></param>
        public static bool ForceSetCurrentRegistersDataGridValue(
            string regName, int regIndex,
            byte beginIndex, byte endIndex,
            ushort value)
        {
            //锁死界面事件
            SetRegTableEventLocker(0, true);
            // The finally block sets lock 0 to false rather than back to its previous value, so a
            // lock that was already held before this call is released as well.
            try
            {
                return SetCurrentRegistersDataGridValue(regName, regIndex, beginIndex, endIndex, value);
            }
            finally
            {
                //解锁界面事件
                SetRegTableEventLocker(0, false);
            }
        }

        /// <summary>
        /// Returns false when no rule name is set, the grid is disabled, the register name is
        /// unknown, regIndex is negative or no default grid rule exists; otherwise it returns true,
        /// even when the column index is above 3 and nothing is written.
        /// </summary>
        public static bool SetCurrentRegistersDataGridValue(
            string regName, int regIndex,
            byte beginIndex, byte endIndex,
            ushort value)
        {
            if ( string.IsNullOrWhiteSpace(CurrentChipUIRuleName) ) { return false; }

            if ( !CurrentRegisterDataGridEnabled ) { return false; }

            //没找到此寄存器信息
            int regColumnIndex = Define.RegsNameList.IndexOf(regName);
            // The column index is the position of regName in Define.RegsNameList.
            if ( regColumnIndex == -1 ) return false;

            //非法指标
            if ( regIndex < 0 ) { return false; }

            var uiGenerateRule = DataContainer.GetUIGenerateRule(CurrentChipUIRuleName);

            var rule = uiGenerateRule == null ? null : uiGenerateRule.DefaultDataGridRule;
            if ( rule == null ) { return false; }

            // Only columns 0 to 3 are rewritten: the cell text is parsed as hex, the bits between
            // endIndex and beginIndex are replaced with value, and the word goes back as four
            // uppercase hex digits, e.g. a cell "00FF" parses to 255 and a result of 0x1A0 is
            // written as "01A0".
            if ( regColumnIndex <= 3 )
            {
                // Throws FormatException for text that is not hex and OverflowException for values
                // above FFFF.
                ushort oldVal = Convert.ToUInt16(
                    rule.DataGridGetCellValueMethod(currentRegisterDataGrid, regColumnIndex, regIndex).ToString(), 16);
                NumberUtils.SetBitsValue<ushort>(ref oldVal, endIndex, beginIndex, value);
                // The null-conditional call skips the write when the rule has no setter, and the
                // method still returns true.
                rule.DataGridSetCellValueMethod?.Invoke(
                    currentRegisterDataGrid,
                    regColumnIndex,
                    regIndex,
                    String.Format("{0:X4}", oldVal)
                    );
            }

            return true;
        }

        /// <summary>
        /// 初始化芯片数据接口
        /// </summary>
        /// <param name="interopsMap"></param>
        public static void SetCurrentChipDataInterops(Dictionary<string, Tuple<Action<ChipDataAccessor, Object>, Func<ChipDataAccessor, object>>> interopsMap)
        {
            // Existing interops are dropped first; the source is itself a dictionary, so its keys
            // are unique and Add cannot collide.
            currentDataInterops.Clear();
            // IsRegInitToProperties is true only for the span of RefershChipData, here and in
            // UpdateAllRegisters, so readers can tell those property writes apart from others.
            IsRegInitToProperties = true;
            foreach ( var pair in interopsMap ) { currentDataInterops.Add(pair.Key, pair.Value); }
            RefershChipData();

            IsRegInitToProperties = false;
        }

        /// <summary>
        /// 查找当前公式
        /// </summary>
        /// <param name="formulaName"></param>
        /// <returns></returns>
        public static FormulaData FindCurrentFormula(string formulaName)
        {
            if ( string.IsNullOrWhiteSpace(formulaName) || CurrentChipModel == null ) { return null; }

            // A private formula with the same UniqueSign shadows the shared one; null comes back
            // when neither exists.
            var formulaData = CurrentChipModel.PrivateFormulas.FirstOrDefault(x => x.UniqueSign == formulaName);

            if ( formulaData == null )
            {
                formulaData = DataContainer.GetSharedFormulaData(formulaName);
            }

            return formulaData;
        }

        /// <summary>
        /// 获取当前运算符
        /// </summary>
        /// <param name="operatorName"></param>
        /// <returns></returns>
        public static FormulaOperatorData FindCurrentOperator(string operatorName)
        {
            if ( string.IsNullOrWhiteSpace(operatorName) || CurrentChipModel == null ) { return null; }

            // Same lookup order as FindCurrentFormula, but operators match on Name.
            var opData = CurrentChipModel.PrivateOperators.FirstOrDefault(x => x.Name == operatorName);

            if ( opData == null )
            {
                opData = DataContainer.GetSharedFormulaOperatorData(operatorName);
            }

            return opData;
        }

        /// <summary>
        /// 设置当前芯片UI初始化方法集合
        /// </summary>
        /// <param name="chipId"></param>
        /// <param name="chipVersion"></param>
        public static void InitUIElementInitActions(int chipId, string chipVersion)
        {
            //Clear
            uiElementInitActionsMap.Clear();
            //New
            Dictionary<UIElementKey, UIElementInitMethod> dict = DataContainer.GetUIElementInitActionsMap(chipId, chipVersion);
            // The map was emptied above, and the keys come from a dictionary, so Add cannot
            // collide.
            foreach ( var item in dict )
            {
                uiElementInitActionsMap.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// 已知寄存器项，批量设置
        /// </summary>
        /// <param name="items"></param>
        /// <returns></returns>
        internal static bool UpdateAllRegisters(IEnumerable<HexRGBVItem> items)
        {
            // A rule name that resolves to no rule returns false before grid or model change.
            var rule = DataContainer.GetUIGenerateRule(CurrentChipUIRuleName)?.DefaultDataGridRule;
            if ( rule == null ) { return false; }
            // items is materialised once for the grid loop; SetAllRegisters below receives the
            // original enumerable, so it is enumerated a second time.
            HexRGBVItem[] values = items.ToArray();
            if ( currentRegisterDataGrid != null && CurrentRegisterDataGridEnabled &&
                rule.DataGridRowsCountAct(currentRegisterDataGrid) > 0 
                )
            {
                // Row i takes item i: columns 1, 2 and 3 receive r, g and b as four hex digits,
                // e.g. r = 300 is written as "012C"; column 0 and rows past the item count are
                // left alone.
                for ( int i = 0; i < values.Length; ++i )
                {
                    rule.DataGridSetCellValueMethod?.Invoke(currentRegisterDataGrid, 1, i,
                            String.Format("{0:X4}", values[i].r));
                    rule.DataGridSetCellValueMethod?.Invoke(currentRegisterDataGrid, 2, i,
                            String.Format("{0:X4}", values[i].g));
                    rule.DataGridSetCellValueMethod?.Invoke(currentRegisterDataGrid, 3, i,
                            String.Format("{0:X4}", values[i].b));
                }
            }
            // The model is updated even when there is no enabled grid or it has no rows, but a
            // missing UI rule returns false before anything changes.
            var allRegistersSet = CurrentChipModel.SetAllRegisters(items);

            #region 更新参数到ChipModel

            // Re-derives mapped properties from the new register values; the method's result is
            // SetAllRegisters's result, not anything from the grid.
            IsRegInitToProperties = true;
            RefershChipData();
            IsRegInitToProperties = false;
            #endregion
            return allRegistersSet;
        }

        internal static IEnumerable<FormulaData> FindFormulasByPropertyName(string field, string property)
        {
            // Returns null, not an empty sequence, for blank input or when no chip model is set.
            if ( string.IsNullOrWhiteSpace(field) || 
                string.IsNullOrWhiteSpace(property) ||
                CurrentChipModel == null ) { return null; }

            var sharedMatches = CoreMethods.FindFormulasByPropertyName(field, property, DataContainer.AllSharedFormulas);
            var privateMatches = CoreMethods.FindFormulasByPropertyName(field, property, CurrentChipModel.PrivateFormulas);

            // Shared matches come first, then private ones, with nothing de-duplicated; Concat
            // defers the combining until the result is enumerated.
            return sharedMatches.Concat(privateMatches);
        }

        #endregion

        #region 与界面回调相关：事件锁

        #region 参数值发生变化发送界面事件处理中
        /// <summary>
        /// 表格修改事件：是否正在发送中
        /// </summary>
        public static bool IsRegInitToProperties { get; private set; } = false;
        #endregion

        internal static bool GetRegTableEventLocker(int instanceIndex)
        {
            // An index with no entry reads as unlocked.
            if ( !_LockRegisterTablesEventFlagMap.ContainsKey(instanceIndex) ) { return false; }

            return _LockRegisterTablesEventFlagMap[instanceIndex];
        }

        /// <summary>
        /// 寄存器表格专用事件锁
        /// </summary>
        /// <param name="instanceIndex"></param>
        /// <param name="locker"></param>
        internal static void SetRegTableEventLocker(int instanceIndex, bool locker)
        {
            // Any index is accepted, not only those created by SetRegTableEventLockerAmount; an
            // existing entry is overwritten.
            if ( !_LockRegisterTablesEventFlagMap.ContainsKey(instanceIndex) )
            { _LockRegisterTablesEventFlagMap.Add(instanceIndex, locker); }
            else _LockRegisterTablesEventFlagMap[instanceIndex] = locker;
        }

        /// <summary>
        /// 根据当前实例数量设置锁
        /// </summary>
        /// <param name="instanceAmount"></param>
        internal static void SetRegTableEventLockerAmount(int instanceAmount)
        {
            // An amount outside 1 to 20 is ignored and the existing flags stay as they are.
            if ( instanceAmount < 1 || instanceAmount > 20 ) { return; }  //最多20个并发

            // Clearing drops any held lock, then indexes 0 to n-1 are created unlocked, e.g. an
            // amount of 3 gives keys 0, 1 and 2, so index 0 is always present afterwards.
            RegTableEventLockersClear();
            for ( int i = 0; i < instanceAmount; ++i ) { _LockRegisterTablesEventFlagMap.Add(i, false); }
        }

        /// <summary>
        /// 寄存器表格专用事件锁清空
        /// </summary>
        internal static void RegTableEventLockersClear()
        {
            // Index 0 goes too; GetRegTableEventLocker reports false until SetRegTableEventLocker
            // adds an entry again.
            _LockRegisterTablesEventFlagMap.Clear();
        }
        #endregion

        #region 内部方法

        private static void SetAttachedRegisterItems(IEnumerable<RegisterAttachItem> regAttachItems)
        {
            // Refilled in place because the field is readonly and the same instance is exposed
            // through CurrentRegisterAttachItems.
            _RegisterAttachItems.Clear();
            _RegisterAttachItems.AddRange(regAttachItems);
        }

        /// <summary>
        /// Runs two passes over CurrentChipModel, register-mapped properties first and data
        /// interops second, so an interop whose key equals an attach item's route overwrites the
        /// register value.
        /// </summary>
        private static void RefershChipData()
        {

            //初始化芯片参数的算法
            //不同的芯片，寄存器到芯片参数模型属性可能是1-M的关系 所以只能这样设置
            ushort val = 0;
            object propVal = 0;
            // Reads the config's own RegAttachItems rather than the copied _RegisterAttachItems;
            // with no config the loop does nothing.
            foreach ( var attachItem in CurrentChipRegistersConfig?.RegAttachItems ?? new List<RegisterAttachItem>() )
            {
                var rangeItem = attachItem.RangeItem;
                // Reads bits BitRange.Min to Max of the register at RegisterIndex of type
                // RegisterType; the bounds are cast to byte, so a bound above 255 wraps.
                val = RalsaTiaCore.GetRegisterValue(
                    CurrentChipModel,
                    rangeItem.RegisterIndex,
                    rangeItem.RegisterType,
                    (byte)rangeItem.BitRange.Min,
                    (byte)rangeItem.BitRange.Max);

                RalsaTiaCore.SetPropertyValueByRoute(CurrentChipModel, attachItem.Route, val);
            }

            //数据项
            if ( CurrentDataInterops != null )
            {
                foreach ( var pair in CurrentDataInterops )
                {
                    // Only the getter, Item2, is called, with the shared accessor prototype, and
                    // its result goes to the route named by the key.
                    propVal = pair.Value.Item2(ChipDataAccessor.Proto);
                    RalsaTiaCore.SetPropertyValueByRoute(CurrentChipModel, pair.Key, propVal);
                }
            }
        }
        #endregion

        #region variables

        /// <summary>
        /// Null until SetCurrentRegistersDataGrid is called; UpdateAllRegisters skips the grid
        /// while it is null.
        /// </summary>
        private static object currentRegisterDataGrid = null;

        #region 芯片参数模型
        /// <summary>
        /// Set only from SetCurrentChipModel as a clone; RefershChipData and UpdateAllRegisters
        /// change it in place.
        /// </summary>
        private static ChipModel currentChipModel = null;
        private static readonly List<RegisterAttachItem> _RegisterAttachItems = new List<RegisterAttachItem>();
        #endregion

        #region 可用命令集合
        private static readonly List<UICommand> currentUICommands = new List<UICommand>();
        #endregion

        #region 寄存器关键信息
        private static ChipRegistersConfig currentChipRegistersConfig = null;
        #endregion


        #region GammaData
        private static GammaDataConfigs currentGammaConfigs = null;
        #endregion

        #region 数据接口
        /// <summary>
        /// Key:接口参数路径Value:接口实现
        /// </summary>
        private static readonly Dictionary<string, Tuple<Action<ChipDataAccessor, Object>, Func<ChipDataAccessor, Object>>>
            currentDataInterops = new Dictionary<string, Tuple<Action<ChipDataAccessor, Object>, Func<ChipDataAccessor, Object>>>();
        #endregion

        #region 特殊寄存器界面更新方式
        private static readonly Dictionary<UIElementKey, UIElementInitMethod> uiElementInitActionsMap = new Dictionary<UIElementKey, UIElementInitMethod>();
        #endregion

        #region 寄存表格事件信号防止事件递归的情况导致界面卡死
            /// <summary>
            /// Key 0 exists from the start, so lock 0 has an entry before any setup call.
            /// </summary>
            private static readonly Dictionary<int, bool> _LockRegisterTablesEventFlagMap = new Dictionary<int, bool>() {
            { 0,false} //子线程用_LockRegisterTablesEventFlagMap[index]
        };
        #endregion

        #endregion
    }

    #region DSL
    /// <summary>
    /// One shared instance whose parameter maps are instance fields cleared at the start of each
    /// RunFormula, so calls must not overlap.
    /// </summary>
    internal class DSLInterpreter : SingletonInternal<DSLInterpreter>
    {
        /// <summary>
        /// Set by each RunFormula call and read by CalcOperator for route and register parameters;
        /// it still holds the last model after the call returns.
        /// </summary>
        public ChipModel CurrentCalcChipModel
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns true whenever it returns at all; failures surface as exceptions, such as a null
        /// formula, malformed register text or a result outside the target type's range.
        /// </summary>
        public bool RunFormula(ChipModel chipModel, FormulaData formulaData, out object val)
        {
            val = 0;
            if ( formulaData == null ) { throw Exceptions.ArgumentNull("FormulaData formulaData", "公式数据为空"); }

            CurrentCalcChipModel = chipModel;

            // Clearing all three maps keeps values from the previous formula out of the
            // substitution.
            constValuesMap.Clear();
            localVarablesMap.Clear();
            operatorDataMap.Clear();

            foreach ( var pair in formulaData.Params )
            {
                // Entries whose value is not a Param are skipped.
                if ( !(pair.Value is Param param) ) continue;

                switch ( param.ParamType )
                {
                    case EParamTypes.Const:
                        constValuesMap.Add(pair.Key, param.GetConstValue());
                        break;

                    case EParamTypes.Route:
                        object propValue;
                        var suc = RalsaTiaCore.GetPropertyValueByRoute(
                            CurrentCalcChipModel,
                           param.GetString(),
                            out _,
                            out propValue);
                        // A failed route lookup contributes 0; on success the value's text goes
                        // through BufferToDecimal.
                        constValuesMap.Add(pair.Key, ValueConvert.BufferToDecimal(suc ? propValue.ToString() : "0"));
                        break;

                    case EParamTypes.Operator:
                        // Operators are only looked up here and are evaluated later, each time
                        // ReplaceVal runs; an unknown name stores null.
                        var opData = DomainCurrent.FindCurrentOperator(param.GetString());
                        operatorDataMap.Add(pair.Key, opData);
                        break;

                    case EParamTypes.Register:
                        int regIndex; byte beginIndex, endIndex;

                        // Register text has the form [X-2-0-7]: brackets are trimmed and the
                        // dash-separated parts give name X, register index 2, begin bit 0 and end
                        // bit 7. Fewer than four parts throw IndexOutOfRangeException, non-numeric
                        // parts throw FormatException, and a name that contains a dash shifts the
                        // parts.
                        var rValues = param.GetString().Trim(new[] { '[', ']' }).Split(new[] { '-' });
                        var rName = rValues[0];
                        regIndex = Int32.Parse(rValues[1]);
                        beginIndex = Byte.Parse(rValues[2]);
                        endIndex = Byte.Parse(rValues[3]);

                        // Index comes before name here, matching the RegisterIndex and
                        // RegisterType order used in RefershChipData.
                        var rVal = RalsaTiaCore.GetRegisterValue(CurrentCalcChipModel, regIndex, rName, beginIndex, endIndex);
                        // Each register read is also pushed as an information message.
                        MessageCenter.PushMessageByType(string.Format("计算公式时寄存器值获取：RName:{0} RIndex:{1} BeginIndex:{2} EndIndex:{3} Value:{4}", rName, regIndex, beginIndex, endIndex, rVal), EMessageClass.Information);
                        constValuesMap.Add(pair.Key, ValueConvert.BufferToDecimal(rVal.ToString()));
                        break;
                }
            }

            // Lines run in order and each local enters localVarablesMap before the next line is
            // substituted, so a later line can use an earlier local; reusing a name throws
            // ArgumentException.
            foreach ( var item in formulaData.FunctionBlock.BlockLines )
            {
                if ( item.IsLocalVarableDefineExpression )
                {
                    // Drops the first five characters of Left and trims spaces and tabs; what
                    // remains is the variable name.
                    var varName = new string(item.Left.Skip(5).ToArray()).Trim(new[] { ' ', '\t' });
                    var varExpression = item.Right.Trim(new[] { ' ', '\t' });
                    var varValue = FormulaUtils.CalcExpression(ReplaceVal(varExpression));
                    localVarablesMap.Add(varName, varValue);
                }
            }

            decimal destVal = FormulaUtils.CalcExpression(ReplaceVal(formulaData.FunctionBlock.ResultExpression));

            // For a UniqueSign starting with FIX, the text after the last underscore names a
            // calculator, e.g. FIX_X_Y looks up Y; a sign without an underscore uses the whole
            // sign, and an unknown calculator leaves the value unchanged.
            if ( formulaData.UniqueSign.StartsWith("FIX") )
            {
                var calName = formulaData.UniqueSign.Split(new[] { '_' }).Last();
                var calculator = SingletonInternal<CalculatorsFactory>.Instance.GetCalculator(calName);
                if ( calculator != null ) destVal = calculator.Calc(destVal);
            }

            // The clamp runs after the calculator, so it limits the calculator's output.
            if ( formulaData.IsUseRange )
            {
                destVal = NumberUtils.GetNumInRange(destVal,
                    formulaData.Range.Min, formulaData.Range.Max);
            }

            object resultObjVal;
            // Convert rounds a decimal to the nearest integer with ties to even, e.g. 2.5 becomes
            // 2 and 3.5 becomes 4, and throws OverflowException for values outside the target
            // type, such as negatives for the unsigned types.
            switch ( formulaData.ResultValueType )
            {
                case EValueTypes.Long:
                    resultObjVal = Convert.ToInt64(destVal);
                    break;

                case EValueTypes.Double:
                    resultObjVal = Convert.ToDouble(destVal);
                    break;

                case EValueTypes.Single:
                    resultObjVal = Convert.ToSingle(destVal);
                    break;

                case EValueTypes.Short:
                    resultObjVal = Convert.ToInt16(destVal);
                    break;

                case EValueTypes.UInt:
                    resultObjVal = Convert.ToUInt32(destVal);
                    break;

                case EValueTypes.UShort:
                    resultObjVal = Convert.ToUInt16(destVal);
                    break;

                case EValueTypes.ULong:
                    resultObjVal = Convert.ToUInt64(destVal);
                    break;

                // Any type not listed falls through to the Int case.
                default:
                case EValueTypes.Int:
                    resultObjVal = Convert.ToInt32(destVal);
                    break;
            }

            val = resultObjVal;
            return true;
        }


        /// <summary>
        /// Holds constants and route and register values keyed by parameter name; these three maps
        /// belong to the RunFormula call in progress.
        /// </summary>
        private readonly Dictionary<string, decimal> constValuesMap = new Dictionary<string, decimal>();
        private readonly Dictionary<string, FormulaOperatorData> operatorDataMap = new Dictionary<string, FormulaOperatorData>();
        private readonly Dictionary<string, decimal> localVarablesMap = new Dictionary<string, decimal>();


        /// <summary>
        /// Substitutes by plain substring replacement in three passes: constants, route and
        /// register values, then locals, then operator results. A key that appears inside another
        /// key or other text is replaced there too, e.g. with keys a and ab, replacing a first
        /// turns ab into a's value followed by b.
        /// </summary>
        private String ReplaceVal(String buffer)
        {
            if ( String.IsNullOrEmpty(buffer) ) return String.Empty;

            String result = buffer;
            foreach ( var key in constValuesMap.Keys )
            {
                result = result.Replace(key, constValuesMap[key].ToString());
            }

            foreach ( var varKey in localVarablesMap.Keys )
            {
                result = result.Replace(varKey, localVarablesMap[varKey].ToString());
            }

            foreach ( var key in operatorDataMap.Keys )
            {
                var opData = operatorDataMap[key];
                // Every stored operator is evaluated on each call, even when its key is absent
                // from buffer; a null entry throws inside CalcOperator.
                var val = CalcOperator(opData);
                result = result.Replace(key, val.ToString());
            }
            return result;
        }

        /// <summary>
        /// Resolves the operator's own parameters into a local map and substitutes them into
        /// ExpBlock.Expression as text; there is no Operator case, so such parameters are ignored,
        /// and register reads are not logged.
        /// </summary>
        private decimal CalcOperator(FormulaOperatorData operatorData)
        {
            Dictionary<string, decimal> dataMap = new Dictionary<string, decimal>();
            foreach ( var pair in operatorData.Params )
            {
                if ( !(pair.Value is Param param) ) continue;

                switch ( param.ParamType )
                {
                    case EParamTypes.Const:
                        dataMap.Add(pair.Key, param.GetConstValue());
                        break;

                    case EParamTypes.Route:
                        object curValue;
                        var suc = RalsaTiaCore.GetPropertyValueByRoute(
                            CurrentCalcChipModel,
                            param.GetString(),
                            out _,
                            out curValue);
                        // Route values go straight through Convert.ToDecimal; a failed lookup
                        // passes the string "0", which converts to 0.
                        dataMap.Add(pair.Key, Convert.ToDecimal(suc ? curValue : "0"));
                        break;

                    case EParamTypes.Register:
                        int rIndex; byte begin, end;
                        var rValues = param.GetString().Trim(new[] { '[', ']' }).Split(new[] { '-' });
                        var rName = rValues[0];
                        rIndex = Int32.Parse(rValues[1]);
                        begin = Byte.Parse(rValues[2]);
                        end = Byte.Parse(rValues[3]);
                        curValue = RalsaTiaCore.GetRegisterValue(CurrentCalcChipModel, rIndex, rName, begin, end);
                        dataMap.Add(pair.Key, Convert.ToDecimal(curValue));
                        break;
                }
            }

            var formula = operatorData.ExpBlock.Expression;
            foreach ( var key in dataMap.Keys )
            {
                formula = formula.Replace(key, dataMap[key].ToString());
            }

            return FormulaUtils.CalcExpression(formula);
        }

    }
    #endregion

}
