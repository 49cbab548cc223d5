/*
 * Finds the formulas that depend on a given chip property, and checks package file lists and route
 * strings. A formula depends on a property when one of its non-constant params is a
 * "field/property" route naming it. It also depends on it when such a param is an operator whose
 * own non-constant route params name it.
 */
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Data;
using RalsaTia.Diagnostics;
using System;
using System.Linq;
using System.Data;
using System.Collections.Generic;
using System.Collections.Concurrent;

namespace RalsaTia.Core
{
    internal static class CoreMethods
    {
        public static IEnumerable<FormulaData> FindFormulasByPropertyName(string fieldName, string propertyName, IEnumerable<FormulaData> formulas)
        {
            // Nothing runs until the result is enumerated, and a formula is yielded once per
            // matching param, so it can appear more than once.
            foreach (var formula in formulas)
            {
                foreach (var param in formula.Params.Where(p => p.Value is Param && ((Param)p.Value).ParamType != EParamTypes.Const).Select(x => (Param)x.Value))
                {
                    if (IsPropertyAttachFormula(param, fieldName, propertyName))
                        yield return formula;
                }
            }
        }

        public static bool IsVaildChipPackageIncludeFiles(string[] files)
        {
            var validExtensions = new string[] { ".op", ".dsl" };
            // Compares by file name only (Path.GetFileName), so every required
            // include file must be present somewhere in the list; duplicates of one name inflate
            // the count.
            var allIncludeFilesPresent = files.Select(x => System.IO.Path.GetFileName(x)).Count(x => Define.ChipPackageIncludeFiles.Contains(x)) == Define.ChipPackageIncludeFiles.Length;
            // Only entries that exactly equal an include-file name take part, and each must end in
            // .op or .dsl; an empty intersection passes.
            var includeFilesHaveValidExtension = files.Intersect(Define.ChipPackageIncludeFiles).All(x => validExtensions.Any(k => x.EndsWith(k)));
            return allIncludeFilesPresent && includeFilesHaveValidExtension;
        }

        public static bool IsVaildRoute(this string route)
        {
            // Exactly one slash is required: "a/b" passes, while "a", "a/b/c" and an empty string
            // fail and push an error message.
            var parts = route.Split('/');
            if (parts.Length != 2)
            {
                MessageCenter.PushMessageByType("无效的路由，路由名：" + route, EMessageClass.Error);
                return false;
            }
            return true;
        }

        static bool IsPropertyAttachFormula(Param param, string fieldName, string propertyName)
        {
            if (param.ParamType == EParamTypes.Route)
            {
                var parts = param.GetString().Split('/');
                if (parts.Length == 2 && parts[0].Equals(fieldName) && parts[1].Equals(propertyName))
                    return true;
            }
            else if (param.ParamType == EParamTypes.Operator)
            {
                // The operator is looked up by name in the current domain, and only its direct
                // route params are checked; operator params inside it are skipped.
                var op = DomainCurrent.FindCurrentOperator(param.GetString());

                var nonConstParams = op.Params
                    .Where(x => x.Value is Param && ((Param)x.Value).ParamType != EParamTypes.Const)
                    .Select(x => (Param)x.Value);

                foreach (var p in nonConstParams)
                {
                    if (p.ParamType != EParamTypes.Route)
                        continue;

                    var parts = p.GetString().Split('/');
                    if (parts.Length == 2 && parts[0].Equals(fieldName) && parts[1].Equals(propertyName))
                        return true;
                }
            }
            return false;
        }
    }
}
