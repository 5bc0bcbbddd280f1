/*
 * Builds the farm scene on load: it sets a per-character text suffix, settles expired events,
 * curses and food, and may roll a new farm event from how long the player was away. It then spawns
 * every pet from GameServer.PetList and ages each one from its saved birth time into its next
 * status. Awake must run before Start and before any static accessor, because they all read the
 * shared instance. Start rolls events first, and the spawning coroutine then reads currentEvent
 * and minutesFed when it ages each sheep. Afterwards it places owned items, clears one-load events
 * and saves SaveData.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using ZallaDexLogin;

/// <summary>
/// Scene component that owns sheep, item and feed placement; its static helpers route through the
/// single instance set in Awake.
/// </summary>
public class SheepSpawner : MBehaviour
{
    /// <summary>
    /// Set in Awake; every static accessor and static spawner below reads through it, so they fail
    /// if used before Awake has run or after the object is gone.
    /// </summary>
    static SheepSpawner instance;
    /// <summary>
    /// Radius of the random scatter added around each sheep's target point in SpawnSheep.
    /// </summary>
    public float spawnRadius = 0;
    /// <summary>
    /// Every sheep created by SpawnSheep is appended here, including ones made through the static
    /// AddSheep.
    /// </summary>
    public List<Sheep> sheeps = new List<Sheep>();
    public Transform CamTrans;
    /// <summary>
    /// Radius of the random scatter around the camera used by AddFeed.
    /// </summary>
    public float feedSpawnRad;
    public GameObject sheepEmo;
    public static GameObject SheepEmo
    {
        get { return instance.sheepEmo; }
    }
    public GameObject sunnyDoll;
    public static GameObject SunnyDoll
    {
        get { return instance.sunnyDoll; }
    }
    public GameObject vaccine;
    public static GameObject Vaccine
    {
        get { return instance.vaccine; }
    }
    public GameObject savingplan;
    public static GameObject SavingPlan
    {
        get { return instance.savingplan; }
    }

    public UISprite cross;

    /// <summary>
    /// Indexed by SaveData.eventArg during a famine, which is rolled from 0 to 8 to fit these nine
    /// default slots.
    /// </summary>
    public BuyFeedButton[] feeds = new BuyFeedButton[9];

    public GameObject famine;
    public GameObject snow;
    public GameObject rain;


    // Put sheeps in different positions
    Vector2[] _spawnPointList = new Vector2[] 
    {
        Vector2.zero, 
        Vector2.zero, 
        new Vector2(-4, 0), 
        new Vector2(-3, 0), 
        new Vector2( 5, 0), 
        new Vector2( 7, 0), 
        new Vector2(10, 0),
        new Vector2(11, 0), 
        new Vector2(12, 0), 
        new Vector2(13, 0), 
        new Vector2(14, 0), 
        new Vector2(15, 0),
        new Vector2(16, 0), 
        new Vector2(17, 0), 
    };
    /// <summary>
    /// Starts at -1 so the first read of spawnPoint returns index 0.
    /// </summary>
    int _spIdx = -1;
    /// <summary>
    /// Each read advances a shared cursor, so sheep spawns and AddItem calls take turns on the same
    /// list; after 14 reads it wraps back to the first entry.
    /// </summary>
    Vector2 spawnPoint
    {
        get
        {
            _spIdx++;
            if (_spIdx >= _spawnPointList.Length)
                _spIdx = 0;
            return _spawnPointList[_spIdx];
        }
    }

    void Awake()
    {
        instance = this;
        // Chooses the suffix appended to localization keys; if no character matches, CharSuffix
        // keeps whatever value it already had.
        if (SaveData.instance.activeCharacter == "CHAR_ALEX")
        {
            SnowPlacer.CharSuffix = "-A";
        }
        else if (SaveData.instance.activeCharacter == "CHAR_ED")
        {
            SnowPlacer.CharSuffix = "-B";
        }
        else if (SaveData.instance.activeCharacter == "CHAR_CH")
        {
            SnowPlacer.CharSuffix = "-C";
        }
    }

    void Start()
    {
        if (TextLocalization.Language.text("evnt") == "xmas")
        {
            snow.SetActive(true);
        }

        // A famine lasts until eventTime, which is set 30 minutes after it is rolled; once server
        // time passes that, it is cleared here before any new roll.
        if (SaveData.instance.currentEvent == FarmEventEnum.famine)
        {
            if (GameServer.ServerTime >= SaveData.instance.eventTime)
                SaveData.instance.currentEvent = FarmEventEnum.none;
        }
        // A curse is cleared the same way once curseTime has passed; the cleared value lets the
        // ghost-based curse roll below run again.
        if (SaveData.instance.curse > 0)
        {
            if (GameServer.ServerTime >= SaveData.instance.curseTime)
                SaveData.instance.curse = 0;
        }

        FarmController.LogTab(TextLocalization.Language.text("welcomeBack" + SnowPlacer.CharSuffix));
        // New events are rolled only when none is active, at level 4 or above, and past tutorial
        // stage 11.
        if (SaveData.instance.currentEvent == FarmEventEnum.none && SaveData.instance.level >= 4)
        {
            if (SaveData.instance.tutorialStage > 11)
            {
                var awayTime = GameServer.ServerTime - SaveData.instance.timeStamp;
                float dist = (float)awayTime.TotalHours;
                // The chance grows with hours away and approaches 1: for example, 10 hours gives 1
                // - exp(-0.00974 * 10 * 3), which is about 0.25.
                float ProcessChance = 1 - Mathf.Exp(-0.00974f * dist * 3.0f);
                if (UnityEngine.Random.value <= ProcessChance)
                {
                    // Integer Random.Range excludes its upper bound, so this casts a value from 1
                    // to 5 to FarmEventEnum.
                    SaveData.instance.currentEvent = (FarmEventEnum)UnityEngine.Random.Range(1, 6);
                    switch (SaveData.instance.currentEvent)
                    {
                        case FarmEventEnum.rain:
                            // With the sunny item there is a 50% chance of preventing rain, and a
                            // separate 12.5% roll that breaks the item whether or not the rain was
                            // prevented.
                            if (SaveData.instance.HasItem(FarmItem.sunny))
                            {
                                if (UnityEngine.Random.value > 0.50f)
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("rainPrevented" + SnowPlacer.CharSuffix));
                                    SaveData.instance.currentEvent = FarmEventEnum.none;
                                }
                                else
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("rain"));
                                    rain.SetActive(true);
                                }
                                // This break roll runs only inside the sunny-item branch, so a
                                // player without the item never loses it here.
                                if (UnityEngine.Random.value < 0.125f)
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("sunnyBroken" + SnowPlacer.CharSuffix));
                                    SaveData.instance.RemoveItem(FarmItem.sunny);
                                }
                            }
                            else
                            {
                                FarmController.LogTab(TextLocalization.Language.text("rain"));
                                rain.SetActive(true);
                            }
                            break;
                        case FarmEventEnum.snow:
                            if (SaveData.instance.HasItem(FarmItem.sunny))
                            {
                                if (UnityEngine.Random.value > 0.50f)
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("snowPrevented" + SnowPlacer.CharSuffix));
                                    SaveData.instance.currentEvent = FarmEventEnum.none;
                                }
                                else
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("snow" + SnowPlacer.CharSuffix));
                                    snow.SetActive(true);
                                }
                                if (UnityEngine.Random.value < 0.125f)
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("sunnyBroken" + SnowPlacer.CharSuffix));
                                    SaveData.instance.RemoveItem(FarmItem.sunny);
                                }
                            }
                            else
                            {
                                FarmController.LogTab(TextLocalization.Language.text("snow"));
                                snow.SetActive(true);
                            }
                            break;
                        case FarmEventEnum.famine:
                            // The CHAR_CH character gets the 50% prevention roll even without the
                            // saving item; with both the character and the item, the second
                            // condition always prevents famine.
                            if (SaveData.instance.HasItem(FarmItem.saving) || SaveData.instance.activeCharacter == "CHAR_CH")
                            {
                                if (UnityEngine.Random.value > 0.50f || (SaveData.instance.activeCharacter == "CHAR_CH" && SaveData.instance.HasItem(FarmItem.saving)))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("faminePrevented" + SnowPlacer.CharSuffix));
                                    SaveData.instance.currentEvent = FarmEventEnum.none;
                                }
                                else
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("famine" + SnowPlacer.CharSuffix));
                                }
                                // The break check needs the item itself, so CHAR_CH without the
                                // saving item never reaches the removal.
                                if (UnityEngine.Random.value < 0.125f && SaveData.instance.HasItem(FarmItem.saving))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("savingBroken" + SnowPlacer.CharSuffix));
                                    SaveData.instance.RemoveItem(FarmItem.saving);
                                }
                            }
                            else
                            {
                                FarmController.LogTab(TextLocalization.Language.text("famine" + SnowPlacer.CharSuffix));
                            }
                            break;
                        case FarmEventEnum.hygene:
                            // Same rule as famine, with CHAR_ED and the cleaner item.
                            if (SaveData.instance.HasItem(FarmItem.cleaner) || SaveData.instance.activeCharacter == "CHAR_ED")
                            {
                                if (UnityEngine.Random.value > 0.50f || (SaveData.instance.activeCharacter == "CHAR_ED" && SaveData.instance.HasItem(FarmItem.cleaner)))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("hygenePrevented" + SnowPlacer.CharSuffix));
                                    SaveData.instance.currentEvent = FarmEventEnum.none;
                                }
                                else
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("hygene" + SnowPlacer.CharSuffix));
                                }
                                if (UnityEngine.Random.value < 0.125f && SaveData.instance.HasItem(FarmItem.cleaner))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("cleanerBroken" + SnowPlacer.CharSuffix));
                                    SaveData.instance.RemoveItem(FarmItem.cleaner);
                                }
                            }
                            else
                            {
                                FarmController.LogTab(TextLocalization.Language.text("hygene" + SnowPlacer.CharSuffix));
                            }
                            break;
                        case FarmEventEnum.wolf:
                            // Same rule as famine, with CHAR_ALEX and the dog item.
                            if (SaveData.instance.HasItem(FarmItem.dog) || SaveData.instance.activeCharacter == "CHAR_ALEX")
                            {
                                if (UnityEngine.Random.value > 0.50f || (SaveData.instance.activeCharacter == "CHAR_ALEX" && SaveData.instance.HasItem(FarmItem.dog)))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("wolfPrevented" + SnowPlacer.CharSuffix));
                                    SaveData.instance.currentEvent = FarmEventEnum.none;
                                }
                                else
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("wolf" + SnowPlacer.CharSuffix));
                                }
                                if (UnityEngine.Random.value < 0.125f && SaveData.instance.HasItem(FarmItem.dog))
                                {
                                    FarmController.LogTab(TextLocalization.Language.text("dogBroken" + SnowPlacer.CharSuffix));
                                    SaveData.instance.RemoveItem(FarmItem.dog);
                                }
                            }
                            else
                            {
                                FarmController.LogTab(TextLocalization.Language.text("wolf" + SnowPlacer.CharSuffix));
                            }
                            break;
                    }

                    // Only a famine that was not prevented is timed: it blocks one of feeds slots
                    // 0 to 8 for 30 minutes.
                    if (SaveData.instance.currentEvent == FarmEventEnum.famine)
                    {
                        SaveData.instance.eventArg = UnityEngine.Random.Range(0, 9);
                        SaveData.instance.eventTime = GameServer.ServerTime.AddMinutes(30);
                    }
                }
                else
                {
                    FarmController.LogTab(TextLocalization.Language.text("noEvent" + SnowPlacer.CharSuffix));
                }
            }
        }

        // This also runs for a famine that was still active from an earlier load, restoring the
        // cross and the disabled button at the saved slot.
        if (SaveData.instance.currentEvent == FarmEventEnum.famine)
        {
            famine.SetActive(true);
            cross.enabled = true;
            cross.transform.position = feeds[SaveData.instance.eventArg].transform.position;
            feeds[SaveData.instance.eventArg].collider.enabled = false;
        }

        // Each pet with Ghost status adds 0.1 to the curse chance; for example, three ghosts give
        // a 0.3 chance, and a new curse lasts 23 hours.
        if (SaveData.instance.curse == 0)
        {
            float probability = 0;
            for (int i = 0; i < GameServer.PetList.Length; ++i)
            {
                if (GameServer.PetList[i].status == (int)SheepStatusType.Ghost)
                    probability += 0.1f;
            }
            if (UnityEngine.Random.value < probability)
            {
                FarmController.LogTab(TextLocalization.Language.text("curse" + SnowPlacer.CharSuffix));
                SaveData.instance.curse = 1;
                SaveData.instance.curseTime = GameServer.ServerTime.AddHours(23);

            }
        }
        if (SaveData.instance.curse > 0)
        {
            AddItem("devil");
        }

        // Works out minutesFed, the span since the last timestamp during which food was available;
        // the spawning coroutine uses it to slow aging.
        if (SaveData.instance.HasItem(FarmItem.food1))
        {
            if (GameServer.ServerTime >= SaveData.instance.foodExpire)
            {                
                SaveData.instance.RemoveItem(FarmItem.food1);
                FarmController.LogTab(TextLocalization.Language.text("foodBroken" + SnowPlacer.CharSuffix));
                SaveData.instance.minutesFed = 0;
                // If the food ran out after the last timestamp, only the stretch up to foodExpire
                // counts; for example, food that expired 90 minutes after the timestamp gives
                // minutesFed 90.
                if (SaveData.instance.foodExpire > SaveData.instance.timeStamp)
                {                    
                    var eatenTime = SaveData.instance.foodExpire - SaveData.instance.timeStamp;
                    SaveData.instance.minutesFed = eatenTime.TotalMinutes;
                }                
            }
            else
            {
                // Food is still valid, so the whole time away counts as fed, and the food item is
                // placed back in the scene.
                var eatenTime = GameServer.ServerTime - SaveData.instance.timeStamp;
                SaveData.instance.minutesFed = eatenTime.TotalMinutes;
                AddItem("food");
                SaveData.instance.noHarvest = true;
            }
        }
        else
        {
            SaveData.instance.minutesFed = 0;
        }

        // Runs after all event and food state above is settled, because the coroutine reads
        // currentEvent and minutesFed.
        StartCoroutine(spawning());
    }

    /// <summary>
    /// Loads the prefab from Resources under "Sheep/" and places it with a zero offset through the
    /// instance.
    /// </summary>
    public static Sheep AddSheep(string sheep)
    {
        return instance.SpawnSheep("Sheep/" + sheep);
    }

    IEnumerator spawning()
    {
        // Handles one pet per frame (see the yield at the end of the loop), aging it from saved
        // data and then spawning its model.
        for (int i = 0; i < GameServer.PetList.Length; ++i)
        {
            // Only pets with an entry in sheepJSON are aged; pets without one still spawn below
            // with their stored status.
            if (SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()] != null)
            {
                // The string must match this exact format, the same one written back below, or
                // ParseExact throws.
                DateTime birthTime = DateTime.ParseExact((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["birthtime"], "MM-dd-yyyy HH:mm:ss", System.Globalization.DateTimeFormatInfo.CurrentInfo, System.Globalization.DateTimeStyles.None);
                // Fed minutes push the birth time forward, so fed time does not count as age; the
                // shift is capped at server time and saved, so the sheep keeps it on later loads.
                if (SaveData.instance.minutesFed > 0)
                {
                    birthTime = birthTime.AddMinutes(SaveData.instance.minutesFed);
                    if (birthTime > GameServer.ServerTime)
                        birthTime = GameServer.ServerTime;
                    SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["birthtime"] = birthTime.ToString("MM-dd-yyyy HH:mm:ss");
                }
                var deltaTime = GameServer.ServerTime - birthTime;
                float age = (float)deltaTime.TotalMinutes;

                float matureTime = ShephardConfig.SheepCfg[GameServer.PetList[i].type]["growth"].AsFloat;
                // Thresholds are multiples of the config growth time: with growth 60, a sheep
                // matures at 60 minutes, turns old at 480 and becomes a ghost at 960. Checks run
                // from the largest threshold down, so each load applies at most one transition.
                if (age >= matureTime * 16 && GameServer.PetList[i].status <= (int)SheepStatusType.Sick)
                {
                    FarmController.LogTab((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("turnGhost"));
                    GameServer.PetList[i].status = (int)SheepStatusType.Ghost;
                    GameServer.petQuery(new PetQuery(PetAction.updateStatus, GameServer.PetList[i].id, GameServer.PetList[i].status), OnSheepUpdate);
                }
                else if (age >= matureTime * 8 && GameServer.PetList[i].status <= (int)SheepStatusType.Ready)
                {
                    FarmController.LogTab((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("growOld"));
                    GameServer.PetList[i].status = (int)SheepStatusType.Old;
                    GameServer.petQuery(new PetQuery(PetAction.updateStatus, GameServer.PetList[i].id, GameServer.PetList[i].status), OnSheepUpdate);
                }
                else if (age >= matureTime && GameServer.PetList[i].status == (int)SheepStatusType.Default)
                {
                    float evoChance = ShephardConfig.SheepCfg[GameServer.PetList[i].type]["evolveChance"].AsFloat;
                    int eaten = SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["eaten"].AsInt;
                    float happiness = SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["happiness"].AsFloat;
                    float health = SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["health"].AsFloat;                    
                    // Decay counts only the unfed part of the time away, at 0.015 per hour for
                    // both stats; for example, 20 unfed hours lower each by 0.3. These are local
                    // copies used only for the rolls below and are not saved.
                    var awayTime = GameServer.ServerTime - SaveData.instance.timeStamp.AddMinutes(SaveData.instance.minutesFed);
                    float dist = (float)awayTime.TotalHours;
                    if (dist > 0)
                    {
                        happiness -= dist * 0.015f;
                        health -= dist * 0.015f;
                    }

                    // Above 0.4 health, the base chance falls from rank * 0.015 toward 0, and Lerp
                    // clamps t to the range 0 to 1: rank 2 and health 1.0 give t = 0.1 and a
                    // chance of 0.027. At 0.4 or below it is Lerp(0.1, 0.4, rank * 0.1): rank 2
                    // gives 0.16.
                    float sickChance = 1.0f;
                    if (health > 0.4f)
                        sickChance = Mathf.Lerp(ShephardConfig.SheepCfg[GameServer.PetList[i].type]["rank"].AsFloat * 0.015f, 0, (health - 0.4f) / 6.0f);
                    else
                        sickChance = Mathf.Lerp(0.1f, 0.4f, ShephardConfig.SheepCfg[GameServer.PetList[i].type]["rank"].AsFloat * (0.1f));
                    // Any of these four active events adds 0.1; the doll and vaccine below each
                    // take away 0.1, and each has its own small chance to break.
                    if (SaveData.instance.currentEvent == FarmEventEnum.hygene ||
                        SaveData.instance.currentEvent == FarmEventEnum.wolf ||
                        SaveData.instance.currentEvent == FarmEventEnum.snow ||
                        SaveData.instance.currentEvent == FarmEventEnum.rain)
                        sickChance += 0.1f;
                    if (SaveData.instance.HasItem(FarmItem.doll))
                    {
                        sickChance -= 0.1f;
                        if (UnityEngine.Random.value < 0.025f)
                        {
                            FarmController.LogTab(TextLocalization.Language.text("dollBroken"));
                            SaveData.instance.RemoveItem(FarmItem.doll);
                        }
                    }
                    if (SaveData.instance.HasItem(FarmItem.vaccine))
                    {
                        sickChance -= 0.1f;                       
                        if (UnityEngine.Random.value < 0.0125f)
                        {
                            FarmController.LogTab(TextLocalization.Language.text("vaccineBroken"));
                            SaveData.instance.RemoveItem(FarmItem.vaccine);
                        }
                    }
                    if (UnityEngine.Random.value < sickChance)
                    {
                        GameServer.PetList[i].status = (int)SheepStatusType.Sick;
                        FarmController.LogTab((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("getSick"));
                    }
                    else
                    {
                        GameServer.PetList[i].status = (int)SheepStatusType.Ready;
                        FarmController.LogTab((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("growUp"));
                        ShepherdMission.AddGrow();
                    }
                    // The status change goes to the server as well as to the local PetList entry.
                    GameServer.petQuery(new PetQuery(PetAction.updateStatus, GameServer.PetList[i].id, GameServer.PetList[i].status), OnSheepUpdate);

                    // The chance rises with happiness above 0.4 and falls below it: evolveChance
                    // 0.1 with happiness 0.7 gives 0.1 + 0.3 * 0.66667, which is 0.3. A config
                    // evolveChance of 0 turns evolving off whatever the happiness.
                    if (evoChance > 0 && UnityEngine.Random.value < evoChance + ((happiness - 0.4f) * 0.66667f))
                    {
                        // The pet's type is replaced by the config "evolve" entry, so the model
                        // chosen below already uses the new type.
                        GameServer.PetList[i].type = (string)ShephardConfig.SheepCfg[GameServer.PetList[i].type]["evolve"];
                        GameServer.petQuery(new PetQuery(PetAction.updateType, GameServer.PetList[i].id, GameServer.PetList[i].type), OnSheepUpdate);
                        FarmController.LogTab((string)SaveData.instance.sheepJSON[GameServer.PetList[i].id.ToString()]["sheepName"] + TextLocalization.Language.text("evoleTo").Replace("NN", TextLocalization.Language.text(GameServer.PetList[i].type)));
                        ShepherdMission.AddEvolve();
                    }
                }
            }
            // Status decides the prefab: Default uses the type's "child" model, Old and Ghost use
            // fixed prefab names, and every other status uses the type itself.
            string model = GameServer.PetList[i].type;
            switch (GameServer.PetList[i].status)
            {
                case (int)SheepStatusType.Default: 
                    model = (string)ShephardConfig.SheepCfg[model]["child"];
                    break;
                case (int)SheepStatusType.Old:
                    model = "ZZ00999";
                    break;
                case (int)SheepStatusType.Ghost:
                    model = "ZZ00994"; //Ghost
                    break;
            }
            // Each sheep takes the next entry of the shared spawnPoint cycle as its offset.
            Sheep NewSheep = SpawnSheep("Sheep/" + model, spawnPoint);
            SaveData.instance.AddSheep(NewSheep, GameServer.PetList[i].id);
            // Any status above Max gets GoToHell right after spawning.
            if (GameServer.PetList[i].status > (int)SheepStatusType.Max)
            {
                NewSheep.GoToHell();
            }
            yield return null;
        }
        // Counts the event that is active for this load in eventOccurred, indexed by its enum
        // value.
        if (SaveData.instance.currentEvent != FarmEventEnum.none)
            SaveData.instance.eventOccurred[(int)SaveData.instance.currentEvent]++;
        // Only a famine carries over to later loads; other events last only while this scene is
        // loaded.
        if (SaveData.instance.currentEvent != FarmEventEnum.famine)
            SaveData.instance.currentEvent = FarmEventEnum.none;
        // Items are placed after all sheep, and the cleaner and dog also advance the shared
        // spawnPoint cycle.
        if (SaveData.instance.HasItem(FarmItem.doll))
            AddItem("doll");
        if (SaveData.instance.HasItem(FarmItem.dog))
            AddItem("dog");
        if (SaveData.instance.HasItem(FarmItem.cleaner))
            AddItem("cleaner");
        if (SaveData.instance.HasItem(FarmItem.vaccine))
            vaccine.SetActive(true);
        if (SaveData.instance.HasItem(FarmItem.sunny))
            sunnyDoll.SetActive(true);
        if (SaveData.instance.HasItem(FarmItem.saving))
            savingplan.SetActive(true);

        FarmController.instance.UpdateLocalNotifications();


        // Once past tutorial stage 11, a new mission is generated only when none is set, which
        // resets its progress.
        if (SaveData.instance.tutorialStage > 11)
        {
            if (SaveData.instance.currentMission == ShepherdMissionEnum.NA)
            {
                SaveData.instance.currentMission = ShepherdMission.Generate();
                SaveData.instance.missionProgress = 0;
            }
        }

        if (SaveData.instance.tutorialStage > 11)
        {
            var prefix = "tut";
            // Range(0, 10) picks a dialog key from tut0 to tut9 plus the character suffix.
            var index = UnityEngine.Random.Range(0, 10);
            DialogWindow.Add(TextLocalization.Language.dialog(prefix + index + SnowPlacer.CharSuffix, null));
        }
        // Saves after every status, birth time, event and mission change made in Start and in this
        // coroutine.
        SaveData.save();
    }

    void OnSheepUpdate(string error, string message)
    {
    }

    Sheep SpawnSheep(string sheepname)
    {
        return SpawnSheep(sheepname, Vector2.zero);
    }

    /// <summary>
    /// The target is the spawner position plus the offset plus a random point within spawnRadius;
    /// the sheep is first placed at the spawner, then moved to the position
    /// TouchBackground.ClosestMovableNonStack returns for that target.
    /// </summary>
    Sheep SpawnSheep(string sheepname, Vector2 offset)
    {
        var randomDelta = UnityEngine.Random.insideUnitCircle * spawnRadius + offset;
        randomDelta = randomDelta + new Vector2(transform.position.x, transform.position.y);

        var NewSheep = (GameObject.Instantiate(Resources.Load(sheepname)) as GameObject).GetComponent<Sheep>();
        NewSheep.transform.position = transform.position;
        var landSpace = TouchBackground.ClosestMovableNonStack(NewSheep.draggable, new Vector3(randomDelta.x, randomDelta.y, transform.position.z), 0.4f, 5, true);
        NewSheep.transform.position = new Vector3(landSpace.x, landSpace.y, transform.position.z);
        sheeps.Add(NewSheep);
        return NewSheep;
    }

    /// <summary>
    /// Food and doll use fixed offsets from the spawner; every other item name consumes the next
    /// spawnPoint, shifting where later sheep land. Each item also gets up to one unit of random
    /// scatter.
    /// </summary>
    public static void AddItem(string ItemName)
    {
        var randomDelta = UnityEngine.Random.insideUnitCircle;
        randomDelta = randomDelta + new Vector2(instance.transform.position.x, instance.transform.position.y);
        if (ItemName == "food")
        {
            randomDelta += new Vector2(-4, 2);
        }
        else if (ItemName == "doll")
        {
            randomDelta += new Vector2(-2, -2);
        }
        else
        {
            randomDelta += instance.spawnPoint;
        }
        // The prefab path is "Item/" plus the name, so ItemName must match a resource under that
        // folder.
        var NewItem = (GameObject.Instantiate(Resources.Load("Item/" + ItemName)) as GameObject);
        NewItem.transform.position = new Vector3(randomDelta.x, randomDelta.y, instance.transform.position.z);
    }

    public static Feed AddFeed(string feedID)
    {
        // Feed lands near the camera rather than the spawner, within feedSpawnRad, and keeps the
        // spawner's z.
        var randomDelta = UnityEngine.Random.insideUnitCircle *instance.feedSpawnRad;
        randomDelta = randomDelta + new Vector2(instance.CamTrans.position.x, instance.CamTrans.position.y);

        var NewFeed = (GameObject.Instantiate(Resources.Load("Feed/" + feedID)) as GameObject).GetComponent<Feed>();
        NewFeed.transform.position = new Vector3(randomDelta.x, randomDelta.y, instance.transform.position.z);
        return NewFeed;
    }

}
