/*
 * Internal class whose only member is an empty parameterless constructor.
 */
using RalsaTia.Data;


namespace RalsaTia.Common.Items {
    internal class ChipInfo {
        public ChipInfo() {

        }
    }
}
