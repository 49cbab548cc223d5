/*
 * Propagates a property change through dependent formulas. Each formula found for a field and
 * property is run against the chip model, its result is stored in the route map and in the model,
 * and propagation then repeats from the result's own field and property.
 */
using RalsaTia.Common;
using RalsaTia.Data;
using RalsaTia.Diagnostics;
using System;
using System.Collections.Generic;
using System.Linq;
using static RalsaTia.Common.FileUtils;

namespace RalsaTia.Core
{
    internal static class DataSynchronous
    {
        /// <summary>
        /// Works depth-first: a nested formula's result is written before later formulas of the
        /// same level run, and a later write to the same route replaces an earlier one.
        /// </summary>
        public static bool FormulasAttachLogic(ChipModel chipModel, string field, string property,
            ref Dictionary<string, object> routeMap, ref Dictionary<RegisterTargetKey, ushort> registerSetterMap)
        {
            RegisterConverter converter = null;
            int convCount = 0;
            var formulas = DomainCurrent.FindFormulasByPropertyName(field, property).ToList();
            string routeStr = field + "/" + property;

            if (chipModel == null)
            {
                throw Exceptions.NullReference("芯片模型未能正确加载 方法名：DataSynchronous.FormulasAttachLogic", nameof(chipModel));
            }

            if (DataContainer.IsRegisterConverterExists(routeStr))
            {
                converter = DataContainer.GetRegisterConverter(routeStr);
                convCount = converter.ConvFunctionTuples.Count;
            }

            foreach (var formula in formulas)
            {
                object val;
                // A formula that fails to run is skipped without a log entry and does not recurse.
                if (SingletonInternal<DSLInterpreter>.Instance.RunFormula(chipModel, formula, out val))
                {
                    // Overwrites the entry for the result route, or adds it if the route is not
                    // present yet.
                    if (routeMap.ContainsKey(formula.ResultValueAttachKey.ToRoute()))
                    {
                        routeMap[formula.ResultValueAttachKey.ToRoute()] = val;
                    }
                    else
                    {
                        routeMap.Add(formula.ResultValueAttachKey.ToRoute(), val);
                    }

                    chipModel.SetPropertyValue(formula.ResultValueAttachKey.FieldName, formula.ResultValueAttachKey.PropertyName, val);
                    MessageCenter.PushMessageByType(string.Format("公式运行 公式名：{0} 公式运行结果：{1} 公式目标路由：{2}", formula.UniqueSign, val, formula.ResultValueAttachKey.ToRoute()), EMessageClass.Information);

                    // Recursion continues from the result so that chained formulas run; every
                    // level returns true unless the model is null, which throws.
                    FormulasAttachLogic(chipModel, formula.ResultValueAttachKey.FieldName, formula.ResultValueAttachKey.PropertyName, ref routeMap, ref registerSetterMap);
 
                }
            }
            return true; //加载设计器的时候没有寄存器参数
        }


        private readonly static List<Tuple<Func<decimal, bool>, Func<decimal, object>>> _ConvFuncMap = new List<Tuple<Func<decimal, bool>, Func<decimal, object>>>()
        {
            new Tuple<Func<decimal, bool>, Func<decimal, object>>(x => x > 255m, x=>Convert.ToUInt16(x > 65535 ? 65535:x)),
            new Tuple<Func<decimal, bool>, Func<decimal, object>>(x => x <= 255m && x >= 0, x=>Convert.ToByte(x)),
            new Tuple<Func<decimal, bool>, Func<decimal, object>>(x => x < 0, x=>Convert.ToByte(0))
        };
    }
}
