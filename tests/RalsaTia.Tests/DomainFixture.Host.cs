/*
 * Registers the host's plug-ins with the domain before its single Start. A data constructor rule
 * and custom object mappings tie host classes to chip routes. A register interop computes Level,
 * gamma configs supply get and set methods, and a protocol answers a command. The small host
 * classes below are what these registrations build or return, and HostPartsTests checks each of
 * them after Start. GammaSet records the last gamma the set method received, so a test can compare
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;
using RalsaTia.Shell.Protocol;

namespace RalsaTia.Tests
{
    /// <summary>
    /// Host plug-ins: the host's own classes handed to the domain before Start.
    /// </summary>
    public sealed partial class DomainFixture
    {
        /// <summary>The chip of the extras test: a copy of TestChip with its own id and a .dll.</summary>
        public const int ExtraChipId = 0x2B;

        /// <summary>
        /// The host interop here and the extra chip's interop both use this route, and each scales
        /// VR[1] differently.
        /// </summary>
        public const string Level = "params_recvcard_cap/Level";

        /// <summary>What the host's gamma set method was last given.</summary>
        public Gamma GammaSet { get; private set; }

        partial void RegisterHostParts()
        {
            var creator = ChipDomainShellServices.DataCreator;
            // For chip 0x1A V1.0, GetData yields a HostChipInfo whose three properties are filled
            // from the routes named here. The tests read back TestChip, V1.0 and 128. A chip or a
            // type with no rule makes GetData return false.
            ChipDomainShellServices.UseDataConstructorRule<HostChipInfo>(rule => rule.UseConstructorMapping(ChipId, new HostChipInfo(),
                new HostMapping<HostChipInfo>(
                    creator.CreateDCMappingItem<HostChipInfo, string>("Name", x => x.Name, (x, v) => x.Name = v),
                    creator.CreateDCMappingItem<HostChipInfo, string>("Version", x => x.Version, (x, v) => x.Version = v),
                    creator.CreateDCMappingItem<HostChipInfo, int>("gamma/Brightness", x => x.Brightness, (x, v) => x.Brightness = v)),
                Version));

            // HostCard gets two mappings. In the tests, the gamma routes are synchronized with the
            // chip model through the first, and the custom property name Caption reaches Label
            // through the second.
            ChipDomainShellServices.UseCustomObjects(c => c.UseCustomObject(
                new HostMapping<HostCard>(
                    creator.CreateDCMappingItem<HostCard, int>("gamma/Brightness", x => x.Bright, (x, v) => x.Bright = v),
                    creator.CreateDCMappingItem<HostCard, int>("gamma/Contrast", x => x.Contrast, (x, v) => x.Contrast = v)),
                new HostMapping<HostCard>(
                    creator.CreateDCMappingItem<HostCard, string>("Caption", x => x.Label, (x, v) => x.Label = v))));

            // Level shows VR[1] bits 0..7 times ten; writing it stores a tenth of the value there.
            ChipDomainShellServices.UseChipPropertyInterops(c => c.AddRegisterConverters(ctx =>
            {
                // The interop applies only to chip 0x1A V1.0. Chip 0x3E, for example, reads Level
                // as 0.
                ctx.ChipId = ChipId;
                ctx.ChipVersion = Version;
                // Writing 75 stores 75 / 10 = 7 by integer division, and reading then gives 70, so
                // the last digit of the written value is lost.
                ctx.AddInteropFunc<int>(Level, (a, v) => a.SetRegisterValue("VR", 1, 0, 7, v / 10),
                    a => Convert.ToInt32(a.GetRegisterValue("VR", 1, 0, 7)) * 10);
            }));

            ChipDomainShellServices.UseGamma(g =>
            {
                // In the gamma test, GetGammaMethod receives one value per route in this order:
                // Contrast 16, then Brightness 128.
                g.AddGammaDataConfigs(ChipId, Version, c =>
                {
                    c.Routes.Add("gamma/Contrast");
                    c.Routes.Add("gamma/Brightness");
                    c.GetGammaMethod = (out Gamma gamma, decimal[] values) => { gamma = new HostGamma(values); return true; };
                    // Returning true lets SetGamma report success, and the recorded instance lets
                    // the test check that the same object arrived.
                    c.SetGammaMethod = gamma => { GammaSet = gamma; return true; };
                });
                // The extra chip's config names a route but no get or set method.
                g.AddGammaDataConfigs(ExtraChipId, Version, c => c.Routes.Add("gamma/Brightness"));
            });

            // The tests reach this protocol with GetProtocolProxy("HostLink").
            ChipDomainShellServices.UseProtocols(p => p.AddProtocol(new HostProtocol()));
        }
    }

    /// <summary>
    /// The items passed in become MappingItems as an array. The registrations above build these
    /// items through the data creator.
    /// </summary>
    public sealed class HostMapping<T> : IDataConstructorMapping<T>
    {
        public HostMapping(params DataConstructorMappingItem<T>[] items) => MappingItems = items;

        public IList<DataConstructorMappingItem<T>> MappingItems { get; }
    }

    public sealed class HostChipInfo
    {
        public string Name { get; set; }
        public string Version { get; set; }
        public int Brightness { get; set; }
    }

    public sealed class HostCard
    {
        public int Bright { get; set; }
        public int Contrast { get; set; }
        public string Label { get; set; }
    }

    /// <summary>
    /// Keeps the decimals it was built from, so tests can check what GetGammaMethod produced.
    /// </summary>
    public sealed class HostGamma : Gamma
    {
        public HostGamma(params decimal[] values) => Values = values;

        public decimal[] Values { get; }
    }

    /// <summary>Protocol "HostLink": its command "Double" answers twice its first argument.</summary>
    public sealed class HostProtocol : IProtocolConfigs
    {
        public string Name => "HostLink";

        /// <summary>
        /// Double casts args[0] to int and multiplies it by two, and the message prefixes the
        /// source. Execute("src", 21) therefore gives "src doubled" and 42.
        /// </summary>
        public IEnumerable<CustomProtocolMethodItem> CustomProtocolMethods { get; } = new[]
        {
            new CustomProtocolMethodItem("Double").SetRequestFunc((src, args) => new SimpleResult<int>(true, src + " doubled", (int)args[0] * 2)),
        };
    }

    /// <summary>
    /// Wraps a fixed list of commands for the shared-command registrations in the message test.
    /// </summary>
    public sealed class HostCommands : ICommandsCollection
    {
        public HostCommands(params ICommand[] commands) => Commands = commands.ToList();

        public List<ICommand> Commands { get; }
    }

    /// <summary>Language tables read from "key=value" lines, one text per table name.</summary>
    public sealed class HostLanguage : LanguagePackage<IDictionary<string, string>>
    {
        /// <summary>
        /// texts maps table names to raw "key=value" text, which ReadLanguageResource reads back as
        /// _Source. notFoundString is what a failed lookup yields, "??" in the tests.
        /// </summary>
        public HostLanguage(IDictionary<string, string> texts, string notFoundString) : base(texts, notFoundString) { }

        /// <summary>
        /// All stops at the first name whose table fails to load and returns false, so later names
        /// stay unloaded.
        /// </summary>
        public override bool UpdateLanguage(params string[] lanFileNames) => lanFileNames.All(name => InitHashTable(name, name, null));

        /// <summary>
        /// The target is ignored, and only the named table is reloaded.
        /// </summary>
        public override bool UpdateLanguageToTarget<TTarget>(string lanFileName, TTarget target) => UpdateLanguage(lanFileName);

        protected override bool GetLanguageString(string keyName, Hashtable hashtable, out string result)
        {
            // A missing key gives null, which is reported as not found.
            result = hashtable[keyName] as string;
            return result != null;
        }

        protected override bool ReadLanguageResource(out Hashtable hashtable, params object[] args)
        {
            hashtable = new Hashtable();
            // An unknown table name returns false and leaves the table empty.
            if (!_Source.TryGetValue((string)args[0], out var text)) return false;
            // "Hello=Hello!\nBye=Goodbye" gives two entries. A repeated key keeps its last value,
            // and any text after a second '=' is dropped.
            foreach (var pair in text.Split('\n').Select(x => x.Split('='))) hashtable[pair[0]] = pair[1];
            return true;
        }
    }
}
