/*
 * Contract exposing a mutable list of mapping items for data type TData.
 */
using System.Collections.Generic;

namespace RalsaTia.Shell
{
    public interface IDataConstructorMapping<TData>
    {
        IList<DataConstructorMappingItem<TData>> MappingItems { get; }
    }
}
