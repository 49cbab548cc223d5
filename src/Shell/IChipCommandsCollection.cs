/*
 * Exposes a chip's id and version string, plus a mutable list of its UI commands.
 */
using RalsaTia.Common;
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    public interface IChipCommandsCollection
    {
        int ChipId { get; }

        string ChipVersion { get; }

        List<UICommand> Commands { get; }
    }
}
