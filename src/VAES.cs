/*
 * Encrypts UTF-8 text with AES (Rijndael with a 128-bit block) to Base64 and decrypts it back.
 * Both directions build their cipher through Create, which turns the key and IV strings into bytes
 * of a valid length through Bytes. The one-argument AesDecrypt applies DefaultKey with ECB and
 * PKCS7, the same settings the login window uses to encrypt the password.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace pelriLin.Common
{
    /// <summary>
    /// AES 加解密（密文为 Base64）
    /// </summary>
    public static class VAES
    {
        /// <summary>
        /// 登录密码所用密钥（与登录时加密 password 的密钥相同）
        /// </summary>
        const string DefaultKey = "PLACEHOLDER_KEY!";

        /// <summary>
        /// 加密
        /// </summary>
        public static string AesEncrypt(string plain, string key, string iv = null, CipherMode mode = CipherMode.ECB, PaddingMode padding = PaddingMode.PKCS7)
        {
            using (var aes = Create(key, iv, mode, padding))
            using (var encryptor = aes.CreateEncryptor())
            {
                // Null plaintext is encrypted as the empty string, which with PKCS7 still yields
                // one full 16-byte block.
                byte[] data = Encoding.UTF8.GetBytes(plain ?? "");
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 解密
        /// </summary>
        public static string AesDecrypt(string cipher, string key, string iv = null, CipherMode mode = CipherMode.ECB, PaddingMode padding = PaddingMode.PKCS7)
        {
            // Blank or whitespace-only input returns "" without decrypting; bad Base64 or a wrong
            // key surfaces as FormatException or CryptographicException to the caller.
            if (string.IsNullOrWhiteSpace(cipher))
                return "";
            using (var aes = Create(key, iv, mode, padding))
            using (var decryptor = aes.CreateDecryptor())
            {
                byte[] data = Convert.FromBase64String(cipher);
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        /// <summary>
        /// 用默认密钥解密登录密码
        /// </summary>
        public static string AesDecrypt(string cipher)
        {
            return AesDecrypt(cipher, DefaultKey, null, CipherMode.ECB, PaddingMode.PKCS7);
        }

        static SymmetricAlgorithm Create(string key, string iv, CipherMode mode, PaddingMode padding)
        {
            var aes = new RijndaelManaged();
            aes.BlockSize = 128;
            aes.Mode = mode;
            aes.Padding = padding;
            aes.Key = Bytes(key, true);
            // Without an IV, sixteen zero bytes are used; ECB mode does not use the IV at all.
            aes.IV = iv == null ? new byte[16] : Bytes(iv, false);
            // In CFB mode the feedback size is set to 8 bits.
            if (mode == CipherMode.CFB)
                aes.FeedbackSize = 8;
            return aes;
        }

        /// <summary>
        /// 密钥/向量：Base64 文本按其字节，否则按 UTF8 字节，补零或截断到 AES 的长度
        /// </summary>
        static byte[] Bytes(string text, bool isKey)
        {
            byte[] bytes;
            try
            {
                // Text is tried as Base64 first and kept only if it decodes to a legal length (16
                // for an IV; 16, 24 or 32 for a key); a 16-letter key decodes to 12 bytes, so its
                // 16 UTF-8 bytes are used instead.
                bytes = Convert.FromBase64String(text ?? "");
                if (bytes.Length != 16 && (!isKey || (bytes.Length != 24 && bytes.Length != 32)))
                    bytes = Encoding.UTF8.GetBytes(text ?? "");
            }
            catch (FormatException)
            {
                bytes = Encoding.UTF8.GetBytes(text ?? "");
            }
            // An IV is always 16 bytes; a key is rounded up to 16, 24 or 32, so 20 bytes are
            // zero-padded to 24 and 40 bytes are cut to 32 by Array.Resize.
            int size = !isKey || bytes.Length <= 16 ? 16 : bytes.Length <= 24 ? 24 : 32;
            Array.Resize(ref bytes, size);
            return bytes;
        }
    }
}
