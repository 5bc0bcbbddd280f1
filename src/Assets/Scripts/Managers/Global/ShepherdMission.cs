/*
 * Runs a single rotating mission whose state lives in SaveData.instance as currentMission and
 * missionProgress. Generate picks a random mission the player's buildings allow and announces it
 * through DialogWindow. Each Add method is called on a game event, ignores the event unless the
 * current mission matches, adds to the progress, and on reaching the target queues the completion
 * and reward dialogs. At that point it remembers the finished mission, generates the next one and
 * sets progress back to zero. When the reward dialog calls back, Rewarded looks up the remembered
 * mission and GetReward grants coins and XP and reports the coin gain to the server.
 */
using UnityEngine;
using System;
using ZallaDexLogin;

public class ShepherdMission {

    /// <summary>
    /// This field holds the mission just finished. currentMission is replaced by the next mission
    /// before the reward dialog's callback runs, and the callback carries no mission of its own.
    /// </summary>
    private static ShepherdMissionEnum missionCompleted;

    /// <summary>
    /// The method redraws until a mission passes its building checks. The coin missions have no
    /// such check, so any draw in their range ends the loop.
    /// </summary>
    public static ShepherdMissionEnum Generate() {
        while(true) {
            // Range with int arguments excludes the maximum, so the draw is 1 to 17 and 0 is never
            // picked.
            ShepherdMissionEnum mission = (ShepherdMissionEnum)UnityEngine.Random.Range(1, 18);

            // The comparison with >= treats every enum value from breed1 upward as a breed
            // mission, and all of them require a BD10 building.
            if(mission >= ShepherdMissionEnum.breed1 && !HasBuilding("BD10"))
                continue;

            if(mission == ShepherdMissionEnum.sellCheese5 && !HasBuilding("BD09"))
                continue;

            if(mission == ShepherdMissionEnum.sellYarn5 && !HasBuilding("BD08"))
                continue;

            if(mission == ShepherdMissionEnum.sellMilk10 && !HasBuilding("BD07"))
                continue;

            if(mission == ShepherdMissionEnum.sellWool10 && !HasBuilding("BD06"))
                continue;

            string reason;
            // The category is chosen from the enum's numeric order. Values up to coin5k fall in
            // the first group, then values up to evolve15, then values up to sellCheese5, and the
            // rest form the last group.
            if(mission <= ShepherdMissionEnum.coin5k) {
                reason = "coinMission";
            } else if(mission <= ShepherdMissionEnum.evolve15) {
                reason = "growMission";
            } else if(mission <= ShepherdMissionEnum.sellCheese5) {
                reason = "productMission";
            } else {
                reason = "breedMission";
            }

            // Two dialogs are queued: A059 with the localized category text, then A060 with the
            // localized text keyed by the mission's enum name.
            DialogWindow.Add(TextLocalization.Language.dialog("A059", TextLocalization.Language.text(reason), null));
            DialogWindow.Add(TextLocalization.Language.dialog("A060", TextLocalization.Language.text(mission.ToString()), null));

            return mission;
        }
    }

    /// <summary>
    /// The method scans GameServer.BuildList linearly and returns true at the first entry whose
    /// type equals the given string.
    /// </summary>
    static bool HasBuilding(string type) {
        for(int i = 0; i < GameServer.BuildList.Length; i++) {
            if(GameServer.BuildList[i].type == type) {
                return true;
            }
        }
        return false;
    }

    public static void AddCoinEarned(int coin) {
        // Only coin missions count earned coins, and NA is excluded by the strict lower bound.
        if(SaveData.instance.currentMission > ShepherdMissionEnum.NA && SaveData.instance.currentMission <= ShepherdMissionEnum.coin5k) {
            // Progress is added before the threshold test, so a single large payment can complete
            // the mission at once.
            SaveData.instance.missionProgress += coin;

            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.coin1k:
                    if(SaveData.instance.missionProgress >= 1000) {
                        // The finished mission must be stored before currentMission is overwritten
                        // below, because Rewarded reads missionCompleted later.
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        // The two strings shown in the dialog are the XP and coin amounts. They
                        // must match the GetReward(10, 50) entry in Rewarded, which is what is
                        // actually granted.
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "10", "50", new GenericCallback<bool>(Rewarded)));

                        // Generate queues its announcement dialogs after the completion and reward
                        // dialogs, so the new mission is shown last.
                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        // Any overshoot is dropped. For example, with coin2k, progress 1800 plus a
                        // payment of 300 gives 2100, the mission completes, and the next mission
                        // starts at 0.
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.coin2k:
                    if(SaveData.instance.missionProgress >= 2000) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "30", "150", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.coin3k:
                    if(SaveData.instance.missionProgress >= 3000) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "50", "250", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.coin4k:
                    if(SaveData.instance.missionProgress >= 4000) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "70", "350", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.coin5k:
                    if(SaveData.instance.missionProgress >= 5000) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "100", "500", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Each call counts one grow event. Only grow5 and grow20 react to it.
    /// </summary>
    public static void AddGrow() {
        if(SaveData.instance.currentMission == ShepherdMissionEnum.grow5 ||
           SaveData.instance.currentMission == ShepherdMissionEnum.grow20) {
            SaveData.instance.missionProgress += 1;

            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.grow5:
                    if(SaveData.instance.missionProgress >= 5) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "20", "100", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.grow20:
                    if(SaveData.instance.missionProgress >= 20) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "100", "700", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Each call counts one evolve event. Only evolve3 and evolve15 react to it.
    /// </summary>
    public static void AddEvolve() {
        if(SaveData.instance.currentMission == ShepherdMissionEnum.evolve3 ||
           SaveData.instance.currentMission == ShepherdMissionEnum.evolve15) {
            SaveData.instance.missionProgress += 1;

            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.evolve3:
                    if(SaveData.instance.missionProgress >= 3) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "60", "300", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.evolve15:
                    if(SaveData.instance.missionProgress >= 15) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "250", "1200", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The range from sellAny20 to sellCheese5 covers every sell mission. Only sellAny20 counts
    /// every item; each of the others counts only items with its own four-character prefix.
    /// </summary>
    public static void AddProductSold(string item, int count) {
        if(SaveData.instance.currentMission >= ShepherdMissionEnum.sellAny20 && SaveData.instance.currentMission <= ShepherdMissionEnum.sellCheese5) {

            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.sellAny20:
                    // For sellAny20, count is added whatever the item is. For example, progress 15
                    // plus count 6 gives 21, which reaches 20.
                    SaveData.instance.missionProgress += count;

                    if(SaveData.instance.missionProgress >= 20) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "20", "250", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.sellWool10:
                    // Substring(0, 4) requires item to be non-null and at least four characters
                    // long, or it throws. Only the item's prefix is compared.
                    if(item.Substring(0,4) == "W001") {
                        SaveData.instance.missionProgress += count;
                    }

                    // The threshold test runs even when the sold item did not match, so progress
                    // is unchanged in that case and the mission cannot complete.
                    if(SaveData.instance.missionProgress >= 10) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "30", "300", new GenericCallback<bool>(Rewarded)));
                        
                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.sellMilk10:
                    if(item.Substring(0, 4) == "P101") {
                        SaveData.instance.missionProgress += count;
                    }

                    if(SaveData.instance.missionProgress >= 10) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "45", "500", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.sellYarn5:
                    // For example, with progress 3, selling 4 items whose ID starts with "W002"
                    // raises progress to 7, which reaches 5 and completes sellYarn5.
                    if(item.Substring(0, 4) == "W002") {
                        SaveData.instance.missionProgress += count;
                    }

                    if(SaveData.instance.missionProgress >= 5) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "50", "500", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.sellCheese5:
                    if(item.Substring(0, 4) == "P102") {
                        SaveData.instance.missionProgress += count;
                    }

                    if(SaveData.instance.missionProgress >= 5) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "80", "800", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
            }
        }
    }

    public static void AddBreed() {
        // The >= test assumes the breed missions come last in the enum, so every value from breed1
        // upward counts breed events.
        if(SaveData.instance.currentMission >= ShepherdMissionEnum.breed1) {
            SaveData.instance.missionProgress += 1;

            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.breed1:
                    // Progress is already at least 1 after the increment above, so breed1
                    // completes on its first call.
                    if(SaveData.instance.missionProgress >= 1) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "15", "300", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.breed3:
                    if(SaveData.instance.missionProgress >= 3) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "60", "1200", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
                case ShepherdMissionEnum.breed5:
                    if(SaveData.instance.missionProgress >= 5) {
                        missionCompleted = SaveData.instance.currentMission;
                        DialogWindow.Add(TextLocalization.Language.dialog("A061", null));
                        DialogWindow.Add(TextLocalization.Language.dialog("A062", "120", "1800", new GenericCallback<bool>(Rewarded)));

                        SaveData.instance.currentMission = ShepherdMission.Generate();
                        SaveData.instance.missionProgress = 0;
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// The dialog's bool result is ignored, so the reward is granted whatever it holds. The amounts
    /// come from missionCompleted, and a value with no case, such as NA, grants nothing.
    /// </summary>
    static void Rewarded(bool result) {
        switch(missionCompleted) {
            case ShepherdMissionEnum.coin1k:
                GetReward(10, 50);
                break;
            case ShepherdMissionEnum.coin2k:
                GetReward(30, 150);
                break;
            case ShepherdMissionEnum.coin3k:
                GetReward(50, 250);
                break;
            case ShepherdMissionEnum.coin4k:
                GetReward(70, 350);
                break;
            case ShepherdMissionEnum.coin5k:
                GetReward(100, 500);
                break;
            case ShepherdMissionEnum.grow5:
                GetReward(20, 100);
                break;
            case ShepherdMissionEnum.grow20:
                GetReward(100, 700);
                break;
            case ShepherdMissionEnum.evolve3:
                GetReward(60, 300);
                break;
            case ShepherdMissionEnum.evolve15:
                GetReward(250, 1200);
                break;
            case ShepherdMissionEnum.sellAny20:
                GetReward(20, 250);
                break;
            case ShepherdMissionEnum.sellWool10:
                GetReward(30, 300);
                break;
            case ShepherdMissionEnum.sellMilk10:
                GetReward(45, 500);
                break;
            case ShepherdMissionEnum.sellYarn5:
                GetReward(50, 500);
                break;
            case ShepherdMissionEnum.sellCheese5:
                GetReward(80, 800);
                break;
            case ShepherdMissionEnum.breed1:
                GetReward(15, 300);
                break;
            case ShepherdMissionEnum.breed3:
                GetReward(60, 1200);
                break;
            case ShepherdMissionEnum.breed5:
                GetReward(120, 1800);
                break;
        }
    }

    /// <summary>
    /// The method adds the coins locally, sends an earn-coin stats query to the server with
    /// onUpdate as its callback, and then adds the XP.
    /// </summary>
    static void GetReward(int xp, int coin) {
        SaveData.earnCurrency(InGameCurrency.coin, coin);
        GameServer.statsQuery(new StatsQuery(StatsAction.earn, "coin", coin), onUpdate);

        SaveData.earnXp(xp);
    }

    static void onUpdate(string error, string message) {

    }

    /// <summary>
    /// Returns the current mission's target as display text, with thousands separators for the coin
    /// goals. These values must stay equal to the thresholds tested in the Add methods.
    /// </summary>
    public static string ProgressTotal {
        get {
            switch(SaveData.instance.currentMission) {
                case ShepherdMissionEnum.coin1k:
                    return "1,000";
                case ShepherdMissionEnum.coin2k:
                    return "2,000";
                case ShepherdMissionEnum.coin3k:
                    return "3,000";
                case ShepherdMissionEnum.coin4k:
                    return "4,000";
                case ShepherdMissionEnum.coin5k:
                    return "5,000";
                case ShepherdMissionEnum.grow5:
                    return "5";
                case ShepherdMissionEnum.grow20:
                    return "20";
                case ShepherdMissionEnum.evolve3:
                    return "3";
                case ShepherdMissionEnum.evolve15:
                    return "15";
                case ShepherdMissionEnum.sellAny20:
                    return "20";
                case ShepherdMissionEnum.sellWool10:
                    return "10";
                case ShepherdMissionEnum.sellMilk10:
                    return "10";
                case ShepherdMissionEnum.sellYarn5:
                    return "5";
                case ShepherdMissionEnum.sellCheese5:
                    return "5";
                case ShepherdMissionEnum.breed1:
                    return "1";
                case ShepherdMissionEnum.breed3:
                    return "3";
                case ShepherdMissionEnum.breed5:
                    return "5";
                // NA, or any value not listed, shows a target of "0".
                default:
                    return "0";
            }
        }
    }
}
