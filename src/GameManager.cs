/*
 * Awake stores the static instance and keeps the object across scene loads, so every scene reaches
 * settings, music and dialogue through it. Save and Load move the active PlayerData to and from
 * JSON, and Load replaces PlayerData.activeFile outright. DeleteFile removes a save by id.
 * StartMusic leaves a clip that is already playing alone. StopMusic stops only when the given clip
 * is the current one, so a caller cannot cut music it did not start.
 */
using System.IO;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using Yarn.Unity;

/// <summary>
/// Kept across scenes. A save is fileId.json in the persistent data folder.
/// </summary>
public class GameManager : MonoBehaviour
{
    public static GameManager instance;

    public GameSettings settings;
    public UnityEvent onSavesLoaded;
    public InteractPrompt interactPrompt;
    public GameObject impactEffect;
    public CinemachineCamera cineCam;
    [SerializeField] AudioSource music;
    [SerializeField] DialogueRunner dialogueRunner;

    [System.NonSerialized] public int nextAvailableFileId;
    [System.NonSerialized] public int currentLevel;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    string FilePath(int fileId)
    {
        return Path.Combine(Application.persistentDataPath, fileId + ".json");
    }

    public void Save()
    {
        File.WriteAllText(FilePath(PlayerData.activeFile.fileId), JsonUtility.ToJson(PlayerData.activeFile));
    }

    public void Load(int fileId)
    {
        // A missing file makes File.ReadAllText throw FileNotFoundException, leaving activeFile as
        // it was.
        PlayerData.activeFile = JsonUtility.FromJson<PlayerData>(File.ReadAllText(FilePath(fileId)));
    }

    public void DeleteFile(int fileId)
    {
        File.Delete(FilePath(fileId));
    }

    public void JumpToLevel(string loadName)
    {
        SceneManager.LoadScene(loadName);
    }

    public void RunDialogue(string node)
    {
        dialogueRunner.StartDialogue(node);
    }

    public void StartMusic(AudioClip clip)
    {
        if (music.isPlaying && music.clip == clip)
            return;
        music.clip = clip;
        music.Play();
    }

    public void StopMusic(AudioClip clip)
    {
        if (music.clip == clip)
            music.Stop();
    }
}
