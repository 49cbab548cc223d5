/*
 * Resolves register bit ranges and property routes against a chip model. Range lookups filter a
 * ChipRegistersConfig's attach items by register and by an overlapping begin..end span, and route
 * lookups split "field/property" strings over PropertyMapField.
 */
using RalsaTia.Data;
using RalsaTia.Common;
using Exceptions = RalsaTia.Diagnostics.Exceptions;
using MessageCenter = RalsaTia.MessageCenter;

using System.Linq;
using System;
using System.Collections.Generic;

namespace RalsaTia.Core
{
    internal static class ChipModelMethods
    {

        public static RegisterRangeItem[] GetRegisterRangeItemsFromRegisterRange(string reg, byte beginIndex, byte endIndex)
        {
            // The current model's header Id and Version select the register configuration, so
            // without a model or header a not-found exception is thrown.
            if (DomainCurrent.CurrentChipModel == null || DomainCurrent.CurrentChipModel.Header == null)
            {
                throw Exceptions.NotFound("活动的芯片模型或模型的芯片头不存在");
            }
            var chipModelNameId = DomainCurrent.CurrentChipModel.Header.Id;
            var chipModelVersion = DomainCurrent.CurrentChipModel.Header.Version;
            var registersConfig = DataContainer.GetChipRegisterConfig(chipModelNameId, chipModelVersion);
            // The register type must match exactly, and the register index is ignored, unlike
            // CheckAttachRegisterItem.
            var mainItems = registersConfig.RegAttachItems.Select(x => x.RangeItem).
                Where(x => x.RegisterType.Equals(reg) && x.BitRange.IsExistIntersection(new CustomRange(beginIndex, endIndex)));
            return mainItems.ToArray();
        }

        public static bool IsRegisterRangeVaild(byte begin, byte end)
        {
            // The bytes widen to int before subtracting, so their order does not matter: 0 and 15
            // give 15, which is valid, while 0 and 16 give 16, which is not.
            return Math.Abs(end - begin) <= 15;
        }

        public static DValue GetDValueByRoute(ChipModel currentChipModel, string route)
        {
            var routes = route.Split('/');
            // The field is checked before the property, so each missing part raises its own
            // exception.
            if (!currentChipModel.PropertyMapField.ContainsKey(routes[0]))
            {
                throw Exceptions.KeyNotFound("未能找到满足名称的属性域", routes[0]);
            }
            if (!currentChipModel.PropertyMapField[routes[0]].ContainsKey(routes[1]))
            {
                throw Exceptions.KeyNotFound("未能在属性域中找到满足名称的属性值，属性域名[" + routes[0] + "]", routes[1]);
            }
            return currentChipModel.PropertyMapField[routes[0]].Get<DValue>(routes[1]);
        }

        internal static bool GetAttachedRegisterItems(string regName, int regIndex, byte beginIndex, byte endIndex, ChipRegistersConfig config, out RegisterAttachItem[] attachItems)
        {
            attachItems = config.RegAttachItems
                .Where(x => CheckAttachRegisterItem(x.RangeItem, regName, regIndex, beginIndex, endIndex))
                .ToArray();

            bool noEmptyAttachItem = true;
            var msg = "获取关联的寄存器范围属性";

            if (attachItems.Length >= 1)
            {
                msg = "设置的寄存器存在与之关联的属性";
            }
            else if (attachItems.Length == 0)
            {
                msg = "设置的寄存器没有与之关联的属性";
                noEmptyAttachItem = false;
            }

            // A message is pushed on every call, and true is returned only when at least one item
            // matched.
            MessageCenter.PushMessageByType(msg, EMessageClass.Information);
            return noEmptyAttachItem;
        }

        internal static IEnumerable<string> GetChipModelAllRoutes(this ChipModel chipModel)
        {
            // Yields one route per property, e.g. field F with properties A and B gives F/A and
            // F/B.
            return chipModel.PropertyMapField
                .SelectMany(x => x.Value.Select(k => x.Key + "/" + k.Key));
        }

        private static bool CheckAttachRegisterItem(RegisterRangeItem rangeItem, string regName, int regIndex, byte beginIndex, byte endIndex)
        {
            if (rangeItem == null)
                return false;
            // All three must hold: IsSourceRegTypeIncludeTargetRegType accepts regName, the bit
            // range overlaps begin..end, and the register index equals regIndex.
            return rangeItem.RegisterType.IsSourceRegTypeIncludeTargetRegType(regName)
            && rangeItem.BitRange.IsExistIntersection(new CustomRange(beginIndex, endIndex))
            && rangeItem.RegisterIndex == regIndex;
        }
    }

}
