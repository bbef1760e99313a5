// The stand-in for the app's server (HttpListener on 127.0.0.1): it keeps what the app sends and
// computes its replies from it. This part answers the actions (POST /api/ACTION).
using System;
using System.Collections.Generic;
using System.Linq;
using App;
using Newtonsoft.Json.Linq;

namespace EvtaVo.Server
{
    public sealed partial class StandInServer
    {
        // Offsets of the failure messages that ResponseException maps to error codes.
        const int InvalidRequest = 2207, RecordNotFound = 2236, PaymentCanceled = 2267, InvalidDeviceCode = 2296,
            ItemLocked = 2327, NotEnoughCredits = 2360, PurchaseRefused = 2385, UnknownProduct = 2412,
            UnknownItem = 2431, PurchaseClaimed = 2684;

        // Verified purchase tokens and the record each was verified for (null: none yet).
        readonly Dictionary<string, Guid?> tokens = new Dictionary<string, Guid?>();
        long saveCounter;

        sealed class Refusal(int offset) : Exception
        {
            public readonly int Offset = offset;
        }

        /// <summary>The reply to an action, or null for an unknown action (404).</summary>
        JObject Dispatch(string action, string text)
        {
            Func<JObject, JObject> handler = action switch
            {
                "init" => _ => new JObject(),
                "create" => _ => RecordJson(Add(Guid.NewGuid())),
                "state" => State,
                "save" => Save,
                "export" => Export,
                "items" => _ => new JObject { ["Items"] = new JArray(items.Select(ItemJson)) },
                "select" => Select,
                "unlock" => Unlock,
                "bundle" => Bundle,
                "purchase" => Purchase,
                "device" => Device,
                "named" => Named,
                _ => null
            };
            if (handler == null)
            {
                return null;
            }
            try
            {
                lock (gate)
                {
                    return Reply(true, "", handler(JObject.Parse(text)));
                }
            }
            catch (Refusal refusal)
            {
                return Reply(false, StringResources.ReadString(refusal.Offset), null);
            }
            catch (Exception)
            {
                return Reply(false, StringResources.ReadString(InvalidRequest), null);
            }
        }

        static JObject Reply(bool success, string message, JObject data) => new JObject
        {
            [StringResources.ReadString(2800)] = success, [StringResources.ReadString(2815)] = message, [StringResources.ReadString(2834)] = data
        };

        /// <summary>A record with a cloud name (sent or held) needs a verified purchase of the cloud product.</summary>
        JObject State(JObject body)
        {
            ServerRecord record = Find(body);
            bool cloud = !string.IsNullOrEmpty((string)body["Description"]) || !string.IsNullOrEmpty(record.Description);
            Require(!cloud || record.Purchases.Contains(CloudProduct), PaymentCanceled);
            return RecordJson(record);
        }

        /// <summary>Keeps the client's own fields; the server's fields are never taken from the client.</summary>
        JObject Save(JObject body)
        {
            Guid id = ReadId(body) ?? throw new Refusal(InvalidRequest);
            ServerRecord record = Records.TryGetValue(id, out ServerRecord held) ? held : Add(id);
            record.Description = (string)body["Description"];
            record.Value = (string)body["Value"];
            record.PlayerName = (string)body["PlayerName"];
            record.SavedStamp = ++saveCounter;
            return new JObject();
        }

        JObject Export(JObject body)
        {
            int selected = Find(body).SelectedId;
            ServerItem item = items.FirstOrDefault(i => i.Id == selected) ?? throw new Refusal(UnknownItem);
            return new JObject { ["Title"] = item.Music, ["Description"] = item.Script };
        }

        /// <summary>Allowed when the item is unlocked, or bought in the store (modes 1 and 3) with a verified purchase.</summary>
        JObject Select(JObject body)
        {
            ServerRecord record = Find(body);
            ServerItem item = FindItem(body);
            int mode = (int?)body["Mode"] ?? 0;
            bool bought = (mode == 1 || mode == 3) && !string.IsNullOrEmpty(item.ProductId) && record.Purchases.Contains(item.ProductId);
            Require(IsUnlocked(record, item) || bought, ItemLocked);
            record.Unlocked.Add(item.Id);
            record.SelectedId = item.Id;
            return RecordJson(record);
        }

        /// <summary>Unlocks an item, taking its price in credits unless it is unlocked already.</summary>
        JObject Unlock(JObject body)
        {
            ServerRecord record = Find(body);
            ServerItem item = FindItem(body);
            if (!IsUnlocked(record, item))
            {
                Require(record.Credits >= item.Price, NotEnoughCredits);
                record.Credits -= item.Price;
                record.Unlocked.Add(item.Id);
            }
            return RecordJson(record);
        }

        JObject Bundle(JObject body)
        {
            ServerRecord[] all = Records.Values.ToArray();
            JArray Scored(IEnumerable<ServerRecord> records) => new JArray(records.Take(3).Select(r => new JObject
            {
                ["Label"] = !string.IsNullOrEmpty(r.PlayerName) ? r.PlayerName
                    : !string.IsNullOrEmpty(r.Description) ? r.Description : r.Id.ToString().Substring(0, 8),
                ["Score"] = Score(r)
            }));
            return new JObject
            {
                ["TotalCount"] = all.Length,
                ["TopItems"] = Scored(all.OrderByDescending(Score).ThenByDescending(r => r.SavedStamp)),
                ["RecentItems"] = Scored(all.Where(r => r.SavedStamp > 0).OrderByDescending(r => r.SavedStamp))
            };
        }

        /// <summary>
        /// Verifies a store purchase: the token is then held for the record it came with, and no
        /// other record may claim it. Without a record id the purchase is only checked.
        /// </summary>
        JObject Purchase(JObject body)
        {
            string token = (string)body["Token"];
            string productId = (string)body["ProductId"];
            Require(!string.IsNullOrEmpty(token) && !string.IsNullOrEmpty((string)body["PurchaseId"]), PurchaseRefused);
            Require(!string.IsNullOrEmpty(productId) && (productId == CloudProduct || items.Any(i => i.ProductId == productId)), UnknownProduct);
            if (ReadId(body) == null)
            {
                tokens.TryAdd(token, null);
                return new JObject();
            }
            ServerRecord record = Find(body);
            Require(!tokens.TryGetValue(token, out Guid? owner) || owner == null || owner == record.Id, PurchaseClaimed);
            tokens[token] = record.Id;
            record.Purchases.Add(productId);
            return new JObject();
        }

        JObject Device(JObject body)
        {
            // A device may be registered before the player has a record.
            Guid id = ReadId(body) == null ? Guid.Empty : Find(body).Id;
            string code = (string)body["Code"] ?? "";
            bool taken = DeviceCodes.TryGetValue(code, out Guid holder) && holder != id;
            Require(code.Length == 6 && code.All(c => c >= '0' && c <= '9') && !taken, InvalidDeviceCode);
            DeviceCodes[code] = id;
            return new JObject { [StringResources.ReadString(6770)] = "Device " + code + " registered" };
        }

        JObject Named(JObject body)
        {
            string text = (string)body["Text"];
            Require(!string.IsNullOrEmpty(text), InvalidRequest);
            NamedMessages.Enqueue((ReadId(body), text));
            return new JObject();
        }

        /// <summary>A new record: 10 credits and the first free item selected.</summary>
        ServerRecord Add(Guid id)
        {
            var record = new ServerRecord { Id = id, Credits = 10, SelectedId = items.First(i => i.IsFree).Id };
            Records[id] = record;
            return record;
        }

        /// <summary>The record as the app reads it, with the server's fields computed now.</summary>
        JObject RecordJson(ServerRecord record)
        {
            ServerItem item = items.FirstOrDefault(i => i.Id == record.SelectedId);
            return JObject.FromObject(new
            {
                record.Id, record.Description, record.Value, record.SelectedId, record.Credits, record.PlayerName,
                Version = item?.Levels ?? 0, Depth = LevelOf(record, record.SelectedId), Notes = item?.Name,
                Weight = items.Count(i => IsUnlocked(record, i))
            });
        }

        static JObject ItemJson(ServerItem item) => JObject.FromObject(new { item.Id, item.Name, item.Title, item.Price, item.IsFree, item.ProductId, item.Mode });

        static int LevelOf(ServerRecord record, int itemId) => record.Progress.TryGetValue(itemId, out int level) ? level : 1;

        static bool IsUnlocked(ServerRecord record, ServerItem item) => item.IsFree || record.Unlocked.Contains(item.Id);

        int Score(ServerRecord record) => record.Credits + 10 * items.Count(i => IsUnlocked(record, i));

        static void Require(bool condition, int offset)
        {
            if (!condition)
            {
                throw new Refusal(offset);
            }
        }

        static Guid? ReadId(JObject body)
        {
            JToken token = body["Id"];
            if (token == null || token.Type == JTokenType.Null)
            {
                return null;
            }
            return Guid.TryParse((string)token, out Guid id) ? id : throw new Refusal(InvalidRequest);
        }

        ServerRecord Find(JObject body)
        {
            Guid? id = ReadId(body);
            return id != null && Records.TryGetValue(id.Value, out ServerRecord record) ? record : throw new Refusal(RecordNotFound);
        }

        ServerItem FindItem(JObject body)
        {
            int id = (int?)body["ItemId"] ?? 0;
            return items.FirstOrDefault(i => i.Id == id) ?? throw new Refusal(UnknownItem);
        }
    }
}
