// The host's scenes: for each scene the game loads, the root objects and components its code finds by type or
// name (filled by the engine stand-in as a scene would hold them), and the few serialized values it reads.
// Init holds the title, as nothing in the code moves from Init to Title; Title is the same scene without InitScene.
using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using SPFX;
using UnityEngine;
using UnityEngine.StandIn;

public static class Scenes
{
    public static void Build(string scene)
    {
        switch (scene)
        {
            case "Init":
            case "Title":
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                if (scene == "Init") Root("InitScene", "InitScene");
                Root("AdIDManager", "AdIDManager");
                Add(new GameObject("CriAtom"), "CriAtom").transform.SetParent(Root("CRISoundPlayer", "Assets.CRISoundPlayer").transform);
                Root("InitializeDataContainer", "Revolve.DataContainer.InitializeDataContainer");
                Root("MainTransition", "MainTransition");
                TitleMovie((TitleAnimationController)Root("Title", "TitleAnimationController"));
                break;
            case "Login":
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                // A transition system of its own finds this scene's canvas for the error dialogs.
                Root("MainTransition", "LANLEDOR.TransitionSystem.TransitionSystem");
                Root("OutGameDataContainer", "Revolve.DataContainer.OutGameDataContainer");
                Root("LoginLogic", "LoginLogic");
                break;
            case "Mypage":
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                Root("IAPManager", "Revolve.Utility.IAP.IAPManager");
                Set(Root("MainTransition", "MainTransition"), "defaultWindow", "MypageTopWindow");
                // The navi (header and footer) opens only when OutGameDataContainer.IsCreateGlobalNavi is set.
                Set(Root("GlobalNaviTransition", "GlobalNaviTransition"), "defaultWindow", "GlobalNaviWindow");
                Root("PhotonMatchingController", "PhotonMatchingController");
                Root("PackResultDataContainer", "Revolve.DataContainer.PackResultDataContainer");
                Root("BattleDataContainer", "Revolve.DataContainer.BattleDataContainer");
                break;
            case "Battle":
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                // A plain transition system, which finds this scene's canvas for the dialogs (the continue, errors).
                Root("MainTransition", "LANLEDOR.TransitionSystem.TransitionSystem");
                Root("EventSystem", "UnityEngine.EventSystems.EventSystem");
                Root("BattleMouseInput", "Revolve.Scripts.Battle.BattleMouseInput");
                Root("FieldCamera", "UnityEngine.Camera").tag = "FieldCamera";
                Root("GameEngine", "GameEngine");
                Root("NetworkEngine", "NetworkEngine");
                Battle();
                // The CPU plays the opponent; the player's own auto-play is switched by PlayerAIController (SROptions.PlayerAI).
                Set(Root("SampleAI", "Assets.Revolve.Scripts.Battle.AI.SampleAI"), "Controller", "Op");
                // Off in the scene (its Start first runs when the option switches it on: after the setup, it stays in an online battle).
                var auto = Root("PlayerAI", "Assets.Revolve.Scripts.Battle.AI.SampleAI");
                ((Behaviour)auto).enabled = false;
                Set(auto, "Controller", "Mine");
                Set(auto.gameObject.AddComponent<PlayerAIController>(), "_sampleAi", auto);
                Tutorial();
                Root("ImagePool", "ImagePool");
                Root("BattleInfoView", "BattleInfoView");
                // The log's two sides (own, opponent) and its icons (BattleLogUI.LogIconEnum).
                var battleLog = Root("BattleLogUI", "BattleLogUI");
                Set(battleLog, "ControllerColors", new[] { Color.white, Color.white });
                Set(battleLog, "CardPlayerImageSprites", new Sprite[2]);
                Set(battleLog, "CardDetailBg", new Sprite[2]);
                Set(battleLog, "logIcons", new Sprite[Enum.GetValues(typeof(BattleLogUI.LogIconEnum)).Length]);
                // One result for the engine, the network and the end of the battle, waiting on both lives.
                var result = Root("ResultController", "ResultController");
                result.GetComponent<ResultController>().uiButton.onClick.AddListener(result.GetComponent<ResultController>().Close);
                Set(GameObject.Find("GameEngine").GetComponent<GameEngine>(), "resultController", result);
                Set(GameObject.Find("NetworkEngine").GetComponent<NetworkEngine>(), "resultController", result);
                var field = GameObject.Find("ObjectController").GetComponent<ObjectController>();
                Set(result, "_lifeControllers", new[] { Field<LifeController>(field, "_mineLifeController"), Field<LifeController>(field, "_opLifeController") });
                break;
            case "Adv":
                // Utage's engine (a tap on it ends the page shown) with the game's bundle loader for its textures;
                // the telop, which the scenario's SendMessage commands reach through RecieveMessage on the engine's
                // object; the backlog filter and the message log, which find the engine; the character graphic a
                // pulse plays on; the scene's controller.
                var adv = (Utage.AdvEngine)Plain(new GameObject("AdvEngine"), "Utage.AdvEngine");
                adv.nameText = (UnityEngine.UI.Text)Add(new GameObject("Name"), "UnityEngine.UI.Text");
                adv.nameText.transform.SetParent(adv.transform);
                adv.messageText = (Utage.UguiNovelText)Add(new GameObject("Message"), "Utage.UguiNovelText");
                adv.messageText.transform.SetParent(adv.transform);
                Plain(adv.gameObject, "Utage.AssetBundleForUtage");
                Plain(adv.gameObject, "Utage.AdvBackLogFilter");
                Set(Root("MessageWindowTelop", "MessageWindowTelop"), "moveAnimationCurve", Linear());
                Plain(adv.gameObject, "RecieveMessage");
                adv.sendMessageTarget = adv.gameObject;
                var log = Plain(new GameObject("MessageLog"), "MessageLog");
                Set(log, "itemPrefab", Resources.Load<GameObject>("Adv/MessageLogItem"));
                var logRoot = new GameObject("Log");
                logRoot.transform.SetParent(log.transform);
                Set(log, "targetRoot", logRoot.transform);
                var graphic = new GameObject("Graphic");
                graphic.transform.SetParent(new GameObject("Character").transform);
                Add(graphic, "UnityEngine.SpriteRenderer");
                Add(graphic, "Utage.AssetFileReference");
                Add(graphic, "Utage.Node2D");
                Set(Plain(new GameObject("AdvSceneController"), "AdvSceneController"), "engine", adv);
                break;
            case "AdvDebug":
                // The label list (a button row from its prefab for each label) and the way back to the title; the
                // out-game container the rows queue their labels in, when none was kept from a login.
                Root("OutGameDataContainer", "Revolve.DataContainer.OutGameDataContainer");
                var advDebug = Plain(new GameObject("AdvDebug"), "AdvDebug");
                Set(advDebug, "advDebugButtonPrefab", Resources.Load<GameObject>("Debug/AdvDebugButton"));
                Set(advDebug, "contents", Plain(RectChild(advDebug.transform, "Contents"), "FlexibleContent"));
                Button(advDebug, "TitleButton", "OnTitleButton");
                break;
            case "WebTool":
                // The admin web view's login: a transition system of its own for the connecting dialog.
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                Root("MainTransition", "LANLEDOR.TransitionSystem.TransitionSystem");
                Button(Root("WebToolController", "WebToolController"), "Back", "BackToTitle");
                break;
            case "SocketIODebug":
                // The room and message buttons (copies of a hidden template), then the socket's manager: built after
                // the debug component, which is the first to leave the scene and still finds the manager then.
                var socketDebug = Plain(new GameObject("SocketIODebug"), "SocketIODebug");
                Set(socketDebug, "ButtonObject", Resources.Load<GameObject>("Debug/SocketIODebugButton"));
                Set(socketDebug, "RoomsParent", RectChild(socketDebug.transform, "Rooms").gameObject);
                Set(socketDebug, "MessagesParent", RectChild(socketDebug.transform, "Messages").gameObject);
                Set(socketDebug, "MessageField", Add(RectChild(socketDebug.transform, "MessageField"), "UnityEngine.UI.Text"));
                Set(socketDebug, "RoomName", Add(RectChild(socketDebug.transform, "RoomName"), "UnityEngine.UI.Text"));
                Root("SocketIOManager", "Assets.Revolve.Scripts.Utility.Network.SocketIOManager");
                break;
            case "IAPDemo":
                // No code of the game names what this scene holds.
                break;
            case "MultiDebug":
                // The side and mode choices, the room id and the start button; a transition system of its own for
                // the connecting and error dialogs.
                Root("RootCanvas", "UnityEngine.UI.CanvasScaler");
                Root("FrontWindowEffecter", "UnityEngine.Animator");
                Root("MainTransition", "LANLEDOR.TransitionSystem.TransitionSystem");
                Root("MultiDebug", "MultiDebug");
                break;
            default:
                Debug.LogWarning("[host] no objects for scene " + scene);
                break;
        }
    }

    // The title movie as its effect data holds it: the logos, the demo and the title, each skipped by a tap (a trigger)
    // or reached as the movie runs on; the tap area sends taps to the title's controller.
    static void TitleMovie(TitleAnimationController title)
    {
        var movie = title.GetComponentInChildren<SPFXInstance>();
        movie.IsAutoRun = true;
        movie.ClipEvents = new[]
        {
            Event(0, 0.5f, "tapok", "cri_logo"), Event(0, 2f, "tapok", "demo"), Event(0, 3.5f, "tapok", "tittle"),
            Event(2, 0.5f, "tapok", "demo"), Event(2, 2f, "tapok", "tittle"),
            Event(3, 0.5f, "tapok", "tittle"),
            Event(4, 0.5f, "tapok", "killall"),
        };
        Engine.AddComponentFilled<UnityEngine.UI.Button>(title.transform.Find("tapArea").gameObject).onClick.AddListener(title.OnTap);
    }

    // The battle field: the UI's card prefabs, and each side's hand, deck, material pile, anima and gimmick zones with the
    // data paths they show ("Mine"/"Op" and the player's object in the data tree).
    static void Battle()
    {
        // One background for the UI and the field, its colour effect under GBColorObject.
        var bg = Root("BG", "BGChanger");
        Add(Field<GameObject>(bg, "GBColorObject"), "SPFX.SPFXInstance");
        var ui = Root("UIController", "Assets.Revolve.Scripts.Battle.View.UIController");
        Set(ui, "_bgChanger", bg);
        // The UI's sprite sets: emotes (voices Emo_01..07), costs by level, elements, damage/heal digits, turn telops.
        Set(ui, "EmotionIds", Enumerable.Range(1, 7).ToArray());
        Set(ui, "EmotionIcons", new Sprite[7]);
        Set(ui, "CostIcons", new Sprite[11]);
        Set(ui, "TypeIcons", new Sprite[6]);
        Set(ui, "DamageTextSprites", new Sprite[10]);
        Set(ui, "HealTextSprites", new Sprite[10]);
        Set(ui, "TurnTelopTextures", new Texture2D[6]);
        foreach (var prefab in new[] { "_cardUiPrefab", "_cardUiHandPrefab" })
        {
            var card = Prefab(ui, prefab, "UIHandCardController");
            card.AddComponent<RectTransform>().sizeDelta = new Vector2(120, 170);
            card.AddComponent<UnityEngine.UI.Button>();
            Add(Field<Component>(card.GetComponent<UIHandCardController>(), "CopyImage").gameObject, "AlphaScaleImage");
        }
        Set(Prefab(ui, "_vsScreenPrefab", "VSController").GetComponent<VSController>(), "spfxEffectPrefab", new[] { "vs_1p", "vs_2p" });
        // The battle's popups (give up, the turn end's confirmation).
        Prefab(ui, "battlePopWindowPrefab", "BattlePopWindow").AddComponent<RectTransform>();
        // The turn end button asks TurnEndButton (its confirmation when the player could still act).
        var turnEnd = Field<UnityEngine.UI.Button>(ui, "turnEndButton");
        turnEnd.onClick.AddListener(turnEnd.gameObject.AddComponent<TurnEndButton>().OnButton);
        var objects = Root("ObjectController", "ObjectController");
        Set(objects, "_bgChanger", bg);
        // The summoned card and the monster standing on its slot: each a mesh the card's image is put on.
        foreach (var prefab in new[] { "CaradObjectPrefab", "_monsterObjectPrefab" })
        {
            var model = Engine.NewPrefab(prefab);
            new GameObject("Mesh").AddComponent<MeshRenderer>().transform.SetParent(model.transform, false);
            Set(objects, prefab, model);
        }
        // The charge: each charged card's copy plays its clip (the charge, then its end).
        foreach (var charge in new[] { "_mainChageAnimation", "_opChageAnimation" })
            Clip(Field<Component>(Field<Component>(objects, charge), "chageBaseObject").gameObject, "OnChage@0.3", "OnAnimeEnd@0.5");
        // One cut-in for the start message and the field's summons.
        var cutin = Root("Cutin", "CutinController");
        Set(objects, "cutinController", cutin);
        // The views that follow the battle on their own (each listens to the UI's commands and answers the animated ones).
        Root("PlayerVoice", "Assets.Revolve.Scripts.Battle.View.PlayerVoice");
        foreach (var view in new[] { "StartMessageView", "BattleLoadingWaitController", "CaptionController", "ChargeController",
            "BattleSceneController", "PlayerState", "BattleCardLog", "AttackAnimController", "SelectCardController",
            "SelectAnimaController", "EmotionPaletController", "PlaySoundController", "TurnHexController", "MenuController",
            "ShowTurn", "LimitTurnView", "CardPlayController", "GimmickBlock", "CardPreviewController", "BreakAnime",
            "GimmickWaitController", "CardDrawController", "SelectHandController", "SelectGimmickController",
            "Assets.Controller.UIEffectController", "CardCheckController", "SelectDeck", "Assets.AttackCursor" })
            Root(view.Split('.').Last(), view);
        // The battle menu, opened by its button: give up, the battle options (a prefab of BattleMenu), close.
        var menu = GameObject.Find("MenuController").GetComponent<MenuController>();
        menu.givupButton.onClick.AddListener(menu.Givup);
        menu.winButton.onClick.AddListener(menu.ForceWin);
        Set(menu, "debugObjects", new[] { menu.winButton.gameObject });
        Set(menu, "battleConfigPrefab", Engine.NewPrefab("battleConfigPrefab"));
        Add(menu.battleConfigPrefab, "BattleMenu");
        foreach (var item in new[] { "Settings", "Close" })
        {
            var button = new GameObject(item).AddComponent<UnityEngine.UI.Button>();
            button.transform.SetParent(menu.transform, false);
            button.onClick.AddListener(item == "Settings" ? (UnityEngine.Events.UnityAction)menu.ShowSettings : menu.Close);
        }
        var menuButton = Root("MenuButton", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>();
        menuButton.onClick.AddListener(menu.ShowMenu);
        menu.gameObject.SetActive(false);
        // The emote palette's button template: a button with its icon as first child.
        var emote = Field<GameObject>(GameObject.Find("EmotionPaletController").GetComponent<EmotionPaletController>(), "baseGameObject");
        emote.AddComponent<RectTransform>();
        emote.AddComponent<UnityEngine.UI.Button>();
        Add(GameObject.Find("AttackCursor"), "Assets.Revolve.Scripts.Battle.View.AttackMesh");
        new GameObject("Icon").AddComponent<UnityEngine.UI.Image>().transform.SetParent(emote.transform, false);
        // The emote button opens the palette; a pick closes it (its animator's trigger Close), and the close animation
        // ends in CloseAction, which sends the emote.
        var palette = GameObject.Find("EmotionPaletController");
        Root("EmotionButton", "UnityEngine.UI.Button").GetComponent<UnityEngine.UI.Button>().onClick.AddListener(palette.GetComponent<EmotionPaletController>().Open);
        Clip(palette, "CloseAction@0.2");
        Set(palette.GetComponent<Animator>(), "m_Trigger", "Close");
        Set(GameObject.Find("StartMessageView").GetComponent<StartMessageView>(), "cutinController", cutin);
        // The sound views set the voices up on the scene's one PlayerVoice.
        var voice = GameObject.Find("PlayerVoice").GetComponent<Assets.Revolve.Scripts.Battle.View.PlayerVoice>();
        Set(GameObject.Find("PlaySoundController").GetComponent<PlaySoundController>(), "_playerVoice", voice);
        Set(GameObject.Find("AttackAnimController").GetComponent<AttackAnimController>(), "_playerVoice", voice);
        Set(GameObject.Find("AttackCursor").GetComponent<Assets.Revolve.Scripts.Battle.View.AttackMesh>(), "_mat", new Material((Shader)null));
        foreach (var player in new[] { "Mine", "Op" })
        {
            Set(Root(player + "Hand", "HandCountController"), "path", player + "/Hand");
            Set(Root(player + "Deck", "CardMountController"), "objectPath", player + "/Library");
            Set(Root(player + "Image", "PlayerImageUI"), "player", player);
            var emotion = Root(player + "Emotion", "EmotionController");
            Set(emotion, "PlayerType", player);
            Set(emotion, "_playerVoice", voice);
            // Damage and heal digits: four (the cards' powers reach the thousands).
            var damage = Root(player + "Damage", "ShowDamage");
            Set(damage, "Player", player);
            Set(damage, "texts", Enumerable.Range(0, 4).Select(i => (UnityEngine.UI.Image)Child(damage, "Digit" + i, "UnityEngine.UI.Image")).ToArray());
            Set(Root(player + "Field", "FieldController"), "player", player);
        }
        foreach (var side in new[] { "mine", "op" })
        {
            var owner = side == "mine" ? "Mine/" : "Op/";
            // The field: anima slots 0-2 and the leader in 3, three gimmick slots; the code keys them "<player>/Anima/<i>".
            var anima = new List<AnimaObjectController>();
            var gimmicks = new List<GimmickObjectController>();
            for (var i = 0; i < 4; i++)
            {
                // The power text sits in a plate that is hidden while the slot is empty.
                anima.Add((AnimaObjectController)Child(objects, owner.Replace("/", "Anima") + i, "AnimaObjectController"));
                anima[i].gameObject.AddComponent<MeshCollider>();
                anima[i].Index = i;
                var plate = new GameObject("Power");
                plate.transform.SetParent(anima[i].transform, false);
                Field<Component>(anima[i], "PowerMesh").transform.SetParent(plate.transform, false);
            }
            for (var i = 0; i < 3; i++)
            {
                gimmicks.Add((GimmickObjectController)Child(objects, owner.Replace("/", "Gimmick") + i, "GimmickObjectController"));
                gimmicks[i].gameObject.AddComponent<MeshCollider>();
            }
            Set(objects, side + "AnimaObjectControllers", anima);
            Set(objects, "_" + side + "GimmickObjectControllers", gimmicks);
            // The side's field holds the same slots (a target selection makes them tappable).
            var field = GameObject.Find(owner.Replace("/", "Field")).GetComponent<FieldController>();
            field.AnimaObjectControllers = anima;
            field.GimmickObjectControllers = gimmicks;
            Set(Field<Component>(objects, "_" + side + "HandsController"), "dataPath", owner + "Hand");
            Set(Field<Component>(objects, "_" + side + "HandsController"), "FieldCtrl", field);
            Set(Field<Component>(objects, "_" + side + "MaterialCardController"), "DataPath", owner + "Grave");
            Field<Component>(objects, "_" + side + "MaterialCardController").gameObject.AddComponent<MeshCollider>();
            Set(Field<Component>(objects, "_" + side + "DeckCardController"), "DataPath", owner + "Library");
        }
    }

    // The tutorial (it runs in tutorial battles only): the script's driver with its tap guard and tap mark, the
    // opponent's scripted moves, and the overlays that answer the script's steps, each hidden until its step comes.
    static void Tutorial()
    {
        Set(Root("BattleTutorial", "BattleTutorial"), "tapEffectName", "fx_tap_guide_00");
        Root("TutorialAI", "TutorialAI");
        Root("TutorialUITapGuard", "Revolve.Scripts.Battle.Tutorial.UI.TutorialUITapGuard");
        var hands = Field<FieldHandsController>(GameObject.Find("ObjectController").GetComponent<ObjectController>(), "_mineHandsController");
        // The hand card to tap is lifted into SelectHand, above the overlay's blocking background.
        var handSelect = new GameObject("TutorialUIHandSelect");
        Add(handSelect, "UnityEngine.UI.Image");
        var select = Add(handSelect, "TutorialUIHandSelect");
        Set(select, "mineFieldHandsController", hands);
        Set(select, "selectHandElement", RectChild(handSelect.transform, "SelectHand").transform);
        Set(Root("TutorialUISelectFeieldZone", "TutorialUISelectFeieldZone"), "mineFieldHandsController", hands);
        // A help page: its image in a canvas group, the button that goes on.
        var help = new GameObject("TutorialUIShowHelp");
        Add(help, "UnityEngine.UI.Image");
        var showHelp = Add(help, "TutorialUIShowHelp");
        Set(showHelp, "_canvasGroup", Add(RectChild(help.transform, "Page"), "UnityEngine.CanvasGroup"));
        Set(showHelp, "_image", Add(RectChild(Field<Component>(showHelp, "_canvasGroup").transform, "Image"), "UnityEngine.UI.Image"));
        Button(showHelp, "NextButton", "PushButton");
        // The turn end button is lifted into this overlay while its step waits for it, then put back in the UI.
        var turnEnd = Field<UnityEngine.UI.Button>(GameObject.Find("UIController").GetComponent<Assets.Revolve.Scripts.Battle.View.UIController>(), "turnEndButton");
        var turnEndStep = Root("TutorialUITurnEndButton", "TutorialUITurnEndButton");
        Set(turnEndStep, "turnEndButton", turnEnd.GetComponent<RectTransform>() ?? turnEnd.gameObject.AddComponent<RectTransform>());
        Set(turnEndStep, "menuTopTransform", turnEnd.transform.parent);
        Root("TutorialUIUseGimmick", "TutorialUIUseGimmick");
    }

    static Component Child(Component parent, string name, string type)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return Add(go, type);
    }

    // An animator (the object's own, or one added) whose clip calls the object's functions at their times ("Function@seconds").
    static void Clip(GameObject go, params string[] events)
    {
        Set(go.GetComponent<Animator>() ?? go.AddComponent<Animator>(), "m_Events", events.Select(e => e.Split('@'))
            .Select(e => new AnimationEvent { functionName = e[0], time = float.Parse(e[1], System.Globalization.CultureInfo.InvariantCulture) }).ToArray());
    }

    // A prefab the scene references, with its component filled.
    static GameObject Prefab(Component owner, string field, string type)
    {
        var prefab = Engine.NewPrefab(field);
        Add(prefab, type);
        Set(owner, field, prefab);
        return prefab;
    }

    static T Field<T>(Component c, string field) where T : class
    {
        var f = FieldOf(c, field);
        return f == null ? null : f.GetValue(c) as T;
    }

    // A serialized field of the component's class or a base class (private ones too).
    static System.Reflection.FieldInfo FieldOf(Component c, string field)
    {
        for (var t = c.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        return null;
    }

    static SPFXClipEvent Event(int trigger, float time, string param1, string param2)
    {
        return new SPFXClipEvent { Trigger = trigger, Time = time, StrParam1 = param1, StrParam2 = param2 };
    }

    static Component Root(string name, string type) { return Add(new GameObject(name), type); }

    static Component Add(GameObject go, string type)
    {
        var t = typeof(LoginLogic).Assembly.GetType(type) ?? typeof(GameObject).Assembly.GetType(type);
        if (t == null) throw new ArgumentException("no component type " + type);
        return Engine.AddComponentFilled(go, t);
    }

    // A component whose references the scene sets itself (added unfilled: one that looks its engine up in Awake finds
    // the scene's).
    static Component Plain(GameObject go, string type)
    {
        return go.AddComponent(typeof(LoginLogic).Assembly.GetType(type));
    }

    // A child object with a RectTransform, as a UI object under a canvas has.
    static GameObject RectChild(Transform parent, string name)
    {
        var go = new GameObject(name);
        go.AddComponent<RectTransform>();
        go.transform.SetParent(parent, false);
        return go;
    }

    // A button under the component's object whose click calls the component's method, as the scene binds it.
    static void Button(Component target, string name, string method)
    {
        var button = Engine.AddComponentFilled<UnityEngine.UI.Button>(RectChild(target.transform, name));
        var call = target.GetType().GetMethod(method);
        button.onClick.AddListener(() => call.Invoke(target, null));
    }

    static AnimationCurve Linear()
    {
        return new AnimationCurve { keys = new[] { new Keyframe { time = 0, value = 0 }, new Keyframe { time = 1, value = 1 } } };
    }

    // A serialized field the scene sets (private ones too).
    static void Set(Component c, string field, object value)
    {
        var f = FieldOf(c, field);
        if (f == null) return;
        // A reference pointed at a shared object no longer holds the child the engine filled it with.
        var held = f.GetValue(c);
        var filled = held is Component ? ((Component)held).gameObject : held as GameObject;
        if (filled != null && filled.transform.parent == c.transform && !ReferenceEquals(filled, value) && !(value is Component && ((Component)value).gameObject == filled))
            UnityEngine.Object.DestroyImmediate(filled);
        f.SetValue(c, f.FieldType.IsEnum ? Enum.Parse(f.FieldType, (string)value) : value);
    }
}
