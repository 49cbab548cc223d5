/*
 * Contract that holds only a settable Name string.
 */
namespace RalsaTia.Shell
{
    public interface IChipDomainLanguageResReader
    {
        string Name { get; set; }
    }
}
