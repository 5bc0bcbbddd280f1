// Stand-in for the game's server client ZallaDexLogin (no server here; in-memory state seeded from a file): its types.
using System;

namespace ZallaDexLogin
{
    public delegate void ZallaDexProfileCallback(string error, string message);

    public class Pet { public int id; public string type; public int gender; public int status; public DateTime cooldown1, cooldown2; }
    public class Building { public string type; public int rank; }
    public class Mail { public int id; public string subject; public string message; public bool isRead; }
    public class QnA { public bool isQuery; public string message; }
    public struct ExchangeRate { public string from; public string to; public int pay; }
    public class Ranking { public int rank; public string nick; public int score; public bool isMe; }
    public class PlayerInfo { public string pid = "", nick = "", fbID = "", googleID = ""; }

    public enum leaderboardType { me, friend, top }
    public enum StatsAction { earn, spend, set }
    public enum ItemAction { buy }
    public enum PetAction { harvest, updateStatus, updateType, sell }

    public class StatsQuery
    {
        public StatsAction action; public string key; public int value;
        public StatsQuery(StatsAction action, string key, int value) { this.action = action; this.key = key; this.value = value; }
    }

    public class ItemQuery
    {
        public ItemAction action; public string itemId; public int count;
        public ItemQuery(ItemAction action, string itemId, int count) { this.action = action; this.itemId = itemId; this.count = count; }
    }

    public class PetQuery
    {
        public PetAction action; public int petId; public int value; public string type;
        public PetQuery(PetAction action, int petId, int value) { this.action = action; this.petId = petId; this.value = value; }
        public PetQuery(PetAction action, int petId, string type) { this.action = action; this.petId = petId; this.type = type; }
    }
}
