/*
 * Encrypts and decrypts strings with AES under one built-in key, turning text into Base64 and
 * back. Both methods build the same 16-byte IV, so any output of EncryptString decrypts with
 * DecryptString. DecryptString returns its input unchanged when that input is not valid Base64 or
 * fails to decrypt.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace SmartRNDS.Library
{
    public static class Encrypt
    {
        private static string key = "ENCRYPTION_KEY_PLACEHOLDER_32CHR";

        public static string EncryptString(string plainText)
        {
            byte[] iv = new byte[16];
            byte[] array;

            using (Aes aes = Aes.Create())
            {
                // The UTF-8 bytes of key must be 16, 24 or 32 long, and that length sets the AES
                // key size; any other length makes this setter throw.
                aes.Key = Encoding.UTF8.GetBytes(key);
                aes.IV = iv;

                ICryptoTransform encryptor = aes.CreateEncryptor(aes.Key, aes.IV);

                using (MemoryStream memoryStream = new MemoryStream())
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                    {
                        using (StreamWriter streamWriter = new StreamWriter(cryptoStream))
                        {
                            streamWriter.Write(plainText);
                        }

                        // The array is read only after the StreamWriter is disposed, because
                        // disposing it closes the CryptoStream and writes the final padded block;
                        // ToArray still works on the closed MemoryStream.
                        array = memoryStream.ToArray();
                    }
                }
            }

            return Convert.ToBase64String(array);
        }

        public static string DecryptString(string cipherText)
        {
            try
            {
                byte[] iv = new byte[16];
                byte[] buffer = Convert.FromBase64String(cipherText);

                using (Aes aes = Aes.Create())
                {
                    aes.Key = Encoding.UTF8.GetBytes(key);
                    aes.IV = iv;
                    ICryptoTransform decryptor = aes.CreateDecryptor(aes.Key, aes.IV);

                    using (MemoryStream memoryStream = new MemoryStream(buffer))
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                        {
                            using (StreamReader streamReader = new StreamReader(cryptoStream))
                            {
                                return streamReader.ReadToEnd();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any failure, such as bad Base64, a wrong-length buffer or a padding error,
                // returns the input as it is, so callers cannot tell a failed decryption from
                // plain text.
                return cipherText;
            }
            
        }
    }
}
