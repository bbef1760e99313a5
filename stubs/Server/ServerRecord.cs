// The stand-in for the app's server (HttpListener on 127.0.0.1): it keeps what the app sends and
// computes its replies from it. These are the things it keeps.
using System;
using System.Collections.Generic;

namespace EvtaVo.Server
{
    /// <summary>
    /// A player's record as the server holds it. Description, Value and PlayerName come from the
    /// app's saves; the rest is the server's own. Version, Notes and Weight are not kept: they are
    /// computed from the selected item and the unlocked items whenever the record is sent.
    /// </summary>
    public sealed class ServerRecord
    {
        public Guid Id;
        public string Description;
        public string Value;
        public string PlayerName;
        public int SelectedId;
        public int Credits;

        /// <summary>The current level per item id (the highest level whose script was fetched); 1 when absent.</summary>
        public readonly Dictionary<int, int> Progress = new Dictionary<int, int>();
        /// <summary>Item ids unlocked for this record (free items count as unlocked anyway).</summary>
        public readonly HashSet<int> Unlocked = new HashSet<int>();
        /// <summary>Product ids of the purchases verified for this record.</summary>
        public readonly HashSet<string> Purchases = new HashSet<string>(StringComparer.Ordinal);
        /// <summary>Order of the last save (a counter), 0 when never saved.</summary>
        public long SavedStamp;
    }

    /// <summary>
    /// One entry of Data/items.json: what the app is told of an item, and its level count, music
    /// name and web view script prefix.
    /// </summary>
    internal sealed class ServerItem
    {
        public int Id { get; init; }
        public string Name { get; init; }
        public string Title { get; init; }
        public int Price { get; init; }
        public bool IsFree { get; init; }
        public string ProductId { get; init; }
        public int Mode { get; init; }
        public int Levels { get; init; }
        public string Music { get; init; }
        public string Script { get; init; }
    }
}
