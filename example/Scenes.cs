/*
 * Builds, in code, the objects that the game's scenes and prefabs hold, and writes their fields by
 * name through Set. Boot resets the engine, points saves at the given folder, lists the scenes,
 * makes the GameManager hierarchy that outlives loads and queues scene 0. Each load then calls
 * Build during a frame. Build makes the main menu for build index 0, or a level for a scene named
 * in settings.levels; other scenes get nothing. Build sets loaded, which makes Step run a second
 * frame so the new objects get Start.
 */
using System;
using System.Linq;
using System.Reflection;
using CharacterCreator;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Yarn.Unity;

/// <summary>
/// The engine's part: builds what the scenes and prefabs hold, with the fields the inspector sets.
/// </summary>
public static class Scenes
{
    static bool loaded;

    public static void Boot(string saveFolder)
    {
        // Reset comes first: it clears every object and the quitting and sceneLoaded callbacks, so
        // a second Boot starts from nothing.
        Engine.Reset();
        Application.persistentDataPath = saveFolder;
        string[] levels = { "Forest", "Cliffs", "Peak" };
        // Build index 0 is MainMenu, 1 to 3 are "forest", "cliffs" and "peak", then come
        // "characterCreator" and "oob". The level load names are the same lower-cased strings, so
        // Build can find each level by scene name.
        SceneManager.scenesInBuild = levels.Select(l => l.ToLower()).Prepend("MainMenu").Append("characterCreator").Append("oob").ToArray();
        SceneManager.sceneLoaded = Build;

        // The only root that survives loads: GameManager.Awake passes it to DontDestroyOnLoad. Its
        // children go with it, since a load destroys only unkept root objects.
        var gm = Make("GameManager", null);
        Add<EventSystem>("EventSystem", gm);
        Add<Camera>("Main Camera", gm).transform.position = new Vector3(0, 1, -10);
        var prompt = Add<InteractPrompt>("InteractPrompt", gm);
        // An inactive container keeps templates out of Engine.Live, so they never start, update or
        // show in the printed list.
        var prefabs = Make("Prefabs", gm);
        prefabs.SetActive(false);
        // AddComponent has already run GameManager.Awake, so instance is set before Set fills
        // these fields. The default character's options 0 and 1 pair with the poster's two parts
        // built in Menu.
        Set(gm.AddComponent<GameManager>(),
            "settings", new GameSettings
            {
                levels = levels.Select(l => new GameSettings.Level { displayName = l, loadName = l.ToLower() }).ToArray(),
                defaultChara = new SerializeableChosenOptions { chosenOptions = { 0, 1 } },
                hats = new[] { "Cap", "Crown" }.Select(h => new HatSO { name = h, displayName = h }).ToArray(),
            },
            "music", Add<AudioSource>("Music", gm),
            "dialogueRunner", Add<DialogueRunner>("DialogueRunner", gm),
            "cineCam", Make("CinemachineCamera", gm, typeof(CinemachineConfiner3D), typeof(CinemachinePositionComposer)).AddComponent<CinemachineCamera>(),
            "interactPrompt", prompt,
            "impactEffect", Make("ImpactEffect", prefabs));
        // Only marks the load; the first frame of Step destroys the unkept roots and calls Build.
        SceneManager.LoadScene(0);
        Step();
    }

    /// <summary>
    /// Runs a frame, and one more when it loaded a scene, so that the new scene has started.
    /// </summary>
    public static void Step()
    {
        Engine.Frame();
        if (loaded)
        {
            // Cleared before the extra frame. A load started during that frame therefore leaves
            // the flag set, and the next Step runs the extra frame instead.
            loaded = false;
            Engine.Frame();
        }
    }

    static void Build(Scene scene)
    {
        // Set for every scene, even one that builds nothing, so Step always gives a loaded scene
        // its second frame.
        loaded = true;
        // The level whose load name equals the scene's name, e.g. "cliffs" gives 1; -1 when none
        // matches.
        int level = Array.FindIndex(GameManager.instance.settings.levels, l => l.loadName == scene.name);
        if (scene.buildIndex == 0)
            Menu();
        else if (level >= 0)
            Level(level);
    }

    static void Menu()
    {
        var canvas = Make("Canvas", null);
        var menu = canvas.AddComponent<MainMenu>();
        var first = Make("FirstMenu", canvas);
        var continueBtn = Button("ContinueBtn", first, menu.ShowSavesList);
        // Wrapped in a lambda because UnityAction takes no arguments; the harder mode button
        // passes true.
        var startBtn = Button("StartBtn", first, () => menu.StartNewGame());
        var kaizoBtn = Button("HarderModeBtn", first, () => menu.StartNewGame(true));
        Button("CreditsBtn", first, menu.ShowCredits);
        Button("SettingsBtn", first, menu.ToSettings);
        Button("WishlistBtn", first, menu.WishlistLink);
        Button("DiscordBtn", first, menu.DiscordLink);
        Button("QuitBtn", first, menu.Quit);

        var saves = Make("SaveSelectMenu", canvas);
        var scroll = Add<ScrollRect>("ScrollView", saves);
        scroll.viewport = Add<RectTransform>("Viewport", scroll.gameObject);
        scroll.content = Add<RectTransform>("SaveList", scroll.viewport.gameObject);
        Button("SavesBackBtn", saves, menu.ShowFirstMenu);

        var credits = Make("Credits", canvas);
        var creditsBackBtn = Button("CreditsBackBtn", credits, menu.ShowFirstMenu);

        var chara = Make("CharaChoice", canvas);
        var charaDefaultBtn = Button("DefaultCharaBtn", chara, menu.ChooseDefaultChara);
        Button("CustomCharaBtn", chara, menu.ChooseCustomChara);
        var kaizoInfo = Make("HarderModeInfo", chara);
        Text(kaizoInfo, "Harder mode: challenge traps");

        var confirm = Make("FileConfirm", canvas);
        var confirmText = Text(Make("LevelName", confirm), "");
        var confirmContinueBtn = Button("PlayBtn", confirm, menu.ChooseSave);
        Button("LevelSelectBtn", confirm, menu.ToLevelSelect);
        Button("DeleteBtn", confirm, menu.DeleteSave);
        Button("ConfirmBackBtn", confirm, menu.ShowSavesList);

        var levelSelect = Add<LevelSelect>("LevelSelect", canvas);
        // One button per level, in settings order, named by load name and labelled with the
        // display name. They get no listener here, because LevelSelect.Set adds one to each and
        // indexes the levels the same way.
        Set(levelSelect, "levelButtons", GameManager.instance.settings.levels.Select(l => Text(Button(l.loadName + "Btn", levelSelect.gameObject, null).gameObject, l.displayName).GetComponent<CustomButton>()).ToArray());
        Button("LevelSelectBackBtn", levelSelect.gameObject, menu.ShowSavesList);

        var settingsMenu = Add<SettingsMenu>("Settings", canvas);
        var settingsStartBtn = Button("SettingsBackBtn", settingsMenu.gameObject, menu.ShowFirstMenu);

        var prefabs = Make("Prefabs", canvas);
        prefabs.SetActive(false);
        var slot = Make("SaveSlot", prefabs);
        var poster = Add<WantedPoster>("Poster", slot);
        // Two parts, Hair and Shirt, each with options 0 and 1. WantedPoster.Generate shows option
        // chosenOptions[p] of part p, so the default {0, 1} shows Hair0 and Shirt1.
        Set(poster, "parts", new[] { "Hair", "Shirt" }.Select(part => new WantedPoster.Part { options = new[] { Make(part + "0", poster.gameObject), Make(part + "1", poster.gameObject) } }).ToArray());
        var challenge = Text(Make("ChallengeMarker", slot), "Harder mode");
        Set(slot.AddComponent<SaveSelectSlot>(), "button", slot.AddComponent<CustomButton>(), "levelDisplay", Text(Make("LevelText", slot), ""), "poster", poster, "challengeMode", challenge.transform);

        // Each name must be a field of MainMenu; an unknown name makes GetField return null and
        // Set throw.
        Set(menu, "continueBtn", continueBtn, "startBtn", startBtn, "creditsBackBtn", creditsBackBtn, "settingsStartBtn", settingsStartBtn,
            "charaChoiceDefaultBtn", charaDefaultBtn, "fileConfirmContinueBtn", confirmContinueBtn, "kaizoOption", kaizoBtn,
            "firstMenu", first, "saveSelectMenu", saves, "creditsScreen", credits, "charaChoiceScreen", chara, "fileConfirmScreen", confirm,
            "levelSelectScreen", levelSelect, "settingsMenu", settingsMenu, "saveScrollView", scroll, "saveList", scroll.content,
            "fileConfirmText", confirmText, "kaizoInfo", kaizoInfo, "saveSelectSlotPrefab", slot.GetComponent<SaveSelectSlot>());
    }

    static void Level(int index)
    {
        var ground = Add<BoxCollider>("Ground", null);
        ground.gameObject.layer = 6;
        ground.center = new Vector3(0, -5, 0);
        // The box spans y from -10 to 0, so its top is the plane y = 0; x and z run from -50 to
        // 50.
        ground.size = new Vector3(100, 10, 100);

        var sceneStuff = Make("SceneStuff", null);
        var traps = Make("ChallengeTraps", sceneStuff);
        traps.SetActive(false);
        var confiner = Add<BoxCollider>("CameraBounds", sceneStuff);
        confiner.isTrigger = true;
        Set(sceneStuff.AddComponent<SceneStuff>(), "levelIndex", index, "camConfiner", confiner, "challengeTraps", traps,
            "music", new AudioClip { name = "Level" + index + "Music" },
            "checkpoints", new[] { 0, 1 }.Select(i => At(Add<Checkpoint>("Checkpoint" + i, sceneStuff), 0, 0, 10 + 10 * i)).ToArray());

        var player = Make("Player", null, typeof(BoxCollider));
        Set(player.AddComponent<PlayerController>(), "anim", player.AddComponent<Animator>(), "ragdoll", player.AddComponent<Rigidbody>());
        PauseMenu();

        Set(Add<RoadSign>("RoadSign", null), "dialogueNode", "Sign" + index);
        At(Add<RollingRock>("RollingRock", null), 0, 0, 3).gameObject.AddComponent<BoxCollider>().isTrigger = true;
        Set(Add<OnCollideEvent>("FallingLog", null), "minRelativeVelocity", 5f, "onCollide", Event(() => Console.WriteLine("FallingLog: onCollide")));
        Add<OutOfBounds>("OutOfBounds", null);
        Add<PeakFallZone>("PeakFallZone", null).cam = Add<CinemachineCamera>("RaisedCamera", null);

        var rootBounds = At(Add<BoxCollider>("RootBounds", null), 0, 2, 7);
        rootBounds.isTrigger = true;
        // Centred at (0, 2, 7) with size 8×4×4, the bounds span x -4 to 4, y 0 to 4 and z 5 to 9,
        // and so contain the roots placed at (0, 1, 6).
        rootBounds.size = new Vector3(8, 4, 4);
        var roots = At(Make("Roots", null, typeof(MeshFilter)).AddComponent<ProcRoots>(), 0, 1, 6);
        roots.bounds = rootBounds;
        // 1 << 6 is 64, the bit for the ground's layer 6, which the physics queries test with
        // (mask >> layer) & 1.
        roots.growthLayerMask = 1 << 6;
        var rootPrefabs = Make("RootPrefabs", null);
        rootPrefabs.SetActive(false);
        roots.subRootPrefab = Make("SubRoot", rootPrefabs, typeof(MeshFilter)).AddComponent<ProcRoots>();
        // The template refers to itself. Instantiate remaps references that point inside the
        // cloned object, so a clone's subRootPrefab is that clone, not this template.
        roots.subRootPrefab.subRootPrefab = roots.subRootPrefab;

        // Keyboard space is in the groups Keyboard and Mouse, and the gamepad south button is in
        // Gamepad. Both bindings are then overridden, to W and to the north button.
        var jump = new InputAction { bindings = new[] { new InputBinding { path = "<Keyboard>/space", groups = "Keyboard;Mouse" }, new InputBinding { path = "<Gamepad>/buttonSouth", groups = "Gamepad" } } };
        jump.ApplyBindingOverride(0, "<Keyboard>/w");
        jump.ApplyBindingOverride(1, "<Gamepad>/buttonNorth");
        // With these groups, a Gamepad mask matches only the second binding, so clearing Gamepad
        // overrides leaves the W override in place.
        Set(Add<ResetDeviceBindings>("ResetGamepadBindings", null), "inputActions", new InputActionAsset { actionMaps = { new InputActionMap { actions = { jump } } } }, "targetControlScheme", "Gamepad");

        var axeGate = Make("AxeGate", null);
        var axeReward = Make("AxeReward", axeGate);
        axeReward.SetActive(false);
        Set(axeGate.AddComponent<AllAxesCheck>(), "onAllAxesBroken", Event(() => axeReward.SetActive(true)));
    }

    static void PauseMenu()
    {
        var pause = Make("PauseMenu", null);
        // The panel sits at (960, 540), the centre of the 1920×1080 screen that
        // Camera.WorldToScreenPoint maps to.
        pause.transform.position = new Vector3(960, 540, 0);
        var menu = pause.AddComponent<PauseMenu>();
        var first = Make("FirstMenu", pause);
        first.SetActive(false);
        var resumeBtn = Button("ResumeBtn", first, menu.Toggle);
        Button("HatsBtn", first, menu.ToHatMenu);
        Button("SettingsBtn", first, menu.ToSettingsMenu);
        Button("ToMainMenuBtn", first, menu.ToQuitConfirm);
        Button("WishlistBtn", first, menu.WishlistLink);
        Button("QuitBtn", first, menu.Quit);
        var treeBtn = Button("TreeBtn", first, menu.TreeBtn);
        var attackTree = At(Add<RectTransform>("AttackTree", first), 700, -400, 0);
        attackTree.gameObject.SetActive(false);
        var windUpPos = At(Add<RectTransform>("WindUpPos", pause), 800, -450, 0);
        windUpPos.localScale = Vector3.one * 1.5f;

        var quitConfirm = Make("QuitConfirm", pause);
        quitConfirm.SetActive(false);
        var quitConfirmBtn = Button("ConfirmToMainMenuBtn", quitConfirm, menu.ToMainMenu);
        Button("CancelBtn", quitConfirm, menu.ToFirstMenu);

        var hatMenu = Make("HatMenu", pause);
        hatMenu.SetActive(false);
        var coinCount = Text(Make("CoinCount", hatMenu), "");
        var hatList = Make("HatList", hatMenu);
        // A HatBtn whose hat stays null: pressing it stores Array.IndexOf(hats, null), which is
        // -1.
        var noHatBtn = HatButton("NoHatBtn", hatList, "No hat");
        Button("HatsBackBtn", hatMenu, menu.ToFirstMenu);

        var settingsMenu = Add<SettingsMenu>("Settings", pause);
        settingsMenu.gameObject.SetActive(false);
        var settingsBtn = Button("SettingsBackBtn", settingsMenu.gameObject, menu.ToFirstMenu);

        var prefabs = Make("Prefabs", pause);
        prefabs.SetActive(false);
        Set(menu, "firstMenu", first, "quitConfirmMenu", quitConfirm, "defaultBtn", resumeBtn, "hatMenu", hatMenu, "hatDefaultBtn", noHatBtn,
            "settingsMenu", settingsMenu, "settingsDefaultBtn", settingsBtn, "quitConfirmDefaultBtn", quitConfirmBtn,
            "hatList", hatList.transform, "hatBtnPrefab", HatButton("HatBtn", prefabs, ""), "coinCount", coinCount,
            "treeBtn", treeBtn.gameObject, "attackTree", attackTree, "windUpPos", windUpPos);
    }

    static GameObject Make(string name, GameObject parent, params Type[] components)
    {
        // Every object gets a RectTransform, since the GameObject constructor builds one whenever
        // the list holds that type; anchoredPosition therefore works on any of them.
        var go = new GameObject(name, components.Prepend(typeof(RectTransform)).ToArray());
        // Passing false keeps the local position, zero until changed, relative to the new parent;
        // a null parent leaves a root object.
        go.transform.SetParent(parent?.transform, false);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        // GetComponent returns the first match, so Add<RectTransform> returns the object's own
        // transform; the constructor adds no second one.
        return Make(name, parent, typeof(T)).GetComponent<T>();
    }

    static T At<T>(T component, float x, float y, float z) where T : Component
    {
        component.transform.localPosition = new Vector3(x, y, z);
        return component;
    }

    static TMP_Text Text(GameObject go, string text)
    {
        var label = go.AddComponent<TMP_Text>();
        label.text = text;
        return label;
    }

    static CustomButton Button(string name, GameObject parent, UnityAction onPress)
    {
        var button = Add<CustomButton>(name, parent);
        if (onPress != null)
            button.onPress.AddListener(onPress);
        return button;
    }

    static HatBtn HatButton(string name, GameObject parent, string label)
    {
        var go = Make(name, parent);
        // The button and label share the HatBtn's object; HatBtn.Start adds its Wear listener in a
        // later frame.
        return Set(go.AddComponent<HatBtn>(), "button", go.AddComponent<CustomButton>(), "label", Text(go, label));
    }

    static UnityEvent Event(UnityAction call)
    {
        var e = new UnityEvent();
        e.AddListener(call);
        return e;
    }

    static T Set<T>(T target, params object[] fields)
    {
        // Arguments alternate field name and value, and fields are looked up on T, the static
        // type, private ones included. An odd count or an unknown name throws.
        for (int i = 0; i < fields.Length; i += 2)
            typeof(T).GetField((string)fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, fields[i + 1]);
        return target;
    }
}
