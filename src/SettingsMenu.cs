using UnityEngine;

/// <summary>
/// The settings panel; the menus only show and hide it.
/// </summary>
public class SettingsMenu : MonoBehaviour
{
}
