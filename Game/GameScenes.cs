/*
 * Builds the game's scenes and prefabs in code, and registers each builder under a name. Register
 * only reads the store asset's count and hands builder delegates to SceneManager and Resources.
 * Node, Label and Button are the shared constructors, and scripts and NavStops later find each
 * child by the name given here, so renaming a child breaks those lookups. BuildGame assembles the
 * Game scene in a fixed order, because later steps find objects that earlier steps made.
 * Controller navigation stops are attached last, once every button they name exists.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scenes and prefabs, registered with the engine: "Load" (the loading panel), "Game" (the NGUI root
/// with the main screen, the mines and the popups) and "CoreServices" (the Locator and the services). Each object
/// has the children and components that the scripts look up or bind.
/// </summary>
public static class GameScenes
{
    public static void Register()
    {
        // Scenes get builders that return nothing, so they create their objects directly in the
        // active scene. Prefabs get builders that return the GameObject to be handed out under
        // that name.
        SceneManager.RegisterScene("Load", BuildLoad);
        SceneManager.RegisterScene("Game", BuildGame);
        Resources.RegisterPrefab("CoreServices", BuildCoreServices);
        Resources.RegisterPrefab("prefab_UnlockItem", BuildUnlockItem);
        Resources.RegisterPrefab("prefab_UpgradeItem", BuildUpgradeItem);
        // BuildDialog returns the DialogController component, so this wrapper turns it into the
        // GameObject a prefab builder must return.
        Resources.RegisterPrefab("prefab_Dialog", delegate { return BuildDialog<DialogController>("prefab_Dialog").gameObject; });
        Resources.RegisterPrefab("prefab_StoreParticle", BuildStoreParticle);
        Resources.RegisterPrefab("prefab_Score_Board_Entry", BuildScoreBoardEntry);
        // Gives one prefab name per store item type. For example, "Gold" registers
        // "prefab_StoreItem_Gold", and BuildStoreItem gives the ProfitMultiply variant its extra
        // parts.
        foreach (string type in new[] { "Time", "ProfitMultiply", "Subscription", "Gold" })
        {
            // name is declared inside the loop body, so each delegate captures its own string
            // rather than one shared variable.
            string name = "prefab_StoreItem_" + type;
            Resources.RegisterPrefab(name, delegate { return BuildStoreItem(name); });
        }
        // Registers one confirm dialog per store entry, numbered from 1. With 4 entries the names
        // are "StoreConfirm_Dialog 1" to "StoreConfirm_Dialog 4". Only name is captured, not the
        // loop counter i, which all the delegates would otherwise share and see at its final
        // value.
        for (int i = 1; i <= ProgressGameBase.GetStoreAsset().AssetData.Count; i++)
        {
            string name = "StoreConfirm_Dialog " + i;
            Resources.RegisterPrefab(name, delegate
            {
                // A store dialog is an ordinary dialog plus a CounterFX and a ParticleSpawnLoc
                // child, added after BuildDialog has wired the buttons.
                StoreDialogController dialog = BuildDialog<StoreDialogController>(name);
                dialog.gameObject.AddComponent<CounterFX>();
                Node(dialog.gameObject, "ParticleSpawnLoc");
                return dialog.gameObject;
            });
        }
    }

    /// <summary>
    /// Passing null makes a scene root. Otherwise the child takes its parent's layer, so a whole
    /// subtree built with Node shares the layer of its root.
    /// </summary>
    private static GameObject Node(GameObject parent, string name)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>
    /// Every label is its own child node, named so that scripts can look it up, with optional
    /// starting text.
    /// </summary>
    private static UILabel Label(GameObject parent, string name, string text = "")
    {
        UILabel label = Node(parent, name).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// A button is a node carrying a UISprite and a UIButton. Only when a caption is given does it
    /// get a child named "Label". Callers that need their own label object pass no caption, so the
    /// button never ends up with two "Label" children.
    /// </summary>
    private static GameObject Button(GameObject parent, string name, string caption = null)
    {
        GameObject go = Node(parent, name);
        go.AddComponent<UISprite>();
        go.AddComponent<UIButton>();
        if (caption != null)
        {
            Label(go, "Label", caption);
        }
        return go;
    }

    /// <summary> Makes the buttons under parent stops of the screen's controller navigation, in that order. </summary>
    private static void NavStops(Controllable screen, GameObject parent, params string[] buttons)
    {
        foreach (string button in buttons)
        {
            // The child is looked up by name under parent, so it must already exist. Stops are
            // added in the order listed, and that order is the one the screen's AddNavStop
            // receives.
            NavStop stop = parent.FindChild(button).AddComponent<NavStop>();
            stop.m_controllable = screen;
            screen.AddNavStop(stop);
        }
    }

    /// <summary> A popup beside the main screen, hidden, with its Animator and the back button that closes it. </summary>
    private static T Popup<T>(GameObject root, string name, string backButton) where T : ProgressGamePopupBase
    {
        // The popup is a child of the UI root, not of the main screen, so it can be hidden on its
        // own.
        GameObject go = Node(root, name);
        go.AddComponent<UIPanel>();
        go.AddComponent<Animator>();
        T popup = go.AddComponent<T>();
        // The back button calls the popup's DeactivateGameObject, which NGUI's EventDelegate
        // resolves by method name. Renaming that method would silently disconnect the button.
        Button(go, backButton, "Back").GetComponent<UIButton>().onClick.Add(new EventDelegate(popup, "DeactivateGameObject"));
        // The popup starts hidden. Whatever is linked to its side button or tab has to activate
        // it.
        go.SetActive(false);
        return popup;
    }

    private static GameObject BuildUnlockItem()
    {
        // Built as a root object with no parent. The three labels are named for the script that
        // fills them in.
        var item = new GameObject("prefab_UnlockItem");
        item.AddComponent<UIWidget>();
        Label(item, "Label Upgrade Title");
        Label(item, "Label Upgrade Description");
        Label(item, "Label Upgrade Cost");
        return item;
    }

    private static GameObject BuildUpgradeItem()
    {
        var item = new GameObject("prefab_UpgradeItem");
        item.AddComponent<UIWidget>();
        Label(item, "Label Upgrade Title");
        Label(item, "Label Upgrade Cost");
        Label(item, "Label Upgrade Denomination");
        Button(item, "Button Buy", "Buy");
        // UpgradeItem is added after its labels and Buy button, so that the children it looks up
        // are already there.
        item.AddComponent<UpgradeItem>();
        return item;
    }

    private static T BuildDialog<T>(string name) where T : DialogController
    {
        var go = new GameObject(name);
        // Sorting order 200 places the dialog panel ahead of panels with a lower order, so it
        // draws over the screen behind it.
        go.AddComponent<UIPanel>().sortingOrder = 200;
        T dialog = go.AddComponent<T>();
        // The blur background is itself a button. Its click handling, like the message, input and
        // labels, is left to the DialogController that receives these fields.
        dialog.m_backgroundBlur = Node(go, "BG Blur").AddComponent<UIButton>();
        dialog.m_messageLabel = Label(go, "Label Message");
        dialog.m_input = Label(go, "Input").gameObject.AddComponent<UIInput>();
        // The ok and cancel buttons are built with no caption, so the "Label" added next is their
        // only label and is the one stored in m_okLabel and m_cancelLabel.
        dialog.m_okButton = Button(go, "ok").GetComponent<UIButton>();
        dialog.m_okLabel = Label(dialog.m_okButton.gameObject, "Label");
        dialog.m_cancelButton = Button(go, "cancel").GetComponent<UIButton>();
        dialog.m_cancelLabel = Label(dialog.m_cancelButton.gameObject, "Label");
        // OnOk and OnCancel are bound by name, so the dialog type must provide methods with
        // exactly these names.
        dialog.m_okButton.onClick.Add(new EventDelegate(dialog, "OnOk"));
        dialog.m_cancelButton.onClick.Add(new EventDelegate(dialog, "OnCancel"));
        // A separate ControllableDialog makes ok and then cancel the controller stops, in that
        // order.
        NavStops(go.AddComponent<ControllableDialog>(), go, "ok", "cancel");
        return dialog;
    }

    private static GameObject BuildStoreParticle()
    {
        var particle = new GameObject("prefab_StoreParticle");
        particle.AddComponent<UISprite>();
        // The collision listener sits on a child named "Collider", beside an "Attractor" child.
        // Both are found by these names.
        Node(particle, "Collider").AddComponent<CollisionListener>();
        Node(particle, "Attractor");
        return particle;
    }

    /// <summary> A store item: its buy button, background and labels; a profit multiplier also counts its purchase with particles. </summary>
    private static GameObject BuildStoreItem(string name)
    {
        var item = new GameObject(name);
        Node(item, "BG").AddComponent<UISprite>();
        Label(item, "Label Value");
        Label(item, "Label Cost");
        Button(item, "Button Buy", "Buy");
        item.AddComponent<StoreItem>();
        // Only the profit multiplier gets the bouncing arrow and a CounterFXStoreConfirm. Its
        // particle prefab is fetched by the name registered in Register, with a spawn cap of 10
        // and a duration of 0.5.
        if (name == "prefab_StoreItem_ProfitMultiply")
        {
            Node(item, "Sprite arrowBouncing");
            CounterFX counter = item.AddComponent<CounterFXStoreConfirm>();
            counter.m_particlePrefab = Resources.Load("prefab_StoreParticle");
            counter.m_maxSpawnCount = 10;
            counter.m_spawnDuration = 0.5f;
        }
        return item;
    }

    private static void BuildStore(GameObject root, GameObject main)
    {
        // The main screen gets a MultiplyerUI node with a disabled TweenScale, separate from the
        // popup's own MultiplyerUI counter built further down.
        Node(main, "MultiplyerUI").AddComponent<TweenScale>().enabled = false;
        // The store popup's back button is named "Button Shop" but is captioned "Back".
        StoreController store = Popup<StoreController>(root, "popup_storeNew", "Button Shop");
        GameObject popup = store.gameObject;
        popup.AddComponent<ConfiguratorStoreDialogFXCounter>();
        Button(popup, "Button Restore", "Restore purchases");
        GameObject view = Node(popup, "ScrollView Panel");
        view.AddComponent<UIPanel>();
        view.AddComponent<UIScrollView>();
        GameObject table = Node(view, "Table");
        table.AddComponent<UITable>();
        var sections = new System.Collections.Generic.Dictionary<ItemModel.ItemType, GameObject>();
        // The four section names map to item types, with "Gold Subscription" falling through to
        // Subscription. Only the Gold Store lays its items out in a UIGrid. The other three use a
        // UITable.
        foreach (var section in new[] { "Time Multipliers", "Profit Multipliers", "Gold Subscription", "Gold Store" })
        {
            GameObject part = Node(table, section);
            Node(part, "BG").AddComponent<UISprite>();
            GameObject items = Node(part, "Item Table");
            if (section == "Gold Store")
            {
                items.AddComponent<UIGrid>();
            }
            else
            {
                items.AddComponent<UITable>();
            }
            sections.Add(section == "Time Multipliers" ? ItemModel.ItemType.Time : section == "Profit Multipliers" ? ItemModel.ItemType.Profit : section == "Gold Store" ? ItemModel.ItemType.Gold : ItemModel.ItemType.Subscription, items);
        }
        GameObject counter = Node(popup, "MultiplyerUI");
        counter.AddComponent<TweenScale>().enabled = false;
        Label(counter, "Label profitMultiplyerValue");
        Node(popup, "Attractor_anchor");
        // Every store entry's type must be one of the four mapped types, or sections[type] throws
        // a KeyNotFoundException.
        AssetStoreData data = ProgressGameBase.GetStoreAsset();
        for (int i = 0; i < data.AssetData.Count; i++)
        {
            ItemModel.ItemType type = data.AssetData[i].m_type;
            // The item object comes from the store controller by type, is reparented into its
            // section's Item Table, and is then given its index into the store data.
            GameObject go = store.InstantiateType(type, null);
            go.transform.parent = sections[type].transform;
            StoreItem item = go.GetComponent<StoreItem>();
            item.Init(data, i, store, popup.GetComponent<ConfiguratorStoreDialogFXCounter>());
            // Gold and subscription entries show their multiplier as an amount, for example 500
            // becomes "500 gold". Other entries show "x" plus the multiplier, with the hours added
            // only when positive: multiplier 2 with 4 hours shows "x2 for 4h", and with 0 hours
            // just "x2".
            go.FindChildComponent<UILabel>("Label Value").text = type == ItemModel.ItemType.Gold || type == ItemModel.ItemType.Subscription
                ? data.AssetData[i].m_multiplier + " gold" : "x" + data.AssetData[i].m_multiplier + (data.AssetData[i].m_hours > 0 ? " for " + data.AssetData[i].m_hours + "h" : "");
            go.FindChildComponent<UILabel>("Label Cost").text = data.AssetData[i].m_cost + " gold";
            // The search includes inactive children and takes the first UIButton it finds, which
            // is the item's "Button Buy". OnBuy is bound as a method, not by name.
            go.GetComponentInChildren<UIButton>(true).onClick.Add(new EventDelegate(item.OnBuy));
            // Subscription and gold items are also kept in the store's two lists. Time and profit
            // items go into neither.
            if (type == ItemModel.ItemType.Subscription)
            {
                store.m_scripChildren.Add(item);
            }
            else if (type == ItemModel.ItemType.Gold)
            {
                store.m_goldChildren.Add(item);
            }
        }
        Button(main, "Button Store", "Store");
        // The main screen's Store button is created before it is linked, since the link finds it
        // under main by name.
        SideButtonHookup.LinkButton<StoreController>(root, main, "Button Store");
    }

    /// <summary> A scroll view holding a grid, whose first child is the list's title. </summary>
    private static UIGrid ScrollList(GameObject parent, string name, string title)
    {
        GameObject view = Node(parent, name);
        view.AddComponent<UIPanel>();
        view.AddComponent<UIScrollView>();
        UIGrid grid = Node(view, "Grid").AddComponent<UIGrid>();
        // The title sits in a "Container" node made before anything else, so it is the grid's
        // first child.
        Label(Node(grid.gameObject, "Container"), "Label Title", title);
        return grid;
    }

    private static GameObject BuildCoreServices()
    {
        var services = new GameObject("CoreServices");
        // The Locator lives on the same object as the services it registers. The Scheduler is
        // added but not registered, and the Purchaser only receives the store data.
        Locator locator = services.AddComponent<Locator>();
        services.AddComponent<GameUtils.Scheduler>();
        locator.Register(services.AddComponent<PersistenceController>());
        locator.Register(services.AddComponent<SoundController>());
        services.AddComponent<Purchaser>().m_storeData = ProgressGameBase.GetStoreAsset();
        locator.Register(services.AddComponent<GooglePlayLogin>());
        locator.Register(services.AddComponent<DatabaseController>());
        locator.Register(services.AddComponent<EarningsCompetionConnect>());
        return services;
    }

    private static void BuildLoad()
    {
        // Core services are loaded before any object of the scene is made. BuildGame starts the
        // same way.
        CheckForCoreServices.LoadServices();
        var load = new GameObject("Load");
        load.AddComponent<UIPanel>();
        Label(load, "Label Loading", "Loading...");
        // LoadController is added after the loading label exists.
        load.AddComponent<LoadController>();
    }

    private static void BuildGame()
    {
        CheckForCoreServices.LoadServices();
        GameObject root = Node(null, "UI Root");
        GameObject main = Node(root, "MainScreen");
        main.AddComponent<MainMenuController>();
        GameObject funds = Node(main, "Funds");
        funds.AddComponent<UIPanel>();
        Label(funds, "Label Funds");
        Label(funds, "Label Funds Denomination");
        funds.AddComponent<CurrencyDisplay>();
        GameObject gold = Node(main, "StoreCurrency");
        Label(gold, "StoreCurrency Value Label");
        gold.AddComponent<StoreCurrencyDisplay>();
        // Each mine config in the asset gets one mine container under the main screen, in the
        // asset's order.
        foreach (MineConfigModel config in ProgressGameBase.GetMineConfigAsset().AssetData)
        {
            BuildMine(main, config);
        }
        // Order matters from here on. BuildAds runs before BuildTutorial, which links a button to
        // the WatchAdController popup. BuildProfile creates ButtonUI, which is looked up below.
        BuildWelcomeBack(root);
        BuildUnlocks(root, main);
        BuildClaimJumpers(root, main);
        BuildUpgrades(root, main);
        BuildStore(root, main);
        BuildProfile(root);
        BuildLeaderboard(root);
        BuildAds(root, main);
        BuildTutorial(root, main);
        // The GameController node carries the Update loop that drives the navigation stack.
        Node(root, "GameController").AddComponent<GameController>();
        BuildEffects(root, main);
        // The main screen's navigation is attached only after every builder has run. Each mine
        // contributes its work and buy buttons first, in mine order, and the side buttons follow.
        ControllableMainScreen screen = main.AddComponent<ControllableMainScreen>();
        foreach (ProgressController mine in main.GetComponentsInChildren<ProgressController>(true))
        {
            NavStops(screen, mine.gameObject, "Sprite Work", "Button_BuyProgressLevel");
        }
        // Some of these are not direct children of main. The x1, x10, x100 and MAX buttons sit
        // under the buy amount selector, so FindChild has to reach them there.
        NavStops(screen, main, "Button x1", "Button x10", "Button x100", "Button MAX", "Button Bonuses", "Button Claim Jumpers", "Button Upgrades",
            "Button Miners", "Button Store", "Button Watch");
        // "Button Stats" lives under ButtonUI, made by BuildProfile, not under main.
        NavStops(screen, root.FindChild("ButtonUI"), "Button Stats");
    }

    /// <summary>
    /// The game camera with its post effects (the scene camera's picture, blurred while a popup is open), the tap bonus,
    /// and the debug objects: a beam, Steam, the content stats and the progression simulation.
    /// </summary>
    private static void BuildEffects(GameObject root, GameObject main)
    {
        GameObject sceneCamera = Node(root, "Scene Camera");
        sceneCamera.AddComponent<Camera>();
        // The main camera is a separate scene root, not part of the UI root. Only the scene camera
        // sits under the UI root.
        GameObject camera = Node(null, "Main Camera");
        camera.AddComponent<Camera>();
        PostEffectsController effects = camera.AddComponent<PostEffectsController>();
        // The "Blur" effect takes its input from the post effect named "Scene", so these two names
        // must stay in step.
        effects.m_postFx = new[]
        {
            new PostFX { m_name = "Scene", m_FxType = PostFX.FxType.Filter, m_camera = sceneCamera.GetComponent<Camera>(), m_divisors = new float[] { 1, 1, 1, 1, 2, 2, 1, 1, 2, 2 } },
            new PostFX { m_name = "Blur", m_FxType = PostFX.FxType.Image, m_material = new Material(), m_divisors = new float[] { 2, 2, 4, 4, 8, 8, 1, 1, 8, 8 },
                m_inputs = new[] { new PostFX.Input { m_type = PostFX.InputType.PostFX, m_name = "Scene" } } }
        };
        // The blur animates the "_BlurAmount" uniform of the "Blur" effect from 0 to 1 over a
        // duration of 0.3. It starts disabled until something enables it.
        PostFXAnimateFloat blur = camera.AddComponent<PostFXAnimateFloat>();
        blur.m_postEffectController = effects;
        blur.m_postFXName = "Blur";
        blur.m_uniformName = "_BlurAmount";
        blur.m_from = 0f;
        blur.m_to = 1f;
        blur.duration = 0.3f;
        blur.enabled = false;

        // The tap bonus button sits on the main screen, with its ChargeBot as a child.
        GameObject tap = Button(main, "Button TapBonus", "Tap!");
        Node(tap, "ChargeBot").AddComponent<ChargeBotController>();
        tap.AddComponent<TapBonusController>();

        GameObject debug = Node(root, "Debug");
        GameObject beam = Node(debug, "Beam");
        Node(beam, "Beam Mesh").AddComponent<MeshRenderer>();
        BeamController beamController = beam.AddComponent<BeamController>();
        beamController.m_particelSystem = Node(beam, "Particles").AddComponent<ParticleSystem>();
        beamController.m_beamMaterial = new Material();
        // A chained assignment gives all three fields one AnimationCurve object, because
        // AnimationCurve is a class. Editing one of them changes the other two.
        beamController.m_scaleCurveY = beamController.m_uvTileXExpand = beamController.m_uvTileXShrink = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        Node(debug, "Steam").AddComponent<Steam>();
        Node(debug, "ContentStats").AddComponent<ContentStats>();
        GameObject planner = Node(debug, "Simulation Planner");
        Label(planner, "progress label");
        // The simulation planner gets its label before SimulationControllerBase is added.
        planner.AddComponent<SimulationControllerBase>();
    }

    /// <summary> The buy amount selector, the tutorial's hints with the copies of the buttons they point at, and their manager on the root. </summary>
    private static void BuildTutorial(GameObject root, GameObject main)
    {
        GameObject buyCount = Node(main, "prefab_OptionMenu_BuyAmount");
        buyCount.AddComponent<UIPanel>();
        BuyCountController selector = buyCount.AddComponent<BuyCountController>();
        // Option -1 is the one wired to the MAX button, and the others get "Button x" names. For
        // example, 10 gives "Button x10" captioned "x10". Each click passes its own copied value
        // to SetBuyCountOption.
        foreach (int option in new[] { 1, 10, 100, -1 })
        {
            int chosen = option;
            Button(buyCount, option < 0 ? "Button MAX" : "Button x" + option, option < 0 ? "MAX" : "x" + option).GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate { selector.SetBuyCountOption(chosen); }));
        }
        var hints = new System.Collections.Generic.Dictionary<string, GameObject>();
        // Each pair is a hint's node name and its text. Each hint becomes a hidden panel under the
        // root, stored by name in the dictionary so the button copies below can be attached to it.
        foreach (string[] hint in new[] {
            new[] { "Tutorial01_Welcome", "Welcome, miner! Tap the mine to dig." },
            new[] { "Tutorial01a-MineLVL", "Buy a level: each one digs up more." },
            new[] { "Tutorial02_Upgrades", "An upgrade is in reach!" },
            new[] { "Tutorial03-Mine_Purchase", "Enough for your next mine: buy it!" },
            new[] { "Tutorial04-1_10_100_MAX", "Choose how many levels a buy gets." },
            new[] { "Tutorial05-Miner", "Hire a manager to dig for you." },
            new[] { "Tutorial06-Ads", "Watch an ad to multiply your profit." },
            new[] { "Tutorial07-ClaimJumpers", "Claim jumpers want in: claim them for a bonus." } })
        {
            // Assigning through the indexer means that a repeated hint name would replace the
            // earlier entry rather than throw.
            hints[hint[0]] = Node(root, hint[0]);
            hints[hint[0]].AddComponent<UIPanel>();
            Label(hints[hint[0]], "Label Hint", hint[1]);
            hints[hint[0]].SetActive(false);
        }
        // The copies carry names ending in "(1)" or "Dummy", so they never clash with the real
        // buttons on the main screen that they copy.
        Button(hints["Tutorial02_Upgrades"], "Button Upgrades (1)", "Upgrades");
        GameObject buy = Button(hints["Tutorial03-Mine_Purchase"], "Button_BuyProgressLevel (1)");
        foreach (string label in new[] { "Label Buy", "Label Number To Buy", "Label Cost", "Label Denomination" })
        {
            Label(buy, label);
        }
        Button(hints["Tutorial05-Miner"], "Button Miners (1)", "Managers");
        Button(hints["Tutorial06-Ads"], "Button Watch Ad dummy", "Watch Ad");
        // This dummy is linked to the ads popup, which must already exist, because BuildAds runs
        // before BuildTutorial in BuildGame.
        SideButtonHookup.LinkButton<WatchAdController>(root, hints["Tutorial06-Ads"], "Button Watch Ad dummy");
        Button(hints["Tutorial07-ClaimJumpers"], "Button Claim Jumpers Dummy", "Claim Jumpers");
        Label(hints["Tutorial07-ClaimJumpers"], "Label Mult_Time Value Dummy");
        // TutorialManager goes on the root last, after every hint node and copy exists.
        root.AddComponent<TutorialManager>();
    }

    private static void BuildAds(GameObject root, GameObject main)
    {
        // The ads popup's back button is "Button No". Its "Button Watch" shares a name with the
        // main screen's button, but each is looked up under its own parent.
        WatchAdController ads = Popup<WatchAdController>(root, "popup_ads", "Button No");
        GameObject popup = ads.gameObject;
        Label(popup, "Label Title", "Watch an ad for a profit bonus");
        Button(popup, "Button Watch", "Watch Ad");
        Label(popup, "Timer Label");
        Node(popup, "Ads_ProgressBar").AddComponent<UISprite>();
        GameObject debug = Node(popup, "Debug");
        foreach (string network in new[] { "Sprite AdMob", "Sprite Unity", "Sprite App Lovin" })
        {
            // Each debug button's caption drops the "Sprite " prefix, for example "Sprite App
            // Lovin" becomes "App Lovin".
            Button(debug, network, network.Substring("Sprite ".Length));
        }
        // The reward popup is a separate hidden root child, driven by AdsRewardController.
        GameObject reward = Node(root, "popup_AdsReward");
        reward.AddComponent<AdsRewardController>();
        reward.SetActive(false);
        Button(main, "Button Watch", "Watch Ad");
        SideButtonHookup.LinkButton<WatchAdController>(root, main, "Button Watch");
        // The side menu's stops are the popup's Watch button and then its back button.
        NavStops(popup.AddComponent<ControllableSideMenu>(), popup, "Button Watch", "Button No");
    }

    private static void BuildProfile(GameObject root)
    {
        StatsController stats = Popup<StatsController>(root, "popup_profile", "Button Profile Back");
        GameObject popup = stats.gameObject;
        foreach (string label in new[] { "Label Badges Value", "Label Cash Value", "Label Session Earnings Value", "Label Lifetime Earnings Value",
            "Label Total Bonus Value", "Label Investors Sacrificed Value", "Label Sign In", "Label Display Name Value" })
        {
            Label(popup, label);
        }
        foreach (string button in new[] { "Button Leaderboard", "Button Achievments", "Button Reset Game", "Button Load", "Button Save",
            "Button Ledger", "Button Noti On", "Button Noti Off", "Button Noti Settings" })
        {
            // The caption drops the "Button " prefix, so "Button Reset Game" is captioned "Reset
            // Game".
            Button(popup, button, button.Substring("Button ".Length));
        }
        // These two buttons get no caption but a named label, which the scripts fill in.
        Label(Button(popup, "Button Connect"), "SignInWithGoogle");
        Label(Button(popup, "Button Display Name"), "Label Display Button", "Change Name");
        Button(popup, "Send Feedback Button", "Send Feedback").AddComponent<SendData>();
        // Each slider sits under a "Control" node, and it is the Control nodes that become
        // navigation stops below.
        Node(Node(popup, "Music Control"), "Slider Music").AddComponent<UISlider>();
        Node(Node(popup, "SFX Control"), "Slider Sound").AddComponent<UISlider>();
        Node(popup, "Notification Table").AddComponent<UITable>();
        GameObject debug = Node(popup, "DebugStuff");
        GameObject email = Button(debug, "Email Debug", "Email Debug");
        // The Email Debug button calls LogCapture's DoLogToFirebase by name, on a LogCapture added
        // to the same button.
        email.GetComponent<UIButton>().onClick.Add(new EventDelegate(email.AddComponent<LogCapture>(), "DoLogToFirebase"));
        Button(debug, "Button Set Level", "Set level").AddComponent<DebugSetLevel>();
        GameObject data = Node(debug, "Set Game Data");
        Button(data, "SetBonus", "Set state fields");
        Button(data, "SetLifeEarnings", "Set lifetime earnings");
        data.AddComponent<SetGameData>();
        GameObject ledger = Node(popup, "ScrollView Ledger Anchor");
        GameObject names = Node(ledger, "ScrollView Number Names");
        names.AddComponent<UIPanel>();
        names.AddComponent<UIScrollView>();
        Label(names, "Label Number Names");
        Label(names, "Label Number Values");
        // The ledger back button and the ledger itself both start hidden, and the ledger has its
        // own ControllableLedger.
        Button(ledger, "Button Ledger Back", "Back").SetActive(false);
        NavStops(ledger.AddComponent<ControllableLedger>(), ledger, "Button Ledger Back");
        ledger.SetActive(false);
        // The stats screen's stops run from the top controls down to the back button, in this
        // order.
        NavStops(popup.AddComponent<ControllableStats>(), popup, "Music Control", "SFX Control", "Button Connect", "Button Display Name",
            "Button Leaderboard", "Button Ledger", "Button Save", "Button Load", "Button Noti Settings", "Send Feedback Button", "Button Reset Game",
            "Button Profile Back");
        GameObject buttons = Node(root, "ButtonUI");
        // Profile toggles the stats popup instead of linking through SideButtonHookup, and its
        // ButtonUI parent is found by name in BuildGame.
        Button(buttons, "Button Stats", "Profile").GetComponent<UIButton>().onClick.Add(new EventDelegate(stats, "ToggleGameObject"));
    }

    /// <summary> The leaderboard popup with its week summary and tutorial, and the popup of one player's stats. </summary>
    private static void BuildLeaderboard(GameObject root)
    {
        GameObject popup = Popup<EarningsReportController>(root, "popup_leaderboard", "Button Earnings Back").gameObject;
        Label(popup, "Label Header Ladder");
        Label(popup, "Label Footer");
        GameObject view = Node(popup, "ScrollView ScoreBoard");
        view.AddComponent<UIPanel>();
        view.AddComponent<UIScrollView>();
        Node(view, "Table ScoreBoard").AddComponent<UITable>();
        Button(popup, "Button TestEndOfWeek", "Test end of week");
        GameObject summary = Node(popup, "Week Summary");
        foreach (string label in new[] { "Label Summary Title", "Label Summary Rank", "Label Summary Earnings", "Label Summary History" })
        {
            Label(summary, label);
        }
        // LadderSummaryController goes on the summary itself, and its Close hides the summary.
        Button(summary, "Button Summary Close", "OK").GetComponent<UIButton>().onClick.Add(new EventDelegate(summary.AddComponent<LadderSummaryController>(), "Close"));
        summary.SetActive(false);
        GameObject tutorial = Node(root, "Tutorial_Ladder");
        Label(tutorial, "Label Tutorial", "Race the players of your claim: the biggest growth of the week wins!");
        // The OK handler captures the local tutorial object and hides it directly.
        Button(tutorial, "Button Tutorial OK", "OK").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate { tutorial.SetActive(false); }));
        tutorial.SetActive(false);

        GameObject stats = Node(root, "popup_PlayerStats");
        stats.AddComponent<UIPanel>();
        foreach (string label in new[] { "Label Name", "Label UnicodeName", "Label Current Week percentage", "Label Earnings Start Value",
            "Label Earnings Current Value", "Label Timer", "Label profitMultiplyerValue", "Label Previous Rank Value", "Label Best Rank Value" })
        {
            Label(stats, label);
        }
        // The Rank and Trophies labels each get a Counter on their own object, pointed back at
        // that same label.
        foreach (UILabel counted in new[] { Label(stats, "Label Rank"), Label(Node(stats, "Trophies"), "Label Trophies Value") })
        {
            counted.gameObject.AddComponent<Counter>().m_counterLabel = counted;
        }
        GameObject active = Node(stats, "Sprite Active Miner");
        active.AddComponent<UISprite>();
        active.AddComponent<TweenColor>().enabled = false;
        Button(stats, "Button Player Stats Back", "Back");
        // PlayerStatsController is added after all its children exist, and the popup starts
        // hidden.
        stats.AddComponent<PlayerStatsController>();
        stats.SetActive(false);
    }

    /// <summary> A leaderboard card: tapped, it shows its player's stats; the board centres on the player's own. </summary>
    private static GameObject BuildScoreBoardEntry()
    {
        var card = new GameObject("prefab_Score_Board_Entry");
        card.AddComponent<UIWidget>();
        card.AddComponent<UIDragScrollView>();
        // Centring is disabled on every card. The leaderboard enables it on the card it wants to
        // centre.
        card.AddComponent<UICenterOnChild>().enabled = false;
        Label(card, "Label Place");
        Label(card, "Label Name");
        Label(card, "Label Score");
        Node(card, "Sprite Online").AddComponent<UISprite>().gameObject.SetActive(false);
        // The EarningsCard is added inline, before the delegate that targets it by name is
        // created.
        card.AddComponent<UIButton>().onClick.Add(new EventDelegate(card.AddComponent<EarningsCard>(), "ShowStats"));
        return card;
    }

    private static void BuildUpgrades(GameObject root, GameObject main)
    {
        UpgradesController upgrades = Popup<UpgradesController>(root, "popup_upgrades", "Button Upgrades Back");
        GameObject popup = upgrades.gameObject;
        // The background gets a UIDragScrollView, so dragging on it scrolls the popup.
        Node(popup, "BG").AddComponent<UIDragScrollView>();
        UIGrid cash = ScrollList(popup, "ScrollView Cash Upgrades", "Upgrades");
        UIGrid investors = ScrollList(popup, "ScrollView Investor Upgrades", "Investor Upgrades");
        GameObject buyAll = Button(popup, "Button Upgrade Buy", "Buy all");
        Label(buyAll, "Label Upgrade Cost");
        Label(buyAll, "Label Upgrade Denomination");
        NavStops(popup.AddComponent<ControllableSideMenu>(), popup, "Button Upgrade Buy", "Button Upgrades Back");
        // Each tab first hides the other list and then shows its own, through two ChangeToList
        // calls.
        Button(popup, "Button Tab Cash", "Cash").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
        {
            upgrades.ChangeToList(false, investors);
            upgrades.ChangeToList(true, cash);
        }));
        Button(popup, "Button Tab Investors", "Investors").GetComponent<UIButton>().onClick.Add(new EventDelegate(delegate
        {
            upgrades.ChangeToList(false, cash);
            upgrades.ChangeToList(true, investors);
        }));
        Button(main, "Button Upgrades", "Upgrades");
        SideButtonHookup.LinkButton<UpgradesController>(root, main, "Button Upgrades");

        ManagersController managers = Popup<ManagersController>(root, "popup_miners", "Button Miners Back");
        ScrollList(managers.gameObject, "ScrollView Managers", "Managers");
        NavStops(managers.gameObject.AddComponent<ControllableSideMenu>(), managers.gameObject, "Button Miners Back");
        // The tutorial finds these two through the Locator, with their data, before they first open.
        upgrades.m_upgradeData = ProgressGameBase.GetUpgradesAsset();
        managers.m_managersData = ProgressGameBase.GetManagerAsset();
        // Registering both controllers uses Locator.Instance, so the services loaded at the start
        // of BuildGame come before this.
        Locator.Instance.Register(upgrades);
        Locator.Instance.Register(managers);
        Button(main, "Button Miners", "Managers");
        SideButtonHookup.LinkButton<ManagersController>(root, main, "Button Miners");
    }

    private static void BuildClaimJumpers(GameObject root, GameObject main)
    {
        // The claim button's stops come before the back button. Only "Claim without reset" is
        // bound here, to OnBuyNoReset.
        InvestorsController claims = Popup<InvestorsController>(root, "popup_claimjumpers", "Button Claim Jumpers Back");
        GameObject popup = claims.gameObject;
        Label(popup, "Label Title", "Claim Jumpers");
        Node(popup, "Progress Bar Claims").AddComponent<UISlider>();
        Label(popup, "Label Progress Claims Value");
        Button(popup, "Button Jump Claims", "Claim");
        Button(popup, "Button Claim No Reset", "Claim without reset").GetComponent<UIButton>().onClick.Add(new EventDelegate(claims, "OnBuyNoReset"));
        Button(popup, "Button Debug Reset", "Debug reset").AddComponent<DebugReset>();
        NavStops(popup.AddComponent<ControllableSideMenu>(), popup, "Button Jump Claims", "Button Claim Jumpers Back");
        Button(main, "Button Claim Jumpers", "Claim Jumpers");
        SideButtonHookup.LinkButton<InvestorsController>(root, main, "Button Claim Jumpers");
    }

    private static void BuildUnlocks(GameObject root, GameObject main)
    {
        // One list is filled with each mine's unlock asset, by the mine's id. The same List object
        // is given to both the bonuses popup and its Full Unlocks part, so they share it.
        var unlocks = new System.Collections.Generic.List<AssetUnlock>();
        UnlocksController bonuses = Popup<UnlocksController>(root, "popup_Bonuses", "Button Bonuses Back");
        foreach (MineConfigModel config in ProgressGameBase.GetMineConfigAsset().AssetData)
        {
            unlocks.Add(ProgressGameBase.GetUnlockAsset(config.m_id));
            // Per mine, a container named by its codename holds the mine's title and the amount
            // and next unlock labels. The name matches the mine container on the main screen, but
            // it lives under a different parent.
            GameObject item = Node(bonuses.gameObject, "prefab_Asset_Container_" + config.m_codename);
            Label(item, "Label Upgrade Title", config.m_title);
            Label(item, "Label Upgrade Amount");
            Label(item, "Label UpgradeAmount");
            Label(item, "Label NextUnlock");
            Node(item, "Fill").AddComponent<UISprite>();
        }
        bonuses.m_unlockData = unlocks;
        Label(bonuses.gameObject, "Label Total Bonuses Value");
        GameObject full = Node(bonuses.gameObject, "Full Unlocks");
        Node(full, "Table").AddComponent<UITable>();
        full.AddComponent<FullUnlocksController>().m_unlockData = unlocks;
        Button(main, "Button Bonuses", "Bonuses");
        SideButtonHookup.LinkButton<UnlocksController>(root, main, "Button Bonuses");

        GameObject reward = Node(root, "UnlockReward");
        reward.AddComponent<UIPanel>();
        // The fade starts from alpha 0 with a duration of 0.3, and the value label scales up from
        // 0.1 with a duration of 0.6. Both tweens start disabled.
        TweenAlpha fade = reward.AddComponent<TweenAlpha>();
        fade.from = 0f;
        fade.duration = 0.3f;
        fade.enabled = false;
        Label(reward, "Label Mine Title", "Unlocked!");
        TweenScale grow = Label(reward, "Label Value").gameObject.AddComponent<TweenScale>();
        grow.from = Vector3.one * 0.1f;
        grow.duration = 0.6f;
        grow.enabled = false;
        Node(reward, "Particles").AddComponent<ParticleSystem>();
        reward.AddComponent<UnlockRewardDisplay>();
        // UnlockRewardDisplay is added after its children, and the whole reward starts hidden.
        reward.SetActive(false);
    }

    private static void BuildMine(GameObject main, MineConfigModel config)
    {
        // Each mine container's name comes from the config's codename, so every codename must be
        // distinct for lookups by name to stay apart.
        GameObject mine = Node(main, "prefab_Asset_Container_" + config.m_codename);
        Label(mine, "Label Title");
        Label(mine, "Label Level");
        Label(mine, "Label Profit");
        Label(mine, "Label Time");
        GameObject workPanel = Node(mine, "Panel Work Button");
        workPanel.AddComponent<UIPanel>();
        GameObject work = Node(workPanel, "Button Work");
        work.AddComponent<UISprite>();
        Button(work, "Sprite Work").AddComponent<Collider>();
        GameObject buyPanel = Node(mine, "Foreground Buy");
        buyPanel.AddComponent<UIPanel>();
        // The buy button is made with no caption. Its four labels, including "Buy", are named
        // children that its script updates.
        GameObject buy = Button(buyPanel, "Button_BuyProgressLevel");
        Label(buy, "Label Buy", "Buy");
        Label(buy, "Label Number To Buy");
        Label(buy, "Label Cost");
        Label(buy, "Label Denomination");
        // The ProgressController is added last and bound to the config's id, after every child it
        // looks up exists.
        mine.AddComponent<ProgressController>().m_progressId = config.m_id;
    }

    private static void BuildWelcomeBack(GameObject root)
    {
        GameObject popup = Node(root, "popup_WelcomeBack");
        popup.AddComponent<UIPanel>();
        Label(popup, "Label Title", "Welcome back! While you were away for");
        Label(popup, "Label Away Time");
        Label(popup, "Label Earned", "your mines earned");
        Counter earnings = Label(popup, "Label Earnings Value").gameObject.AddComponent<Counter>();
        // The earnings counter is set to FractionalNumbers.
        earnings.m_countType = Counter.CountType.FractionalNumbers;
        Button(popup, "Button Collect", "Collect");
        // Unlike the other popups, this one is not deactivated here, and its controller is added
        // after its labels.
        popup.AddComponent<WelcomBackController>();
    }
}
