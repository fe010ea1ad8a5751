/*
 * Keeps app settings as string key/value SettingItem rows in config.db, opened with
 * Cryptography.Aes.DefaultKey, and keeps the avatar as a file beside it in local app data.
 * Password and Account both go through the string indexer. Password stores its text AES-encrypted
 * and Base64-encoded. A shared instance is exposed through the static Instance field.
 */
using Dev.Common;
using Dev.YT.Common;
using System;
using System.IO;
using System.Text;
using Cryptography = Dev.Common.Cryptography;

namespace Dev.YT.YTDiary.Helpers
{
    public class SettingHelper
    {
        /// <summary>
        /// 头像图片路径
        /// </summary>
        public string HeadImagePath { get; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "HeadImage.png");

        /// <summary>
        /// 设置的SQLite数据库
        /// </summary>
        SQLiteHelper<Dev.Common.Models.SettingItem> _sqliteConnection { get; } = new SQLiteHelper<Dev.Common.Models.SettingItem>(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "config.db"), true, Cryptography.Aes.DefaultKey);
        /// <summary>
        /// 对配置设置的访问
        /// </summary>
        /// <param name="key">键名称（不允许为null或者empty，否则将抛出异常）</param>
        /// <returns>
        /// 指定键对应的值，如果不存在或存储的值为null，则返回“”(保证返回的string对象不为null)
        /// 如果不赋予新的值，将不会影响原先的配置项
        /// </returns>
        public string this[string key]
        {
            get 
            {
                // Both accessors reject a null or empty key with a plain Exception before touching
                // the database.
                if (string.IsNullOrEmpty(key)) throw new Exception("键不能为空");
                var item = _sqliteConnection.Find<Dev.Common.Models.SettingItem>(key);
                if (item == null) return "";
                else return item.Value;
            }   
            set 
            {
                if (string.IsNullOrEmpty(key)) throw new Exception("键不能为空");
                // Turning null into an empty string keeps every value written through this indexer
                // non-null, which the getter's documented guarantee relies on.
                if (value == null) value = "";
                _sqliteConnection.InsertOrReplace(new Dev.Common.Models.SettingItem { Key = key, Value = value });
            }
        }

        public string Password
        {
            get
            {
                string pwTemp = this["Password"];
                // An empty stored value returns early, so a cleared password never reaches Base64
                // decoding or decryption.
                if (string.IsNullOrEmpty(pwTemp)) return "";
                try
                {
                    return Encoding.UTF8.GetString(Cryptography.Aes.Byte2Byte(Convert.FromBase64String(pwTemp), Cryptography.OperationType.Decrypt, System.Security.Cryptography.PaddingMode.PKCS7));
                }
                catch (System.Security.Cryptography.CryptographicException)
                {
                    // If PKCS7 unpadding fails, the same bytes are decrypted again with zero
                    // padding and trailing NUL characters are trimmed, so values not padded with
                    // PKCS7 still read back. Text that is not valid Base64 throws a
                    // FormatException, which neither branch catches.
                    return Encoding.UTF8.GetString(Cryptography.Aes.Byte2Byte(Convert.FromBase64String(pwTemp), Cryptography.OperationType.Decrypt, System.Security.Cryptography.PaddingMode.Zeros)).TrimEnd('\0');
                }
            }
            set
            {
                // Clearing stores an empty string instead of encrypting one, which matches the
                // getter's early return.
                if (string.IsNullOrEmpty(value))
                {
                    this["Password"] = "";
                    return;
                }
                this["Password"] = Convert.ToBase64String(Cryptography.Aes.Byte2Byte(Encoding.UTF8.GetBytes(value), Cryptography.OperationType.Encrypt, System.Security.Cryptography.PaddingMode.PKCS7));
            }
        }
        public string Account
        {
            get { return this["Account"]; }
            set { this["Account"] = value; }
        }

        public void SetAvatar(byte[] bytes)
        {
            // The old file is deleted first, so passing null or an empty array removes the avatar
            // rather than leaving a stale one.
            if (File.Exists(HeadImagePath))
                File.Delete(HeadImagePath);
            if (bytes == null || bytes.Length == 0) return;
            using (FileStream fs = File.Open(HeadImagePath, FileMode.Create, FileAccess.ReadWrite))
            {
                fs.Write(bytes, 0, bytes.Length);
            }
        }
        public static SettingHelper Instance = new SettingHelper();
    }
}
