namespace Dev.Common.Cryptography
{
    /// <summary>
    /// Any value other than Encrypt makes Aes decrypt.
    /// </summary>
    public enum OperationType
    {
        /// <summary>
        /// 加密
        /// </summary>
        Encrypt,
        /// <summary>
        /// 解密
        /// </summary>
        Decrypt
    }
}
