/*
 * Provides MD5 digests, random bytes and AES encryption whose output carries its own IV. Byte
 * payloads or JSON-serialized objects are encrypted with a key that DeriveKey builds from a
 * WhiteLabel value, or with the MD5 digest of a string key. Decryption follows the same path back,
 * so both sides must use the same label. AesEncrypt puts a fresh random 16-byte IV before the
 * ciphertext, and AesDecrypt reads it back from that position.
 */
using MiteZa;
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.IO;

internal sealed class CryptoHelper
{
    /// <summary>
    /// Encoding.ASCII turns each non-ASCII character into '?' before hashing, and each of the 16
    /// digest bytes is appended using a pooled format string.
    /// </summary>
    public static string Md5Hex(string text)
    {
        using MD5 md = MD5.Create();
        byte[] bytes = Encoding.ASCII.GetBytes(text);
        byte[] hash = md.ComputeHash(bytes);
        StringBuilder stringBuilder = new();
        for (int n = 0; n < hash.Length; n++)
        {
            stringBuilder.Append(hash[n].ToString(StringPool.GetString(313768014)));
        }
        return stringBuilder.ToString();
    }

    /// <summary>
    /// Returns the raw 16-byte digest of the ASCII bytes, so texts that differ only in non-ASCII
    /// characters can give the same result, unlike Md5Utf8.
    /// </summary>
    public static byte[] Md5Bytes(string text)
    {
        byte[] array;
        using (MD5 md = MD5.Create())
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            byte[] array2 = md.ComputeHash(bytes);
            array = array2;
        }
        return array;
    }

    /// <summary>
    /// Its 16-byte digest becomes an AES-128 key in EncryptWithKey.
    /// </summary>
    public static byte[] Md5Utf8(string text)
    {
        byte[] array;
        using (HashAlgorithm hashAlgorithm = MD5.Create())
        {
            byte[] array2 = hashAlgorithm.ComputeHash(Encoding.UTF8.GetBytes(text));
            array = array2;
        }
        return array;
    }

    /// <summary>
    /// Fills a new buffer from the cryptographic random generator; AesEncrypt uses it for the
    /// per-message IV.
    /// </summary>
    public static byte[] RandomBytes(int length)
    {
        byte[] result = new byte[length];
        using (RandomNumberGenerator rng = RandomNumberGenerator.Create()) rng.GetBytes(result);
        return result;
    }

    /// <summary>
    /// Even positions of the pattern take successive characters of the Base64 text until that text
    /// runs out, while odd positions and everything after keep the pattern's characters. For Base64
    /// text of length 4, positions 0, 2, 4 and 6 come from the text, and 1, 3, 5, 7 and 8 onward
    /// come from the pattern. The key is as long as the pattern, and Aes accepts only 16, 24 or 32
    /// bytes.
    /// </summary>
    public static byte[] DeriveKey(WhiteLabel label)
    {
        // The label name is lower-cased first, so the key does not depend on its case.
        string text = Convert.ToBase64String(Encoding.UTF8.GetBytes(label.ToString().ToLower())).Replace(StringPool.GetString(313782700), string.Empty);
        string pattern = StringPool.GetString(313524270);
        string text2 = string.Empty;
        for (int i = 0; i < pattern.Length; i++)
        {
            if (i / 2 < text.Length)
            {
                if (i % 2 == 0)
                {
                    text2 += text[i / 2];
                }
                else
                {
                    text2 += pattern[i];
                }
            }
            else
            {
                text2 += pattern[i];
            }
        }
        return Encoding.UTF8.GetBytes(text2);
    }

    public static string DecryptToString(byte[] data, WhiteLabel label)
    {
        Encoding utf = Encoding.UTF8;
        byte[] array = data;
        WhiteLabel key = label;

        return utf.GetString(CryptoHelper.DecryptBytes(array, key));
    }

    public static byte[] DecryptBytes(byte[] data, WhiteLabel label)
    {
        byte[] array = CryptoHelper.DeriveKey(label);
        byte[] result = CryptoHelper.AesDecrypt(data, array);
        return result;
    }

    /// <summary>
    /// Serializes with default System.Text.Json settings, so the reader decrypts with the same
    /// label and deserializes the UTF-8 JSON.
    /// </summary>
    public static byte[] EncryptObject(object value, WhiteLabel label)
    {
        string jsonString = JsonSerializer.Serialize(value);
        byte[] array = CryptoHelper.EncryptBytes(Encoding.UTF8.GetBytes(jsonString), label);
        return array;
    }

    public static byte[] EncryptBytes(byte[] data, WhiteLabel label)
    {
        byte[] array = CryptoHelper.DeriveKey(label);
        byte[] result = CryptoHelper.AesEncrypt(data, array);
        return result;
    }

    public static byte[] EncryptWithKey(byte[] data, string key)
    {
        byte[] array = CryptoHelper.Md5Utf8(key);
        byte[] result = CryptoHelper.AesEncrypt(data, array);
        return result;
    }

    /// <summary>
    /// With the default PKCS7 padding, a 20-byte input gives 32 bytes of ciphertext, which makes 48
    /// bytes with the IV in front.
    /// </summary>
    public static byte[] AesEncrypt(byte[] plain, byte[] key)
    {
        if (plain == null || plain.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524233));
        }
        if (key == null || key.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524476));
        }
        byte[] array = CryptoHelper.RandomBytes(16);
        if (array == null || array.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524467));
        }
        byte[] array2;
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.IV = array;
            ICryptoTransform transform = aes.CreateEncryptor(aes.Key, aes.IV);
            using (MemoryStream memoryStream = new())
            {
                using (CryptoStream cryptoStream = new(memoryStream, transform, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plain, 0, plain.Length);
                    // Writes the final padded block, so ToArray returns the complete ciphertext.
                    cryptoStream.FlushFinalBlock();
                    byte[] array3 = memoryStream.ToArray();
                    // Grows the IV buffer and copies the ciphertext in after offset 16, so that
                    // one array becomes the result.
                    Array.Resize<byte>(ref array, array.Length + array3.Length);
                    Array.Copy(array3, 0, array, 16, array3.Length);
                }
            }
            array2 = array;
        }
        return array2;
    }

    /// <summary>
    /// Input of 16 bytes or fewer leaves no ciphertext and throws. A wrong key or altered data can
    /// show up as a CryptographicException when the padding is checked.
    /// </summary>
    public static byte[] AesDecrypt(byte[] data, byte[] key)
    {
        byte[] array = data.Take(16).ToArray<byte>();
        byte[] array2 = data.Skip(16).Take(data.Length - 16).ToArray<byte>();
        if (array2 == null || array2.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524456));
        }
        if (key == null || key.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524447));
        }
        if (array == null || array.Length == 0)
        {
            throw new ArgumentNullException(StringPool.GetString(313524467));
        }
        byte[] array3 = null;
        using (Aes aes = Aes.Create())
        {
            aes.Key = key;
            aes.IV = array;
            ICryptoTransform transform = aes.CreateDecryptor(aes.Key, aes.IV);
            using (MemoryStream memoryStream2 = new(array2))
            {
                using (MemoryStream memoryStream = new())
                {
                    using (CryptoStream cryptoStream = new(memoryStream2, transform, CryptoStreamMode.Read))
                    {
                        // Reading through the decrypting stream removes the padding, so the result
                        // has the original plaintext length.
                        cryptoStream.CopyTo(memoryStream);
                        array3 = memoryStream.ToArray();
                    }
                }
            }
        }
        return array3;
    }
}
