// Plain stand-in for TextMeshPro (TMPro): not the package.
namespace TMPro
{
    public class TMP_Text : UnityEngine.MonoBehaviour
    {
        public string text;
        public void SetText(string value) => text = value;
    }
}
