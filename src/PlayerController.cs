/*
 * Awake stores the player as the static instance. Kill records the death for the current level and
 * saves at once. When autoRespawn is on, Kill then waits respawnTime seconds and moves the player
 * to the save's checkpoint. A negative checkpoint sends the player to the position held at Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour
{
    public static PlayerController instance;

    public Animator anim;
    public Rigidbody ragdoll;
    public bool autoRespawn = true;
    [SerializeField] float respawnTime = 2;

    /// <summary>
    /// The player takes no input while any blocker, such as an open menu, is in this list.
    /// </summary>
    [System.NonSerialized] public List<MonoBehaviour> blockers = new List<MonoBehaviour>();
    [System.NonSerialized] public bool dead;
    Vector3 startPos;

    public bool blocked => blockers.Count > 0;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        startPos = transform.position;
    }

    public void Kill()
    {
        // Repeat calls while dead do nothing, so each death is recorded and saved once.
        if (dead)
            return;

        dead = true;
        PlayerData.activeFile.RecordDeath(GameManager.instance.currentLevel);
        GameManager.instance.Save();

        if (autoRespawn)
            StartCoroutine(Respawn());
    }

    IEnumerator Respawn()
    {
        yield return new WaitForSeconds(respawnTime);

        int checkpoint = PlayerData.activeFile.checkpoint;
        transform.position = checkpoint < 0 ? startPos : SceneStuff.inst.checkpoints[checkpoint].transform.position;
        dead = false;
    }
}
