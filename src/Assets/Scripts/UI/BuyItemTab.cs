/*
 * Drives the shop detail tab for one chosen item in two modes. With an empty `chosenItemID`, it
 * sells the `FarmItem` in `chosenItem` for coins from the local `prices` table. Otherwise it
 * handles a catalog id whose first letter picks its category. An id already in
 * `GameServer.ItemList` is owned, and its button applies it or shows cancel instead of buying. Any
 * other id is priced by the server exchange rate that lists it as `to`. `confirmBuy` checks
 * affordability and asks for confirmation, `OnDialogue` sends the server request, and the static
 * `OnTransactionCompleted` charges locally, grants the item through `instance`, refreshes and
 * saves.
 */
using ZallaDexLogin;
using UnityEngine;

public class BuyItemTab : MonoBehaviour
{
    /// <summary>
    /// Set in `Awake`, so the static completion callback acts on the most recently awakened tab.
    /// </summary>
    public static BuyItemTab instance;

    public UILabel priceLabel;
    public UILabel itemDescription;
    public FarmItem chosenItem;
    public Collider buyButton;
    public UILabel buttonLabel;
    public GameObject gemSprite;
    public GameObject coinSprite;
    /// <summary>
    /// Only the unowned-catalog branch of `Refresh` assigns this. `confirmBuy` and
    /// `OnTransactionCompleted` read it later, so `Refresh` must have run for the current
    /// `chosenItemID` first.
    /// </summary>
    private static ExchangeRate rate;
    private static ItemCost cost;

    public string chosenItemID = "POT01";
    /// <summary>
    /// The prices pair by index with `des`, so position 0 ("doll") costs 500 and position 9
    /// ("food4") costs 2000. Both arrays are indexed by the integer value of `chosenItem`.
    /// </summary>
    private int[] prices = { 500, 1000, 1000, 1000, 1000, 1000,
                             300, 500, 1000, 2000 };

    private string[] des = { "doll",  "vaccine","sunny",  "cleaner","dog",
                             "saving","food1",  "food2", "food3",  "food4"};

    private void Awake()
    {
        instance = this;
    }

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        if (chosenItemID == string.Empty)
        {
            gemSprite.SetActive(false);
            coinSprite.SetActive(true);
            // "N0" prints the price with no decimals and with digit grouping, for example "1,000".
            priceLabel.text = prices[(int)chosenItem].ToString("N0");
            itemDescription.text = TextLocalization.Language.text(des[(int)chosenItem]);
            // An owned farm item disables the button, so it can't be bought twice.
            if (SaveData.instance.HasItem(chosenItem))
            {
                buyButton.enabled = false;
                buttonLabel.text = TextLocalization.Language.text("owned");
            }
            else
            {
                buyButton.enabled = true;
                buttonLabel.text = TextLocalization.Language.text("buy");
            }
        }
        else
        {
            itemDescription.text = TextLocalization.Language.text(chosenItemID);
            buyButton.enabled = true;
            // An owned catalog item has no price. Its button applies it, or reads "cancel" when it
            // is already the active one in its slot.
            if (GameServer.ItemList[chosenItemID] != null)
            {
                // 按鈕顯示
                gemSprite.SetActive(false);
                coinSprite.SetActive(false);
                priceLabel.text = string.Empty;
                // The first letter of the id picks the slot compared against. 'E' items are shown
                // as owned with the button disabled, and 'Q' and 'R' leave the label unchanged.
                switch (chosenItemID[0])
                {
                    case 'P':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activePot == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'T':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activeTree == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'F':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activeFence == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'G':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activeGround == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'S':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activeStatue == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'C':
                        buttonLabel.text = TextLocalization.Language.text(SaveData.instance.activeCharacter == chosenItemID ? "cancel" : "apply");
                        break;
                    case 'E':
                        buyButton.enabled = false;
                        buttonLabel.text = TextLocalization.Language.text("owned");
                        break;
                    case 'Q':
                        break;
                    case 'R':
                        break;
                }
            }
            else
            {
                // The rate's `from` currency picks the icon: "gem" shows the gem sprite, anything
                // else the coin sprite.
                rate = GetRate();
                if (rate.from == "gem")
                {
                    gemSprite.SetActive(true);
                    coinSprite.SetActive(false);
                }
                else
                {
                    gemSprite.SetActive(false);
                    coinSprite.SetActive(true);
                }
                priceLabel.text = rate.pay.ToString("N0");
                buttonLabel.text = TextLocalization.Language.text("buy");
            }
        }
    }

    /// <summary>
    /// Returns the first server rate whose `to` matches the chosen id, or `default(ExchangeRate)`
    /// when none matches.
    /// </summary>
    private ExchangeRate GetRate()
    {
        for (int i = 0; i < GameServer.ExchangeRate.Length; i++)
        {
            if (GameServer.ExchangeRate[i].to == chosenItemID)
            {
                return GameServer.ExchangeRate[i];
            }
        }
        return default(ExchangeRate);
    }

    public static void OnTransactionCompleted(string error, string message)
    {
        // Loading is hidden first. On an error nothing is charged, granted or saved.
        Loading.Hide();
        if (error == null)
        {
            if (instance.chosenItemID == string.Empty)
            {
                // The coin deduction uses the same `prices` entry that `OnDialogue` sent to the
                // server.
                SaveData.pay(new ItemCost(InGameCurrency.coin, instance.prices[(int)instance.chosenItem]));
                SaveData.instance.AddItem(instance.chosenItem);
                switch (instance.chosenItem)
                {
                    // Food sets `foodExpire` 4, 8, 12 or 16 hours after server time for `food1` to
                    // `food4`, places food, and reschedules local notifications for the new
                    // expiry.
                    case FarmItem.food1:
                        SaveData.instance.foodExpire = GameServer.ServerTime.AddHours(4f);
                        SheepSpawner.AddItem("food");
                        FarmController.instance.UpdateLocalNotifications();
                        break;
                    case FarmItem.food2:
                        SaveData.instance.foodExpire = GameServer.ServerTime.AddHours(8f);
                        SheepSpawner.AddItem("food");
                        FarmController.instance.UpdateLocalNotifications();
                        break;
                    case FarmItem.food3:
                        SaveData.instance.foodExpire = GameServer.ServerTime.AddHours(12f);
                        SheepSpawner.AddItem("food");
                        FarmController.instance.UpdateLocalNotifications();
                        break;
                    case FarmItem.food4:
                        SaveData.instance.foodExpire= GameServer.ServerTime.AddHours(16f);
                        SheepSpawner.AddItem("food");
                        FarmController.instance.UpdateLocalNotifications();
                        break;
                    case FarmItem.dog:
                        SheepSpawner.AddItem("dog");
                        break;
                    case FarmItem.cleaner:
                        SheepSpawner.AddItem("cleaner");
                        break;
                    case FarmItem.doll:
                        SheepSpawner.AddItem("doll");
                        break;
                    case FarmItem.vaccine:
                        // Vaccine, sunny and saving switch on existing spawner objects instead of
                        // adding a new farm item.
                        SheepSpawner.Vaccine.SetActive(true);
                        break;
                    case FarmItem.sunny:
                        SheepSpawner.SunnyDoll.SetActive(true);
                        break;
                    case FarmItem.saving:
                        SheepSpawner.SavingPlan.SetActive(true);
                        break;
                }
            }
            else
            {
                // The charge comes from the static `rate` filled by the last `Refresh`.
                SaveData.pay(new ItemCost(rate.from == "gem" ? InGameCurrency.gem : InGameCurrency.coin, rate.pay));
                // A newly bought catalog item is applied straight away through `SnowPlacer`. 'Q'
                // and 'R' items are only paid for.
                switch (instance.chosenItemID[0])
                {
                    case 'Q':
                        break;
                    case 'R':
                        break;
                    case 'P':
                        SnowPlacer.instance.SetPot(instance.chosenItemID, true);
                        break;
                    case 'T':
                        SnowPlacer.instance.SetTree(instance.chosenItemID, true);
                        break;
                    case 'F':
                        SnowPlacer.instance.SetFence(instance.chosenItemID, true);
                        break;
                    case 'G':
                        SnowPlacer.instance.SetGround(instance.chosenItemID, true);
                        break;
                    case 'S':
                        SnowPlacer.instance.SetStatue(instance.chosenItemID, true);
                        break;
                    case 'C':
                        SnowPlacer.instance.SetCharacter(instance.chosenItemID, true);
                        break;
                }
            }
            instance.Refresh();
            SaveData.save();
        }
    }
    /// <summary>
    /// An owned catalog item is applied at once with no cost, no dialog and no server call, and
    /// `Refresh` updates its label. Every other case builds `cost` and goes through the
    /// affordability check and confirmation.
    /// </summary>
    public void confirmBuy()
    {
        if (chosenItemID == string.Empty)
        {
            cost = new ItemCost(InGameCurrency.coin, prices[(int)chosenItem]);
        }
        else if (GameServer.ItemList[chosenItemID] != null)
        {
            switch (chosenItemID[0])
            {
                case 'P':
                    SnowPlacer.instance.SetPot(chosenItemID, true);
                    break;
                case 'T':
                    SnowPlacer.instance.SetTree(chosenItemID, true);
                    break;
                case 'F':
                    SnowPlacer.instance.SetFence(chosenItemID, true);
                    break;
                case 'G':
                    SnowPlacer.instance.SetGround(chosenItemID, true);
                    break;
                case 'S':
                    SnowPlacer.instance.SetStatue(chosenItemID, true);
                    break;
                case 'C':
                    SnowPlacer.instance.SetCharacter(chosenItemID, true);
                    break;
            }
            Refresh();
            return;
        }
        else
        {
            cost = new ItemCost(rate.from == "gem" ? InGameCurrency.gem : InGameCurrency.coin, rate.pay);
        }
        // If the item can't be afforded, a rising red message names gems or coins by the cost's
        // currency, and no dialog opens.
        if (!SaveData.canAfford(cost))
        {
            if (cost.currency == InGameCurrency.gem)
            {
                TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAffordGem"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                    new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                    new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
            }
            else
            {
                TextEffect.PlayOnQueueAndForget(TextLocalization.Language.text("cannotAfford"), 120, new Vector3(0.5f * Screen.width, 0.8f * Screen.height),
                    new TextEffectPackage(new TextColorTween(new Color(1f, 1f, 1f, 0f), new Color(1f, 0.2f, 0.2f, 1f), 3.8f), new TextScaleTween(0.3f, 1f, 3.8f), new TextPositionTween(new Vector3(0f, 50f), Vector3.zero, 3.8f)), 0.7f,
                    new TextEffectPackage(new TextColorTween(new Color(1f, 0.2f, 0.2f, 1f), new Color(1f, 0.5f, 0.5f, 0f), 3f)));
            }
            return;
        }
        // The dialog shows `cost`. `OnDialogue` runs with the player's answer.
        ConfirmationWindow.Create(TextLocalization.Language.text("confirmBuy"), cost, OnDialogue);
    }

    private void OnDialogue(bool result)
    {
        if (result)
        {
            // Loading stays shown until the static `OnTransactionCompleted` hides it.
            Loading.Show();
            if (chosenItemID == string.Empty)
            {
                // Farm items are paid through a coin spend stat query. Catalog items use an item
                // buy query for one unit, and both finish in `OnTransactionCompleted`.
                GameServer.statsQuery(new StatsQuery(StatsAction.spend, "coin", prices[(int)chosenItem]), OnTransactionCompleted);
            } else
            {
                GameServer.itemQuery(new ItemQuery(ItemAction.buy, chosenItemID, 1), OnTransactionCompleted);
            }
        }
    }
}
