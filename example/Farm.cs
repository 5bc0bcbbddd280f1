// Stands in for the farm scene file (scenes 2 and 3): the farm world, its HUD and panels, with the inspectors' fields.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the farm scene in code. Build creates the world, the UI and the panels, then hands the
/// pieces to each other through public fields. Each private helper returns the object that later
/// steps wire in.
/// </summary>
static class Farm
{
    /// <summary>
    /// World anchors for the two play zones. The ranch and barn boxes, the tools, the sheep spawner
    /// and the barn zone's camera position are all placed from these, so moving one moves what was
    /// built around it.
    /// </summary>
    public static readonly Vector3 Ranch = new Vector3(1.85f, -9.32f, 0), Barn = new Vector3(-35.77f, -9.72f, 0);
    /// <summary>
    /// Item ids for the decoration buttons on the store's item page. Each becomes a button named
    /// "Deco_" plus the id, with the id as its itemID, laid out five to a row, so the 19 entries
    /// fill four rows.
    /// </summary>
    static readonly string[] decorations = { "POT01", "POT02", "POT03", "TREE01", "TREE02", "TREE03", "TREE04", "TREE05", "TREE06", "TREE07",
        "FENCE01", "FENCE02", "GROUND01", "STATUE01", "CHAR_ALEX", "CHAR_ED", "CHAR_CH", "EXTRA_SHEAR", "EXTRA_MILK" };

    /// <summary>
    /// Build order matters: objects are made before the fields that point at them, and the observe
    /// panel comes before the shop, whose buttons keep it. The panels come before the tutorial,
    /// which finds its sprites inside them by name.
    /// </summary>
    public static void Build()
    {
        // The world: camera, ranch and barn, trees, tools, the farm's managers.
        GameObject camGo = Make.Root("Main Camera");
        camGo.tag = "MainCamera";
        camGo.transform.position = new Vector3(Ranch.x, -8f, -10f);
        Camera cam = camGo.AddComponent<Camera>();
        // An orthographic size of 5 shows 10 world units from the bottom of the screen to the top.
        // The touch speed below is derived from it, and the zone scales repeat the same 5.
        cam.orthographicSize = 5;

        GameObject world = Make.Root("Farm");
        testSortID bgSort = Make.ArtChild(world, "Background", 0, -8).gameObject.AddComponent<testSortID>();
        BoxCollider ranch = Make.Box(Make.Go(world, "RanchArea", Ranch.x, Ranch.y), 22, 5, 20);
        BoxCollider barn = Make.Box(Make.Go(world, "BarnArea", Barn.x, Barn.y), 14, 6, 20);
        // Both stoppers share the world camera's transform; only the right-hand one, at x 10, has
        // its right flag set.
        DoorStopper left = Make.Go(world, "LeftStopper", -6, -8).AddComponent<DoorStopper>();
        DoorStopper right = Make.Go(world, "RightStopper", 10, -8).AddComponent<DoorStopper>();
        left.cam = right.cam = camGo.transform;
        right.right = true;

        TouchBackground bg = Make.Go(world, "TouchBackground").AddComponent<TouchBackground>();
        bg.worldCam = cam;
        bg.left = left;
        bg.right = right;
        // Converts a touch's pixel movement into world units. Twice the orthographic size is the
        // view's height in units, so on a 720-pixel-high screen this is 10 / 720, about 0.0139
        // units per pixel.
        bg.CamSpeed = 2f * cam.orthographicSize / EngineHost.ScreenHeight;
        bg.MaxSpeed = 30;
        // Bit mask of the sheep, feed and item layers. Host.Pressable reads this same mask to
        // decide which farm objects a touch can reach, so a farm object on a layer left out here
        // cannot be pressed.
        bg.layerMask = (1 << Make.SheepLayer) | (1 << Make.FeedLayer) | (1 << Make.ItemLayer);
        // The ranch and barn boxes made above are the areas TouchBackground is given as movable.
        bg.MovableArea = new Collider[] { ranch, barn };
        bg.UpIsRight = false; // the inspector's value: a vertical swipe switches zones (ZoneSwitcher listens to GestureVertical)

        // The UI: camera, HUD, feed bar, panels.
        GameObject ui = Scenes.UiRoot();
        // Relies on the UI root's first child carrying the UI camera, which the farm controller
        // keeps as UiCamera.
        Camera uiCam = ui.transform.GetChild(0).GetComponent<Camera>();
        GameObject loading = Make.Go(ui, "Loading");
        loading.AddComponent<Loading>().panel = Scenes.LoadingPanel(ui);

        GameObject hud = Make.Go(ui, "HUD", 640, 360);
        AspectRatioFixer fixer = Make.Sprite(hud, "HudBar", 640, 40, 1280, 80).gameObject.AddComponent<AspectRatioFixer>();
        fixer.orientation = AspectRatioFixer.orientationType.horizontal;

        FarmController fc = Make.Go(world, "FarmController").AddComponent<FarmController>();
        fc.UiCamera = uiCam;
        // The four HUD counters sit in one row at y 680, 200 apart.
        fc.coinLabel = Make.Label(hud, "CoinLabel", 200, 680);
        fc.gemLabel = Make.Label(hud, "GemLabel", 400, 680);
        fc.levelLabel = Make.Label(hud, "LevelLabel", 600, 680);
        fc.xpLabel = Make.Label(hud, "XpLabel", 800, 680);
        GameObject tags = Make.Go(ui, "NameTags", 640, 360);
        // The name tag is handed over as a template object rather than as a label.
        fc.nameTagTemplate = Make.Label(tags, "NameTag", 640, 360).gameObject;
        // Each tool is made by Tool at the ranch anchor; the controller keeps two shears and two
        // milk bottles as separate fields.
        fc.woolShear = Tool(world, "WoolShear");
        fc.woolShear2 = Tool(world, "WoolShear2");
        fc.milk = Tool(world, "MilkBottle");
        fc.milk2 = Tool(world, "MilkBottle2");
        fc.petComb = Tool(world, "PetComb");
        fc.petHand = Tool(world, "PetHand");
        // The pet hand's size curve runs from 0.9 at time 0 to 1.1 at time 1, with speed 1 around
        // base size 1.
        TweenSize pulse = fc.petHand.AddComponent<TweenSize>();
        pulse.curve = AnimationCurve.Linear(0, 0.9f, 1, 1.1f);
        pulse.speed = 1;
        pulse.baseSize = 1;

        // Panels opened from the HUD
        GameObject observe = ObservePanel(ui);
        fc.observePanel = observe;
        GameObject shop = ShopPanel(ui, observe);
        GameObject store = StorePanel(ui);
        GameObject feedBar = FeedBar(ui);
        GameObject build = BuildPanel(ui);
        GameObject mail = MailPanels(ui);
        GameObject log = LogPanel(ui);
        GameObject gallery = GalleryPanel(ui);
        GameObject rank = RankPanel(ui);
        GameObject service = ServicePanel(ui);
        GameObject settings = SettingsPanel(ui);

        // Open puts each HUD button at y 50, so the x values 100 to 1150, 150 apart, form one row.
        // The feed bar button at 400 takes its slot in that row.
        UISprite shopSprite = Open(hud, "ShopButton", 100, shop);
        UISprite storeSprite = Open(hud, "StoreButton", 250, store);
        FadeButton feedButton = Make.Button<FadeButton>(hud, "FeedBarButton", 400, 50, 140, 80);
        // FeedBar added a FadeInOut to the bar it returns; this button is given that component
        // rather than a panel to open.
        feedButton.fadeBar = feedBar.GetComponent<FadeInOut>();
        UISprite buildSprite = Open(hud, "BuildButton", 550, build);
        Open(hud, "MailButton", 700, mail);
        Open(hud, "LogButton", 850, log);
        Open(hud, "GalleryButton", 1000, gallery);
        Open(hud, "RankButton", 1150, rank);
        // The service and settings buttons sit apart at the right edge (x 1200, y 560 and 640), so
        // they are placed directly instead of through Open.
        Make.Button<OpenPanelButton>(hud, "ServiceButton", 1200, 560, 140, 80).panel = service;
        Make.Button<OpenPanelButton>(hud, "SettingsButton", 1200, 640, 140, 80).panel = settings;

        // Sheep, feeds and events
        SheepSpawner spawner = Make.Go(world, "SheepSpawner", Ranch.x, Ranch.y).AddComponent<SheepSpawner>();
        spawner.spawnRadius = 2;
        spawner.CamTrans = camGo.transform;
        spawner.feedSpawnRad = 1.5f;
        // Resources.Load returns null when no resource has that name, and the field then stays
        // null.
        spawner.sheepEmo = (GameObject)Resources.Load("SheepEmo");
        spawner.sunnyDoll = Make.ArtChild(world, "SunnyDoll", Ranch.x - 6, -7.5f, false).gameObject;
        spawner.vaccine = Make.ArtChild(world, "Vaccine", Ranch.x - 5, -7.5f, false).gameObject;
        spawner.savingplan = Make.ArtChild(world, "SavingPlan", Ranch.x - 4, -7.5f, false).gameObject;
        spawner.famine = Make.ArtChild(world, "Famine", Ranch.x, -6, false).gameObject;
        spawner.snow = Make.ArtChild(world, "Snow", Ranch.x, -6, false).gameObject;
        spawner.rain = Make.ArtChild(world, "Rain", Ranch.x, -6, false).gameObject;
        // The famine cross sits on the feed bar at the first feed button's x (240) and starts with
        // its sprite disabled.
        spawner.cross = Make.Sprite(feedBar, "FamineCross", 240, 150, 80, 80);
        spawner.cross.enabled = false;
        // Nine feed buttons, F1 to F9, run along the feed bar 100 apart: F1 at x 240 and F9 at 240
        // + 8 * 100 = 1040. Each has a name label 35 lower showing its id. The loop writes feeds 0
        // to 8, so the spawner's array must hold at least nine entries. feeds[0] is the F1 button
        // the tutorial points at.
        for (int i = 0; i < 9; i++)
        {
            BuyFeedButton f = Make.Button<BuyFeedButton>(feedBar, "FeedF" + (i + 1), 240 + i * 100, 150, 90, 90);
            f.feedID = "F" + (i + 1);
            Make.Label(feedBar, "FeedName" + (i + 1), 240 + i * 100, 115, f.feedID);
            spawner.feeds[i] = f;
        }

        GameObject servant = Make.Go(world, "Servant", Ranch.x + 3, Ranch.y);
        // On the sheep layer, the servant falls inside TouchBackground's mask, so with the box
        // collider added below Host.Pressable lists it like a sheep.
        servant.layer = Make.SheepLayer;
        Servant sv = servant.AddComponent<Servant>();
        sv.anim = servant.AddComponent<Animator>();
        sv.speed = 1;
        sv.idleTime = 2;
        sv.mask = Make.ArtChild(servant, "Mask", Ranch.x + 3, Ranch.y, false).gameObject;
        sv.draggable = servant.AddComponent<Draggable>();
        sv.draggable.sprites = new[] { Make.Art(servant) };
        Make.Box(servant, 1.2f, 1.6f);

        SnowPlacer snow = Make.Go(world, "SnowPlacer").AddComponent<SnowPlacer>();
        // Trees and bushes are split by the lines they stand on: trees at y -5.5 in p1 and bushes
        // at -12.5 in p5. The third tree, at x -33, is near the barn.
        snow.p1 = new[] { Make.ArtChild(world, "Tree1", -4, -5.5f), Make.ArtChild(world, "Tree2", 6, -5.5f), Make.ArtChild(world, "Tree3", -33, -5.5f) };
        snow.p5 = new[] { Make.ArtChild(world, "Bush1", -2, -12.5f), Make.ArtChild(world, "Bush2", 8, -12.5f) };
        // These sprites are given only names. The seven tree sprites are named TREE01 to TREE07,
        // matching the TREE ids in decorations.
        snow.xmasTree = new Sprite { name = "xmasTree" };
        snow.xmasBush = new Sprite { name = "xmasBush" };
        snow.trees = new Sprite[7];
        for (int i = 0; i < 7; i++) snow.trees[i] = new Sprite { name = "TREE0" + (i + 1) };
        snow.sakura = Make.ArtChild(world, "Sakura", 0, -5, false).gameObject;
        snow.firecracker = Make.ArtChild(world, "Firecracker", 0, -5, false).gameObject;
        snow.oriFence = Make.ArtChild(world, "Fence", Ranch.x, -7f).gameObject;
        // The same feed bar button sprite that the tutorial later keeps as feedSprite.
        snow.feedbowlSprite = feedButton.GetComponent<UISprite>();
        snow.Alex = Make.ArtChild(world, "Alex", Ranch.x + 5, -8, false).gameObject;
        snow.Edward = Make.ArtChild(world, "Edward", Ranch.x + 5, -8, false).gameObject;
        snow.Charlotte = Make.ArtChild(world, "Charlotte", Ranch.x + 5, -8, false).gameObject;
        // All four portraits share the spot (60, 660) on the HUD; Luna's is made without the
        // trailing false that the other three pass.
        snow.LunaPortrait = Make.Sprite(hud, "LunaPortrait", 60, 660, 80, 80).gameObject;
        snow.AlexPortrait = Make.Sprite(hud, "AlexPortrait", 60, 660, 80, 80, false).gameObject;
        snow.EdwardPortrait = Make.Sprite(hud, "EdwardPortrait", 60, 660, 80, 80, false).gameObject;
        snow.CharlottePortrait = Make.Sprite(hud, "CharlottePortrait", 60, 660, 80, 80, false).gameObject;

        // Zones: ranch, barn (up), and the building land (a swipe down once there is a barn)
        ZoneSwitcher zones = Make.Go(world, "ZoneSwitcher").AddComponent<ZoneSwitcher>();
        zones.background = bg;
        zones.Cam = new[] { cam };
        // Index 0 is the ranch view at the camera's start position, 1 is over the barn at Barn.x,
        // and 2 is the building land at (20, -30). Each zone has size 5 in ZoneScale.
        zones.ZonePosition = new[] { camGo.transform.position, new Vector3(Barn.x, -8.4f, -10), new Vector3(20, -30, -10) };
        zones.ZoneScale = new float[] { 5, 5, 5 };
        // The up button leads to the barn and the down one back to the ranch. Each names the other
        // as neigbor, and the loop below gives both the same switcher and feed bar fader.
        ZoneSwitchButton up = Make.Button<ZoneSwitchButton>(hud, "ToBarnButton", 1200, 200, 140, 80);
        ZoneSwitchButton down = Make.Button<ZoneSwitchButton>(hud, "ToRanchButton", 1200, 140, 140, 80, false);
        up.up = true;
        up.neigbor = down;
        down.neigbor = up;
        foreach (ZoneSwitchButton b in new[] { up, down })
        {
            b.switcher = zones;
            b.mySprite = b.GetComponent<UISprite>();
            b.feedBar = feedBar.GetComponent<FadeInOut>();
        }
        zones.buttons = new[] { up, down };

        // Windows above the panels
        ConfirmWindow(ui);
        GameObject dialog = Make.Button(ui, "Dialog", 640, 150, 1000, 200);
        dialog.AddComponent<DialogWindow>().label = Make.Label(dialog, "DialogText", 640, 150);

        ShepherdTutorial tut = Make.Go(world, "ShepherdTutorial").AddComponent<ShepherdTutorial>();
        tut.HUD = hud;
        tut.background = bg;
        tut.shopSprite = shopSprite;
        // Find searches a panel's subtree by object name, so these names must match those given in
        // ShopPanel, StorePanel, ObservePanel and BuildPanel. A name with no match gives null, and
        // the GetComponent call then throws. "Item_vaccine" is the name the item loop gives the
        // FarmItem value named vaccine.
        tut.buySheepSprite = Find(shop, "BuySheep400").GetComponent<UISprite>();
        tut.feedSprite = feedButton.GetComponent<UISprite>();
        tut.grassSprite = spawner.feeds[0].GetComponent<UISprite>();
        tut.itemSprite = storeSprite;
        tut.vaccineSprite = Find(store, "Item_vaccine").GetComponent<UISprite>();
        tut.sellSprite = Find(observe, "SellButton").GetComponent<UISprite>();
        tut.buildSprite = buildSprite;
        tut.buyBuildSprite = Find(build, "BuyBuildingSprite").GetComponent<UISprite>();
        tut.shopPanel = shop;
        tut.observePanel = observe;
        tut.itemPanel = store;

        Make.Activate();
    }

    /// <summary>
    /// Depth-first search that checks root before its children, in child order. It returns the
    /// first object named name, or null when the subtree has none.
    /// </summary>
    static GameObject Find(GameObject root, string name)
    {
        if (root.name == name) return root;
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject g = Find(root.transform.GetChild(i).gameObject, name);
            if (g != null) return g;
        }
        return null;
    }

    /// <summary>
    /// Tools are placed at the ranch anchor, and only their game object is kept.
    /// </summary>
    static GameObject Tool(GameObject world, string name)
    {
        return Make.ArtChild(world, name, Ranch.x, Ranch.y, false).gameObject;
    }

    /// <summary>
    /// Makes a 140 by 80 OpenPanelButton on the HUD's bottom row (y 50) for panel. It returns the
    /// button's sprite, which the tutorial keeps for the shop, store and build buttons.
    /// </summary>
    static UISprite Open(GameObject hud, string name, float x, GameObject panel)
    {
        OpenPanelButton b = Make.Button<OpenPanelButton>(hud, name, x, 50, 140, 80);
        b.panel = panel;
        return b.GetComponent<UISprite>();
    }

    /// <summary>
    /// Builds the frame each panel shares: a 1000 by 560 frame, a title at y 630 and a close button
    /// at (1110, 630). The close button is named "Close" plus the name without "Panel", so
    /// "ObservePanel" gives "CloseObserve", which ObservePanel looks up.
    /// </summary>
    static GameObject Window(GameObject ui, string name, string title)
    {
        GameObject panel = Make.Panel(ui, name, false);
        Make.Sprite(panel, name + "Frame", 640, 380, 1000, 560);
        Make.Label(panel, name + "Title", 640, 630, title);
        Make.Close(panel, "Close" + name.Replace("Panel", ""), 1110, 630);
        return panel;
    }

    static GameObject ShopPanel(GameObject ui, GameObject observe)
    {
        // Three buy-sheep buttons 240 apart at x 400, 640 and 880.
        GameObject shop = Window(ui, "ShopPanel", "shopTitle");
        BuySheep(shop, "BuySheep400", 400, BuySheepButton.BuySheepEnum.coin400, observe, "price400");
        BuySheep(shop, "BuySheep1200", 640, BuySheepButton.BuySheepEnum.coin5k, observe, "price1200");
        BuySheepButton gem = BuySheep(shop, "BuySheepGem", 880, BuySheepButton.BuySheepEnum.gem, observe, "price100gem");
        // The gem button's two bonus sprites replace the empty extra array that BuySheep gave it.
        gem.extra = new[] { Make.Sprite(shop, "GemBonusLv2", 880, 520, 60, 30, false).gameObject, Make.Sprite(shop, "GemBonusLv3", 880, 520, 60, 30, false).gameObject };
        return shop;
    }

    /// <summary>
    /// Each buy button is 200 by 200 at y 400, with its label at 280, its coupon count at 240 and a
    /// price caption at 520. extra starts empty, so buttons without bonuses hold an array with no
    /// items rather than null.
    /// </summary>
    static BuySheepButton BuySheep(GameObject shop, string name, float x, BuySheepButton.BuySheepEnum type, GameObject observe, string price)
    {
        BuySheepButton b = Make.Button<BuySheepButton>(shop, name, x, 400, 200, 200);
        b.type = type;
        b.observePanel = observe;
        b.mySprite = b.GetComponent<UISprite>();
        b.myLabel = Make.Label(shop, name + "Label", x, 280);
        b.couponCount = Make.Label(shop, name + "Coupons", x, 240);
        Make.Label(shop, name + "Price", x, 520, price);
        b.extra = new GameObject[0];
        return b;
    }

    /// <summary>
    /// The store has three pages under Pages, with the item page as the default, switched by three
    /// radio tabs. Each page gets its own buy tab component and a confirm button that calls that
    /// tab.
    /// </summary>
    static GameObject StorePanel(GameObject ui)
    {
        GameObject store = Window(ui, "StorePanel", "storeTitle");
        GameObject pages = Make.Go(store, "Pages", 640, 360);
        GameObject items = Make.Go(pages, "ItemPage", 640, 360);
        GameObject coins = Make.Go(pages, "CoinPage", 640, 360, false);
        GameObject gems = Make.Go(pages, "GemPage", 640, 360, false);
        pages.AddComponent<DefaultPanelSelect>().defaultPanel = items.transform;
        ButtonRadioSwitchPanel[] tabs = {
            Make.Button<ButtonRadioSwitchPanel>(store, "ItemTab", 300, 580, 140, 50),
            Make.Button<ButtonRadioSwitchPanel>(store, "CoinTab", 450, 580, 140, 50),
            Make.Button<ButtonRadioSwitchPanel>(store, "GemTab", 600, 580, 140, 50) };
        GameObject[] tabPages = { items, coins, gems };
        // Each tab points at its page and at the other two as siblings: tab i gets (i + 1) % 3 and
        // (i + 2) % 3, so tab 1 gets tabs 2 and 0. Only tab 0 starts on "tab_on", matching the
        // item page shown by default.
        for (int i = 0; i < 3; i++)
        {
            tabs[i].type = ButtonRadioSwitchPanel.RadioSwitchType.SetActive;
            tabs[i].mySprite = tabs[i].GetComponent<UISprite>();
            tabs[i].mySprite.spriteName = i == 0 ? "tab_on" : "tab_off";
            tabs[i].activeSprite = "tab_on";
            tabs[i].inactiveSprite = "tab_off";
            tabs[i].myTab = tabPages[i];
            tabs[i].siblings = new[] { tabs[(i + 1) % 3], tabs[(i + 2) % 3] };
        }

        BuyItemTab itemTab = items.AddComponent<BuyItemTab>();
        // Ten FarmItem values in two rows of five, 110 apart: item 7 goes to x 250 + 2 * 110 =
        // 470, y 500 - 70 = 430. Each button is named "Item_" plus the enum value's name.
        for (int i = 0; i < 10; i++)
        {
            BuyItemBut b = Make.Button<BuyItemBut>(items, "Item_" + (FarmItem)i, 250 + (i % 5) * 110, 500 - (i / 5) * 70, 100, 60);
            b.item = (FarmItem)i;
        }
        // The decorations continue the grid below the items, in rows at y 360, 290, 220 and 150.
        // The last id, index 18, lands at x 250 + 3 * 110 = 580, y 150.
        for (int i = 0; i < decorations.Length; i++)
            Make.Button<BuyItemBut>(items, "Deco_" + decorations[i], 250 + (i % 5) * 110, 360 - (i / 5) * 70, 100, 60).itemID = decorations[i];
        itemTab.itemDescription = Make.Label(items, "ItemDescription", 960, 480);
        itemTab.priceLabel = Make.Label(items, "ItemPrice", 960, 400);
        itemTab.coinSprite = Make.Sprite(items, "ItemCoinIcon", 900, 400, 30, 30).gameObject;
        itemTab.gemSprite = Make.Sprite(items, "ItemGemIcon", 900, 400, 30, 30, false).gameObject;
        // The lambda reads BuyItemTab.instance when the button is pressed, not now, so the
        // instance only has to be set by then.
        ButtonGeneric buy = Make.Generic(items, "BuyItemButton", 960, 300, () => BuyItemTab.instance.confirmBuy());
        itemTab.buyButton = buy.GetComponent<Collider>();
        itemTab.buttonLabel = Make.Label(buy.gameObject, "BuyItemLabel", 960, 300);

        BuyCoinTab coinTab = coins.AddComponent<BuyCoinTab>();
        // The tab starts at 10 gems, the cost of the first coin button. The three buttons cost 10,
        // 50 and 100 gems and sit at x 300, 450 and 600.
        coinTab.gemCost = 10;
        coinTab.priceLabel = Make.Label(coins, "CoinPrice", 960, 400);
        int[] coinCosts = { 10, 50, 100 };
        for (int i = 0; i < coinCosts.Length; i++)
            Make.Button<BuyCoinBut>(coins, "Coin" + coinCosts[i], 300 + i * 150, 450, 120, 80).gemCost = coinCosts[i];
        Make.Generic(coins, "BuyCoinButton", 960, 300, () => BuyCoinTab.instance.confirmBuy());

        BuyGemTab gemTab = gems.AddComponent<BuyGemTab>();
        // The gem tab starts on the first pack's sku.
        gemTab.sku = "shepherd2.gem.10";
        gemTab.priceLabel = Make.Label(gems, "GemPrice", 960, 400);
        string[] packs = { "10", "60", "120", "300", "600", "850" };
        // Six pack buttons in two rows of three: pack index 4 sits at x 250 + 150 = 400, y 450 -
        // 100 = 350. Each sku is the same prefix followed by the pack's text.
        for (int i = 0; i < packs.Length; i++)
            Make.Button<BuyGemBut>(gems, "Gem" + packs[i], 250 + (i % 3) * 150, 450 - (i / 3) * 100, 120, 80).sku = "shepherd2.gem." + packs[i];
        Make.Generic(gems, "BuyGemButton", 960, 300, () => BuyGemTab.instance.confirmBuy());
        return store;
    }

    /// <summary>
    /// The feed bar is a 1000 by 110 sprite driven by a FadeInOut. Build looks that component up
    /// again for the feed button and both zone buttons.
    /// </summary>
    static GameObject FeedBar(GameObject ui)
    {
        UISprite bar = Make.Sprite(ui, "FeedBar", 640, 150, 1000, 110, false);
        bar.gameObject.AddComponent<FadeInOut>().widget = bar;
        return bar.gameObject;
    }

    static GameObject ObservePanel(GameObject ui)
    {
        GameObject panel = Window(ui, "ObservePanel", "sheepTitle");
        // global:: names the component type, which shares its name with this method.
        global::ObservePanel op = panel.AddComponent<global::ObservePanel>();
        // Value labels sit at x 800, from y 560 down to 240, 40 apart. The six captions below sit
        // at x 640 on the rows from status (440) to food (240).
        op.nameLabel = Make.Label(panel, "SheepName", 800, 560);
        op.breedLabel = Make.Label(panel, "SheepBreed", 800, 520);
        op.starLabel = Make.Label(panel, "SheepStars", 800, 480);
        op.statusLabel = Make.Label(panel, "SheepStatus", 800, 440);
        op.ageLabel = Make.Label(panel, "SheepAge", 800, 400);
        op.hungerLabel = Make.Label(panel, "SheepHunger", 800, 360);
        op.healthLabel = Make.Label(panel, "SheepHealth", 800, 320);
        op.happinessLabel = Make.Label(panel, "SheepHappiness", 800, 280);
        op.foodLabel = Make.Label(panel, "SheepFood", 800, 240);
        string[] captions = { "sheepStatus", "sheepAge", "sheepHunger", "sheepHealth", "sheepHappiness", "sheepFood" };
        for (int i = 0; i < captions.Length; i++)
            Make.Label(panel, captions[i] + "Text", 640, 440 - i * 40, captions[i]);
        op.sheepSprite = SheepPicture(panel, "ObservedSheep", 400, 400);
        // CloseObserve is the close button Window made; it also becomes a tutorial button for
        // stage 1 with trigger event 2.
        TutorialButton next = Find(panel, "CloseObserve").AddComponent<TutorialButton>();
        next.tutorialStage = 1;
        next.triggerEvent = 2;
        // The sold panel is built here, as part of the observe panel's wiring, and the sell button
        // calls op.Sell.
        op.soldPanel = SoldPanel(ui);
        Make.Generic(panel, "SellButton", 400, 200, op.Sell);
        return panel;
    }

    /// <summary>
    /// Wraps a 200 by 160 sprite in a SheepSprite that keeps it; both the observe panel and the
    /// sold panel use this.
    /// </summary>
    static SheepSprite SheepPicture(GameObject parent, string name, float x, float y)
    {
        UISprite s = Make.Sprite(parent, name, x, y, 200, 160);
        SheepSprite ss = s.gameObject.AddComponent<SheepSprite>();
        ss.sprite = s;
        return ss;
    }

    static GameObject SoldPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "SoldPanel", "soldTitle");
        SoldPanel sp = panel.AddComponent<SoldPanel>();
        sp.sheepName = Make.Label(panel, "SoldName", 800, 520);
        sp.sheepBreed = Make.Label(panel, "SoldBreed", 800, 470);
        sp.priceLabel = Make.Label(panel, "SoldPrice", 800, 360);
        // Five star sprites, 40 apart from x 720 to 880. The loop writes stars 0 to 4, so the
        // array must have at least five entries.
        for (int i = 0; i < 5; i++) sp.stars[i] = Make.Sprite(panel, "SoldStar" + (i + 1), 720 + i * 40, 420, 30, 30);
        sp.sheepSprite = SheepPicture(panel, "SoldSheep", 400, 400);
        return panel;
    }

    static GameObject BuildPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "BuildPanel", "buildTitle");
        Make.Sprite(panel, "BuyBuildingSprite", 640, 300, 200, 80);
        // The build controller is made under the UI root, not inside the panel, and is handed the
        // panel.
        BuildController bc = Make.Go(ui, "BuildController").AddComponent<BuildController>();
        bc.panel = panel;
        bc.slotLabel = Make.Label(panel, "BuildSlot", 640, 450);
        return panel;
    }

    /// <summary>
    /// Builds the list panel and the reader panel. The list gets a clipped scroll area holding one
    /// mail item, which serves both as the controller's template and as its first button.
    /// </summary>
    static GameObject MailPanels(GameObject ui)
    {
        GameObject list = Window(ui, "MailPanel", "mailTitle");
        MailPanel reader = Window(ui, "MailReadPanel", "").AddComponent<MailPanel>();
        reader.subjectLabel = Make.Label(reader.gameObject, "MailSubject", 640, 560);
        reader.messageLabel = Make.Label(reader.gameObject, "MailMessage", 640, 420);
        UIPanel scroll = Make.Panel(list, "MailScroll").GetComponent<UIPanel>();
        // NGUI's clip region is an offset and a size: 900 by 460, centred on the panel.
        scroll.baseClipRegion = new Vector4(0, 0, 900, 460);
        GameObject template = Make.Button(scroll.gameObject, "MailItem", 640, 560, 800, 60);
        MailButton mb = template.AddComponent<MailButton>();
        mb.subjectLabel = Make.Label(template, "MailItemSubject", 640, 560);
        mb.readLabel = Make.Label(template, "MailItemNew", 980, 560, "mailNew");
        mb.parentPanel = list;
        mb.mailPanel = reader;
        MailController mc = list.AddComponent<MailController>();
        mc.buttonTemplate = template;
        mc.buttons = new[] { mb };
        mc.scrollView = scroll;
        return list;
    }

    static GameObject LogPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "LogPanel", "logTitle");
        panel.AddComponent<LogTab>().textlist = Make.TextList(panel, "LogList", 640, 400);
        return panel;
    }

    /// <summary>
    /// A 4 by 4 grid of gallery sheep in a 600 by 400 clip region, with five star tabs above it.
    /// </summary>
    static GameObject GalleryPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "GalleryPanel", "galleryTitle");
        UIPanel grid = Make.Panel(panel, "GalleryGrid").GetComponent<UIPanel>();
        grid.baseClipRegion = new Vector4(0, 0, 600, 400);
        global::GalleryPanel gp = grid.gameObject.AddComponent<global::GalleryPanel>();
        gp.myPanel = grid;
        for (int i = 0; i < 16; i++)
        {
            // Columns are 140 apart from x 430 and rows 95 apart from y 502, so sheep i = 5 is in
            // column 1, row 1, at (570, 407). gp.sheeps must hold at least 16 entries.
            GameObject s = Make.Button(grid.gameObject, "GallerySheep" + (i + 1), 640 - 210 + (i % 4) * 140, 360 + 142 - (i / 4) * 95, 100, 80);
            s.AddComponent<SheepSprite>().sprite = s.GetComponent<UISprite>();
            gp.sheeps[i] = s.AddComponent<GallerySheep>();
        }
        // Controller-type tabs all point at the grid and differ only by ctrlrIdx, 0 to 4.
        var stars = new ButtonRadioSwitchPanel[5];
        for (int i = 0; i < 5; i++)
        {
            stars[i] = Make.Button<ButtonRadioSwitchPanel>(panel, "Star" + (i + 1), 300 + i * 170, 590, 120, 50);
            stars[i].type = ButtonRadioSwitchPanel.RadioSwitchType.Controller;
            stars[i].mySprite = stars[i].GetComponent<UISprite>();
            stars[i].mySprite.spriteName = i == 0 ? "star_on" : "star_off"; // the first star's page shows first
            stars[i].activeSprite = "star_on";
            stars[i].inactiveSprite = "star_off";
            stars[i].myTab = grid.gameObject;
            stars[i].ctrlrIdx = i;
        }
        // Each star's siblings are the other four, made by copying the array and removing its own
        // index.
        for (int i = 0; i < 5; i++)
        {
            var others = new List<ButtonRadioSwitchPanel>(stars);
            others.RemoveAt(i);
            stars[i].siblings = others.ToArray();
        }
        return panel;
    }

    static GameObject RankPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "RankPanel", "rankTitle");
        LeaderBoardController lc = panel.AddComponent<LeaderBoardController>();
        lc.boardName = Make.Label(panel, "BoardName", 640, 580);
        lc.myRank = Make.Label(panel, "MyRank", 400, 540);
        lc.myScore = Make.Label(panel, "MyScore", 880, 540);
        lc.scrollView = Make.Panel(panel, "RankScroll").GetComponent<UIPanel>();
        lc.scrollView.baseClipRegion = new Vector4(0, 0, 800, 360);
        GameObject row = Make.Go(lc.scrollView.gameObject, "RankRow", 640, 500);
        LeaderBoardRow r = row.AddComponent<LeaderBoardRow>();
        r.rank = Make.Label(row, "RowRank", 400, 500);
        r.playerName = Make.Label(row, "RowName", 640, 500);
        r.score = Make.Label(row, "RowScore", 880, 500);
        lc.rowTemplate = row;

        // Three score keys with buttons on the left and three board types on the right, both 80
        // apart from y 500; the first button in each column is the default.
        string[] keys = { "playerLvl", "coin", "xp" };
        string[] keyNames = { "RankLevel", "RankCoin", "RankXp" };
        var keyButtons = new LeaderBoardKeyButton[3];
        for (int i = 0; i < 3; i++)
        {
            keyButtons[i] = Make.Button<LeaderBoardKeyButton>(panel, keyNames[i], 220, 500 - i * 80, 140, 60);
            keyButtons[i].key = keys[i];
            keyButtons[i].defaultButton = i == 0;
        }
        string[] boardNames = { "BoardMe", "BoardFriends", "BoardTop" };
        var boardButtons = new LeaderBoardBoardButton[3];
        for (int i = 0; i < 3; i++)
        {
            boardButtons[i] = Make.Button<LeaderBoardBoardButton>(panel, boardNames[i], 1060, 500 - i * 80, 140, 60);
            // Board button i gets the leaderboardType whose value is i, so the buttons follow that
            // enum's values 0, 1 and 2 in order.
            boardButtons[i].type = (ZallaDexLogin.leaderboardType)i;
            boardButtons[i].defaultButton = i == 0;
        }
        // This is a second loop because the neighbours can be set only once all three buttons of
        // each column exist.
        for (int i = 0; i < 3; i++)
        {
            keyButtons[i].mySprite = keyButtons[i].GetComponent<UISprite>();
            keyButtons[i].boardController = lc;
            keyButtons[i].neigbor = new[] { keyButtons[(i + 1) % 3], keyButtons[(i + 2) % 3] };
            boardButtons[i].mySprite = boardButtons[i].GetComponent<UISprite>();
            boardButtons[i].boardController = lc;
            boardButtons[i].neigbor = new[] { boardButtons[(i + 1) % 3], boardButtons[(i + 2) % 3] };
        }
        return panel;
    }

    static GameObject ServicePanel(GameObject ui)
    {
        GameObject panel = Window(ui, "ServicePanel", "serviceTitle");
        BugReportController bc = panel.AddComponent<BugReportController>();
        bc.textList = Make.TextList(panel, "ServiceList", 640, 420);
        UIInput input = Make.Input(panel, "ServiceInput", 640, 160, 800);
        BugReportInput bi = input.gameObject.AddComponent<BugReportInput>();
        bi.myController = bc;
        bi.textList = bc.textList;
        // Submitting the input calls BugReportInput.OnSubmit, which holds both the controller and
        // its text list; the controller in turn keeps the input.
        input.onSubmit.Add(new EventDelegate(bi.OnSubmit));
        bc.myInput = bi;
        return panel;
    }

    static GameObject SettingsPanel(GameObject ui)
    {
        GameObject panel = Window(ui, "SettingsPanel", "settingsTitle");
        GameObject pages = Make.Go(panel, "SettingsPages", 640, 360);
        GameObject page = Make.Go(pages, "SettingsPage", 640, 360);
        GameObject credits = Make.Go(pages, "CreditsPage", 640, 360, false);
        pages.AddComponent<DefaultPanelSelect>().defaultPanel = page.transform; // the panel opens on its settings page
        SysSettingPanel sp = page.AddComponent<SysSettingPanel>();
        Make.Label(page, "SoundText", 400, 540, "sound");
        sp.soundBar = Make.Button<UISlider>(page, "SoundSlider", 700, 540, 400, 40);
        Make.Label(page, "MusicText", 400, 470, "music");
        sp.musicBar = Make.Button<UISlider>(page, "MusicSlider", 700, 470, 400, 40);
        sp.soundBar.onChange.Add(new EventDelegate(sp.applyMusic)); // the volumes are heard while sliding
        sp.musicBar.onChange.Add(new EventDelegate(sp.applyMusic));
        // Language codes and button names are paired by index, and each button's sprite is kept in
        // sp.langButtons at the same index.
        string[] langs = { "zh-tw", "jp", "en" };
        string[] langNames = { "LangZh", "LangJp", "LangEn" };
        for (int i = 0; i < 3; i++)
        {
            LanguageButton lb = Make.Button<LanguageButton>(page, langNames[i], 450 + i * 190, 390, 160, 60);
            lb.lang = langs[i];
            sp.langButtons[i] = lb.GetComponent<UISprite>();
        }
        // The two name-tag buttons call setNametag with 0 and 1 and keep their sprites at those
        // indexes.
        sp.nametagButtons[0] = Make.Generic(page, "NametagOff", 540, 310, () => sp.setNametag(0)).GetComponent<UISprite>();
        sp.nametagButtons[1] = Make.Generic(page, "NametagOn", 740, 310, () => sp.setNametag(1)).GetComponent<UISprite>();
        Make.Generic(page, "ApplySettings", 640, 220, sp.applySettings);
        Make.Button<ButtonURL>(page, "HomepageButton", 400, 140).URL = "http://www.gamestudio.example";
        Make.Button<ButtonSound>(page, "SoundTestButton", 640, 140);
        // The credits button and the credits page's back button switch between the two pages under
        // SettingsPages.
        Make.Button<ButtonSwitchPanel>(page, "CreditsButton", 880, 140).targetPanel = credits;
        Make.Label(credits, "CreditsText", 640, 400, "Shepherd Saga 2");
        Make.Button<ButtonSwitchPanel>(credits, "CreditsBack", 640, 200).targetPanel = page;
        return panel;
    }

    /// <summary>
    /// The confirmation controller lives on its own object. Its window is a separate sprite with
    /// its own UIPanel and a BounceIn, whose curve runs from 0.6 to 1.
    /// </summary>
    static void ConfirmWindow(GameObject ui)
    {
        ConfirmationWindow cw = Make.Go(ui, "ConfirmationWindow").AddComponent<ConfirmationWindow>();
        UISprite frame = Make.Sprite(ui, "ConfirmWindow", 640, 360, 600, 360, false);
        frame.gameObject.AddComponent<UIPanel>();
        BounceIn bounce = frame.gameObject.AddComponent<BounceIn>();
        bounce.fadeInSpeed = 4;
        bounce.BounceInSpeed = 4;
        bounce.BounceCurve = AnimationCurve.Linear(0, 0.6f, 1, 1);
        GameObject w = frame.gameObject;
        cw.window = w;
        cw.description = Make.Label(w, "ConfirmText", 640, 420);
        cw.halfDes = Make.Label(w, "ConfirmHalfText", 560, 420);
        cw.priceLabel = Make.Label(w, "ConfirmPrice", 760, 420);
        cw.coin = Make.Sprite(w, "ConfirmCoin", 720, 420, 30, 30);
        cw.gem = Make.Sprite(w, "ConfirmGem", 720, 420, 30, 30);
        // Only the yes button sets confirm; the no button keeps its default.
        Make.Button<ConfirmationButton>(w, "ConfirmYes", 540, 280).confirm = true;
        Make.Button<ConfirmationButton>(w, "ConfirmNo", 740, 280);
    }
}
