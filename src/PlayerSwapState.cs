/*
 * Toggles between light and dark form on the swap event unless the swap cooldown is still running.
 * It updates both animators, can switch which of the two lights is on, and then restarts the
 * cooldown.
 */
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;

public class PlayerSwapState : MonoBehaviour
{

    public bool isLightState;

    public Animator playerAnimator;
    public Animator orbAnimator;

    public float swapCooldown;
    private Cooldown swapStateCooldown;

    public bool useDarkformLight;

    public Light2D lighformLight;
    public GameObject darkformLight;

    void Start()
    {
        GetComponent<PlayerCharacterMain>().OnStateSwapPressed += playerCharacter_OnStateSwapPressed;
        swapStateCooldown = new Cooldown(swapCooldown, 0f, "Swap State Cooldown");
    }

    private void playerCharacter_OnStateSwapPressed(object sender, System.EventArgs e)
    {
        if (swapStateCooldown.currentCooldown != 0f)
        {
            return;
        }

        isLightState = !isLightState;

        playerAnimator.SetBool("LightState", isLightState);
        
        orbAnimator.SetBool("IsLight", isLightState);
        
        // Exactly one of the two branches runs after the toggle, so one light ends enabled and the
        // other disabled; with useDarkformLight off, both lights keep their state.
        if (useDarkformLight)
        {
            if (isLightState)
            {
                lighformLight.enabled = true;
                darkformLight.active = false;
            }
            if (!isLightState)
            {
                lighformLight.enabled = false;
                darkformLight.active = true;
            }
        }

        // Start Cooldown
        CooldownManager.instance.startCooldown(swapStateCooldown);
    }
}
