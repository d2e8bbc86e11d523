/*
 * Singleton that reads the mouse position and the active PlayerInput control scheme, and can start
 * an interactive rebinding of an action.
 */
using UnityEngine;
using UnityEngine.InputSystem;


public class InputManager : MonoBehaviour
{
    public static InputManager instance;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(this);
        }
    }

    

    public Vector3 getMousePosition(bool rawMouseCoordinates = false)
    {
            var v2MousePosition = (Vector3)Mouse.current.position.ReadValue();
            if (rawMouseCoordinates)
            {
                return v2MousePosition;
            } else
            {
                // The cast from the Vector2 reading sets z to 0. The conversion uses Camera.main,
                // so the scene needs a camera tagged MainCamera.
                return Camera.main.ScreenToWorldPoint(v2MousePosition);
            }
    }
    public string getActiveControlScheme()
    {
        return FindObjectOfType<PlayerInput>().currentControlScheme;
    }


    #region Remapping
    void RemapButtonClicked(InputAction actionToRebind)
    {
        // The rebinding operation is disposed whether it completes or is cancelled.
        actionToRebind.PerformInteractiveRebinding()
            .OnComplete(operation => operation.Dispose())
            .OnCancel(operation => operation.Dispose())
            .Start();
    }

    #endregion



}
