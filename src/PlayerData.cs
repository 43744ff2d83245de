/*
 * Holds per-file save data, plus static fields for the active file and the SharedData used across
 * files. Deaths are counted per level in LevelDeaths rows, where slot 0 is before any checkpoint
 * and slot n+1 is checkpoint n. RecordDeath and DeathCount both grow rows on demand, sizing new
 * rows from the current scene's checkpoints. Hat states follow the order of settings.hats.
 */
using CharacterCreator;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PlayerData
{
    public static PlayerData activeFile;
    public static SharedData sharedData = new SharedData();
    
    public SerializeableChosenOptions appearance;
    public int fileId;
    public int levelReached;
    public int checkpoint = -1;
    public HatState[] hatStates;
    public int currentHat = -1;
    public int coinCount;
    public bool kaizo;
    /// <summary>
    /// Also true when the scene forces it, without changing the saved field.
    /// </summary>
    public bool Kaizo => kaizo || (SceneStuff.inst != null && SceneStuff.inst.forceKaizo);
    public List<LevelDeaths> deaths = new List<LevelDeaths>();
    public List<string> coinsCollected = new List<string>();
    public List<AxeType> axesBroken = new List<AxeType>();

    /// <summary>
    /// Reads GameManager settings, so GameManager must exist before a PlayerData is constructed.
    /// </summary>
    public PlayerData()
    {
        hatStates = new HatState[GameManager.instance.settings.hats.Length];
        for (int i = 0; i < hatStates.Length; i++)
            hatStates[i] = HatState.NotFound;
    }

    public void RecordDeath(int level)
    {
        // Adds missing rows up to this level, each filled with one zero plus one per scene
        // checkpoint.
        while(deaths.Count < level + 1)
        {
            deaths.Add(new LevelDeaths());
            deaths.Last().slots.Add(0);
            for (int i = 0; i < SceneStuff.inst.checkpoints.Length; i++)
                deaths.Last().slots.Add(0);
        }

        // A row padded in another scene may be short.
        while (deaths[level].slots.Count < checkpoint + 2)
            deaths[level].slots.Add(0);

        // checkpoint -1, meaning none reached, maps to slot 0, and checkpoint 2 maps to slot 3.
        deaths[level].slots[checkpoint + 1]++;
    }

    public void RecordAxeBreak(AxeType axeType)
    {
        if(!axesBroken.Contains(axeType))
        {
            axesBroken.Add(axeType);
            if(SceneStuff.inst != null && SceneStuff.inst.allAxesCheck != null)
                SceneStuff.inst.allAxesCheck.Check();
        }
    }

    /// <summary>
    /// A null checkpoint returns the level's total; otherwise the checkpoint's index in the scene
    /// list, shifted by one, picks the slot.
    /// </summary>
    public int DeathCount(Checkpoint checkpoint)
    {
        int level = GameManager.instance.currentLevel;
        while (deaths.Count < level + 1)
        {
            deaths.Add(new LevelDeaths());
            deaths.Last().slots.Add(0);
            for (int i = 0; i < SceneStuff.inst.checkpoints.Length; i++)
                deaths.Last().slots.Add(0);
        }

        if (checkpoint == null)
            return deaths[level].slots.Sum();

        // A checkpoint missing from the scene list gives -1 and so reads slot 0.
        int levelCheckpointId = SceneStuff.inst != null ? System.Array.IndexOf(SceneStuff.inst.checkpoints, checkpoint) : -1;
        while (deaths[level].slots.Count < levelCheckpointId + 2)
            deaths[level].slots.Add(0);
        return deaths[level].slots[levelCheckpointId + 1];
    }

    public void SetHatState(HatSO hat, HatState state)
    {
        // A hat not found in settings.hats leaves every state unchanged.
        int id = System.Array.IndexOf(GameManager.instance.settings.hats, hat);
        if (id >= 0)
            hatStates[id] = state;
    }
}

/// <summary>
/// A level's row: JsonUtility saves no list in a list.
/// </summary>
[System.Serializable]
public class LevelDeaths
{
    public List<int> slots = new List<int>();
}

/// <summary>
/// Kept apart from the numbered save files; the main menu loads it from sharedData.json.
/// </summary>
public class SharedData
{
    public bool kaizoModeUnlocked = false;
}
