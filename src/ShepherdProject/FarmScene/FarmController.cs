/*
 * Drives the farm screen through the most recently awakened instance. It copies coin, gem, level
 * and XP from the save into the HUD labels, stores the nametag setting and records the food expiry
 * time as notification text. It also opens the observe panel for a chosen sheep.
 */
using UnityEngine;
using System.Collections.Generic;
using ZallaDexLogin;

public class FarmController : MonoBehaviour
{
    public static FarmController instance;
    /// <summary>
    /// Static, and nothing here removes entries, so the list keeps growing across scenes.
    /// </summary>
    public static List<string> logs = new List<string>();
    // Stand-in for the device's local notification: when the food runs out
    public static string scheduledNotification;

    public UILabel coinLabel;
    public UILabel gemLabel;
    public UILabel levelLabel;
    public UILabel xpLabel;
    public GameObject nameTagTemplate;
    public Camera UiCamera;
    public GameObject observePanel;
    public GameObject woolShear;
    public GameObject woolShear2;
    public GameObject milk;
    public GameObject milk2;
    public GameObject petComb;
    public GameObject petHand;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        updateHUD();
        SetNameTagDisplay(SystemSettings.SettingData.instance.nametag == 1);
    }

    public static void LogTab(string text)
    {
        // Each entry is prefixed with the server time, for example "14:05 text".
        logs.Add(GameServer.ServerTime.ToString("HH:mm") + " " + text);
    }

    public void updateHUD()
    {
        coinLabel.text = SaveData.instance.coin.ToString();
        gemLabel.text = SaveData.instance.gem.ToString();
        levelLabel.text = SaveData.instance.level.ToString();
        xpLabel.text = SaveData.instance.xp.ToString();
    }

    public void SetNameTagDisplay(bool on)
    {
        // each NameTagLabel shows or hides its label from this setting
        SystemSettings.SettingData.instance.nametag = on ? 1 : 0;
    }

    public void UpdateLocalNotifications()
    {
        scheduledNotification = null;
        // Set only while food1 is owned and its expiry is still ahead of server time; otherwise it
        // stays null.
        if (SaveData.instance.HasItem(FarmItem.food1) && SaveData.instance.foodExpire > GameServer.ServerTime)
            scheduledNotification = SaveData.instance.foodExpire.ToString("MM-dd-yyyy HH:mm:ss");
    }

    public void Observe(Sheep sheep)
    {
        // subject must be set before Open, because the panel reads it in OnEnable. If the panel is
        // already active, OnEnable does not run again and the labels keep showing the previous
        // sheep.
        ObservePanel.subject = sheep;
        OpenPanelButton.Open(observePanel);
    }
}
