// Stand-in for the game's server client ZallaDexLogin (no server here; in-memory state seeded from a file): GameServer, its state and calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using SimpleJSON;
using UnityEngine;

namespace ZallaDexLogin
{
    public static class GameServer
    {
        class Account
        {
            public string id, password, nick, fbID = "", googleID = "", save = "";
            public bool friend = false;
            public Dictionary<string, int> stats = new Dictionary<string, int>(), items = new Dictionary<string, int>(), gallery = new Dictionary<string, int>();
            public Pet[] pets = new Pet[0];
            public Building[] buildings = new Building[0];
            public Mail[] mail = new Mail[0];
            public QnA[] qna = new QnA[0];
        }

        class State
        {
            public List<Account> accounts = new List<Account>();
            public ExchangeRate[] rates = new ExchangeRate[0];
            public Dictionary<string, Dictionary<string, string>> text = new Dictionary<string, Dictionary<string, string>>();
            public Dictionary<string, string[]> breeds = new Dictionary<string, string[]>();
        }

        const int CoinsPerGem = 10;
        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        static readonly System.Random rng = new System.Random();
        static State state;
        static Account me;
        static string seedFile, stateFile, lang = "en", game;

        public static string SeedFile { get { return seedFile; } set { seedFile = value; state = null; me = null; LastPet = new Pet(); } }
        public static string StateFile { get { return stateFile; } set { stateFile = value; state = null; me = null; LastPet = new Pet(); } }
        public static TimeSpan TimeOffset;
        public static DateTime ServerTime { get { return DateTime.Now + TimeOffset; } }

        static State S
        {
            get
            {
                if (state == null)
                {
                    string path = stateFile != null && File.Exists(stateFile) ? stateFile : seedFile;
                    state = path != null && File.Exists(path) ? JsonSerializer.Deserialize<State>(File.ReadAllText(path), json) : new State();
                }
                return state;
            }
        }

        // A real server answers later: every callback runs on the next frame, from a hidden runner object.
        static readonly List<Action> answers = new List<Action>();
        static GameObject runner;

        class Answerer : MonoBehaviour
        {
            void Update()
            {
                Action[] due = answers.ToArray();
                answers.Clear();
                foreach (Action a in due) a();
            }
        }

        static void Answer(ZallaDexProfileCallback cb, string error, string message)
        {
            if (runner == null)
            {
                answers.Clear();
                runner = new GameObject("GameServer");
                runner.AddComponent<Answerer>();
                UnityEngine.Object.DontDestroyOnLoad(runner);
            }
            answers.Add(() => cb(error, message));
        }

        static void Save()
        {
            if (stateFile != null)
                File.WriteAllText(stateFile, JsonSerializer.Serialize(S, json));
        }

        static JSONClass ToJson(Dictionary<string, int> d)
        {
            JSONClass c = new JSONClass();
            if (d != null)
                foreach (var kv in d)
                    c[kv.Key].AsInt = kv.Value;
            return c;
        }

        static int Stat(Account a, string key) { return a.stats.GetValueOrDefault(key); }

        static void Add(Dictionary<string, int> d, string key, int n) { d[key] = d.GetValueOrDefault(key) + n; }

        public static string AccessToken { get { return me == null ? null : "token-" + game + "-" + me.id; } }
        public static PlayerInfo playerInfo { get { return me == null ? new PlayerInfo() : new PlayerInfo { pid = me.id, nick = me.nick, fbID = me.fbID, googleID = me.googleID }; } }
        public static JSONClass playerStats { get { return ToJson(me == null ? null : me.stats); } }
        public static JSONClass ItemList { get { return ToJson(me == null ? null : me.items); } }
        public static JSONClass GalleryList { get { return ToJson(me == null ? null : me.gallery); } }
        public static Pet[] PetList { get { return me == null ? new Pet[0] : me.pets; } }
        public static Pet LastPet = new Pet();
        public static Building[] BuildList { get { return me == null ? new Building[0] : me.buildings; } }
        public static Mail[] Mail { get { return me == null ? new Mail[0] : me.mail; } }
        public static QnA[] QnA { get { return me == null ? new QnA[0] : me.qna; } }
        public static ExchangeRate[] ExchangeRate { get { return S.rates; } }

        public static void setGame(string id) { game = id; }
        public static void updatePKey(ZallaDexProfileCallback cb) { Answer(cb, null, "ok"); }
        public static void SetLang(string language) { lang = language; }

        public static void getLanguage(ZallaDexProfileCallback cb)
        {
            Dictionary<string, string> t;
            Answer(cb, null, S.text.TryGetValue(lang, out t) ? JsonSerializer.Serialize(t, json) : "{}");
        }

        public static void Release() { me = null; }

        static Account Find(string credential)
        {
            if (credential == null || credential.Length < 9)
                return null;
            return S.accounts.FirstOrDefault(a => a.id == credential.Substring(0, 9) && a.password == credential.Substring(9));
        }

        static Account NewAccount(string nick)
        {
            int id = S.accounts.Count == 0 ? 100000001 : S.accounts.Max(a => int.Parse(a.id)) + 1;
            Account a = new Account { id = id.ToString(), password = rng.Next(100000, 1000000).ToString(), nick = nick };
            a.stats = new Dictionary<string, int> { { "playerLvl", 1 }, { "xp", 0 }, { "coin", 1000 }, { "gem", 0 }, { "tickC", 0 }, { "tickG", 0 }, { "tutorialStage", 0 } };
            a.buildings = Enumerable.Range(0, 6).Select(i => new Building { type = "landEmpt", rank = 0 }).ToArray();
            S.accounts.Add(a);
            return a;
        }

        static void SignIn(Account a, string language, ZallaDexProfileCallback cb)
        {
            me = a;
            PlayerPrefs.SetString("log", a.id + a.password);
            Save();
            SetLang(language);
            getLanguage(cb);
        }

        // The client reaches no server when the device has no network.
        static bool Offline(ZallaDexProfileCallback cb)
        {
            if (Application.internetReachability != NetworkReachability.NotReachable) return false;
            Answer(cb, "No connection", null);
            return true;
        }

        public static void qlogin(string nick, string language, ZallaDexProfileCallback cb)
        {
            if (Offline(cb)) return;
            if (!PlayerPrefs.HasKey("log"))
            {
                SignIn(NewAccount(nick), language, cb);
                return;
            }
            Account a = Find(PlayerPrefs.GetString("log"));
            if (a == null)
                Answer(cb, "Device not matched", null);
            else
                SignIn(a, language, cb);
        }

        public static void rlogin(string idPlusPassword, string language, ZallaDexProfileCallback cb)
        {
            if (Offline(cb)) return;
            Account a = Find(idPlusPassword);
            if (a == null)
                Answer(cb, "Incorrect ID/Password", null);
            else
                SignIn(a, language, cb);
        }

        static void SocialLogin(bool fb, string language, ZallaDexProfileCallback cb)
        {
            if (Offline(cb)) return;
            Account a = PlayerPrefs.HasKey("log") ? Find(PlayerPrefs.GetString("log")) : null;
            if (a == null)
                a = NewAccount("Shepherd");
            if (fb && a.fbID == "") a.fbID = "fb" + a.id;
            if (!fb && a.googleID == "") a.googleID = "g" + a.id;
            SignIn(a, language, cb);
        }

        public static void loginFB(string language, ZallaDexProfileCallback cb) { SocialLogin(true, language, cb); }
        public static void loginGoogle(string language, ZallaDexProfileCallback cb) { SocialLogin(false, language, cb); }

        static bool Pay(string currency, int amount, ZallaDexProfileCallback cb)
        {
            if (me == null) { Answer(cb, "Not signed in", null); return false; }
            if (Stat(me, currency) < amount) { Answer(cb, "Not enough", null); return false; }
            me.stats[currency] = Stat(me, currency) - amount;
            return true;
        }

        public static void statsQuery(StatsQuery q, ZallaDexProfileCallback cb)
        {
            if (me == null) { Answer(cb, "Not signed in", null); return; }
            if (q.action == StatsAction.spend && !Pay(q.key, q.value, cb))
                return;
            if (q.action == StatsAction.earn)
                Add(me.stats, q.key, q.value);
            if (q.action == StatsAction.set)
                me.stats[q.key] = q.value;
            Save();
            Answer(cb, null, Stat(me, q.key).ToString());
        }

        public static void itemQuery(ItemQuery q, ZallaDexProfileCallback cb)
        {
            ExchangeRate[] r = S.rates.Where(x => x.to == q.itemId).ToArray();
            if (r.Length == 0) { Answer(cb, "No such item", null); return; }
            if (!Pay(r[0].from, r[0].pay * q.count, cb))
                return;
            Add(me.items, q.itemId, q.count);
            Save();
            Answer(cb, null, me.items[q.itemId].ToString());
        }

        public static void currencyExchange(string from, string to, int amount, ZallaDexProfileCallback cb)
        {
            if (from != "gem" || to != "coin") { Answer(cb, "No rate", null); return; }
            if (!Pay(from, amount, cb))
                return;
            Add(me.stats, to, amount * CoinsPerGem);
            Save();
            Answer(cb, null, (amount * CoinsPerGem).ToString());
        }

        public static void addXP(int xp, ZallaDexProfileCallback cb)
        {
            if (me == null) { Answer(cb, "Not signed in", null); return; }
            int lvl = Math.Max(1, Stat(me, "playerLvl")), x = Stat(me, "xp") + xp;
            while (x >= lvl * 100) { x -= lvl * 100; lvl++; }
            me.stats["playerLvl"] = lvl;
            me.stats["xp"] = x;
            Save();
            Answer(cb, null, lvl.ToString());
        }

        public static void drawPet(int kind, string currency, int amount, int level, int[] dec, ZallaDexProfileCallback cb)
        {
            string[] breeds;
            if (!S.breeds.TryGetValue(level.ToString(), out breeds) || breeds.Length == 0) { Answer(cb, "No such star", null); return; }
            if (!Pay(currency, amount, cb))
                return;
            int id = 1 + S.accounts.SelectMany(a => a.pets).Select(p => p.id).DefaultIfEmpty(0).Max();
            Pet pet = new Pet { id = id, type = breeds[rng.Next(breeds.Length)], gender = rng.Next(2), status = 0, cooldown1 = ServerTime, cooldown2 = ServerTime };
            me.pets = me.pets.Append(pet).ToArray();
            Add(me.gallery, pet.type, 1);
            LastPet = pet;
            Save();
            Answer(cb, null, id.ToString());
        }

        public static void petQuery(PetQuery q, ZallaDexProfileCallback cb)
        {
            Pet pet = me == null ? null : me.pets.FirstOrDefault(p => p.id == q.petId);
            if (pet == null) { Answer(cb, "No such pet", null); return; }
            if (q.action == PetAction.updateStatus)
                pet.status = q.value;
            else if (q.action == PetAction.updateType)
                pet.type = q.type;
            else if (q.action == PetAction.sell)
                me.pets = me.pets.Where(p => p != pet).ToArray();
            else
            {
                string item = q.value == 1 ? "W001" : "P101";
                DateTime due = q.value == 1 ? pet.cooldown1 : pet.cooldown2;
                if (due > ServerTime)
                {
                    Answer(cb, "Cooldown", "{\"cooldown\":" + (int)(due - ServerTime).TotalSeconds + ",\"count\":0,\"item\":\"" + item + "\"}");
                    return;
                }
                if (q.value == 1) pet.cooldown1 = ServerTime.AddHours(2); else pet.cooldown2 = ServerTime.AddHours(2);
                Add(me.items, item, 1);
                Save();
                Answer(cb, null, "{\"cooldown\":7200,\"count\":1,\"item\":\"" + item + "\"}");
                return;
            }
            Save();
            Answer(cb, null, "ok");
        }

        public static void uploadSave(string save, ZallaDexProfileCallback cb)
        {
            if (me == null) { Answer(cb, "Not signed in", null); return; }
            me.save = save;
            Save();
            Answer(cb, null, "ok");
        }

        public static void downloadSave(ZallaDexProfileCallback cb)
        {
            if (me == null) Answer(cb, "Not signed in", null); else Answer(cb, null, me.save);
        }

        public static void getQnA(ZallaDexProfileCallback cb)
        {
            if (me == null) Answer(cb, "Not signed in", null); else Answer(cb, null, me.qna.Length.ToString());
        }

        public static void sendQnA(string message, ZallaDexProfileCallback cb)
        {
            if (me == null) { Answer(cb, "Not signed in", null); return; }
            me.qna = new[] { new QnA { isQuery = true, message = message } }.Concat(me.qna).ToArray();
            Save();
            Answer(cb, null, "ok");
        }

        static Ranking[] Rank(IEnumerable<Account> accounts, string key)
        {
            return accounts.OrderByDescending(a => Stat(a, key)).Select((a, i) => new Ranking { rank = i + 1, nick = a.nick, score = Stat(a, key), isMe = a == me }).ToArray();
        }

        public static int readMyScore(string key) { return me == null ? 0 : Stat(me, key); }

        public static int readMyRank(string key)
        {
            Ranking r = Rank(S.accounts, key).FirstOrDefault(x => x.isMe);
            return r == null ? 0 : r.rank;
        }

        public static Ranking[] readLeaderboard(string key)
        {
            Ranking[] all = Rank(S.accounts, key);
            int i = Array.FindIndex(all, x => x.isMe);
            return i < 0 ? new Ranking[0] : all.Skip(Math.Max(0, i - 10)).Take(21).ToArray();
        }

        public static Ranking[] readLeaderboardFriends(string key)
        {
            return me == null ? new Ranking[0] : Rank(S.accounts.Where(a => a.friend || a == me), key);
        }

        public static Ranking[] readLeaderboardTop(string key) { return Rank(S.accounts, key).Take(100).ToArray(); }
    }
}
