/*
 * Shows and edits the sound, music, language and nametag settings. OnEnable loads the current
 * values from SettingData into the sliders and button highlights. chooseLanguage and setNametag
 * only record a pending choice and update the highlights, and applyMusic passes the slider values
 * to the sound settings. applySettings writes the choices to SettingData, reloads the local
 * language text, requests more text from the server, updates the farm's nametags and saves.
 */
using UnityEngine;

public class SysSettingPanel : MonoBehaviour {

    public UISlider soundBar;
    public UISlider musicBar;

    public UISprite[] langButtons = new UISprite[3];
    private string language;

    public UISprite[] nametagButtons = new UISprite[2];
    private int nametag;

    void OnEnable() {
        soundBar.value = SystemSettings.SettingData.instance.sfxVolume;
        musicBar.value = SystemSettings.SettingData.instance.musicVolume;
        chooseLanguage(SystemSettings.SettingData.instance.language);
        setNametag(SystemSettings.SettingData.instance.nametag);
    }

    public void chooseLanguage(string lang) {
        language = lang;

        // An unrecognized language code highlights button 0, but language still keeps the code as
        // given. For example, "jp" highlights button 1 and greys the others.
        int selection = 0;

        if(lang == "zh-tw") {
            selection = 0;
        }

        if(lang == "jp") {
            selection = 1;
        }

        if(lang == "en") {
            selection = 2;
        }

        for(int i = 0; i < langButtons.Length; i++) {
            langButtons[i].color = (selection == i) ? Color.white : Color.grey;
        }
    }

    public void setNametag(int on) {
        nametag = on;

        for(int i = 0; i < nametagButtons.Length; i++) {
            nametagButtons[i].color = (on == i) ? Color.white : Color.grey;
        }
    }

    public void applyMusic() {
        SystemSettings.SoundSettings.updateVolume(soundBar.value, musicBar.value);
    }

    public void applySettings() {
        SystemSettings.SettingData.instance.sfxVolume = soundBar.value;
        SystemSettings.SettingData.instance.musicVolume = musicBar.value;
        SystemSettings.SettingData.instance.language = language;

        SystemSettings.SoundSettings.updateVolume();

        // The language code names a TextAsset under Text/, so a code with no matching asset throws
        // here.
        TextLocalization.Language.setLanguage(((TextAsset)Resources.Load("Text/" + language)).text);
        ZallaDexLogin.GameServer.SetLang(language);
        ZallaDexLogin.GameServer.getLanguage(OnLanguageLoaded);

        SystemSettings.SettingData.instance.nametag = nametag;
        // A nametag value of 1 means the name tags are shown.
        FarmController.instance.SetNameTagDisplay(SystemSettings.SettingData.instance.nametag == 1);

        SaveData.save();
    }

    void OnLanguageLoaded(string error, string message) {
        if(error == null) {
            // If the server returns an error, its text is skipped, but the broadcast below still
            // runs so that the local text is redisplayed.
            TextLocalization.Language.appendLanguage(message);
        }

        transform.root.BroadcastMessage("UpdateLocalized", SendMessageOptions.DontRequireReceiver);
    }

    void OnDisable() {
        SystemSettings.SoundSettings.updateVolume();
    }
}
