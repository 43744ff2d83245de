/*
 * A prompt that Hide switches off by deactivating its object.
 */
using UnityEngine;

public class InteractPrompt : MonoBehaviour
{
    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
