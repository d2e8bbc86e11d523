/*
 * On button click, writes both dropdowns' selected indices into the text when the placeholder
 * dropdown's value is above -1, and otherwise shows an error message.
 */
using UnityEngine;
using TMPro;

public class DropdownSample : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI text;
    [SerializeField]
    private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField]
    private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick ()
    {
        if (dropdownWithPlaceholder.value > -1)
        {
            text.text = "Selected values:\n" + dropdownWithoutPlaceholder.value.ToString() + " - " + dropdownWithPlaceholder.value.ToString();
        }
        else
        {
            text.text = "Error: Please make a selection";
        }
    }

}
