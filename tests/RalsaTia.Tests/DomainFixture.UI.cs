/*
 * Registers the shared UI commands and the UI commands of chip 0x1A V1.0 before Start. Each
 * command appends "source:command:control" to CommandLog when it runs, so the UI tests can tell
 * which registration handled an element. Both sets define an Override command.
 */
using System.Collections.Generic;
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Tests.Host;

namespace RalsaTia.Tests
{
    public sealed partial class DomainFixture
    {
        /// <summary>"source:command:control" for each UI command run.</summary>
        public List<string> CommandLog { get; } = new List<string>();

        partial void RegisterUIParts()
        {
            ChipDomainShellServices.UseSharedUICommands(new SharedUICommands
            {
                Commands = { LogCommand("shared", "SharedApply"), LogCommand("shared", "Override"), LogCommand("shared", "Placed") },
            });
            ChipDomainShellServices.UseChipCommands(c => c.RegistCommandsCollection(new TestChipCommands
            {
                Commands = { LogCommand("chip", "ChipApply"), LogCommand("chip", "Override") },
            }));
        }

        /// <summary>
        /// The sender is cast to HostControl to log its Name, so these commands expect host
        /// controls as senders.
        /// </summary>
        private UICommand LogCommand(string source, string name) =>
            new UICommand(name, (s, e) => CommandLog.Add(source + ":" + name + ":" + ((HostControl)s).Name));

        private sealed class SharedUICommands : ICommandsCollection
        {
            public List<ICommand> Commands { get; } = new List<ICommand>();
        }

        private sealed class TestChipCommands : IChipCommandsCollection
        {
            public int ChipId => DomainFixture.ChipId;
            public string ChipVersion => DomainFixture.Version;
            public List<UICommand> Commands { get; } = new List<UICommand>();
        }
    }
}
