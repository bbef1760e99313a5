using System.Threading.Tasks;

namespace App
{
    internal static class StringEqualityOperator
    {
        public static bool AreEqual(string a, string b) => a == b;
    }

    internal static class PriceFormatter
    {
        public static string Concat(string a, string b, string c) => a + b + c;
    }

    internal static class NullString
    {
        public static readonly string Value = null;
    }

    /// <summary>
    /// The app's own key material: the 16-byte IV and the key text that, with the script id, make
    /// the script key.
    /// </summary>
    internal static class ScriptKey
    {
        public static readonly byte[] IV = { 0x45, 0x76, 0x74, 0x61, 0x56, 0x6f, 0x2d, 0x49, 0x56, 0x2d, 0x30, 0x31, 0x32, 0x33, 0x34, 0x35 };

        public static Task<string> LoadTextAsync() => Task.FromResult("EvtaVo-script-key");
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
