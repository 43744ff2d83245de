/*
 * Raises the player's hands while they stand in this trigger facing the rock, and lowers them when
 * they leave.
 */
using UnityEngine;

public class RollingRock : MonoBehaviour
{
    PlayerController playerInRange;
    private void OnTriggerEnter(Collider other)
    {
        var player = other.GetComponent<PlayerController>();
        if (player != null)
            playerInRange = player;
    }

    private void OnTriggerExit(Collider other)
    {
        var player = other.GetComponent<PlayerController>();
        if (player != null)
        {
            player.anim.SetBool("handsUp", false);
            playerInRange = null;
        }
    }

    private void Update()
    {
        if (playerInRange)
        {
            // Flat offset from player to rock. The dot product is not normalised, so the 0.3
            // threshold also depends on distance: facing straight at the rock from 1 unit away
            // gives 1.
            var pToO = new Vector3(transform.position.x - playerInRange.transform.position.x, 0, transform.position.z - playerInRange.transform.position.z);
            float dot = Vector3.Dot(playerInRange.transform.forward, pToO);
            var handsUp = dot > 0.3f;
            playerInRange.anim.SetBool("handsUp", handsUp);
        }
    }
}
