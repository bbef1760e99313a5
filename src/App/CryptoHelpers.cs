/*
 * Wraps .NET cryptography for SHA-256 and MD5 hex digests, password-based AES encryption, random
 * strings and a custom Base64 decoding. The hex methods hash and then format the digest through
 * BytesToHex. EncryptAsync and DecryptAsync both build the key from the SHA-256 of the password
 * and use the shared ScriptKey.IV, so the two must keep the same mode, padding and IV for data to
 * round-trip.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace App
{
    internal static class CryptoHelpers
    {
        public static async Task<string> HashSha256HexAsync(string text)
        {
            return BytesToHex(await HashSha256Async(text));
        }
        public static async Task<string> HashSha256HexAsync(byte[] data)
        {
            return BytesToHex(await HashSha256Async(data).ConfigureAwait(false));
        }
        public static string BytesToHex(byte[] bytes)
        {
            // BitConverter.ToString gives uppercase byte pairs with a separator between them, and
            // the resource string read here is removed from that text.
            return BitConverter.ToString(bytes).Replace(StringResources.ReadString(506), "");
        }
        public static async Task<byte[]> HashSha256Async(string text)
        {
            return SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
        }
        public static async Task<byte[]> HashSha256Async(byte[] data)
        {
            return SHA256.Create().ComputeHash(data);
        }
        public static async Task<string> HashMd5HexAsync(string text)
        {
            return BytesToHex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text)));
        }
        public static async Task<byte[]> EncryptAsync(string plainText, string password)
        {
            Aes aes = Aes.Create();
            // The SHA-256 digest is always 32 bytes, so this is a 256-bit AES key whatever the
            // password's length.
            aes.Key = await HashSha256Async(password);

            aes.IV = ScriptKey.IV;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;

            ICryptoTransform encryptor = aes.CreateEncryptor();
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
            // PKCS7 pads to whole 16-byte blocks, so 5 UTF-8 bytes encrypt to 16 bytes and 16
            // bytes encrypt to 32.
            return encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
        }
        public static async Task<string> DecryptAsync(byte[] cipherBytes, string password)
        {
            Aes aes = Aes.Create();
            aes.Key = await HashSha256Async(password);

            aes.IV = ScriptKey.IV;
            aes.Padding = PaddingMode.PKCS7;
            aes.Mode = CipherMode.CBC;

            ICryptoTransform decryptor = aes.CreateDecryptor();
            // With a different password, unpadding usually fails and throws a
            // CryptographicException.
            byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
            return Encoding.UTF8.GetString(plainBytes);
        }
        public static string GenerateRandomString(int length, string alphabet)
        {
            RandomNumberGenerator random = RandomNumberGenerator.Create();
            byte[] randomBytes = new byte[length];
            random.GetBytes(randomBytes);
            StringBuilder builder = new StringBuilder(length);
            // Setting Length fills the builder with '\0', so the indexer below can write to each
            // position.
            builder.Length = length;
            for (int index = 0; index < length; index += 1)
            {
                // Each random byte (0 to 255) is reduced modulo the alphabet size, so byte 200
                // with a 62-character alphabet picks index 14. An empty alphabet throws
                // DivideByZeroException.
                builder[index] = alphabet[randomBytes[index] % alphabet.Length];
            }
            return builder.ToString();
        }
        public static string DecodeShiftedBase64(string encoded)
        {
            byte[] bytes = Convert.FromBase64String(encoded);
            string decoded = "";
            int previous = 0;
            // Only even-indexed bytes are read, and odd ones are skipped.
            for (int index = 0; index < bytes.Length; index += 2)
            {
                // Each result depends on the previous one. For byte 37 with previous 0, the value
                // is 7 * 10 = 70, which becomes character code 102. Negative remainders give
                // multiples of 10 down to -90, and the byte cast wraps those.
                byte value = (byte)(((bytes[index] + 0 - previous * 4) % 10 * 10) % 256);
                previous = value;

                decoded += ((char)(value + 32)).ToString();
            }

            return decoded;
        }
    }
}
