/*
 * Fills one save-file slot from a player's data: it shows the display name of the level reached,
 * shows or hides a challenge-mode marker and generates a poster from the saved appearance.
 * Pressing the button confirms that file through the menu, and selecting it scrolls the menu's
 * list so the slot is in view.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SaveSelectSlot : MonoBehaviour
{
    public CustomButton button;
    [SerializeField] TMP_Text levelDisplay;
    [SerializeField] WantedPoster poster;
    [SerializeField] Transform challengeMode;

    public void Set(MainMenu menu, PlayerData data)
    {
        string level = GameManager.instance.settings.levels[data.levelReached].displayName;
        levelDisplay.SetText(level);
        
        challengeMode.gameObject.SetActive(data.kaizo);
        
        button.onPress.AddListener(() => menu.ConfirmSave(data.fileId));
        button.onSelect.AddListener(() =>
        {
            // Scrolls only when the selection did not come from the mouse; after a mouse selection
            // the list stays where it is.
            if (!CustomButton.lastSelectedWithMouse)
            {
                menu.saveScrollView.content.localPosition = menu.saveScrollView.GetSnapToPositionToBringChildIntoView(transform as RectTransform);
            }
        });
        poster.Generate(data.appearance);
    }
}
