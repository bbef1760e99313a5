namespace App
{
    /// <summary>
    /// The program keeps its own strings in a table that is not part of these sources; each
    /// string stands here as a token that names its offset.
    /// </summary>
    internal static class StringResources
    {
        public static string ReadString(int offset) => "s" + offset;
    }
}
