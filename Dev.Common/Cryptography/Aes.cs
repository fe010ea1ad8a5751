/*
 * Performs one-shot AES encryption or decryption of a whole byte array using the platform
 * implementation. Both public overloads lead to Operate, and the shorter one supplies the built-in
 * key and IV. Operate builds a fresh AES instance per call, sets key, IV and padding, and runs a
 * single TransformFinalBlock.
 */
using System.Security.Cryptography;
using System.Text;

namespace Dev.Common.Cryptography
{
    /// <summary>
    /// 介绍
    /// 高级加密标准（英语：Advanced Encryption Standard，缩写：AES），在密码学中又称Rijndael加密法，
    /// 是美国联邦政府采用的一种区块加密标准。这个标准用来替代原先的DES，已经被多方分析且广为全世界所使用。
    /// 经过五年的甄选流程，高级加密标准由美国国家标准与技术研究院（NIST）于2001年11月26日发布于FIPS PUB 197，
    /// 并在2002年5月26日成为有效的标准。2006年，高级加密标准已然成为对称密钥加密中最流行的算法之一。
    /// </summary>
    public class Aes
    {
        /// <summary>
        /// 默认的密钥
        /// </summary>
        public static byte[] DefaultKey { get; } = Encoding.Unicode.GetBytes("我需要凑够十六个字来当作默认密码");

        /// <summary>
        /// 默认的初始向量
        /// </summary>
        public static byte[] DefaultIV { get; } = Encoding.Unicode.GetBytes("这是默认初始向量");

        public static byte[] Byte2Byte(byte[] data, byte[] bKey, byte[] bVector, OperationType operationType, PaddingMode padding = PaddingMode.PKCS7)
        {
            return Operate(data, bKey, bVector, operationType, padding);
        }

        public static byte[] Byte2Byte(byte[] data, OperationType operationType, PaddingMode padding = PaddingMode.PKCS7)
        {
            return Byte2Byte(data, DefaultKey, DefaultIV, operationType, padding);
        }

        /// <summary>
        /// Null data returns null. Otherwise the key must be 16, 24 or 32 bytes and the IV 16
        /// bytes, or the setters throw. Mode stays at its default, CBC.
        /// </summary>
        private static byte[] Operate(byte[] data, byte[] bKey, byte[] bVector, OperationType operationType, PaddingMode padding = PaddingMode.PKCS7)
        {
            if (data == null)
            {
                return null;
            }
            using var aes = System.Security.Cryptography.Aes.Create();
            aes.Key = bKey;
            aes.IV = bVector;
            aes.Padding = padding;

            ICryptoTransform transform;
            // Any value other than Encrypt, including an undefined enum value, decrypts.
            if (operationType == OperationType.Encrypt)
            {
                transform = aes.CreateEncryptor(aes.Key, aes.IV);
            }
            else
            {
                transform = aes.CreateDecryptor(aes.Key, aes.IV);
            }

            using (transform)
            {
                // Processes the whole buffer at once. When decrypting with PKCS7, a wrong key or
                // corrupted data typically throws here on invalid padding.
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
        }
    }
}
