using UnityEngine;

/// <summary>
/// A respawn place; its position in SceneStuff.checkpoints is its id.
/// </summary>
public class Checkpoint : MonoBehaviour
{
}
