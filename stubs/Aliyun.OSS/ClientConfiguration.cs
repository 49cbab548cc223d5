// Stand-in for the Aliyun.OSS client configuration: only the timeout the library sets.
namespace Aliyun.OSS.Common
{
    public class ClientConfiguration
    {
        public int ConnectionTimeout { get; set; }
    }
}
