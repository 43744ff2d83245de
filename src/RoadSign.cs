/*
 * Starts the dialogue node set in the Inspector when the sign is read.
 */
using UnityEngine;

public class RoadSign : MonoBehaviour
{
    [SerializeField] string dialogueNode;

    public void ReadSign()
    {
        GameManager.instance.RunDialogue(dialogueNode);
    }
}
