using System;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace App
{
    internal static class StringArrayFactory
    {
        public static string[] CreateStringArray(int length) => new string[length];
    }

    internal static class IntArrayFactory
    {
        public static int[] CreateIntArray(int length) => new int[length];
    }

    internal static class ByteArrayFactory
    {
        public static byte[] CreateByteArray(int length) => new byte[length];
    }

    internal static class StringArrayLengthHelper
    {
        public static int GetLength(string[] array) => array.Length;
    }

    internal static class StringEqualityOperator
    {
        public static bool AreEqual(string a, string b) => a == b;
    }

    internal static class ActionUrlBuilder
    {
        public static string Combine(string a, string b) => a + b;

        public static string AppendParameter(string url, string parameter) => url + parameter;

        public static string Format(string format, object arg) => string.Format(format, arg);
    }

    internal static class PriceFormatter
    {
        public static string Concat(string a, string b, string c) => a + b + c;
    }

    internal static class NullString
    {
        public static readonly string Value = null;
    }

    internal static class OpaqueAsHelper
    {
        public static HttpRequestException AsOpaqueType(Exception exception) => exception as HttpRequestException;
    }

    internal static class StringAwaiterHelper
    {
        public static void Clear(ref TaskAwaiter<string> awaiter) => awaiter = default;
    }

    /// <summary>
    /// The app's own key material: the 16-byte IV and the key text that, with the script id, make
    /// the script key.
    /// </summary>
    internal static class AsyncTextLoader
    {
        public static readonly byte[] TextBytes = { 0x45, 0x76, 0x74, 0x61, 0x56, 0x6f, 0x2d, 0x49, 0x56, 0x2d, 0x30, 0x31, 0x32, 0x33, 0x34, 0x35 };

        public static Task<string> LoadFourthText() => Task.FromResult("EvtaVo-script-key");
    }

    internal sealed class FeedItem
    {
    }
}

namespace App.Resources
{
    internal static class General
    {
        public const string OperationTimedOut = "The operation timed out.";
    }
}
