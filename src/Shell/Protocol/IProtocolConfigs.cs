/*
 * Contract naming a protocol configuration set and enumerating its custom protocol method items.
 */
using RalsaTia.Common;
using System.Collections.Generic;

namespace RalsaTia.Shell.Protocol
{
    public interface IProtocolConfigs
    {
        string Name { get; }

        IEnumerable<CustomProtocolMethodItem> CustomProtocolMethods { get; }
    }
}
