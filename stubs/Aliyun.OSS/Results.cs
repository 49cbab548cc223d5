// Stand-in for the Aliyun.OSS result types, backed by local files (see OssClient.cs).
using System.IO;

namespace Aliyun.OSS.Model
{
    public class OssObject
    {
        public OssObject(Stream responseStream)
        {
            ResponseStream = responseStream;
        }

        public Stream ResponseStream { get; }
    }

    public class PutObjectResult
    {
    }
}
