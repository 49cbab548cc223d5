/*
 * DES-encrypts and decrypts byte arrays, with the key and IV given as strings and encoded as
 * UTF-8. Both methods write the content through a CryptoStream into a MemoryStream and finish with
 * FlushFinalBlock, so padding is added when encrypting and checked and removed when decrypting.
 * Decrypt only gets the original bytes back when it is given the same key and iv that Encrypt
 * used.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace RalsaTia.Common {
    /// <summary>
    /// 加密工具类.
    /// </summary>
    internal static class CryptUtils {
        /// <summary>
        /// DES加解密算法.
        /// </summary>
        internal static class DES {
            /// <summary>
            /// Encrypt bytes by des
            /// </summary>
            public static byte[] Encrypt(byte[] content, string key, string iv) {
                // DES needs an 8-byte key and an 8-byte IV, so key and iv must each encode to
                // exactly 8 UTF-8 bytes, for example "abcdefgh". Any other length makes the Key or
                // IV setter throw.
                using (var des = new DESCryptoServiceProvider() { Key = Encoding.UTF8.GetBytes(key), IV = Encoding.UTF8.GetBytes(iv) }) {
                    using (var transform = des.CreateEncryptor()) {
                        using (var memoryStream = new MemoryStream()) {
                            using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write)) {
                                cryptoStream.Write(content, 0, content.Length);
                                // FlushFinalBlock writes the last padded block, and without it the
                                // tail of the output would be lost. With the default PKCS7 padding
                                // the output is the input length rounded up to the next multiple
                                // of 8, so 10 bytes give 16 and 16 bytes give 24.
                                cryptoStream.FlushFinalBlock();
                            }
                            // ToArray still works after the CryptoStream's disposal has closed
                            // memoryStream, so the result is read here, outside the inner using.
                            return memoryStream.ToArray();
                        }
                    }
                }
            }

            /// <summary>
            /// Decrypt the bytes that are encrypted by func Encrypt()
            /// </summary>
            /// <param name="content"></param>
            /// <param name="key"></param>
            /// <param name="iv"></param>
            /// <returns></returns>
            public static byte[] Decrypt(byte[] content, string key, string iv) {
                try {
                    using (var des = new DESCryptoServiceProvider() { Key = Encoding.UTF8.GetBytes(key), IV = Encoding.UTF8.GetBytes(iv) }) {
                        using (var transform = des.CreateDecryptor()) {
                            using (var memoryStream = new MemoryStream()) {
                                using (var cryptoStream = new CryptoStream(memoryStream, transform, CryptoStreamMode.Write)) {
                                    cryptoStream.Write(content, 0, content.Length);
                                    // During decryption FlushFinalBlock checks and removes the
                                    // padding, so a wrong key or corrupted input usually throws a
                                    // CryptographicException here.
                                    cryptoStream.FlushFinalBlock();
                                }
                                return memoryStream.ToArray();
                            }
                        }
                    }
                } catch (Exception e) {
                    // The exception is passed on to the caller; nothing is returned on failure.
                    throw e;
                }
            }
        }
    }
}
