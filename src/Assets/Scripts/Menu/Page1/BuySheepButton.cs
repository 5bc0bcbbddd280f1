/*
 * Runs a button that buys one new sheep in one of three tiers, chosen by `type`: 400 coins (or one
 * `tickC` ticket), 1200 coins for `coin5k`, or 100 gems (or one `tickG` ticket). `checkTicket`
 * decides `useTicket` and the labels whenever the button is enabled or a purchase ends. `OnPress`
 * rejects the tap if the ranch is full or the price can't be paid, and otherwise opens a
 * confirmation. `OnDialogue` then asks the server to draw a pet, and `onPetDrawn` spawns and
 * records the sheep, deducts the same price locally, advances the tutorial and saves. Every step
 * after `checkTicket` reads the shared `useTicket` flag, so the same payment choice runs through
 * request and deduction. The class also exposes a cached static building bonus.
 */
using DarkTonic.MasterAudio;
using ZallaDexLogin;
using UnityEngine;

public class BuySheepButton : MonoBehaviour {
    public enum BuySheepEnum
    {
        coin400,
        coin5k,
        gem
    }
    public GameObject observePanel;
    public UILabel myLabel;
    public BuySheepEnum type;
    public UISprite mySprite;
    public UILabel couponCount;
    private bool useTicket;

    public GameObject[] extra;
    /// <summary>
    /// -1 marks the bonus as not yet computed, because any real value from `UpdateBonus` is 0 or
    /// more.
    /// </summary>
    private static float bonus = -1f;
    /// <summary>
    /// Computes the bonus on the first read after a reset and returns the cached value on later
    /// reads.
    /// </summary>
    public static float BuildingBonus
    {
        get
        {
            if (bonus < 0f)
            {
                UpdateBonus();
            }
            return bonus;
        }
    }
    /// <summary>
    /// Only the first building of type "BD05" counts, and the bonus is 0.015 per rank plus 0.015,
    /// so rank 2 gives 0.045. With no such building the bonus stays 0.
    /// </summary>
    public static void UpdateBonus()
    {
        bonus = 0f;
        for (int i = 0; i < GameServer.BuildList.Length; i++)
        {
            if (GameServer.BuildList[i].type == "BD05")
            {
                bonus = GameServer.BuildList[i].rank * 0.015f + 0.015f;
                return;
            }
        }
    }


    // Use this for initialization
    void Start ()
    {
        // Clears the cache so that the next read of `BuildingBonus` rescans the current building
        // list.
        bonus = -1f;
    }

    void OnEnable()
    {
        checkTicket();
        if (type == BuySheepEnum.gem)
        {
            // These two markers light for the same pot and tree pairs that raise the draw level to
            // 2 and 3 in `OnDialogue`.
            extra[0].SetActive(SaveData.instance.activePot == "POT02" && SaveData.instance.activeTree == "TREE03");
            extra[1].SetActive(SaveData.instance.activePot == "POT03" && SaveData.instance.activeTree == "TREE04");
        }

        // Opening the 400-coin button during tutorial stage 3 moves the tutorial on to stage 4.
        if (type == BuySheepEnum.coin400 && SaveData.instance.tutorialStage == 3)
        {
            SaveData.SetTutorialStage(4);
            ShepherdTutorial.instance.Load(4);
        }
    }

    /// <summary>
    /// Sets `useTicket` and the labels from the current ticket count. The gem tier looks at
    /// `ticketG` and the 400-coin tier at `ticketC`, and the 1200-coin tier never uses a ticket.
    /// </summary>
    private void checkTicket()
    {
        if (type == BuySheepEnum.gem)
        {
            if (SaveData.instance.ticketG > 0)
            {
                useTicket = true;
                myLabel.text = TextLocalization.Language.text("useTicket");
                couponCount.text = TextLocalization.Language.text("tickG") + "：" + SaveData.instance.ticketG.ToString();
            }
            else
            {
                useTicket = false;
                myLabel.text = TextLocalization.Language.text("buy");
                couponCount.text = string.Empty;
            }
        }
        else if (type == BuySheepEnum.coin400)
        {
            if (SaveData.instance.ticketC > 0)
            {
                useTicket = true;
                myLabel.text = TextLocalization.Language.text("useTicket");
                couponCount.text = TextLocalization.Language.text("tickC") + "：" + SaveData.instance.ticketC.ToString();
            }
            else
            {
                useTicket = false;
                myLabel.text = TextLocalization.Language.text("buy");
                couponCount.text = string.Empty;
            }
        }
        else // coin5k
        {
            useTicket = false;
            myLabel.text = TextLocalization.Language.text("buy");
        }
    }

    void OnPress(bool pressed)
    {
        if (pressed)
        {
            // Greys the sprite while it is held. The purchase flow only starts on release.
            mySprite.color = Color.gray;
        }
        else
        {
            mySprite.color = Color.white;
            MasterAudio.PlaySoundAndForget("Click");

            // The full-ranch check comes first, so no money or ticket check and no dialog happen
            // when there is no room.
            if (Sheep.RanchFull)
            {
                TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("tooManySheep"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                    new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                    new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
            }
            else if (type == BuySheepEnum.gem)
            {
                // When a ticket will be spent, the gem balance is not checked at all.
                if (!useTicket && !SaveData.canAfford(new ItemCost(InGameCurrency.gem, 100)))
                {
                    TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAffordGem"), 120, new Vector3(0.5f * Screen.width , 0.8f * Screen.height),
                        new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                        new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f))); 
                    return;
                }
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), OnDialogue);
            }
            else if (type == BuySheepEnum.coin400)
            {
                if (!useTicket && !SaveData.canAfford(new ItemCost(InGameCurrency.coin, 400)))
                {
                    TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                        new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                        new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f))); 
                    return;
                }
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), OnDialogue);
            }
            else
            {
                // The `coin5k` tier checks and charges 1200 coins.
                if (!useTicket && !SaveData.canAfford(new ItemCost(InGameCurrency.coin, 1200)))
                {
                    TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                        new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                        new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f))); 
                    return;
                }
                ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuySheep"), OnDialogue);
            }
        }
    }

    private void OnDialogue(bool result)
    {
        if (result)
        {
            // Every draw sends 11 first. The active character may add a second value, and that
            // array goes unchanged to `drawPet`.
            int[] dec = { 11 };
            if (SaveData.instance.activeCharacter == "CHAR_ALEX")
            {
                dec = new int[] {11,6};
            }
            else if (SaveData.instance.activeCharacter == "CHAR_ED")
            {
                dec = new int[] { 11, 7 };
            }
            else if (SaveData.instance.activeCharacter == "CHAR_CH")
            {
                dec = new int[] { 11, 8 };
            }
            if (type == BuySheepEnum.gem)
            {
                // Only the gem tier sends a level above 1: 2 or 3 for the matching pot and tree
                // pairs, and 1 for anything else.
                int level = 1;
                if (SaveData.instance.activePot == "POT02" && SaveData.instance.activeTree == "TREE03") level = 2;
                else if (SaveData.instance.activePot == "POT03" && SaveData.instance.activeTree == "TREE04") level = 3;
                if (useTicket)
                {
                    GameServer.drawPet(2, "tickG", 1, level, dec, onPetDrawn);
                }
                else
                {
                    GameServer.drawPet(2, "gem", 100, level, dec, onPetDrawn);
                }
                // The loading overlay stays up until `onPetDrawn` hides it.
                Loading.Show();
            }
            else if (type == BuySheepEnum.coin400)
            {
                if (useTicket)
                {
                    GameServer.drawPet(2, "tickC", 1, 1, dec, onPetDrawn);
                }
                else
                {
                    GameServer.drawPet(2, "coin", 400, 1, dec, onPetDrawn);
                }
                Loading.Show();
            }
            else
            {
                GameServer.drawPet(2, "coin", 1200, 1, dec, onPetDrawn);
                Loading.Show();
            }
        }
    }

    private void onPetDrawn(string error, string message)
    {
        // The overlay is hidden before the error check, so a failed draw still closes it but
        // grants and charges nothing locally.
        Loading.Hide();
        if (error != null) return;
        // The spawned sheep's kind is the "child" entry of the config for the pet type that the
        // server just returned.
        Sheep s = SheepSpawner.AddSheep((string)ShephardConfig.SheepCfg[GameServer.LastPet.type]["child"]);
        SaveData.instance.AddSheep(s, GameServer.LastPet.id);
        ObservePanel.subject = s;
        OpenPanelButton.Open(observePanel);

        // The local deduction repeats the currency and amount sent in `OnDialogue`, which relies
        // on `useTicket` being unchanged since the dialog closed.
        if (type == BuySheepEnum.gem)
        {
            if (useTicket)
            {
                SaveData.pay(new ItemCost(InGameCurrency.tickG, 1));              
            }
            else
            {
                SaveData.pay(new ItemCost(InGameCurrency.gem, 100));
            }
        }
        else if (type == BuySheepEnum.coin400)
        {
            if (useTicket)
            {
                SaveData.pay(new ItemCost(InGameCurrency.tickC, 1));
            }
            else
            {
                SaveData.pay(new ItemCost(InGameCurrency.coin, 400));
            }
        }
        else
        {
            SaveData.pay(new ItemCost(InGameCurrency.coin, 1200));
        }

        // The new stages (1, 5, 9) never equal a later test value (4, 8), so at most one of these
        // three steps fires per purchase.
        if (SaveData.instance.tutorialStage == 0)
        {
            SaveData.SetTutorialStage(1);
            ShepherdTutorial.instance.Load(1);
        }
        if (SaveData.instance.tutorialStage == 4)
        {
            SaveData.SetTutorialStage(5);
            ShepherdTutorial.instance.Load(5);
        }
        if (SaveData.instance.tutorialStage == 8)
        {
            SaveData.SetTutorialStage(9);
            ShepherdTutorial.instance.Load(9);
        }
        FarmController.instance.UpdateLocalNotifications();

        // Saves after the payment and any tutorial change, so both are stored together.
        SaveData.save();

        // A ticket count may have just reached zero, so the labels and `useTicket` are recomputed
        // for the next press.
        checkTicket();
    }
}
