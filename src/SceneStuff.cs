/*
 * Sets up a scene: Awake stores the instance in a static field, and Start pushes the level index,
 * camera bounds, pitch and distance to the shared GameManager camera, starts the scene's music and
 * enables challenge traps in challenge mode. OnDestroy stops that music again.
 */
using System;
using Unity.Cinemachine;
using UnityEngine;

public class SceneStuff : MonoBehaviour
{
    public Checkpoint[] checkpoints;
    [SerializeField] float camAngle = 30, camDistance = 15;
    [SerializeField] Collider camConfiner;
    [SerializeField] AudioClip music;
    [SerializeField] GameObject challengeTraps;
    
    /// <summary>
    /// At -1 Start leaves GameManager's current level unchanged; zero or above overwrites it.
    /// </summary>
    public int levelIndex = -1;

    [NonSerialized] public AllAxesCheck allAxesCheck;

    public static SceneStuff inst;
    [Header("Debug")] public bool forceKaizo;

    private void Awake()
    {
        inst = this;
    }

    private void Start()
    {
        if (levelIndex >= 0)
            GameManager.instance.currentLevel = levelIndex;
        GameManager.instance.cineCam.GetComponent<CinemachineConfiner3D>().BoundingVolume = camConfiner;
        // Pitch only: camAngle 30 gives Euler (30, 0, 0), tilting the camera 30 degrees down.
        GameManager.instance.cineCam.transform.rotation = Quaternion.Euler(Vector3.right * camAngle);
        GameManager.instance.cineCam.GetComponent<CinemachinePositionComposer>().CameraDistance = camDistance;
        if (music != null) GameManager.instance.StartMusic(music);
        
        if (PlayerData.activeFile.Kaizo && challengeTraps != null)
        {
            challengeTraps.SetActive(true);
        }
    }

    private void OnDestroy()
    {
        if (music != null) GameManager.instance.StopMusic(music);
    }

    public void StopMusic()
    {
        GameManager.instance.StopMusic(music);
    }
}
