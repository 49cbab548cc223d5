using System;
using System.IO;
using System.Linq;
using RalsaTia.Example;
using RalsaTia.Shell;

// The host's part: register the resources and the UI rule, start once, switch to a chip.
string sample = Path.Combine(AppContext.BaseDirectory, "sample");
// All registrations come before Start, because the host's parts are handed over before the domain
// starts.
ChipDomainShellServices.UseResource(s => s.InternalResDir = Path.Combine(sample, "resource"));
ChipDomainShellServices.UseSharedResource(s => s.SharedDir = Path.Combine(sample, "shared"));
ChipDomainShellServices.UseUIEngine(s => s.RegistUIEngineConstructorRule<ExampleUIRule>());
ChipDomainShellServices.Start();

// Returns false when no loaded chip has this id and version; the program then exits with code 1.
if (!ChipDomainShellServices.SwitchCurrentChip(0x2B, "V1.0"))
{
    Console.WriteLine("DemoChip V1.0 not found");
    return 1;
}

var data = ChipDomainShellServices.DataAccessor;
var header = ChipDomainShellServices.VersionsManager.ChipInfos.First(h => h.Id == 0x2B && h.Version == "V1.0");
Console.WriteLine($"Chip: {ChipDomainShellServices.CurrentChipInfo} ({header.Desc})");
foreach (var field in ChipDomainShellServices.CurrentChipPropertyFields)
    Console.WriteLine($"  {field}: " + string.Join(", ", data.GetCurrentChipPropertiesByFieldName(field)
        .Select(p => $"{p}={data.GetCurrentChipPropertyAnonymous(field + "/" + p)}")));

// Index1 15 and Index2 0 select bits 15..0, the whole 16-bit register R[0].
ushort RegR0() => data.GetCurrentChipRegisterValue<ushort>(g => { g.RegName = "R"; g.RegIndex = 0; g.Index1 = 15; g.Index2 = 0; });

Console.WriteLine();
Console.WriteLine($"Read  gamma/Brightness = {data.GetCurrentChipPropertyValue<int>("gamma/Brightness")}, R[0] = 0x{RegR0():X4}");
data.SetCurrentChipPropertyValue<int>(s => { s.Route = "gamma/Brightness"; s.Value = 200; });
// Only bits 7..0 are read, to show the low byte of R[0] next to the full value.
ushort bits = data.GetCurrentChipRegisterValue<ushort>(g => { g.RegName = "R"; g.RegIndex = 0; g.Index1 = 7; g.Index2 = 0; });
Console.WriteLine($"Write gamma/Brightness = 200 -> R[0] bits 7..0 = 0x{bits:X2}, R[0] = 0x{RegR0():X4}");
Console.WriteLine($"Private formula gamma/Level = {data.GetCurrentChipPropertyValue<ushort>("gamma/Level")} (200 * 100 / 255, range 0..100)");
Console.WriteLine($"Shared formula  gamma/Step  = {data.GetCurrentChipPropertyValue<ushort>("gamma/Step")} (operator Quarter: 200 / 4, plus 1)");

var panel = new Panel { Name = "Main" };
// The panel is passed by ref, so the call may hand back another instance; it is read only after
// the call.
bool injected = ChipDomainShellServices.UIInterops.InjectContainer("Main", ref panel);
Console.WriteLine();
Console.WriteLine($"InjectContainer(\"Main\") = {injected}, {panel.Controls.Count} controls:");
foreach (var control in panel.Controls)
{
    Console.Write($"  {control.GetType().Name} {control.Name}");
    if (control is TextBox box)
        Console.WriteLine($": {box.Caption} = {box.Text}");
    else if (control is DataGrid grid)
    {
        Console.WriteLine($": {string.Join(" | ", grid.Columns)}");
        foreach (var row in grid.Rows)
            Console.WriteLine("      " + string.Join(" | ", row));
    }
    else
        Console.WriteLine();
}
return 0;
