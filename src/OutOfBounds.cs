using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Scene index 0 is the main menu, going by the other menus that return there.
/// </summary>
public class OutOfBounds : MonoBehaviour
{
    public void BackToMenu()
    {
        SceneManager.LoadScene(0);
    }

    public void ToOobScene()
    {
        SceneManager.LoadScene("oob");
    }
}
