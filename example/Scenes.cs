// Stands in for the Unity scene files: 0 boot, 1 audio, 2 farm, 3 farm for a first game.
using UnityEngine;

/// <summary>
/// Registers a builder for each scene index with EngineHost. The farm and tutorial scenes share
/// Farm.Build.
/// </summary>
static class Scenes
{
    public static void Register()
    {
        EngineHost.RegisterScene(0, "boot", Boot);
        EngineHost.RegisterScene(1, "audio", Audio);
        EngineHost.RegisterScene(2, "farm", Farm.Build);
        EngineHost.RegisterScene(3, "tutorial", Farm.Build);
    }

    // The UI root: its camera sits at the screen's centre, so UI world units are screen pixels.
    public static GameObject UiRoot()
    {
        // The root is made with Make.Root, so it stays inactive until Make.Activate.
        GameObject root = Make.Root("UI Root");
        // The layer is set before the camera is made, so that Go copies it to the camera.
        root.layer = Make.UiLayer;
        GameObject cam = Make.Go(root, "UICamera", EngineHost.ScreenWidth / 2f, EngineHost.ScreenHeight / 2f);
        // The camera is pulled back 10 units, so the UI, which sits at the root's z of 0, is in
        // front of it.
        cam.transform.position += new Vector3(0, 0, -10);
        // An orthographic size is half the view's height, so this makes the view exactly one
        // screen tall in world units.
        cam.AddComponent<Camera>().orthographicSize = EngineHost.ScreenHeight / 2f;
        cam.AddComponent<UICamera>();
        return root;
    }

    /// <summary>
    /// Builds the boot scene under two inactive roots, the init object and the UI root, and wires
    /// the ShephardInit fields along the way. The closing Make.Activate turns both roots on only
    /// after all of this is set.
    /// </summary>
    static void Boot()
    {
        GameObject init = Make.Root("ShephardInit");
        GameObject ui = UiRoot();
        ShephardInit si = init.AddComponent<ShephardInit>();
        si.logo = Make.ArtChild(init, "Logo", 0, 0);
        // Three blank sprites, named per language, for the logo.
        si.logoMat = new[] { new Sprite { name = "logo_jp" }, new Sprite { name = "logo_zh" }, new Sprite { name = "logo_en" } };
        si.errorLabel = Make.Label(ui, "ErrorLabel", 640, 40);

        GameObject loading = Make.Go(ui, "Loading");
        loading.AddComponent<Loading>().panel = LoadingPanel(ui);

        GameObject login = Make.Panel(ui, "LoginPanel");
        // Both login groups start hidden under the login panel.
        si.normalLogin = Make.Go(login, "NormalLogin", 640, 360, false);
        LoginButton(si.normalLogin, "LoginButton", 640, 300, ShephardLogin.LoginType.Normal, login);
        si.idLabel = Make.Label(si.normalLogin, "IdLabel", 640, 380);

        si.newAccount = Make.Go(login, "NewAccount", 640, 360, false);
        LoginButton(si.newAccount, "NewAccountButton", 640, 440, ShephardLogin.LoginType.Register, login);
        UIInput nameInput = Make.Input(si.newAccount, "NameInput", 560, 340);
        ShephardRegister register = Make.Button<ShephardRegister>(si.newAccount, "RegisterButton", 880, 340);
        register.mySprite = register.GetComponent<UISprite>();
        register.nameInput = nameInput;
        register.parentPanel = login;
        // Submitting the name field runs the register component's submit without a press on its
        // button.
        nameInput.onSubmit.Add(new EventDelegate(register.submit));
        // Of the two social login buttons, only the Facebook one is stored on ShephardInit.
        si.fblogin = LoginButton(si.newAccount, "FacebookButton", 500, 240, ShephardLogin.LoginType.FB, login);
        LoginButton(si.newAccount, "GoogleButton", 780, 240, ShephardLogin.LoginType.Google, login);

        // The recover panel is a hidden child of the login panel. RecoverOpenButton opens it and
        // its own close button closes it.
        GameObject recover = Make.Panel(login, "RecoverPanel", false);
        RecoverPanel rp = recover.AddComponent<RecoverPanel>();
        Make.Label(recover, "RecoverTitle", 640, 560, "recoverTitle");
        rp.id = Make.Input(recover, "RecoverId", 640, 480);
        rp.pass = Make.Input(recover, "RecoverPass", 640, 400);
        LoginButton(recover, "RecoverButton", 640, 320, ShephardLogin.LoginType.Recover, login);
        Make.Close(recover, "RecoverClose", 900, 560);
        // The lambda keeps a reference to the recover panel, so this button can show it even
        // though the panel sits outside newAccount.
        Make.Generic(si.newAccount, "RecoverOpenButton", 640, 140, () => recover.SetActive(true));

        // The three alert panels start hidden, and their buttons call ShephardInit methods.
        si.passPanel = Make.Panel(ui, "PassPanel", false);
        Make.Label(si.passPanel, "PassText", 640, 400, "passText");
        Make.Close(si.passPanel, "PassOk", 640, 300);

        si.oldVerAlert = Make.Panel(ui, "OldVerAlert", false);
        Make.Label(si.oldVerAlert, "OldVerText", 640, 400, "oldVerText");
        Make.Generic(si.oldVerAlert, "DownloadButton", 640, 300, si.DownloadNewVersion);

        si.offlineAlert = Make.Panel(ui, "OfflineAlert", false);
        Make.Label(si.offlineAlert, "OfflineText", 640, 400, "offlineText");
        Make.Generic(si.offlineAlert, "RetryButton", 640, 300, si.Restart);

        Make.Activate();
    }

    /// <summary>
    /// Every login button gets the login panel as both parentPanel and registerPanel; only the type
    /// differs.
    /// </summary>
    static ShephardLogin LoginButton(GameObject parent, string name, float x, float y, ShephardLogin.LoginType type, GameObject panel)
    {
        ShephardLogin b = Make.Button<ShephardLogin>(parent, name, x, y);
        b.type = type;
        b.parentPanel = panel;
        b.registerPanel = panel;
        return b;
    }

    public static GameObject LoadingPanel(GameObject ui)
    {
        // A hidden loading panel with a localized loading text and a 64 by 64 spinner.
        // AnimatedSprite steps the spinner through frames 1 to 8 at speed 12.
        GameObject panel = Make.Panel(ui, "LoadingPanel", false);
        Make.Label(panel, "LoadingText", 640, 360, "loading");
        AnimatedSprite spin = Make.Sprite(panel, "LoadingSpinner", 640, 300, 64, 64).gameObject.AddComponent<AnimatedSprite>();
        spin.mySprite = spin.GetComponent<UISprite>();
        spin.start = 1;
        spin.end = 8;
        spin.speed = 12;
        return panel;
    }

    // The sound device lives on across scenes; like MasterAudio, a second one is not made.
    static void Audio()
    {
        // If a MasterAudio object is already kept from an earlier load, the scene adds nothing.
        foreach (GameObject g in EngineHost.Roots)
            if (g.name == "MasterAudio") return;
        // DontDestroyOnLoad keeps the object when later scenes load.
        Object.DontDestroyOnLoad(new GameObject("MasterAudio"));
    }
}
