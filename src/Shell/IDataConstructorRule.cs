/*
 * Fluent contract: UseConstructorMapping returns IDataConstructorRule so calls can chain, and the
 * version defaults to "V1.0".
 */
namespace RalsaTia.Shell
{
    public interface IDataConstructorRule
    {
        IDataConstructorRule UseConstructorMapping<TSource>(int chipId, TSource data,
            IDataConstructorMapping<TSource> mapping, string version = "V1.0") where TSource : class;
    }
}
