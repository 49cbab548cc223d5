namespace RalsaTia.Shell
{
    /// <summary>
    /// 寄存器数据获取器
    /// </summary>
    public interface IRegisterDataGetter : IRegisterDataAccessorBase
    {
    }
}
