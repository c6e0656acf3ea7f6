// Stand-in for Belveza.Security (the maker's password helper library, not served): reversible
// password encryption for config files. Encrypted text carries a mark that IsEncrypted recognises.
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace Belveza.Security
{
    public static class Utils
    {
        private const string Mark = "enc:";
        private static readonly byte[] Salt = Encoding.ASCII.GetBytes("Belveza.Security.Utils");

        public static bool IsEncrypted(string text)
        {
            return text != null && text.StartsWith(Mark, StringComparison.Ordinal);
        }

        public static string EncryptPassword(string password)
        {
            using (Aes aes = CreateAes())
            {
                aes.GenerateIV();
                byte[] plain = Encoding.UTF8.GetBytes(password ?? string.Empty);
                using (MemoryStream ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(plain, 0, plain.Length);
                    }
                    return Mark + Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public static string DecryptPassword(string encrypted)
        {
            if (!IsEncrypted(encrypted))
                throw new FormatException("Text is not an encrypted password");
            byte[] data = Convert.FromBase64String(encrypted.Substring(Mark.Length));
            using (Aes aes = CreateAes())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                Array.Copy(data, iv, iv.Length);
                aes.IV = iv;
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                {
                    byte[] plain = decryptor.TransformFinalBlock(data, iv.Length, data.Length - iv.Length);
                    return Encoding.UTF8.GetString(plain);
                }
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            using (Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("Belveza.ECM.Migration", Salt, 1000))
            {
                aes.Key = key.GetBytes(32);
            }
            return aes;
        }
    }
}
