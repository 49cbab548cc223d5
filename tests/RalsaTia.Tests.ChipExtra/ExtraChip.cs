/*
 * Supplies the extras of chip 0x2B. Each override receives a context and registers one kind of
 * hook in it: a shell method, a UI command, a route interop, PMNR tables, an element init action,
 * custom data or gain steps. HostPartsTests switches to that chip and reads each hook back.
 */
using System;
using System.Linq;
using RalsaTia.Common;
using RalsaTia.Shell;

namespace RalsaTia.Tests.ChipExtra
{
    /// <summary>
    /// The extras of the test's chip 0x2B, applied when its .bin is imported.
    /// </summary>
    public sealed class ExtraChip : ChipDllExtraBase
    {
        public override void ApplyShellMethods(ChipShellMethodsContext methodsContext)
        {
            // Sum(1, 2) gives 3. The caller converts the result, so Call<long>(1, 2, 3) yields 6L.
            methodsContext.AddMethod("Sum", args => args.Cast<int>().Sum());
        }

        public override void ApplyExtraUICommands(ChipDllExtraCmdsContext cmdsContext)
        {
            // Clicking an element bound to ExtraCmd stores the sender under the key "ExtraCmd", so
            // the test can see that the click reached this handler.
            cmdsContext.AddUICommand("ExtraCmd", (sender, e) => ChipDomainShellServices.DataAccessor.StoreDynamicObject("ExtraCmd", sender));
        }

        // Level reads VR[1] bits 0..7 plus 100; writing it stores the value less 100.
        public override void ApplyRouteInterops(IChipPropertiesInteropContext interopContext)
        {
            // If VR[1] bits 0..7 hold 3, Level reads 103. Writing 150 stores 50 there.
            interopContext.AddInteropFunc<int>("params_recvcard_cap/Level",
                (accessor, value) => accessor.SetRegisterValue("VR", 1, 0, 7, value - 100),
                accessor => Convert.ToInt32(accessor.GetRegisterValue("VR", 1, 0, 7)) + 100);
        }

        public override void ApplyPMNRSettings(ChipDllExtraPMNRSettingsContext context)
        {
            // Each AddItem gives P, M, N and the R value that lookups match. In the tests, a
            // lookup value of 20 finds both tables and 99 finds neither.
            var untagged = context.AddPMNRDataTable(10f, 50f);
            untagged.AddItem(1, 2, 3, 1.5f);
            untagged.AddItem(2, 3, 4, 2.5f);
            var tagged = context.AddPMNRDataTable(10f, 50f, "Hi");
            tagged.AddItem(5, 6, 7, 3.5f);
            tagged.AddItem(8, 9, 10, 4.5f);
        }

        public override void ApplyUIElementInitActions(ChipDllExtraUIElementsInitContext context)
        {
            // Caption is set through reflection rather than through a typed property.
            context.AddElementInitAction("Extra/Init", element => element.GetType().GetProperty("Caption").SetValue(element, "set by extra"));
        }

        public override void ApplyCustomDataStorage(ChipDllExtraCustomDataStorageContext context)
        {
            context.StoreCustomData("Vendor", "Extra Ltd");
        }

        public override void ApplyCurrentGainStepInfoGen3To4(ChipDllExtraCGSInfoGen3To4Context context)
        {
            context.TotalStep = 2;
            // TotalStep is set before the loop, and the test expects steps 0 and 1: step 0 maps
            // 0x10 to 0.5 and step 1 maps 0x20 to 1.0.
            context.TotalStepLoop((i, c) => c.AddGainStepMapping(i, 0x10 * (i + 1), 0.5f * (i + 1)));
        }
    }
}
