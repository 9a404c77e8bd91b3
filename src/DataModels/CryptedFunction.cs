using System;
using System.Security.Cryptography;
using System.Text;

namespace GALTETOR.DataModels
{
    /// <summary>
    /// Text encryption for save files, the user profile, the user id sent to the server and
    /// posted or downloaded projects: AES-256 in CBC mode with PKCS7 padding over UTF-8, with a
    /// fixed key and IV, written as Base64. The same text always gives the same result.
    /// </summary>
    public static class CryptedFunction
    {
        private static readonly byte[] Key = new byte[]
        {
            0xAF, 0x19, 0x21, 0x7C, 0x9A, 0xA1, 0x3A, 0x48,
            0x0A, 0x3F, 0x63, 0x1E, 0x21, 0xFB, 0xDD, 0x36,
            0xC0, 0x67, 0xC3, 0xA1, 0x02, 0xB8, 0x05, 0xFF,
            0x0E, 0x18, 0xF7, 0x67, 0x7D, 0x50, 0x0C, 0xEB
        };

        private static readonly byte[] IV = new byte[]
        {
            0xFD, 0x7D, 0xB6, 0xE6, 0x35, 0x79, 0xDC, 0x48,
            0x27, 0xC8, 0xB6, 0x8C, 0xF4, 0x95, 0xB8, 0x24
        };

        public static string EncryptString(string plain)
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            using (Aes aes = CreateAes())
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
            {
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        public static string DecryptString(string cipher)
        {
            byte[] data = Convert.FromBase64String(cipher);
            using (Aes aes = CreateAes())
            using (ICryptoTransform decryptor = aes.CreateDecryptor())
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Key;
            aes.IV = IV;
            return aes;
        }
    }
}
