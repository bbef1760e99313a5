using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace App
{
    /// <summary>
    /// The player's record: kept in a file of the app's folder and on the server.
    /// Description is the cloud account name, Version the level count and Depth the current level.
    /// </summary>
    internal sealed class DocumentRecord
    {
        public Guid Id;
        public string Description;
        public string Value;
        public int SelectedId;
        public int Credits;
        public string PlayerName;
        public int Version;
        public int Depth;
        public string Notes;
        public int Weight;

        static string FilePath => Path.Combine(PageLoader.GetSpecialFolderPath(), "record.json");

        public static async Task<DocumentRecord> LoadFromFileAsync()
        {
            if (!File.Exists(FilePath))
            {
                return null;
            }
            return JsonConvert.DeserializeObject<DocumentRecord>(await File.ReadAllTextAsync(FilePath));
        }

        public static async Task<DocumentRecord> LoadFromStoreAsync()
        {
            ApiResponse response = await ApiClient.PostAsync("create", new JObject());
            return response.Data.ToObject<DocumentRecord>();
        }

        public async Task ReadStateAsync()
        {
            ApiResponse response = await ApiClient.PostAsync("state", new JObject { ["Id"] = Id, ["Description"] = Description });
            JsonConvert.PopulateObject(response.Data.ToString(), this);
        }

        public async Task SaveAsync()
        {
            await File.WriteAllTextAsync(FilePath, JsonConvert.SerializeObject(this));
            await ApiClient.PostAsync("save", JObject.FromObject(this));
        }
    }

    /// <summary>
    /// What the server exports for a session: Title names the level music and Description is the
    /// prefix of the web view's scripts.
    /// </summary>
    internal sealed class ExportRecord
    {
        public string Title;
        public string Description;

        public static async Task<ExportRecord> LoadRecordAsync(DocumentRecord session)
        {
            ApiResponse response = await ApiClient.PostAsync("export", new JObject { ["Id"] = session.Id });
            var record = response.Data.ToObject<ExportRecord>();
            await SoundPlayer.PreloadAsync(record.Title);
            return record;
        }
    }

    /// <summary>
    /// What OpenItemAsync needs to know of an item.
    /// </summary>
    internal class SyncParameters
    {
        public int Id;
        public string Title;
        public bool IsFree;
        public int Price;
        public string ProductId;
        public int Mode;
    }

    internal sealed class ItemRecord : SyncParameters
    {
        public string Name;

        public static async Task<ItemRecord[]> FetchItemsAsync(DocumentRecord session)
        {
            ApiResponse response = await ApiClient.PostAsync("items", new JObject { ["Id"] = session.Id });
            return response.Data["Items"].ToObject<ItemRecord[]>();
        }
    }

    internal sealed class ScoredItem
    {
        public string Label;
        public int Score;
    }

    internal sealed class ItemBundle
    {
        public int TotalCount;
        public ScoredItem[] TopItems;
        public ScoredItem[] RecentItems;

        public static async Task<ItemBundle> FetchBundleAsync(DocumentRecord session)
        {
            ApiResponse response = await ApiClient.PostAsync("bundle", new JObject { ["Id"] = session.Id });
            return response.Data.ToObject<ItemBundle>();
        }
    }
}
