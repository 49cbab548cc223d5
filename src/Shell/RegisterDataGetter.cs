/*
 * A mutable holder implementing IRegisterDataGetter: a register name and three integer indexes,
 * with no validation.
 */
using RalsaTia.Common;

namespace RalsaTia.Shell
{
    internal sealed class RegisterDataGetter : IRegisterDataGetter
    {
        public string RegName
        {
            get; set;
        }

        public int RegIndex
        {
            get;
            set;
        }

        public int Index1
        {
            get;
            set;
        }

        public int Index2
        {
            get;
            set;
        }
    }
}
