/*
 * A hat asset; a save records the worn hat by its index in GameSettings.hats.
 */
using UnityEngine;

public class HatSO : ScriptableObject
{
    public string displayName;
}
