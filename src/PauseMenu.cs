using UnityEngine;

/// <summary>
/// Shows or hides the pause menu and freezes game time while it is shown.
/// </summary>
public class PauseMenu : MonoBehaviour
{
    public GameObject menu;
    public bool paused;

    public void Toggle()
    {
        paused = !paused;
        menu.SetActive(paused);
        Time.timeScale = paused ? 0f : 1f;
    }
}
