using System;
using System.Text;
using System.Threading.Tasks;
using System.Security.Cryptography;

namespace App
{
    internal static class CryptoHelpers
    {
        public static async Task<string> HashSha256HexAsync(string g)
        {
            var h = await HashSha256Async(g);
            var i = BytesToHex(h);
            return i;
        }
        public static async Task<string> HashSha256HexAsync(byte[] g)
        {
            var h = await HashSha256Async(g).ConfigureAwait(false);
            var i = BytesToHex(h);
            return i;
        }
        public static string BytesToHex(byte[] g)
        {
            return BitConverter.ToString(g).Replace(StringResources.ReadString(506), "");
        }
        public static async Task<byte[]> HashSha256Async(string g)
        {
            SHA256 h = SHA256.Create();
            return h.ComputeHash(Encoding.UTF8.GetBytes(g));
        }
        public static async Task<byte[]> HashSha256Async(byte[] g)
        {
            return SHA256.Create().ComputeHash(g);
        }
        public static async Task<string> HashMd5HexAsync(string g)
        {
            MD5 h = MD5.Create();
            byte[] i = h.ComputeHash(Encoding.UTF8.GetBytes(g));
            var j = BytesToHex(i);
            return j;
        }
        public static async Task<byte[]> EncryptAsync(string g, string h)
        {
            Aes i = Aes.Create();
            var j = await HashSha256Async(h);
            i.Key = j;

            i.IV = AsyncTextLoader.TextBytes;
            i.Padding = PaddingMode.PKCS7;
            i.Mode = CipherMode.CBC;

            ICryptoTransform k = i.CreateEncryptor();
            byte[] l = Encoding.UTF8.GetBytes(g);
            var m = k.TransformFinalBlock(l, 0, l.Length);
            return m;
        }
        public static async Task<string> DecryptAsync(byte[] g, string h)
        {
            Aes i = Aes.Create();
            var j = await HashSha256Async(h);
            i.Key = j;

            i.IV = AsyncTextLoader.TextBytes;
            i.Padding = PaddingMode.PKCS7;
            i.Mode = CipherMode.CBC;

            ICryptoTransform k = i.CreateDecryptor();
            byte[] l = k.TransformFinalBlock(g, 0, g.Length);
            string m = Encoding.UTF8.GetString(l);
            return m;
        }
        public static string GenerateRandomString(int g, string h)
        {
            RandomNumberGenerator l = RandomNumberGenerator.Create();
            byte[] i = new byte[g];
            l.GetBytes(i);
            StringBuilder j = new StringBuilder(g);
            j.Length = g;
            for (int k = 0; k < g; k += 1)
            {
                j[k] = h[i[k] % h.Length];
            }
            return j.ToString();
        }
        public static string DecodeShiftedBase64(string g)
        {
            byte[] h = Convert.FromBase64String(g);
            string i = "";
            int j = 0;
            for (int k = 0; k < h.Length; k += 2)
            {
                byte l = (byte)(((h[k] + 0 - j * 4) % 10 * 10) % 256);
                j = l;

                i += (((char)(l + 32)).ToString());
            }

            return i;
        }
    }
}
