/*
 * Kills the player with auto-respawn turned off and enables this Cinemachine camera's priority
 * setting.
 */
using Unity.Cinemachine;
using UnityEngine;

public class PeakFallZone : MonoBehaviour
{
    public CinemachineCamera cam;

    public void Fall()
    {
        PlayerController.instance.autoRespawn = false;
        PlayerController.instance.Kill();
        cam.Priority.Enabled = true;
    }
}
