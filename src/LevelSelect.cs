/*
 * Set shows the buttons of levels up to levelReached (1 shows the first two). It rewires each
 * button to load save fileId and jump to its level, clearing old listeners so repeat calls don't
 * stack, then selects the first.
 */
using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    [SerializeField] CustomButton[] levelButtons;

    public void Set(int levelReached, int fileId)
    {
        for (int i = 0; i < levelButtons.Length; i++)
        {
            var loadName = GameManager.instance.settings.levels[i].loadName;
            levelButtons[i].gameObject.SetActive(i <= levelReached);
            levelButtons[i].onPress.RemoveAllListeners();
            levelButtons[i].onPress.AddListener(() =>
            {
                GameManager.instance.Load(fileId);
                GameManager.instance.JumpToLevel(loadName);
            });
        }

        levelButtons[0].Select();
    }
}
