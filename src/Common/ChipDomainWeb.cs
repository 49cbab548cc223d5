/*
 * Reads, writes and checks objects in a single Aliyun OSS bucket through one shared static client,
 * with the endpoint, credentials, bucket name and folder keys held in a static string dictionary.
 * The static constructor fills the dictionary first and only then builds the client from the
 * "Addr", "AccKeyId" and "AccKeySec" entries, because GetStoredInfo reads that dictionary. Every
 * object call looks up the bucket through "BucName" and turns backslashes in the path into forward
 * slashes. GetResponseBuffer wraps GetResponse, reports failures through MessageCenter and returns
 * false. PutRequest hides every error behind a false result, while GetResponse and IsFileExist let
 * exceptions reach the caller.
 */
using Aliyun.OSS;
using Aliyun.OSS.Common;
using Aliyun.OSS.Model;
using System;
using System.Collections.Generic;
using System.IO;

namespace RalsaTia.Common {
    public static class ChipDomainWeb {
        /// <summary>
        /// web客户端连接后端, 提供方法类
        /// </summary>
        public static class OSS {
            /// <summary>
            /// OSS客户端, 用于从指定Buket取数据.
            /// </summary>
            internal static OssClient Client { get; private set; }

            /// <summary>
            /// 存储OSS账户信息数据的字典
            /// </summary>
            static readonly Dictionary<string, string> _StoredInfosMap;

            /// <summary>
            /// 阿里OSS开发平台地址
            /// </summary>
            const string OSSHost = "https://oss.console.aliyun.com/";

            /// <summary>
            /// 从服务器指定buket路径访问流
            /// </summary>
            /// <param name="url">指定路径</param>
            /// <returns>目标文件的流</returns>
            public static Stream GetResponse(string url) {
                // A Windows-style path such as "a\b.zip" becomes the object key "a/b.zip". Any
                // failure from the client, such as a missing object or a timeout, is thrown to the
                // caller.
                var ossObject = Client.GetObject(GetStoredInfo("BucName"), url.Replace('\\', '/'));
                // The stream is returned open, and the caller has to dispose it; GetResponseBuffer
                // does this through its using block.
                return ossObject.ResponseStream;
            }

            /// <summary>
            /// 从服务器指定buket路径访问获取字节数组版本的文件
            /// </summary>
            /// <param name="url">指定路径</param>
            /// <param name="buffer">返回的读取的文件数组</param>
            /// <returns>操作结果</returns>
            public static bool GetResponseBuffer(string url, out byte[] buffer) {
                try {
                    using (var stream = GetResponse(url)) {
                        using (var ms = new MemoryStream()) {
                            // The whole object is copied into memory, so the buffer length equals
                            // the object size.
                            stream.CopyTo(ms);
                            buffer = ms.ToArray();
                        }
                        return true;
                    }
                } catch (Exception e) {
                    // An out parameter has to be assigned on every path, so any failure leaves
                    // buffer null and pushes the exception text as an Error message.
                    buffer = null;
                    MessageCenter.PushMessageByType(e.Message, EMessageClass.Error);
                    return false;
                }
            }

            /// <summary>
            /// 从客户端提交文件到服务端
            /// </summary>
            /// <param name="buffer"></param>
            /// <param name="url"></param>
            /// <returns></returns>
            public static bool PutRequest(byte[] buffer, string url) {
                try {
                    using (var ms = new MemoryStream(buffer)) {
                        // Any exception is caught and turned into false without a message,
                        // including the one MemoryStream throws when buffer is null.
                        Client.PutObject(GetStoredInfo("BucName"), url.Replace('\\', '/'), ms);
                    }
                    return true;
                } catch {
                    return false;
                }
            }

            /// <summary>
            /// 判断文件名在OSS中是否存在
            /// </summary>
            /// <param name="fileName">文件名</param>
            /// <returns></returns>
            public static bool IsFileExist(string fileName) {
                // There is no try/catch here, so network or credential errors reach the caller
                // instead of becoming false.
                return Client.DoesObjectExist(GetStoredInfo("BucName"), fileName.Replace('\\', '/'));
            }

            /// <summary>
            /// 获取OSS其他信息
            /// </summary>
            /// <param name="key">地址 或 ID 或 SECRT</param>
            /// <returns></returns>
            public static string GetStoredInfo(string key) {
                // A missing key gives the literal "not found" rather than an exception, so a
                // mistyped key ends up being sent to OSS as a value.
                if (!_StoredInfosMap.ContainsKey(key)) {
                    return "not found";
                }
                return _StoredInfosMap[key];
            }

            // 静态构造函数
            static OSS() {
                // The last four entries are object keys relative to the bucket, all under one
                // shared root folder.
                _StoredInfosMap = new Dictionary<string, string>()
                {
                    {"Addr",        @"oss-cn-qingdao.aliyuncs.com" },       // 阿里域名
                    {"AccKeyId",    @"YOUR_ACCESS_KEY_ID" },                // 用户id
                    {"AccKeySec",   @"YOUR_ACCESS_KEY_SECRET"  },           // 密钥
                    {"BucName",     @"your-bucket-name"  },                 // BucName
                    {"ChipPkgPath", @"ChipToolChainFileServer/chippackages/" }, // 芯片包ZIP文件路径
                    {"ChipListFile", @"ChipToolChainFileServer/chipversions" }, // 程序版本路径文件路径
                    {"ChipTypeListFile", @"ChipToolChainFileServer/chiptypemap" }, // 芯片类型列表路径
                    {"RootPath", @"ChipToolChainFileServer/" },
                };

                // Initialize OSS.
                ClientConfiguration conf = new ClientConfiguration() {
                    ConnectionTimeout = 500
                };
                // This has to run after the dictionary is filled, because each GetStoredInfo call
                // reads it. conf sets ConnectionTimeout to 500.
                Client = new OssClient(GetStoredInfo("Addr"), GetStoredInfo("AccKeyId"), GetStoredInfo("AccKeySec"), conf);
            }
        }
    }
}
