/*
 * Contract keyed by PropFieldKey for testing, updating and reading a source object through generic
 * methods.
 */
using RalsaTia.Common;

namespace RalsaTia.Data
{
    interface IDataConstructorItem
    {
        PropertyFieldKey PropFieldKey{ get; }
        bool Match(object source);

        void Apply<TParam>(object source, TParam param);

        TValue GetValue<TValue>(object source);
    }
}
