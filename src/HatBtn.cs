using TMPro;
using UnityEngine;

/// <summary>
/// A pause menu button that wears its hat; the menu's default button has no hat and takes it off.
/// </summary>
public class HatBtn : MonoBehaviour
{
    [System.NonSerialized] public PauseMenu menu;
    public CustomButton button;
    [SerializeField] TMP_Text label;

    HatSO hat;

    void Start()
    {
        button.onPress.AddListener(Wear);
    }

    public void Set(HatSO hat, HatState state, bool worn)
    {
        this.hat = hat;
        label.SetText(state == HatState.NotFound ? "???" : worn ? hat.displayName + " (worn)" : hat.displayName);
        button.interactable = state != HatState.NotFound;
    }

    void Wear()
    {
        PlayerData.activeFile.currentHat = System.Array.IndexOf(GameManager.instance.settings.hats, hat);
        menu.RefreshHatStates();
    }
}
