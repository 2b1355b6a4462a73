/*
 * Registers a factory with the engine for each scene and prefab name, and each factory builds its
 * GameObject hierarchy in code when it is invoked. Make adds a handler component, and Fill walks
 * its public and [SerializeField] fields, creating and assigning one child per GameObject or
 * Component field. It descends into components from the game's own assembly. Screen adds a
 * tk2dUIItem button under the root for each qualifying handler method, and Arrange then reshapes
 * those buttons per screen by name. Names in lengths, hidden and the Arrange paths must match
 * field and method names exactly, because they are resolved through reflection and Transform.Find.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the Unity scenes and prefabs in code, as the scene and prefab assets would hold them. An
/// object carries its handler's components, and under it there is one child per serialized or
/// public field of an engine type, named as the field (an array field holds its elements as
/// children "0", "1", ...). Buttons are tk2dUIItem objects that send the handler's On* messages,
/// each with its collider. The art is blank placeholder sprites.
/// </summary>
static class Prefabs
{
    /// <summary>
    /// DeclaredOnly makes each level of Fill's walk up the type chain report only its own fields,
    /// so inherited fields are not visited again at every level. In Screen it limits buttons to
    /// methods declared on the handler type itself.
    /// </summary>
    const BindingFlags AllFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

    /// <summary>The array lengths that the code indexes; other arrays hold one element.</summary>
    static readonly Dictionary<string, int> lengths = new Dictionary<string, int>
    {
        ["DailyRewardPopupHandler.todays"] = 7,
        ["DailyRewardPopupHandler.checks"] = 7,
        ["DailyRewardPopupHandler.icon_coins"] = 7,
        ["RatePopupHandler.stars"] = 5,
        ["ClearPopupHandler.levelClearObj"] = 2,
        ["ClearPopupHandler.packClearObj"] = 2,
        ["ClearPopupHandler.packRewardCoinText"] = 2,
        ["ClearPopupHandler.bgButtonUp"] = 2,
        ["ClearPopupHandler.textButtonUp"] = 2,
        ["ClearPopupHandler.bgButtonDown"] = 2,
        ["ClearPopupHandler.textButtonDown"] = 2,
        ["LoadingHandler.dot"] = 3,
    };

    /// <summary>The objects that a prefab holds hidden until the handler shows them.</summary>
    static readonly HashSet<string> hidden = new HashSet<string>
    {
        "DailyRewardPopupHandler.todays", "DailyRewardPopupHandler.checks", "LoadingHandler.contents",
        "PackageClearPopupHandler.shineCharge", "PlayOverlayHandler.coinGetParticle"
    };

    /// <summary>
    /// Each entry is both the prefab name and, with "Handler" appended, the handler type looked up
    /// in the Game assembly, for example "RatePopup" becomes "RatePopupHandler, Game".
    /// </summary>
    static readonly string[] popups =
    {
        "MainPopup", "PlayPopup", "ClearPopup", "PackagePopup", "LevelPopup", "CollectionPopup", "SettingPopup",
        "StorePopup", "RatePopup", "QuitPopup", "UpdatePopup", "ThemePopup", "DailyRewardPopup", "ExtraWordPopup",
        "TutorialPopup", "HowToPlayMenuPopup", "HowToPlayPopup", "HowToExtraWordPopup", "PackageClearPopup"
    };

    /// <summary>
    /// Nothing is built here: each registration stores a lambda, so a fresh hierarchy is made every
    /// time a factory is invoked.
    /// </summary>
    public static void Register()
    {
        // Empty and Loading are plain handler objects, while Play and Edit get a Scene root whose
        // startScene names the game scene to enter.
        Engine.RegisterScene("Empty", () => Make("EmptyScene", typeof(EmptyScene)));
        Engine.RegisterScene("Loading", () => Make("Loading", typeof(LoadingHandler)));
        Engine.RegisterScene("Play", () => UnityScene("PlayScene"));
        Engine.RegisterScene("Edit", () => UnityScene("EditScene"));

        foreach (string name in popups)
        {
            // Each lambda captures its own popup name, so the factory invoked later builds that
            // popup's handler.
            string popup = name;
            Engine.RegisterPrefab(popup, () => Screen(popup, Type.GetType(popup + "Handler, Game")));
        }
        Engine.RegisterPrefab("PlayOverlay", () => Screen("PlayOverlay", typeof(PlayOverlayHandler)));
        Engine.RegisterPrefab("PlayScene", () => Screen("PlayScene", typeof(PlaySceneHandler)));
        Engine.RegisterPrefab("EditScene", EditScene);

        // Wheel letters and editor words carry a box collider sized in world units for x and y,
        // with depth 1.
        Engine.RegisterPrefab("LetterPlate", () => WithCollider(Make("LetterPlate", typeof(LetterPlate)), 1.6f));
        Engine.RegisterPrefab("AnswerBoard", () => Make("AnswerBoard", typeof(AnswerBoard)));
        Engine.RegisterPrefab("AnswerWord", AnswerWord);
        Engine.RegisterPrefab("InputWord", () => Make("InputWord", typeof(InputWord)));
        // Level and Package are widgets, so the whole pooled object is the button.
        Engine.RegisterPrefab("Level", () => Widget("Level", typeof(LevelWidget)));
        Engine.RegisterPrefab("levelword", () => Make("levelword", typeof(LevelWord)));
        Engine.RegisterPrefab("Package", () => Widget("Package", typeof(PackageWidget)));
        Engine.RegisterPrefab("PackageBundle", () => Make("PackageBundle", typeof(PackageBundleWidget)));
        Engine.RegisterPrefab("CollectionBox", () => Make("CollectionBox", typeof(CollectionBoxWidget)));
        Engine.RegisterPrefab("ExtraWord", () => Make("ExtraWord", typeof(ExtraWordWidget)));
        // coin and TutorialLine carry only a sprite and no handler or field children.
        Engine.RegisterPrefab("coin", () => Sprite("coin"));
        Engine.RegisterPrefab("TutorialLine", () => Sprite("TutorialLine"));
        Engine.RegisterPrefab("EditBoardPiece", () => Make("EditBoardPiece", typeof(EditBoardPiece)));
        Engine.RegisterPrefab("EditWord", () => WithCollider(Make("EditWord", typeof(EditWord)), 1f));
        Engine.RegisterPrefab("EditSpelling", EditSpelling);
    }

    /// <summary>A Unity scene's root: Scene, which enters the named game scene.</summary>
    static GameObject UnityScene(string gameScene)
    {
        GameObject root = Make("Scene", typeof(Scene));
        // startScene is written through reflection, so it may be a non-public field.
        Set(root.GetComponent<Scene>(), "startScene", gameScene);
        return root;
    }

    /// <summary>An object with the component, its field children filled in.</summary>
    static GameObject Make(string name, Type type)
    {
        GameObject root = new GameObject(name);
        // The component is added before Fill runs, because Fill reads its concrete type and
        // assigns fields on that instance.
        Fill(root.AddComponent(type));
        return root;
    }

    static GameObject Sprite(string name)
    {
        GameObject go = new GameObject(name);
        // The sprite name is the prefab name in lower case, so "TutorialLine" gets "tutorialline".
        go.AddComponent<tk2dSprite>().spriteName = name.ToLower();
        return go;
    }

    static GameObject WithCollider(GameObject go, float size)
    {
        go.AddComponent<BoxCollider>().size = new Vector3(size, size, 1f);
        return go;
    }

    static void Fill(Component c)
    {
        // The walk climbs from the concrete type to just below MonoBehaviour, so Unity's own
        // fields are never filled. The null test ends the loop for a type that does not derive
        // from MonoBehaviour.
        for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(AllFields))
            {
                // Only public or [SerializeField] fields are filled; every other field keeps its
                // default value.
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                Type type = f.FieldType;
                // The key uses the concrete type's name, not the declaring type t, so an inherited
                // field is looked up under the subclass.
                bool hide = hidden.Contains(c.GetType().Name + "." + f.Name);
                // Arrays of non-engine element types, such as numbers or strings, are left
                // untouched.
                if (type.IsArray && IsEngineType(type.GetElementType()))
                {
                    int n;
                    // DailyRewardPopupHandler.todays gets 7 elements, so children todays/0 to
                    // todays/6 are created; any array not listed gets a single element "0".
                    if (!lengths.TryGetValue(c.GetType().Name + "." + f.Name, out n)) n = 1;
                    // The holder carries the field's name and the elements are its children, which
                    // lets Arrange use paths such as "packClearObj/1".
                    GameObject holder = Child(c.gameObject, f.Name);
                    Array array = Array.CreateInstance(type.GetElementType(), n);
                    // hide applies to every element, so all seven todays children start inactive.
                    for (int i = 0; i < n; i++) array.SetValue(Part(holder, i.ToString(), type.GetElementType(), hide), i);
                    f.SetValue(c, array);
                }
                else if (IsEngineType(type))
                {
                    f.SetValue(c, Part(c.gameObject, f.Name, type, hide));
                }
            }
        }
    }

    static bool IsEngineType(Type t)
    {
        return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
    }

    static GameObject Child(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    /// <summary>
    /// Makes the child for one field, sets its active state from hide, and returns the value to
    /// store in the field, which depends on the field's type.
    /// </summary>
    static object Part(GameObject parent, string name, Type type, bool hide = false)
    {
        GameObject go = Child(parent, name);
        go.SetActive(!hide);
        if (type == typeof(GameObject))
        {
            // A bare GameObject field still gets a sprite, so the object has something for View to
            // list.
            go.AddComponent<tk2dSprite>();
            return go;
        }
        // A Transform field gets the child's own transform, and no component is added.
        if (type == typeof(Transform)) return go.transform;
        // A Renderer field gets the Renderer found on the object after a tk2dSprite has been added
        // to it.
        if (type == typeof(Renderer)) return go.AddComponent<tk2dSprite>().GetComponent<Renderer>();

        Component part = go.AddComponent(type);
        if (part is Camera) go.AddComponent<tk2dCamera>();
        // A toggle also gets a collider and a tk2dUIItem, so View.Buttons counts it as tappable.
        if (part is tk2dUIToggleButton) WithCollider(go, 1f).AddComponent<tk2dUIItem>();
        // Without a collider, View.Buttons would drop the item, because it requires an enabled
        // BoxCollider.
        if (part is tk2dUIItem) WithCollider(go, 1f);
        // Recursion happens only for game types, so tk2d and engine components keep their own
        // fields as they are.
        if (type.Assembly == typeof(Scene).Assembly) Fill(part);
        return part;
    }

    /// <summary>A popup, overlay or game scene: its handler and fields, then its buttons.</summary>
    static GameObject Screen(string name, Type handler)
    {
        // Make runs first, so the handler's field children exist before the buttons and before
        // Arrange looks up paths among them.
        GameObject root = Make(name, handler);
        MonoBehaviour mb = (MonoBehaviour)root.GetComponent(handler);
        foreach (MethodInfo m in handler.GetMethods(AllFields))
        {
            // Each button is a direct child of the root named after its method, which is the name
            // that Arrange's Move and Remove look for.
            if (IsButtonMethod(m)) Button(root, m.Name, root);
        }
        Arrange(name, root, mb);
        return root;
    }

    /// <summary>
    /// Qualifies non-public methods named On*, other than OnEscape and OnGUI, that take no
    /// parameters or a single tk2dUIItem. For example, a private parameterless OnHint qualifies,
    /// while a public OnClick does not.
    /// </summary>
    static bool IsButtonMethod(MethodInfo m)
    {
        ParameterInfo[] ps = m.GetParameters();
        return !m.IsPublic && m.Name.StartsWith("On") && m.Name != "OnEscape" && m.Name != "OnGUI"
            && (ps.Length == 0 || ps.Length == 1 && ps[0].ParameterType == typeof(tk2dUIItem));
    }

    /// <summary>A button object under parent that sends method to target's handler.</summary>
    static GameObject Button(GameObject parent, string method, GameObject target, string name = null)
    {
        // By default the child is named after its method, which is also what View.ButtonName
        // reports and what Tap matches.
        GameObject go = Child(parent, name ?? method);
        tk2dUIItem item = WithCollider(go, 1f).AddComponent<tk2dUIItem>();
        // When clicked, the tk2dUIItem sends the method by name to target.
        item.sendMessageTarget = target;
        item.SendMessageOnClickMethodName = method;
        return go;
    }

    /// <summary>A pooled widget that is itself the button that sends OnClick.</summary>
    static GameObject Widget(string name, Type type)
    {
        // The collider is 2 by 2 units, larger than a normal button's, and the item sends OnClick
        // to the widget itself.
        GameObject root = WithCollider(Make(name, type), 2f);
        tk2dUIItem item = root.AddComponent<tk2dUIItem>();
        item.sendMessageTarget = root;
        item.SendMessageOnClickMethodName = "OnClick";
        root.AddComponent<tk2dUIScaleUpDown>();
        return root;
    }

    static GameObject AnswerWord()
    {
        GameObject tile = Make("AnswerWord", typeof(AnswerWord));
        // The true argument includes inactive children, so every sprite in the tile gets the 3.2
        // by 3.2 size.
        foreach (tk2dSprite sprite in tile.GetComponentsInChildren<tk2dSprite>(true)) sprite.size = new Vector2(3.2f, 3.2f);
        return tile;
    }

    static GameObject EditSpelling()
    {
        GameObject letter = WithCollider(Make("EditSpelling", typeof(EditSpelling)), 1f);
        // The editor letter gets a clickable item with no message set.
        letter.AddComponent<tk2dUIItem>();
        return letter;
    }

    static GameObject EditScene()
    {
        GameObject root = Screen("EditScene", typeof(EditSceneHandler));
        // The wheel's letters sit below the 15 by 15 board rather than over its middle.
        Find(root, "editBoard/spellingParent").transform.localPosition = new Vector3(0f, -26f, 0f);
        return root;
    }

    /// <summary>Where a screen's buttons sit: under the object that the handler shows or hides
    /// for them, carrying the collider that it turns on and off.</summary>
    static void Arrange(string name, GameObject root, MonoBehaviour handler)
    {
        // Runs after all default buttons exist. Moving a button under an object the handler hides
        // takes it out of View.Buttons, which only sees active children.
        switch (name)
        {
            case "MainPopup":
                Move(root, "OnCollection", "btnCollection");
                Move(root, "OnContact", "btnContact");
                break;
            case "PlayPopup":
                // PlayPopup hosts its own GameManager, built with its field children and parented
                // under the popup root.
                GameObject board = Make("GameManager", typeof(GameManager));
                board.transform.SetParent(root.transform, false);
                Find(board, "bgPan").GetComponent<tk2dSprite>().size = new Vector2(10f, 8f);
                // img_jar is moved under cookieJar so that it follows cookieJar's active state, as
                // the OnCookiejar button moved below will.
                Find(board, "cookieJarHandler/img_jar").transform.SetParent(Find(board, "cookieJarHandler/cookieJar").transform, false);
                Move(root, "OnShuffle", "btnShuffle");
                Move(root, "OnHint", "btnHint");
                // This path passes through the GameManager child added above, so this line must
                // come after it.
                Move(root, "OnCookiejar", "GameManager/cookieJarHandler/cookieJar");
                break;
            case "ClearPopup":
                Find(root, "bgPan").GetComponent<tk2dSprite>().size = new Vector2(10f, 8f);
                Move(root, "OnRate", "rateObj");
                // Each pack reward text moves into the matching packClearObj element, and both
                // arrays have two elements from lengths.
                for (int i = 0; i < 2; i++) Move(root, "packRewardCoinText/" + i, "packClearObj/" + i);
                // Removes the default root buttons and the one-element holders Fill made for the
                // two array fields, which are rebuilt below.
                Remove(root, "OnNext", "OnNextPack", "btn_nextCollider", "nextPackButton");
                List<BoxCollider> colliders = new List<BoxCollider>();
                List<tk2dUIItem> packButtons = new List<tk2dUIItem>();
                // One OnNext button is added per levelClearObj element and one OnNextPack button
                // per packClearObj element.
                for (int i = 0; i < 2; i++) colliders.Add(Button(Find(root, "levelClearObj/" + i), "OnNext", root).GetComponent<BoxCollider>());
                for (int i = 0; i < 2; i++) packButtons.Add(Button(Find(root, "packClearObj/" + i), "OnNextPack", root).GetComponent<tk2dUIItem>());
                colliders.AddRange(packButtons.Select(b => b.GetComponent<BoxCollider>()));
                // btn_nextCollider receives four colliders: the two OnNext colliders first, then
                // the two OnNextPack colliders.
                Set(handler, "btn_nextCollider", colliders.ToArray());
                Set(handler, "nextPackButton", packButtons.ToArray());
                break;
            case "HowToPlayPopup":
            case "HowToExtraWordPopup":
                GameObject pages = Find(root, "scrollPage");
                // HowToPlayPopup gets pages page0 to page3 and HowToExtraWordPopup gets page0 and
                // page1, each as a sprite under scrollPage.
                int pageCount = name == "HowToPlayPopup" ? 4 : 2;
                for (int i = 0; i < pageCount; i++) Child(pages, "page" + i).AddComponent<tk2dSprite>();
                Remove(root, "colliderRight", "colliderLeft");
                // The fields now point at the arrow buttons' own colliders, so when the handler
                // toggles them, taps reach or miss the arrows.
                Set(handler, "colliderRight", Find(root, "OnRight").GetComponent<BoxCollider>());
                Set(handler, "colliderLeft", Find(root, "OnLeft").GetComponent<BoxCollider>());
                break;
            case "SettingPopup":
                // The root-level setting buttons are dropped, and their methods are wired to the
                // toggles or rebuilt inside each settings set.
                Remove(root, "OnSound", "OnBGM", "OnNoti", "OnHome", "OnQuit");
                Toggle(root, "sound", "OnSound");
                Toggle(root, "bgm", "OnBGM");
                Toggle(root, "noti", "OnNoti");
                foreach (string set in new[] { "playSettings/0", "otherSettings/0" })
                {
                    // OnHome and OnQuit exist under both settings sets, so whichever set the
                    // handler shows has them; Tap takes the first reachable one.
                    Button(Find(root, set), "OnHome", root);
                    Button(Find(root, set), "OnQuit", root);
                }
                break;
            case "RatePopup":
                Remove(root, "OnStars");
                // Star buttons are named "1" to "5". "tap OnStars 3" matches the name "3" before
                // Tap's fallback to a list index would apply.
                for (int i = 1; i <= 5; i++) Button(Find(root, "rate/0"), "OnStars", root, i.ToString());
                Move(root, "OnRate", "rate/0");
                Move(root, "OnNothanks", "feedback/0");
                Move(root, "OnSendFeedback", "feedback/0");
                Move(root, "OnClaim", "thanks/0");
                break;
            case "ExtraWordPopup":
                Move(root, "OnClaim", "btn_claim");
                Move(root, "OnClose", "btn_close");
                Move(root, "textRewardCoin", "img_rewardCoin");
                Move(root, "text_rewardCount", "rewardCount");
                break;
            case "StorePopup":
                Remove(root, "OnBuy");
                // There is one OnBuy button per shop item, named with the item's id, so the NAME
                // in a tap picks the item.
                foreach (PriveLio.ShopItem item in PriveLio.Store.UncleBill.ShopItems) Button(root, "OnBuy", root, item.id);
                break;
            case "ThemePopup":
                tk2dUIToggleButtonGroup group = Find(root, "toggleGroup").GetComponent<tk2dUIToggleButtonGroup>();
                group.sendMessageTarget = root;
                group.SendMessageOnChangeMethodName = "ChangeTheme";
                // There is one toggle per Theme.KIND name. Inside the group, View.ButtonName
                // reports ChangeTheme for each of them, and the toggle's name tells the kinds
                // apart.
                group.toggleBtns = Enum.GetNames(typeof(Theme.KIND))
                    .Select(kind => (tk2dUIToggleButton)Part(group.gameObject, kind, typeof(tk2dUIToggleButton))).ToArray();
                break;
            case "TutorialPopup":
                Move(root, "OnClickOK", "btnOk");
                break;
        }
    }

    static GameObject Find(GameObject root, string path)
    {
        // The path may contain slashes, as in Transform.Find; if nothing matches, reading
        // gameObject from the null result throws.
        return root.transform.Find(path).gameObject;
    }

    static void Move(GameObject root, string child, string newParent)
    {
        // The false argument keeps the local position, rotation and scale when the child is
        // reparented.
        Find(root, child).transform.SetParent(root.transform.Find(newParent), false);
    }

    static void Remove(GameObject root, params string[] children)
    {
        foreach (string child in children) UnityEngine.Object.Destroy(Find(root, child));
    }

    /// <summary>The toggles of an array field send method when flipped.</summary>
    static void Toggle(GameObject root, string field, string method)
    {
        // The true argument includes inactive toggles, such as those under hidden objects.
        foreach (tk2dUIToggleButton toggle in Find(root, field).GetComponentsInChildren<tk2dUIToggleButton>(true))
        {
            toggle.sendMessageTarget = root;
            toggle.SendMessageOnToggleMethodName = method;
        }
    }

    static void Set(object target, string field, object value)
    {
        // The field is looked up on the runtime type, public or not, and set without any
        // conversion of value.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }
}
