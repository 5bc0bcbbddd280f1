/*
 * Holds the player's farm state in one lazily created shared object and moves it between memory,
 * PlayerPrefs and a cloud copy reached through GameServer. save() serializes most fields, each
 * sheep in Sheeps and the sound, language and related settings into one JSON object. It writes
 * that object to PlayerPrefs under "data" and uploads the same text. load() and the cloud callback
 * read that format back and keep the parsed JSON, so AddSheep can later restore each sheep by its
 * ID. Level, xp, currencies and tutorial stage are set from server stats through UpdateStats and
 * onXpUpdated, not by either loader, and a load has to finish before sheep are added.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using SimpleJSON;
using ZallaDexLogin;
using GameSecurity;

public class SaveData
{
    /// <summary>
    /// CloudLoad sets this while a download is pending. The callback clears it whatever the result,
    /// and Release clears it too.
    /// </summary>
    public static bool cloudLoading;
    /// <summary>
    /// Backing store for instance. It is null until first read and is replaced wholesale by
    /// Release.
    /// </summary>
    private static SaveData _instance;

    public string playerID;
    public string playerName;
    public string fbID;
    public string googleID;
    /// <summary>
    /// SetTutorialStage only ever raises this value. UpdateStats overwrites it from server stats
    /// without that check.
    /// </summary>
    public int tutorialStage;
    public safeInt level;
    public safeInt xp;
    public safeInt coin;
    public safeInt gem;
    public safeInt ticketC;
    public safeInt ticketG;
    public safeInt dailyRevenueHi;
    public safeInt dailyRevenue;
    public string salesDate;
    public safeInt sheepSoldTotal;
    public safeInt revenueTotal;
    public LogTime totalPlayingTime;
    public ShepherdMissionEnum currentMission;
    public safeInt missionProgress;
    /// <summary>
    /// Bit set of owned FarmItem values, one bit per enum value. HasItem, AddItem and RemoveItem
    /// read and write it, and it is saved as a plain int.
    /// </summary>
    public int items;
    public DateTime foodExpire;
    //
    public double minutesFed;
    /// <summary>
    /// Server time from the last save that was loaded. AddSheep measures elapsed hours from it, and
    /// OnCloudLoadComplete rejects cloud saves older than it. In this class only the two load paths
    /// assign it.
    /// </summary>
    public DateTime timeStamp;
    public DateTime saveTime;
    //
    public FarmEventEnum currentEvent;
    public int eventArg;
    public DateTime eventTime;
    public int curse;
    public DateTime curseTime;
    public bool noHarvest;
    /// <summary>
    /// Fixed at ten entries. save and both loaders walk it by index, so its length decides how many
    /// saved entries are read back.
    /// </summary>
    public int[] eventOccurred = new int[10];
    //
    public string activeTree;
    public string activePot;
    public string activeFence;
    public string activeGround;
    public string activeStatue;
    public string activeCharacter;
    //
    private JSONClass saveJSON;
    /// <summary>
    /// save writes one sheepData entry per element, keyed by its sheepID, so sheep sharing an ID
    /// overwrite each other in the JSON.
    /// </summary>
    public List<Sheep> Sheeps = new List<Sheep>();
 
	/// <summary>
	/// Starting values for a new player are level 1, 1000 coins and 10 gems, with empty identity
	/// and decoration strings. saveJSON starts as an empty object, so sheepJSON lookups find
	/// nothing until a load replaces it.
	/// </summary>
	public SaveData () 
    {
        playerID = string.Empty;
        playerName = string.Empty;
        fbID = string.Empty;
        googleID = string.Empty;

        level = 1;
        coin = 1000;
        gem = 10;
        xp = 0;
        ticketC = 0;
        ticketG = 0;

        dailyRevenueHi = 0;
        dailyRevenue = 0;

        sheepSoldTotal = 0;
        revenueTotal = 0;

        items = 0;

        totalPlayingTime = new LogTime(36, 0.01f);
        totalPlayingTime.renameLooper("Total Playing Time");

        activeTree = string.Empty;
        activePot = string.Empty;
        activeGround = string.Empty;
        activeFence = string.Empty;
        activeStatue = string.Empty;
        activeCharacter = string.Empty;

        saveJSON = new JSONClass();
    }

    /// <summary>
    /// Created on first read. Every static helper goes through this property, so they all act on
    /// the same object until Release swaps it.
    /// </summary>
    public static SaveData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new SaveData();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Returns the sheepData part of the JSON kept by the last load that had any sheep. AddSheep
    /// indexes it by sheep ID.
    /// </summary>
    public JSONNode sheepJSON { get { return saveJSON["sheepData"]; } }

    /// <summary>
    /// Discards all state by building a fresh default object. Callbacks already handed out as
    /// methods of the old object, such as a pending cloud download, still write to that old object.
    /// </summary>
    public static void Release()
    {
        cloudLoading = false;
        _instance = new SaveData();
    }
    /// <summary>
    /// Counts GameServer.GalleryList rather than any field stored here.
    /// </summary>
    public int sheepUnlocked { get { return GameServer.GalleryList.Count; } }

    public static void levelUp()
    {
        // Raises only the local level. Nothing here saves it or sends it to the server.
        instance.level++;
    }
    /// <summary>
    /// Only coin and gem can be checked. Any other currency, including both ticket kinds that pay
    /// accepts, reports false. Example: 1000 coins and a coin cost of 1000 gives true.
    /// </summary>
    public static bool canAfford(ItemCost cost)
    {
        switch (cost.currency)
        {
            case InGameCurrency.coin:
                return instance.coin >= cost.amount;
            case InGameCurrency.gem:
                return instance.gem >= cost.amount;
            default:
                return false;
        }
    }
    /// <summary>
    /// Subtracts without checking the balance, so the value can drop below zero unless canAfford
    /// was checked first. The HUD refresh runs only when a FarmController exists.
    /// </summary>
    public static void pay(ItemCost cost)
    {
        switch (cost.currency)
        {
            case InGameCurrency.coin:
                instance.coin -= cost.amount;
                break;
            case InGameCurrency.gem:
                instance.gem -= cost.amount;
                break;
            case InGameCurrency.tickC:
                instance.ticketC -= cost.amount;
                break;
            case InGameCurrency.tickG:
                instance.ticketG -= cost.amount;
                break;

        }
        if (FarmController.instance != null)
            FarmController.instance.updateHUD();
    }

    /// <summary>
    /// Works like pay but adds instead of subtracting. An unknown currency changes nothing, yet the
    /// HUD is still refreshed when a FarmController exists.
    /// </summary>
    public static void earnCurrency(InGameCurrency currency, int amount)
    {
        switch (currency)
        {
            case InGameCurrency.coin:
                instance.coin += amount;
                break;
            case InGameCurrency.gem:
                instance.gem += amount;
                break;
            case InGameCurrency.tickC:
                instance.ticketC += amount;
                break;
            case InGameCurrency.tickG:
                instance.ticketG += amount;
                break;
        }

        if (FarmController.instance != null)
            FarmController.instance.updateHUD();

    }

    /// <summary>
    /// XP is not added locally. The server applies it, and onXpUpdated then copies level and xp
    /// back from GameServer.playerStats.
    /// </summary>
    public static void earnXp(int _xp)
    {
        GameServer.addXP(_xp, instance.onXpUpdated);
    }

    /// <summary>
    /// The stage only moves forward. With tutorialStage 3, a call with 2 or 3 returns at once. A
    /// call with 4 sets the field and sends a set query for it to the server, whose reply is
    /// ignored.
    /// </summary>
    public static void SetTutorialStage(int stage)
    {
        if (stage <= instance.tutorialStage)
            return;
        instance.tutorialStage = stage;
        GameServer.statsQuery(new StatsQuery(StatsAction.set, "tutorialStage", stage), instance.OnCloudSaveComplete);
    }

    /// <summary>
    /// Runs after the server XP call and ignores its error. It reads playerLvl and xp from whatever
    /// GameServer.playerStats holds, refreshes the HUD, then writes a full save.
    /// </summary>
    void onXpUpdated(string error, string message)
    {
        level = GameServer.playerStats["playerLvl"].AsInt;
        xp = GameServer.playerStats["xp"].AsInt;

        if (FarmController.instance != null)
            FarmController.instance.updateHUD();
        save();
    }

    /// <summary>
    /// Items at or beyond festiveTree1 all share food1's bit. Example: an item with enum value 3
    /// gives flag 8, and with items 10 (bits 8 and 2) the test 8 &amp; 10 == 8 is true.
    /// </summary>
    public bool HasItem(FarmItem item)
    {
        if(item >= FarmItem.festiveTree1)
            item = FarmItem.food1;
        int flagValue = 1 << (int)item;
        return (flagValue & items) == flagValue;
    }
    /// <summary>
    /// Sets the item's bit. Adding an item that is already owned leaves items unchanged.
    /// </summary>
    public void AddItem(FarmItem item)
    {
        if (item >= FarmItem.festiveTree1)
            item = FarmItem.food1;
        int flagValue = 1 << (int)item;
        items |= flagValue;
    }
    /// <summary>
    /// Clears the bit. Because items from festiveTree1 on fold onto food1, removing any of them
    /// also clears food1.
    /// </summary>
    public void RemoveItem(FarmItem item)
    {
        if (item >= FarmItem.festiveTree1)
            item = FarmItem.food1;
        int flagValue = 1 << (int)item;
        items &= ~flagValue;
    }

    /// <summary>
    /// Fills a newly spawned sheep in layers, each overriding the one before: the last pet record
    /// from GameServer, the matching PetList entry, the saved sheepData entry for the same ID, and
    /// finally defaults for a sheep that still has no name. It then recomputes the sheep's state
    /// for the time that passed since the save and attaches a name tag. The sheep joins Sheeps
    /// before any of this runs, so an exception partway leaves it in the list.
    /// </summary>
    public void AddSheep(Sheep newSheep, int id)
    {
        string sheepID = id.ToString();
        Sheeps.Add(newSheep);
        newSheep.sheepID = sheepID;

        // LastPet is consulted first, but a PetList entry with the same ID sets breed and gender
        // again.
        if (GameServer.LastPet.id == id)
        {
            newSheep.breedName = GameServer.LastPet.type;
            newSheep.gender = GameServer.LastPet.gender;
        }

        // Default birth time for sheep with no saved record. A saved birthtime replaces it further
        // down.
        newSheep.birthtime = GameServer.ServerTime;
        // The loop stops at the first matching ID. With no match, the sheep keeps the LastPet
        // values or whatever it already had.
        for (int c = 0; c < GameServer.PetList.Length; c++)
        {
            if (GameServer.PetList[c].id == id)
            {
                newSheep.breedName = GameServer.PetList[c].type;
                newSheep.gender = GameServer.PetList[c].gender;

                newSheep.status = GameServer.PetList[c].status;
                newSheep.wooltime = GameServer.PetList[c].cooldown1;
                newSheep.milktime = GameServer.PetList[c].cooldown2;
                break;
            }
        }


        // Only sheep already present in the kept save JSON take this branch. New sheep skip it and
        // keep the server values.
        if (sheepJSON[sheepID] != null)
        {
            newSheep.sheepName = sheepJSON[sheepID]["sheepName"];
            newSheep.hunger = sheepJSON[sheepID]["hunger"].AsFloat;
            newSheep.happiness = sheepJSON[sheepID]["happiness"].AsFloat;
            newSheep.health = sheepJSON[sheepID]["health"].AsFloat;
            newSheep.age = sheepJSON[sheepID]["age"].AsFloat;
            newSheep.eaten = sheepJSON[sheepID]["eaten"].AsInt;
            newSheep.petted = sheepJSON[sheepID]["petted"].AsInt;
            newSheep.zone = sheepJSON[sheepID]["zone"].AsInt;

            newSheep.favefood = new int[sheepJSON[sheepID]["favefood"].Count];
            for (int i = 0; i < newSheep.favefood.Length; i++)
                newSheep.favefood[i] = sheepJSON[sheepID]["favefood"][i].AsInt;
            // knownfood is not reallocated here, so it must already exist on the sheep. Its
            // current length decides how many saved entries are read.
            for (int i = 0; i < newSheep.knownfood.Length; i++)
                newSheep.knownfood[i] = sheepJSON[sheepID]["knownfood"][i].AsInt;


            if (sheepJSON[sheepID]["birthtime"] != null)
                newSheep.birthtime = DateTime.ParseExact(sheepJSON[sheepID]["birthtime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            // Unlike birthtime, this key is parsed without a presence check. A saved sheep entry
            // therefore needs feedtime in the same format that save writes.
            newSheep.feedtime = DateTime.ParseExact(sheepJSON[sheepID]["feedtime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            // minutesFed pushes the saved feed time forward. The same amount is added to timeStamp
            // below, so both elapsed-time measures shrink by it.
            if (minutesFed > 0)
                newSheep.feedtime = newSheep.feedtime.AddMinutes(minutesFed);

            // Capping at server time keeps minutesPassed from going negative, which would push
            // hunger above 1.
            if (newSheep.feedtime > GameServer.ServerTime)
                newSheep.feedtime = GameServer.ServerTime;

            float minutesPassed = (float)(GameServer.ServerTime - newSheep.feedtime).TotalMinutes;
            float maxHunger = ShephardConfig.SheepCfg[newSheep.breedName]["hunger"].AsFloat;
            // Hours since the last saved timestamp, shifted by minutesFed. A zero or negative
            // value skips the decay below.
            float hoursPassed = (float)(GameServer.ServerTime - instance.timeStamp.AddMinutes(minutesFed)).TotalHours;

            // Example: 10 hours away lowers happiness and health by 0.15 each.
            if(hoursPassed >0)
            {
                newSheep.happiness -= hoursPassed * 0.015f;
                newSheep.health -= hoursPassed * 0.015f;
            }

            // The breed's hunger value from config is treated as minutes. Example: maxHunger 600
            // and 150 minutes since feeding give hunger 1 - 150/600 = 0.75. Reaching 600 minutes
            // or more gives 0.
            if (minutesPassed >= maxHunger)
                newSheep.hunger = 0;
            else
            {
                newSheep.hunger = 1 - minutesPassed / maxHunger;
                newSheep.hungerUpdate();
            }

            // A nearly empty sheep takes this larger penalty on top of the one above. After 10
            // hours that is another 0.5, for a total drop of 0.65.
            if(newSheep.hunger < 0.05f)
            {
                newSheep.happiness -= hoursPassed * 0.05f;
                newSheep.health -= hoursPassed * 0.05f;
            }

            // Clamps at zero so that long absences cannot leave negative stats.
            if (newSheep.happiness < 0)
                newSheep.happiness = 0;
            if (newSheep.health < 0)
                newSheep.health = 0;

            // Zone 1 sheep go to a random point within radius 4 of a fixed spot. They are then
            // moved to the closest position TouchBackground returns, keeping their current depth.
            if (newSheep.zone == 1)
            {
                Vector2 rndPos = UnityEngine.Random.insideUnitCircle * 4 + new Vector2(-35.77f, -9.72f);
                Vector3 closest = TouchBackground.ClosestMovableNonStack(newSheep.draggable, new Vector3(rndPos.x, rndPos.y, newSheep.transform.position.z), 0.5f, 2, true);
                newSheep.transform.position = new Vector3(closest.x, closest.y, newSheep.transform.position.z);
            }
        }

        // Reached by brand-new sheep and by saved entries without a name. It overwrites health and
        // happiness with the starting value, 0.4 plus the building bonus.
        if (newSheep.sheepName == null || newSheep.sheepName == string.Empty)
        {
            newSheep.sheepName = SheepFunction.RandomName(newSheep.gender);

            int star = ShephardConfig.SheepCfg[newSheep.breedName]["star"].AsInt;
            newSheep.health = 0.4f + BuySheepButton.BuildingBonus;
            newSheep.happiness = 0.4f + BuySheepButton.BuildingBonus;

            // && binds tighter than ||, so the condition is (star above 1 and tutorial started) or
            // tutorial stage exactly 6. Sheep that fail it keep whatever favefood they already
            // had.
            if (star > 1 && tutorialStage > 0 || tutorialStage == 6)
            {
                // Two favourite foods come from one of two sets: 2 or 4 paired with 7 or 9, or 3
                // or 5 paired with 6 or 8. Each choice is a coin flip.
                newSheep.favefood = new int[2];

                if (UnityEngine.Random.value > 0.5f)
                {
                    newSheep.favefood[0] = UnityEngine.Random.value > 0.5f ? 2 : 4;
                    newSheep.favefood[1] = UnityEngine.Random.value > 0.5f ? 7 : 9;
                }
                else
                {
                    newSheep.favefood[0] = UnityEngine.Random.value > 0.5f ? 3 : 5;
                    newSheep.favefood[1] = UnityEngine.Random.value > 0.5f ? 6 : 8;
                }
            }
        }

        // Clones the name-tag template under the same parent and scale. It then attaches a
        // NameTagLabel given the main and UI cameras and an offset of 1.5 on the y axis. This
        // needs an existing FarmController.instance.
        GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(FarmController.instance.nameTagTemplate);
        UILabel goLabel = go.GetComponent<UILabel>();
        goLabel.transform.parent = FarmController.instance.nameTagTemplate.transform.parent;
        goLabel.transform.localScale = FarmController.instance.nameTagTemplate.transform.localScale;
        NameTagLabel nameTag = newSheep.gameObject.AddComponent<NameTagLabel>();
        nameTag.setup(goLabel, "[000000]" + newSheep.sheepName, UnityEngine.Camera.main, FarmController.instance.UiCamera, new Vector3(0, 1.5f, 0));

    }

    /// <summary>
    /// Replaces a sheep with a fresh one of the same breed and ID, copies the old sheep's stats
    /// across and sets status to 1 before removing the old one. The name is set before AddSheep so
    /// that, when no saved entry exists, AddSheep skips its new-sheep branch that would pick a
    /// random name and reset health and happiness. Everything AddSheep loaded is then overwritten
    /// from the old sheep. sheepID must parse as an int. favefood and knownfood are assigned by
    /// reference, so both sheep share those arrays.
    /// </summary>
    public Sheep SpeedGrow(Sheep sheep)
    {
        Sheep newSheep = SheepSpawner.AddSheep(sheep.breedName);
        newSheep.sheepName = sheep.sheepName;
        instance.AddSheep(newSheep, int.Parse(sheep.sheepID));
        newSheep.sheepName = sheep.sheepName;
        newSheep.breedName = sheep.breedName;
        newSheep.happiness = sheep.happiness;
        newSheep.hunger = sheep.hunger;
        newSheep.health = sheep.health;
        newSheep.eaten = sheep.eaten;
        newSheep.petted = sheep.petted;
        newSheep.feedtime = sheep.feedtime;
        newSheep.birthtime = sheep.birthtime;
        newSheep.favefood = sheep.favefood;
        newSheep.knownfood = sheep.knownfood;
        newSheep.status = 1;

        RemoveSheep(sheep);
        return newSheep;

    }
    /// <summary>
    /// Dropping the sheep from Sheeps is what leaves it out of the next save.
    /// </summary>
    public void RemoveSheep(Sheep sheep)
    {
        Sheeps.Remove(sheep);
        sheep.GetSold();
    }

    /// <summary>
    /// Builds the whole save from scratch each time, so only what this method writes is persisted;
    /// minutesFed, noHarvest and saveTime are not written. Date fields use the fixed format that
    /// the loaders parse with ParseExact, and the two must keep matching.
    /// </summary>
    public static void save()
    {

        JSONClass jsonData = new JSONClass();
        // Version 2 marks this format. load treats anything lower as an older save, including a
        // missing value, which reads as 0.
        jsonData["saveVersion"].AsInt = 2;
        jsonData["playerID"] = instance.playerID;
        jsonData["playerName"] = instance.playerName;
        jsonData["fbID"] = instance.fbID;
        jsonData["googleID"] = instance.googleID;

        jsonData["level"].AsInt = instance.level;
        jsonData["xp"].AsInt = instance.xp;
        jsonData["coin"].AsInt = instance.coin;
        jsonData["gem"].AsInt = instance.gem;
        jsonData["ticketC"].AsInt = instance.ticketC;
        jsonData["ticketG"].AsInt = instance.ticketG;
        jsonData["sheepSoldTotal"].AsInt = instance.sheepSoldTotal;
        jsonData["dailyRevenue"].AsInt = instance.dailyRevenue;
        jsonData["dailyRevenueHi"].AsInt = instance.dailyRevenueHi;
        jsonData["salesDate"] = instance.salesDate;
        jsonData["revenueTotal"].AsInt = instance.revenueTotal;

        jsonData["items"].AsInt = instance.items;

        jsonData["foodExpire"] = instance.foodExpire.ToString("MM-dd-yyyy HH:mm:ss");

        // Indexed writes build a JSON array under eventOccurred.
        for(int i = 0; i < instance.eventOccurred.Length; i++)
            jsonData["eventOccurred"][i].AsInt = instance.eventOccurred[i];

        jsonData["currentEvent"].AsInt = (int)instance.currentEvent;
        jsonData["eventArg"].AsInt = instance.eventArg;
        jsonData["eventTime"] = instance.eventTime.ToString("MM-dd-yyyy HH:mm:ss");

        jsonData["curse"].AsInt = instance.curse;
        jsonData["curseTime"] = instance.curseTime.ToString("MM-dd-yyyy HH:mm:ss");

        jsonData["tutorialStage"].AsInt = instance.tutorialStage;

        jsonData["totalPlayingTime"].AsFloat = instance.totalPlayingTime;
        jsonData["currentMission"].AsInt = (int)instance.currentMission;
        jsonData["missionProgress"].AsInt = instance.missionProgress;

        jsonData["activePot"] = instance.activePot;
        jsonData["activeTree"] = instance.activeTree;
        jsonData["activeFence"] = instance.activeFence;
        jsonData["activeGround"] = instance.activeGround;
        jsonData["activeStatue"] = instance.activeStatue;
        jsonData["activeCharacter"] = instance.activeCharacter;

        // saveTime records the local clock, while the stored timeStamp is server time. The
        // in-memory timeStamp field is not updated here.
        instance.saveTime = DateTime.Now;
        jsonData["timeStamp"] = GameServer.ServerTime.ToString("MM-dd-yyyy HH:mm:ss");

        // Each sheep becomes an object under sheepData, keyed by its ID, which is the key AddSheep
        // reads back.
        for (int i = 0; i < instance.Sheeps.Count; i++)
        {
            string sheepID = instance.Sheeps[i].sheepID;
            jsonData["sheepData"][sheepID]["sheepName"] = instance.Sheeps[i].sheepName;
            jsonData["sheepData"][sheepID]["breedName"] = instance.Sheeps[i].breedName;
            jsonData["sheepData"][sheepID]["gender"].AsInt = instance.Sheeps[i].gender;
            jsonData["sheepData"][sheepID]["status"].AsInt = instance.Sheeps[i].status;
            jsonData["sheepData"][sheepID]["hunger"].AsFloat = instance.Sheeps[i].hunger;
            jsonData["sheepData"][sheepID]["happiness"].AsFloat = instance.Sheeps[i].happiness;
            jsonData["sheepData"][sheepID]["health"].AsFloat = instance.Sheeps[i].health;
            jsonData["sheepData"][sheepID]["age"].AsFloat = instance.Sheeps[i].age;
            jsonData["sheepData"][sheepID]["eaten"].AsInt = instance.Sheeps[i].eaten;
            jsonData["sheepData"][sheepID]["petted"].AsInt = instance.Sheeps[i].petted;
            jsonData["sheepData"][sheepID]["zone"].AsInt = instance.Sheeps[i].zone;
            for (int j = 0; j < instance.Sheeps[i].favefood.Length; j++)
                jsonData["sheepData"][sheepID]["favefood"][j].AsInt = instance.Sheeps[i].favefood[j];
            for (int j = 0; j < instance.Sheeps[i].knownfood.Length; j++)
                jsonData["sheepData"][sheepID]["knownfood"][j].AsInt = instance.Sheeps[i].knownfood[j];

            jsonData["sheepData"][sheepID]["feedtime"] = instance.Sheeps[i].feedtime.ToString("MM-dd-yyyy HH:mm:ss");
            jsonData["sheepData"][sheepID]["birthtime"] = instance.Sheeps[i].birthtime.ToString("MM-dd-yyyy HH:mm:ss");
        }

        //settings
        jsonData["sound"].AsFloat = SystemSettings.SettingData.instance.sfxVolume;
        jsonData["music"].AsFloat = SystemSettings.SettingData.instance.musicVolume;
        jsonData["lang"] = SystemSettings.SettingData.instance.language;
        jsonData["cloudSave"].AsInt = SystemSettings.SettingData.instance.cloudSave;
        jsonData["nametag"].AsInt = SystemSettings.SettingData.instance.nametag;

        // The hash covers only playerID, playerName and dailyRevenueHi, joined as text. Nothing in
        // this class reads it back.
        jsonData["hash"] = EncryptionHash.Md5Sum(instance.playerID + instance.playerName + instance.dailyRevenueHi);
        
        // The PlayerPrefs write comes first. Any exception is swallowed, and one thrown by the
        // write or its encryption also skips the upload.
        try
        {
            PlayerPrefs.SetString("data", StringCipher.Encrypt(jsonData.ToString()));

            GameServer.uploadSave(jsonData.ToString(), instance.OnCloudSaveComplete);
        }
        catch { }
    }
    /// <summary>
    /// Shared no-op callback for the upload in save and for SetTutorialStage's stats query. Neither
    /// result is inspected.
    /// </summary>
    void OnCloudSaveComplete(string error, string message)
    {
    }
    /// <summary>
    /// Runs only when cloud saving is enabled in settings (value 1) and a GameServer access token
    /// exists. Otherwise cloudLoading stays false.
    /// </summary>
    public static void CloudLoad()
    {
        if (SystemSettings.SettingData.instance.cloudSave != 1)
            return;
        if (GameServer.AccessToken == null)
            return;

        cloudLoading = true;
        GameServer.downloadSave(instance.OnCloudLoadComplete);

    }
    /// <summary>
    /// Applies a downloaded save only if it is not older than the local one. cloudLoading is
    /// cleared first so it resets on every outcome, including errors and empty replies.
    /// </summary>
    void OnCloudLoadComplete(string error, string message)
    {
        cloudLoading = false;

        if (error != null)
        {
            return;
        }

        // Replies shorter than 10 characters are treated as having no save.
        if(message == null || message.Length < 10)
        {
            return;
        }

        JSONClass jsonData = (JSONClass)JSONNode.Parse(message);
        DateTime cloudTime = GameServer.ServerTime;
        // Without a timeStamp key, the cloud copy counts as current server time and passes the age
        // check. If the key is present but fails to parse, TryParseExact leaves DateTime.MinValue,
        // which fails against any later local timestamp.
        if (jsonData["timeStamp"] != null)
            DateTime.TryParseExact(jsonData["timeStamp"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None, out cloudTime);

        //if cloud time is older than local, don't load
        if (cloudTime < instance.timeStamp)
        {
            UnityEngine.Debug.Log("old save");
            return;
        }

        // These three fields are applied even when the lang key below is missing, so a save
        // without settings still sets identity and best daily revenue.
        instance.playerID = jsonData["playerID"];
        instance.playerName = jsonData["playerName"];
        instance.dailyRevenueHi = jsonData["dailyRevenueHi"].AsInt;

        // save writes lang together with every other field, so its presence gates the full
        // restore.
        if (jsonData["lang"] != null)
        {
            instance.items = jsonData["items"].AsInt;

            if(jsonData["foodExpire"] != null)
                instance.foodExpire = DateTime.ParseExact(jsonData["foodExpire"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            instance.currentEvent = (FarmEventEnum)jsonData["currentEvent"].AsInt;
            instance.eventArg = jsonData["eventArg"].AsInt;
            if (jsonData["eventTime"] != null)
                instance.eventTime = DateTime.ParseExact(jsonData["eventTime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);
            instance.curse = jsonData["curse"].AsInt;
            if (jsonData["curseTime"] != null)
                instance.curseTime = DateTime.ParseExact(jsonData["curseTime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);
            for(int i = 0; i < instance.eventOccurred.Length; i++)
                instance.eventOccurred[i] = jsonData["eventOccurred"][i].AsInt;

            instance.dailyRevenue = jsonData["dailyRevenue"].AsInt;
            instance.dailyRevenueHi = jsonData["dailyRevenueHi"].AsInt;
            instance.salesDate = jsonData["salesDate"];
            instance.sheepSoldTotal = jsonData["sheepSoldTotal"].AsInt;
            instance.revenueTotal = jsonData["revenueTotal"].AsInt;

            instance.currentMission = (ShepherdMissionEnum)jsonData["currentMission"].AsInt;
            instance.missionProgress = jsonData["missionProgress"].AsInt;

            instance.totalPlayingTime.setTime(jsonData["totalPlayingTime"].AsFloat);

            if(jsonData["activePot"] != null)
                instance.activePot = jsonData["activePot"];

            if(jsonData["activeTree"] != null)
                instance.activeTree = jsonData["activeTree"];

            if(jsonData["activeFence"] != null)
                instance.activeFence = jsonData["activeFence"];

            if(jsonData["activeGround"] != null)
                instance.activeGround = jsonData["activeGround"];

            if(jsonData["activeStatue"] != null)
                instance.activeStatue = jsonData["activeStatue"];

            if(jsonData["activeCharacter"] != null)
                instance.activeCharacter = jsonData["activeCharacter"];

            // The accepted save's time becomes the local reference, so a later cloud download
            // older than this one is rejected.
            if (jsonData["timeStamp"] == null)
                instance.timeStamp = GameServer.ServerTime;
            else
                instance.timeStamp = DateTime.ParseExact(jsonData["timeStamp"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            SystemSettings.SettingData.instance.sfxVolume = jsonData["sound"].AsFloat;
            SystemSettings.SettingData.instance.musicVolume = jsonData["music"].AsFloat;
            SystemSettings.SettingData.instance.language = jsonData["lang"];
            // Restoring cloudSave from the save can change whether the next CloudLoad runs.
            SystemSettings.SettingData.instance.cloudSave = jsonData["cloudSave"].AsInt;
            if (jsonData["nametag"] != null)
                SystemSettings.SettingData.instance.nametag = jsonData["nametag"].AsInt;
            // Pushes the restored volumes out. load does not do this step.
            SystemSettings.SoundSettings.updateVolume();

            //load sheep
            if (jsonData["sheepData"].Count > 0)
                saveJSON = jsonData;
        }
    }
    /// <summary>
    /// Copies server stats over local values; the server keys playerLvl, tickC and tickG differ
    /// from the field names. tutorialStage is set directly, so it can move backwards here, unlike
    /// through SetTutorialStage. A null json changes nothing.
    /// </summary>
    public static void UpdateStats(JSONClass json)
    {
        if (json == null)
            return;

        instance.level = json["playerLvl"].AsInt;
        instance.xp = json["xp"].AsInt;
        instance.coin = json["coin"].AsInt;
        instance.gem = json["gem"].AsInt;
        instance.ticketC = json["tickC"].AsInt;
        instance.ticketG = json["tickG"].AsInt;
        instance.tutorialStage = json["tutorialStage"].AsInt;
    }
    /// <summary>
    /// Reads the local save by decrypting and parsing the string under "data". If either step
    /// throws, the backup is tried instead. With neither readable, the method returns with nothing
    /// changed.
    /// </summary>
    public static void load()
    {
        if (!PlayerPrefs.HasKey("data"))
            return;

        string dataStr = PlayerPrefs.GetString("data");
        string decString;
        JSONClass jsonData = new JSONClass();
        try
        {
            decString = StringCipher.Decrypt(dataStr);
            jsonData = (JSONClass)JSONNode.Parse(decString);

            instance.playerID = jsonData["playerID"];
            instance.playerName = jsonData["playerName"];
            instance.dailyRevenueHi = jsonData["dailyRevenueHi"].AsInt;
            
            // Only a string that decrypted and parsed is copied here, so the backup holds the last
            // good read.
            PlayerPrefs.SetString("backup", dataStr);

        }
        catch
        {
            // With no backup, nothing can be recovered and the current values stay.
            if (!PlayerPrefs.HasKey("backup"))
                return;

            dataStr = PlayerPrefs.GetString("backup");

            try
            {
                decString = StringCipher.Decrypt(dataStr);
                jsonData = (JSONClass)JSONNode.Parse(decString);

                // Puts the good backup back under the primary key, so the next load reads it
                // directly.
                PlayerPrefs.SetString("data", dataStr);
            }
            catch { return; }


        }

        // Same restore as the cloud path, but without a time check and with fbID and googleID
        // added.
        if (jsonData != null && jsonData["lang"] != null)
        {
            instance.playerID = jsonData["playerID"];
            instance.playerName = jsonData["playerName"];
            instance.fbID = jsonData["fbID"];
            instance.googleID = jsonData["googleID"];

            // Absent ids come back null and are reset to empty strings, matching the constructor
            // defaults.
            if (instance.fbID == null) instance.fbID = string.Empty;
            if (instance.googleID == null) instance.googleID = string.Empty;

            instance.items = jsonData["items"].AsInt;

            if(jsonData["foodExpire"] != null)
                instance.foodExpire = DateTime.ParseExact(jsonData["foodExpire"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            instance.currentEvent = (FarmEventEnum)jsonData["currentEvent"].AsInt;
            instance.eventArg = jsonData["eventArg"].AsInt;
            if (jsonData["eventTime"] != null)
                instance.eventTime = DateTime.ParseExact(jsonData["eventTime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);
            instance.curse = jsonData["curse"].AsInt;
            if (jsonData["curseTime"] != null)
                instance.curseTime = DateTime.ParseExact(jsonData["curseTime"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);
            for(int i = 0; i < instance.eventOccurred.Length; i++)
                instance.eventOccurred[i] = jsonData["eventOccurred"][i].AsInt;

            instance.dailyRevenue = jsonData["dailyRevenue"].AsInt;
            instance.dailyRevenueHi = jsonData["dailyRevenueHi"].AsInt;
            instance.salesDate = jsonData["salesDate"];
            instance.sheepSoldTotal = jsonData["sheepSoldTotal"].AsInt;
            instance.revenueTotal = jsonData["revenueTotal"].AsInt;

            instance.currentMission = (ShepherdMissionEnum)jsonData["currentMission"].AsInt;
            instance.missionProgress = jsonData["missionProgress"].AsInt;

            instance.totalPlayingTime.setTime(jsonData["totalPlayingTime"].AsFloat);

            if (jsonData["activePot"] != null)
                instance.activePot = jsonData["activePot"];

            if (jsonData["activeTree"] != null)
                instance.activeTree = jsonData["activeTree"];

            if (jsonData["activeFence"] != null)
                instance.activeFence = jsonData["activeFence"];

            if (jsonData["activeGround"] != null)
                instance.activeGround = jsonData["activeGround"];

            if (jsonData["activeStatue"] != null)
                instance.activeStatue = jsonData["activeStatue"];

            if (jsonData["activeCharacter"] != null)
                instance.activeCharacter = jsonData["activeCharacter"];

            // timeStamp falls back to current server time when missing, so AddSheep then sees
            // almost no elapsed hours for that save.
            if (jsonData["timeStamp"] == null)
                instance.timeStamp = GameServer.ServerTime;
            else
                instance.timeStamp = DateTime.ParseExact(jsonData["timeStamp"], "MM-dd-yyyy HH:mm:ss", DateTimeFormatInfo.CurrentInfo, DateTimeStyles.None);

            SystemSettings.SettingData.instance.sfxVolume = jsonData["sound"].AsFloat;
            SystemSettings.SettingData.instance.musicVolume = jsonData["music"].AsFloat;
            SystemSettings.SettingData.instance.language = jsonData["lang"];
            SystemSettings.SettingData.instance.cloudSave = jsonData["cloudSave"].AsInt;
            if (jsonData["nametag"] != null)
                SystemSettings.SettingData.instance.nametag = jsonData["nametag"].AsInt;

            //load sheep
            if(jsonData["sheepData"].Count > 0)
                instance.saveJSON = jsonData;
        }

        // Runs for any save below version 2, where a missing version reads as 0. It happens only
        // once, because it stops once "log" exists. The value is playerID with dots removed,
        // followed by an MD5 of a random number, passed through postData.Encrypt.
        if (jsonData["saveVersion"].AsInt < 2 && !PlayerPrefs.HasKey("log"))
        {
            string logStr = instance.playerID.Replace(".", string.Empty);
            logStr += EncryptionHash.Md5Sum(UnityEngine.Random.Range(1, 999999999).ToString());
            logStr = postData.Encrypt(logStr);

            PlayerPrefs.SetString("log", logStr);
        }
    }
}
