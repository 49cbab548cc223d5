// Stand-in for the Aliyun.OSS object storage client (not served by any package registry here).
// It keeps objects as local files: the root folder comes from the environment variable
// RALSATIA_OSS_ROOT, read at each call (default: RalsaTiaOss under the temp folder); a bucket is
// a folder under it and an object key is a path under its bucket. The endpoint and keys are
// never contacted. Only the members the library calls are here.
using System;
using System.IO;
using Aliyun.OSS.Common;
using Aliyun.OSS.Model;

namespace Aliyun.OSS
{
    public class OssClient
    {
        public OssClient(string endpoint, string accessKeyId, string accessKeySecret, ClientConfiguration configuration)
        {
        }

        /// <summary>
        /// Throws when the bucket folder does not exist.
        /// </summary>
        public void GetBucketInfo(string bucketName)
        {
            if (!Directory.Exists(BucketDir(bucketName))) throw new InvalidOperationException("The bucket does not exist: " + bucketName);
        }

        /// <summary>
        /// Throws when the key does not exist.
        /// </summary>
        public OssObject GetObject(string bucketName, string key)
        {
            var path = ObjectPath(bucketName, key);
            if (!File.Exists(path)) throw new FileNotFoundException("The object does not exist: " + key, path);
            return new OssObject(new MemoryStream(File.ReadAllBytes(path)));
        }

        public PutObjectResult PutObject(string bucketName, string key, Stream content)
        {
            var path = ObjectPath(bucketName, key);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            using (var file = File.Create(path))
            {
                content.CopyTo(file);
            }
            return new PutObjectResult();
        }

        public bool DoesObjectExist(string bucketName, string key) => File.Exists(ObjectPath(bucketName, key));

        private static string BucketDir(string bucketName)
        {
            var root = Environment.GetEnvironmentVariable("RALSATIA_OSS_ROOT");
            if (string.IsNullOrWhiteSpace(root)) root = Path.Combine(Path.GetTempPath(), "RalsaTiaOss");
            return Path.Combine(root, bucketName);
        }

        private static string ObjectPath(string bucketName, string key) =>
            Path.Combine(BucketDir(bucketName), key.Replace('/', Path.DirectorySeparatorChar));
    }
}
