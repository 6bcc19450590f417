// The host's scenes: for each scene the game loads, the root objects and components its code finds by type or
// name (filled by the engine stand-in as a scene would hold them), and the few serialized values it reads.
// Init holds the title, as nothing in the code moves from Init to Title; Title is the same scene without InitScene.
using System;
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
        for (var t = c.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
            if (f != null) { f.SetValue(c, value); return; }
        }
    }
}
