/*
 * Drives the game end to end: each test boots scenes against its own temporary save folder,
 * presses menu buttons by object name, steps frames, and then checks the scene name, the
 * selection, the shown panels and the JSON the game wrote back to disk. Console output is captured
 * so tests can count or match printed lines such as dialogue starts, opened links and collision
 * events. The constructor re-runs PlayerData's static initializer, so the static fields it assigns
 * start afresh for each test.
 */
using System.Reflection;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so each test gets its own folder and writer, and
/// Dispose deletes that folder with every save in it.
/// </summary>
public class JobTests : IDisposable
{
    readonly string dir = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Console.SetOut points all program output here, and tests read it back with
    /// output.ToString().
    /// </summary>
    readonly StringWriter output = new();

    public JobTests()
    {
        Console.SetOut(output);
        // Invoking the type initializer runs PlayerData's static constructor again, so the statics
        // it sets do not leak from one test into the next.
        typeof(PlayerData).TypeInitializer.Invoke(null, null);
    }

    public void Dispose() => Directory.Delete(dir, true);

    /// <summary>
    /// Doubled braces produce literal JSON braces, and more is spliced in before the final brace,
    /// so it must begin with a comma: Save(1, ",\"levelReached\":1") writes
    /// {"fileId":1,"appearance":{"chosenOptions":[1,0]},"levelReached":1}.
    /// </summary>
    void Save(int id, string more = "") => File.WriteAllText($"{dir}/{id}.json", $"{{\"fileId\":{id},\"appearance\":{{\"chosenOptions\":[1,0]}}{more}}}");
    /// <summary>
    /// Reads the file from disk, so asserts check what the game persisted rather than what it holds
    /// in memory.
    /// </summary>
    PlayerData Saved(int id) => JsonUtility.FromJson<PlayerData>(File.ReadAllText($"{dir}/{id}.json"));
    static MainMenu Menu => Get<MainMenu>();
    static PauseMenu Pause => Get<PauseMenu>();
    static PlayerController Player => PlayerController.instance;
    static ProcRoots Roots => Get<ProcRoots>();
    static T Get<T>() => Engine.Live<T>().First();
    /// <summary>
    /// With a parent, only its direct children are searched, because enumerating a Transform yields
    /// just its immediate children. Component's Unity bool conversion picks the branch, and First
    /// throws if no object has the name.
    /// </summary>
    static GameObject Find(string name, Component parent = null) => (parent ? parent.transform.Cast<Transform>() : Engine.Live<Transform>(true)).First(t => t.gameObject.name == name).gameObject;
    static bool Shown(string name) => Find(name).activeInHierarchy;
    static string Selected => EventSystem.current.currentSelectedGameObject.name;
    static string Scene => SceneManager.GetActiveScene().name;
    static FieldInfo Field<T>(string name) => typeof(T).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
    /// <summary>
    /// Each step covers the given seconds: Frames(120) is two seconds at the default, and
    /// Frames(30, 1) is thirty seconds.
    /// </summary>
    static void Frames(int count, float seconds = 1 / 60f) { for (int i = 0; i < count; i++) Engine.Frame(seconds); }

    /// <summary>
    /// Sends pointer down before click, as a real press would, and then steps the scenes so any
    /// scene load the click queued has happened before the test looks.
    /// </summary>
    static void Press(string name, int index = 0)
    {
        var button = Engine.Live<CustomButton>().Where(b => b.gameObject.name == name).ElementAt(index);
        button.OnPointerDown(new PointerEventData());
        button.OnPointerClick(new PointerEventData());
        Scenes.Step();
    }

    /// <summary>
    /// Picking the default character writes save 0 and loads the forest scene, as the new-game test
    /// shows.
    /// </summary>
    void Play(bool kaizo = false)
    {
        Scenes.Boot(dir);
        Menu.StartNewGame(kaizo);
        Press("DefaultCharaBtn");
    }

    [Fact]
    public void MainMenuReadsTheSaveFolder()
    {
        Scenes.Boot(dir);
        Assert.False(Shown("ContinueBtn") || Shown("HarderModeBtn"));
        // With an empty folder, only Start is offered, and the first file id is 0.
        Assert.Equal(("StartBtn", 0), (Selected, GameManager.instance.nextAvailableFileId));
        File.WriteAllText($"{dir}/sharedData.json", "{\"kaizoModeUnlocked\":true}");
        // The file holding just null must not stop the menu from reading the other saves.
        File.WriteAllText($"{dir}/broken.json", "null");
        Save(0);
        Save(4);
        Scenes.Boot(dir);
        Assert.True(Shown("ContinueBtn") && Shown("HarderModeBtn") && Shown("StartBtn"));
        // The next id is one past the highest saved id, not the save count: ids 0 and 4 give 5.
        Assert.Equal(("ContinueBtn", 5), (Selected, GameManager.instance.nextAvailableFileId));
        // Ids 0, 4 and 5 to 102 make 100 saves, and at that count the test expects Start to be
        // hidden.
        for (int i = 5; i < 103; i++)
            Save(i);
        Scenes.Boot(dir);
        Assert.False(Shown("StartBtn"));
    }

    [Fact]
    public void NewGameWritesTheSaveAndLoadsLevelZero()
    {
        Scenes.Boot(dir);
        Menu.StartNewGame(true);
        Assert.Equal(("DefaultCharaBtn", true, false), (Selected, Shown("HarderModeInfo"), Shown("FirstMenu")));
        Press("DefaultCharaBtn");
        // Saved(0) is read from disk, so this checks that the kaizo flag and the default
        // appearance were written before forest loaded.
        Assert.Equal((true, 1, "forest"), (Saved(0).kaizo, Saved(0).appearance.chosenOptions[1], Scene));
        Scenes.Boot(dir);
        Press("StartBtn");
        Assert.False(Shown("HarderModeInfo"));
        Press("CustomCharaBtn");
        // Save 0 already exists, so this second new game is written as file 1.
        Assert.Equal((false, "characterCreator"), (Saved(1).kaizo, Scene));
    }

    [Fact]
    public void SavesListShowsASlotASave()
    {
        Save(0);
        // levelReached 2 is expected to show as "Peak" with the challenge marker, and the default
        // of save 0 as "Forest".
        Save(1, ",\"levelReached\":2,\"kaizo\":true");
        Scenes.Boot(dir);
        Press("ContinueBtn");
        Press("SavesBackBtn");
        // Reopening the list must not duplicate slots, and the two-entry assert below depends on
        // that.
        Press("ContinueBtn");
        var slots = Engine.Live<SaveSelectSlot>().ToList();
        Assert.Same(slots[0].gameObject, EventSystem.current.currentSelectedGameObject);
        // Sorting by text keeps the check independent of the order the slots were created in.
        Assert.Equal(new[] { ("Forest", false), ("Peak", true) }, slots.Select(s => (Find("LevelText", s).GetComponent<TMP_Text>().text, Find("ChallengeMarker", s).activeSelf)).OrderBy(s => s.text));
        Assert.Equal(new[] { false, true, true, false }, Find("Poster", slots[0]).transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));
        var content = Menu.saveScrollView.content;
        slots[1].transform.localPosition = new Vector3(0, -300, 0);
        // A pointer down alone leaves the scroll content at 0, so scrolling follows selection, not
        // clicks.
        slots[1].button.OnPointerDown(new PointerEventData());
        Assert.Equal(0, content.localPosition.y);
        slots[0].button.Select();
        slots[1].button.Select();
        // Selecting the slot placed 300 units down moves the content up by exactly 300 to bring it
        // into view.
        Assert.Equal(300, content.localPosition.y);
    }

    [Fact]
    public void ASaveContinuesChoosesALevelOrIsDeleted()
    {
        Save(0);
        Save(1, ",\"levelReached\":1");
        Scenes.Boot(dir);
        Menu.ConfirmSave(1);
        // levelReached 1 is expected to show as "Cliffs", with Play selected first.
        Assert.Equal(("Cliffs", "PlayBtn"), (Menu.fileConfirmText.text, Selected));
        Press("LevelSelectBtn");
        // Level select offers only the levels reached so far: forest and cliffs are shown, and
        // peak is hidden.
        Assert.Equal(("forestBtn", true, false), (Selected, Shown("cliffsBtn"), Shown("peakBtn")));
        Press("forestBtn");
        // A level chosen from the list loads that level while keeping file 1 active, even below
        // its levelReached.
        Assert.Equal(("forest", 1), (Scene, PlayerData.activeFile.fileId));
        Scenes.Boot(dir);
        Menu.ConfirmSave(1);
        Press("PlayBtn");
        Assert.Equal(("cliffs", 1), (Scene, PlayerData.activeFile.fileId));
        Scenes.Boot(dir);
        Press("ContinueBtn");
        Press("SaveSlot");
        Press("DeleteBtn");
        Assert.Single(Engine.Live<SaveSelectSlot>());
        // Deleting a slot removes its file from disk as well as its slot in the list.
        Assert.Single(Directory.GetFiles(dir));
        Press("SaveSlot");
        Press("DeleteBtn");
        // Deleting the last save closes the list and returns selection to Start.
        Assert.Equal(("StartBtn", false), (Selected, Shown("SaveSelectMenu")));
    }

    [Fact]
    public void FrontEndPanelsShowOneAtATime()
    {
        Scenes.Boot(dir);
        bool quit = false;
        // The lambda captures the local, so the Quit press can be seen after Application.quitting
        // fires.
        Application.quitting += () => quit = true;
        Press("CreditsBtn");
        Assert.Equal(("CreditsBackBtn", false), (Selected, Shown("FirstMenu")));
        Press("CreditsBackBtn");
        Press("SettingsBtn");
        Assert.Equal(("SettingsBackBtn", false), (Selected, Shown("FirstMenu")));
        Press("SettingsBackBtn");
        Press("WishlistBtn");
        Press("DiscordBtn");
        // (?s) lets .* cross newlines, so this also checks that the two link lines were printed in
        // press order.
        Assert.Matches("(?s)Opens https://store.steampowered.com.*Opens https://discord.gg", output.ToString());
        Press("QuitBtn");
        Assert.True(quit);
    }

    [Fact]
    public void PauseMenuStopsTimeAndWearsHats()
    {
        Play();
        PlayerData.activeFile.SetHatState(GameManager.instance.settings.hats[0], HatState.Found);
        PlayerData.activeFile.coinCount = 7;
        Pause.Toggle();
        // Pausing sets timeScale to 0, blocks the player and hides the interact prompt.
        Assert.Equal(("ResumeBtn", 0f, true, false), (Selected, Time.timeScale, Player.blocked, Shown("InteractPrompt")));
        Press("HatsBtn");
        Assert.Equal("Coins: 7", Find("CoinCount").GetComponent<TMP_Text>().text);
        var hats = Engine.Live<HatBtn>().Skip(1).ToList();
        // The second hat has not been found, so its button cannot be pressed and it shows "???".
        Assert.False(hats[1].button.interactable);
        Press("HatBtn");
        Assert.Equal(new[] { "Cap (worn)", "???" }, hats.Select(h => h.GetComponent<TMP_Text>().text));
        Press("NoHatBtn");
        Assert.Equal("Cap", hats[0].GetComponent<TMP_Text>().text);
        Press("HatsBackBtn");
        Press("SettingsBtn");
        Assert.Equal("SettingsBackBtn", Selected);
        Press("SettingsBackBtn");
        Press("ResumeBtn");
        Assert.False(Time.timeScale == 0 || Player.blocked || Shown("FirstMenu"));
        Pause.Toggle();
        Press("ToMainMenuBtn");
        Press("ConfirmToMainMenuBtn");
        // Leaving through the confirm button loads build index 0 and sets timeScale back to 1.
        Assert.Equal((0, 1f), (SceneManager.GetActiveScene().buildIndex, Time.timeScale));
    }

    [Fact]
    public void PauseMenuOpensOnlyForALiveUnblockedPlayer()
    {
        Play();
        // Covers three refusals in turn: a blocker in the list, a dead player (blockers cleared
        // first so only death counts), and no player instance.
        foreach (var refuse in new Action[] { () => Player.blockers.Add(Player), () => { Player.blockers.Clear(); Player.Kill(); }, () => PlayerController.instance = null })
        {
            refuse();
            Pause.Toggle();
            Assert.False(Pause.showing);
        }
    }

    [Fact]
    public void TreeButtonKillsThePlayerAndComesBack()
    {
        Play();
        Pause.Toggle();
        Press("TreeBtn");
        Assert.False(Pause.showing);
        Frames(200);
        // Two hundred frames give the attack time to kill the player, set the ragdoll moving and
        // spawn the impact effect.
        Assert.True(Player.dead && Player.ragdoll.velocity.magnitude > 0);
        Assert.Contains(Engine.Live<Transform>(), t => t.gameObject.name == "ImpactEffect");
        Frames(120);
        Assert.True(Find("TreeBtn").activeSelf && !Find("AttackTree").activeSelf);
        // When the attack is over, the tree object is hidden again under FirstMenu and its button
        // is back.
        Assert.Equal("FirstMenu", Find("AttackTree").transform.parent.gameObject.name);
        Frames(120);
        Pause.Toggle();
        Press("TreeBtn");
        Pause.Toggle();
        Pause.ToMainMenu();
        Frames(400);
        // The test expects a death total of 1: the first tree kill counts, and the attack cut
        // short by leaving for the menu adds none.
        Assert.Equal(1, PlayerData.activeFile.deaths[0].slots.Sum());
    }

    [Fact]
    public void LevelSetsTheCameraMusicAndTraps()
    {
        Play(kaizo: true);
        SceneManager.LoadScene("peak");
        Scenes.Step();
        var cam = GameManager.instance.cineCam;
        Assert.Equal(2, GameManager.instance.currentLevel);
        Assert.Same(Find("CameraBounds").GetComponent<BoxCollider>(), cam.GetComponent<CinemachineConfiner3D>().BoundingVolume);
        Assert.Equal(15, cam.GetComponent<CinemachinePositionComposer>().CameraDistance);
        // A forward.y of -0.5 means the camera is pitched 30 degrees down, since sin 30° = 0.5.
        Assert.Equal(-0.5f, cam.transform.forward.y, 3);
        var music = Get<AudioSource>();
        Assert.True(music.isPlaying && music.clip.name == "Level2Music" && Shown("ChallengeTraps"));
        SceneManager.LoadScene(0);
        Scenes.Step();
        // The same AudioSource outlives the level, and loading the menu stops it.
        Assert.False(music.isPlaying);
    }

    [Fact]
    public void DeathCountsAtItsCheckpointAndRespawns()
    {
        Play();
        var checkpoint = Get<SceneStuff>().checkpoints[1];
        PlayerData.activeFile.RecordDeath(1);
        PlayerData.activeFile.RecordDeath(0);
        PlayerData.activeFile.checkpoint = 2;
        PlayerData.activeFile.RecordDeath(0);
        PlayerData.activeFile.checkpoint = 1;
        Player.Kill();
        Player.Kill();
        // Saved reads the file, so each death is written to disk as soon as it is recorded.
        Assert.Equal(new[] { 1, 0, 1, 1 }, Saved(0).deaths[0].slots);
        Assert.Equal(1, Saved(0).DeathCount(checkpoint));
        Assert.Equal(1, Saved(0).DeathCount(new GameObject().AddComponent<Checkpoint>()));
        // A null checkpoint gives the level total, 3, the sum of the slots above.
        Assert.Equal(3, Saved(0).DeathCount(null));
        Frames(150);
        Assert.False(Player.dead);
        // After 150 frames, the player is alive again at the position of checkpoints[1].
        Assert.Equal(checkpoint.transform.position, Player.transform.position);
    }

    [Fact]
    public void PeakFallLeavesThePlayerDead()
    {
        Play();
        Get<PeakFallZone>().Fall();
        Frames(300);
        Assert.True(Player.dead && Get<PeakFallZone>().cam.Priority.Enabled);
    }

    [Fact]
    public void OutOfBoundsLoadsTheMenuOrTheOobScene()
    {
        Play();
        var outOfBounds = Get<OutOfBounds>();
        outOfBounds.ToOobScene();
        Scenes.Step();
        Assert.Equal("oob", Scene);
        outOfBounds.BackToMenu();
        Scenes.Step();
        Assert.Equal("MainMenu", Scene);
    }

    [Fact]
    public void RootsGrowInsideTheirBoundsAndBranch()
    {
        Play(kaizo: true);
        Frames(30, 1);
        var mesh = Roots.GetComponent<MeshFilter>().mesh;
        // The mesh is one ring of circleVerts vertices per node plus a single tip vertex, so with
        // 8 verts per ring, 33 vertices give 5 nodes. The next line checks that the count fits
        // this shape exactly.
        int nodes = (mesh.vertices.Length - 1) / Roots.circleVerts + 1;
        Assert.Equal(Roots.circleVerts * (nodes - 1) + 1, mesh.vertices.Length);
        Assert.All(mesh.triangles, i => Assert.InRange(i, 0, mesh.vertices.Length - 1));
        Assert.Same(mesh, Roots.GetComponent<MeshCollider>().sharedMesh);
        // The last vertex is the tip, taken into world space for the bound checks.
        var tip = Roots.transform.TransformPoint(mesh.vertices[^1]);
        Assert.InRange(tip.z, 8, 9);
        Assert.InRange(tip.y, 0.3f, 0.6f);
        var subRoots = Engine.Live<ProcRoots>().Skip(1).ToList();
        Assert.NotEmpty(subRoots);
        // Sub-roots must be thinner than the main root and get at most half its iterations.
        Assert.All(subRoots, r => Assert.True(r.radius < Roots.radius && r.maxIterations <= Roots.maxIterations / 2));
        var first = Engine.Live<MeshFilter>().SelectMany(m => m.mesh.vertices).ToList();
        Play(kaizo: true);
        Frames(30, 1);
        // A second identical run must give the same vertices, so the growth comes out the same
        // from run to run.
        Assert.Equal(first, Engine.Live<MeshFilter>().SelectMany(m => m.mesh.vertices));
    }

    [Fact]
    public void BlockedRootRemovesItselfAndObstaclesStopGrowth()
    {
        Play();
        var blocked = UnityEngine.Object.Instantiate(Roots.subRootPrefab, new Vector3(0, 1, 20), Quaternion.identity);
        blocked.bounds = Roots.bounds;
        new GameObject("Wall", typeof(BoxCollider)) { layer = 6 }.transform.position = new Vector3(0, 1, 7);
        Frames(30, 1);
        // Unity's destroyed-object check makes a removed root compare false.
        Assert.False(blocked);
        // The layer-6 wall at z 7 stops the tip between 6 and 6.5, short of the 8 to 9 reached
        // with nothing in the way.
        Assert.InRange(Roots.transform.TransformPoint(Roots.GetComponent<MeshFilter>().mesh.vertices[^1]).z, 6, 6.5f);
    }

    [Fact]
    public void CollisionEventFiresAtTheSpeed()
    {
        Play();
        var log = Find("FallingLog");
        foreach (var speed in new[] { 4, 5, 9, 0, 5, 5 })
        {
            // The 0 entry first clears the private onlyOnce flag by reflection, so the hits after
            // it can fire again.
            if (speed == 0)
                Field<OnCollideEvent>("onlyOnce").SetValue(log.GetComponent<OnCollideEvent>(), false);
            log.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0, -speed, 0) });
        }
        // Splitting on the marker gives one more piece than it has occurrences, and the test
        // expects three events.
        Assert.Equal(3, output.ToString().Split("onCollide").Length - 1);
    }

    [Fact]
    public void RollingRockRaisesHandsWhileFacingIt()
    {
        Play();
        var rock = Find("RollingRock");
        var anim = Player.anim;
        rock.SendMessage("OnTriggerEnter", Player.GetComponent<Collider>());
        Scenes.Step();
        Assert.True(anim.GetBool("handsUp"));
        rock.SendMessage("OnTriggerExit", Player.GetComponent<Collider>());
        Scenes.Step();
        Assert.False(anim.GetBool("handsUp"));
        rock.SendMessage("OnTriggerEnter", Player.GetComponent<Collider>());
        Player.transform.rotation = Quaternion.Euler(0, 180, 0);
        Scenes.Step();
        // Entering while turned 180 degrees leaves handsUp false, so the raise depends on the
        // player's facing.
        Assert.False(anim.GetBool("handsUp"));
    }

    [Fact]
    public void RoadSignStartsItsNode()
    {
        Play();
        Get<RoadSign>().ReadSign();
        Assert.Equal("Sign0", Get<Yarn.Unity.DialogueRunner>().CurrentNodeName);
    }

    [Fact]
    public void ResetBindingsClearsOneSchemeOrAll()
    {
        Play();
        var reset = Get<ResetDeviceBindings>();
        var bindings = ((InputActionAsset)Field<ResetDeviceBindings>("inputActions").GetValue(reset)).actionMaps[0].actions[0].bindings;
        reset.ResetControlSchemeBinding();
        // Resetting the scheme clears only the second binding's override, and the first keeps its
        // keyboard path.
        Assert.Equal(new[] { "<Keyboard>/w", null }, bindings.Select(b => b.overridePath));
        reset.ResetAllBindings();
        Assert.All(bindings, b => Assert.Null(b.overridePath));
    }

    [Fact]
    public void AxeBreaksCountOnceAndOpenTheCheck()
    {
        Play();
        var file = PlayerData.activeFile;
        foreach (var axe in new[] { AxeType.Wood, AxeType.Wood, AxeType.Stone })
            file.RecordAxeBreak(axe);
        // Breaking a wood axe twice counts once, leaving two distinct axes.
        Assert.Equal(2, file.axesBroken.Count);
        Assert.False(Find("AxeReward").activeSelf);
        file.RecordAxeBreak(AxeType.Iron);
        // The reward appears only once a third distinct axe is broken.
        Assert.True(Find("AxeReward").activeSelf);
        file.SetHatState(GameManager.instance.settings.hats[1], HatState.Found);
        file.SetHatState(new HatSO(), HatState.Found);
        // A hat asset missing from the settings list leaves hatStates unchanged.
        Assert.Equal(new[] { HatState.NotFound, HatState.Found }, file.hatStates);
    }
}
