/*
 * Drives the title screen menus, showing one panel at a time and selecting a button on it so
 * keyboard and gamepad navigation has a focus. LoadSaves rebuilds the saves dictionary from the
 * .json files in the persistent data folder, and the save list, file confirm and level select
 * screens all read it by file id. ConfirmSave stores the chosen id in lastChosenSave, which
 * ToLevelSelect, DeleteSave and ChooseSave then act on, so it must run before them. New games go
 * through the character choice screen, which creates and saves the active file and then leaves the
 * scene.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
    [Header("Buttons")]
    [SerializeField] Selectable continueBtn;
    [SerializeField] Selectable startBtn;
    [SerializeField] Selectable creditsBackBtn;
    [SerializeField] Selectable settingsStartBtn;
    [SerializeField] Selectable charaChoiceDefaultBtn;
    [SerializeField] Selectable fileConfirmContinueBtn;
    [SerializeField] Selectable kaizoOption;

    [Header("Menus")]
    [SerializeField] GameObject firstMenu;
    [SerializeField] GameObject saveSelectMenu;
    [SerializeField] GameObject creditsScreen;
    [SerializeField] GameObject charaChoiceScreen;
    [SerializeField] GameObject fileConfirmScreen;
    [SerializeField] LevelSelect levelSelectScreen;
    [SerializeField] SettingsMenu settingsMenu;

    [Header("Other Refs")]
    public ScrollRect saveScrollView;
    public RectTransform saveList;
    public TMP_Text fileConfirmText;
    public GameObject kaizoInfo;

    [Header("Prefabs")]
    [SerializeField] SaveSelectSlot saveSelectSlotPrefab;

    /// <summary>
    /// Keyed by each file's stored fileId, not by its file name; two files holding the same id make
    /// Add throw.
    /// </summary>
    Dictionary<int, PlayerData> saves = new Dictionary<int, PlayerData>();
    /// <summary>
    /// Set only by ConfirmSave and holds 0 until then.
    /// </summary>
    int lastChosenSave;
    /// <summary>
    /// Carried from StartNewGame into the new file's kaizo field, and cleared each time the first
    /// menu is shown.
    /// </summary>
    bool kaizoSelected;

    /// <summary>
    /// Saves load before the first menu is built because ShowFirstMenu uses saves.Count to decide
    /// whether Continue appears.
    /// </summary>
    void Start()
    {
        LoadSaves();
        ShowFirstMenu();
        GameManager.instance.onSavesLoaded.AddListener(OnSavesLoaded);   
    }

    void OnDestroy()
    {
        GameManager.instance.onSavesLoaded.RemoveListener(OnSavesLoaded);
    }

    /// <summary>
    /// Runs both from the GameManager event and at the end of LoadSaves, so the option follows
    /// sharedData whichever one loads it.
    /// </summary>
    void OnSavesLoaded()
    {
        kaizoOption.gameObject.SetActive(PlayerData.sharedData.kaizoModeUnlocked);
    }

    public void ShowFirstMenu()
    {
        saveSelectMenu.SetActive(false);
        creditsScreen.SetActive(false);
        charaChoiceScreen.SetActive(false);
        fileConfirmScreen.SetActive(false);
        settingsMenu.gameObject.SetActive(false);
        levelSelectScreen.gameObject.SetActive(false);
        firstMenu.SetActive(true);

        // With no saves, Continue is hidden and focus goes to Start instead.
        bool showContinue = saves.Count > 0;
        continueBtn.gameObject.SetActive(showContinue);
        if (showContinue)
            continueBtn.Select();
        else
            startBtn.Select();

        kaizoSelected = false;
            
        // Start disappears once 100 files exist: 100 saves gives 100 < 100, which is false.
        startBtn.gameObject.SetActive(saves.Count < 100);
    }

    public void ShowSavesList()
    {
        firstMenu.SetActive(false);
        fileConfirmScreen.SetActive(false);
        saveSelectMenu.SetActive(true);
        levelSelectScreen.gameObject.SetActive(false);

        // Removes slots left from an earlier visit so each save is listed once.
        foreach(Transform t in saveList)
            Destroy(t.gameObject);

        SaveSelectSlot firstSave = null;
        foreach(var kvp in saves)
        {
            var fileSelect = Instantiate(saveSelectSlotPrefab, saveList);
            fileSelect.Set(this, kvp.Value);
            // The first slot created gets focus, and its position follows dictionary enumeration
            // order, not ascending id.
            if (firstSave == null)
                firstSave = fileSelect;
        }

        if (firstSave != null)
            firstSave.button.Select();
    }

    /// <summary>
    /// The kaizo path shows its info panel, and the flag waits in kaizoSelected until a character
    /// is picked.
    /// </summary>
    public void StartNewGame(bool kaizo = false)
    {
        kaizoSelected = kaizo;
        kaizoInfo.SetActive(kaizo);
        firstMenu.SetActive(false);
        charaChoiceScreen.SetActive(true);
        charaChoiceDefaultBtn.Select();
    }

    public void ShowCredits()
    {
        firstMenu.SetActive(false);
        creditsScreen.SetActive(true);
        creditsBackBtn.Select();
        levelSelectScreen.gameObject.SetActive(false);
    }

    public void WishlistLink()
    {
        Application.OpenURL("https://store.steampowered.com/app/4171850/Trees_Hate_You");
    }

    public void DiscordLink()
    {
        Application.OpenURL("https://discord.gg/zteGwprHT5");
    }

    public void ToLevelSelect()
    {
        fileConfirmScreen.SetActive(false);
        levelSelectScreen.gameObject.SetActive(true);
        // Opens the level select at the chosen file's reached level.
        levelSelectScreen.Set(saves[lastChosenSave].levelReached, lastChosenSave);
    }

    public void ConfirmSave(int fileId)
    {
        lastChosenSave = fileId;

        saveSelectMenu.SetActive(false);
        fileConfirmScreen.SetActive(true);
        levelSelectScreen.gameObject.SetActive(false);

        var data = saves[fileId];
        // levelReached indexes the settings levels array directly, so it has to lie within that
        // array.
        string levelName = GameManager.instance.settings.levels[data.levelReached].displayName;
        fileConfirmText.SetText(levelName);

        fileConfirmContinueBtn.Select();
    }

    public void ToSettings()
    {
        firstMenu.SetActive(false);
        settingsMenu.gameObject.SetActive(true);
        settingsStartBtn.Select();
    }

    /// <summary>
    /// Reloading from disk keeps the dictionary and the next free id in step with the remaining
    /// files, and the first menu is shown when none remain.
    /// </summary>
    public void DeleteSave()
    {
        GameManager.instance.DeleteFile(lastChosenSave);

        LoadSaves();

        if (saves.Count > 0)
            ShowSavesList();
        else
            ShowFirstMenu();
    }

    public void ChooseSave()
    {
        // The level is looked up from the cached entry before Load replaces the active file.
        var levelData = GameManager.instance.settings.levels[saves[lastChosenSave].levelReached];
        GameManager.instance.Load(lastChosenSave);
        GameManager.instance.JumpToLevel(levelData.loadName);
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void ChooseDefaultChara()
    {
        // The new file takes the next free id computed in LoadSaves, the default look and the
        // kaizo choice, and it is saved before the first level loads.
        PlayerData.activeFile = new PlayerData()
        {
            fileId = GameManager.instance.nextAvailableFileId,
            appearance = GameManager.instance.settings.defaultChara,
            kaizo = kaizoSelected,
        };
        GameManager.instance.Save();
        GameManager.instance.JumpToLevel(GameManager.instance.settings.levels[0].loadName);
    }

    public void ChooseCustomChara()
    {
        // Builds the same file as ChooseDefaultChara, but loads the characterCreator scene instead
        // of the first level.
        PlayerData.activeFile = new PlayerData() { fileId = GameManager.instance.nextAvailableFileId, appearance = GameManager.instance.settings.defaultChara, kaizo = kaizoSelected };
        GameManager.instance.Save();
        GameManager.instance.JumpToLevel("characterCreator");
    }

    void LoadSaves()
    {
        saves.Clear();

        // Creates the folder on a first run so GetFiles does not throw.
        string saveDir = Application.persistentDataPath;
        if (!Directory.Exists(saveDir))
            Directory.CreateDirectory(saveDir);

        var files = Directory.GetFiles(saveDir, "*.json");
        foreach (var file in files)
        {
            string json = File.ReadAllText(file);
            // sharedData.json holds the SharedData used across files rather than a save, so it
            // goes to the static field and is left out of saves.
            if (Path.GetFileName(file) == "sharedData.json")
            {
                PlayerData.sharedData = JsonUtility.FromJson<SharedData>(json);
                continue;
            }

            var data = JsonUtility.FromJson<PlayerData>(json);
            // Null parse results are skipped.
            if (data != null)
                saves.Add(data.fileId, data);
        }

        // The next id is one past the highest id, not the count: ids 0 and 2 give 3, so a deleted
        // id in the middle is not handed out here.
        GameManager.instance.nextAvailableFileId = saves.Count == 0 ? 0 : saves.Keys.Max() + 1;

        OnSavesLoaded();
    }
}
