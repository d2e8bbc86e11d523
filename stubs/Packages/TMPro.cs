// Stand-in of the Unity engine (not the engine): TextMesh Pro's text, dropdown and input-validator base, written from the callers in src/.
using UnityEngine;

namespace TMPro
{
    /// <summary>Checks each character typed into an input field: returns the character to accept
    /// or (char)0, and may rewrite the text and the caret position.</summary>
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    /// <summary>Shows nothing; value is the index of the selected option (-1 for none).</summary>
    public class TMP_Dropdown : MonoBehaviour
    {
        public int value { get; set; }
    }

    /// <summary>Shows nothing; it holds its text.</summary>
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";
    }
}
