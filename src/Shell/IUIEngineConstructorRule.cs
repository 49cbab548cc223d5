/*
 * Contract naming a UI engine constructor rule, with its common setting item and an enumerable of
 * generation rule items.
 */
using RalsaTia.Common;
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    public interface IUIEngineConstructorRule
    {
        string Name { get; }

        ChipUIEngineCommonSettingItem ConstructorRuleCommonSettingItem { get; }

        IEnumerable<IUIUniqueGenRuleItem> GenItems { get; }
    }
}
