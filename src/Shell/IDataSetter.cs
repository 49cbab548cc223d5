/*
 * Contract pairing a settable string Route with a settable typed Value.
 */
namespace RalsaTia.Shell
{
    public interface IDataSetter<T>
    {
        string Route { get; set; }

        T Value { get; set; }
    }
}
