/*
 * Register accessor contracts: the base supplies a name, a register index and two further indices,
 * and the generic setter adds a typed Value.
 */
namespace RalsaTia.Shell
{
    public interface IRegisterDataSetter<T> : IRegisterDataAccessorBase
    {
        T Value { get; set; }
    }

    public interface IRegisterDataAccessorBase
    {
        string RegName { get; set; }

        int RegIndex { get; set; }

        int Index1 { get; set; }

        int Index2 { get; set; }
    }
}
