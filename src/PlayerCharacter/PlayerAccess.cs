/*
 * Gathers the player's parts once in Start: the main character, dash, fire and swap-state
 * components, plus the ball found among its children. It then exposes their fields and methods
 * through one set of get and set wrappers, so scripts such as the ball's can read the player's
 * movement or change its stats without knowing which component holds each value. Every member
 * after Start uses these cached references unchecked, so calls made before Start, or on an object
 * missing a component, throw. The BoD members forward to BallOfDoomAI, which passes firing calls
 * on to the ball's own BallOfDoomFire.
 */
using Managers.Weapons;
using PlayerCharacter.Weapons;
using UnityEngine;

namespace PlayerCharacter
{
    public class PlayerAccess : MonoBehaviour
    {
        private PlayerCharacterMain _playerCharacterMain;
        private PlayerDash _playerDash;
        private PlayerFire _playerFire;
        private PlayerSwapState _playerSwapState;

        private BallOfDoomAI _ballOfDoomAI;

        // Start is called before the first frame update
        void Start()
        {
            _playerCharacterMain = GetComponent<PlayerCharacterMain>();
            _playerDash = GetComponent<PlayerDash>();
            _playerFire = GetComponent<PlayerFire>();
            _playerSwapState = GetComponent<PlayerSwapState>();
            // GetComponentInChildren checks this object itself before its children and takes the
            // first match.
            _ballOfDoomAI = GetComponentInChildren<BallOfDoomAI>();
        }

        public Vector2 GetPosition()
        {
            // _playerCharacterMain was found with GetComponent, so this transform is this same
            // GameObject's transform.
            return _playerCharacterMain.transform.position;
        }

        public void SetPosition(Vector2 newPosition)
        {
            _playerCharacterMain.transform.position = newPosition;
        }

        public Vector2 GetPredictedPosition(float frameCount = 1f)
        {
            // Straight-line guess: position + runSpeed × frame time × frames × direction; runSpeed
            // 5, deltaTime 0.02, 3 frames and direction (1,0) predict 0.3 units to the right. A
            // longer direction vector scales the result too.
            return GetPosition() + GetRunSpeed() * Time.deltaTime * frameCount * GetMovementDirection();
        }

        public Transform GetTransform()
        {
            return _playerCharacterMain.transform;
        }

        public Rigidbody2D GetBody()
        {
            return _playerCharacterMain.GetBody();
        }


        public float GetRunSpeed()
        {
            return _playerCharacterMain.runSpeed;
        }

        public void SetRunSpeed(float newSpeed)
        {
            _playerCharacterMain.runSpeed = newSpeed;
        }

        public void ResetRunSpeed()
        {
            // Restores runSpeed from DefaultPlayerSpeed, so calling SetDefaultPlayerSpeed first
            // changes what a later reset restores.
            SetRunSpeed(GetDefaultPlayerSpeed());
        }

        public float GetDefaultPlayerSpeed()
        {
            return _playerCharacterMain.DefaultPlayerSpeed;
        }

        public void SetDefaultPlayerSpeed(float newSpeed)
        {
            _playerCharacterMain.DefaultPlayerSpeed = newSpeed;
        }


        public float GetMaxHealth()
        {
            return _playerCharacterMain.maxHealth;
        }

        public void SetMaxHealth(float newHealth)
        {
            _playerCharacterMain.maxHealth = newHealth;
        }

        public float GetCurrentHealth()
        {
            return _playerCharacterMain.currentHealth;
        }

        public void SetCurrentHealth(float newHealth)
        {
            _playerCharacterMain.currentHealth = newHealth;
        }

        public void DealDamage(float damage, bool isLightDamage)
        {
            // The isLightDamage flag is passed straight through to
            // PlayerCharacterMain.DamageTarget.
            _playerCharacterMain.DamageTarget(damage, isLightDamage);
        }


        public Vector2 GetMovementDirection()
        {
            // BallOfDoomMovement reads this every frame to pick the side the ball hovers on.
            return _playerCharacterMain.GetMovementDirection();
        }


        public bool GetCanDie()
        {
            return _playerCharacterMain.GetCanDie();
        }

        public bool GetDarkIsDashing()
        {
            // The dash getters and setters read and write PlayerDash fields directly, with no
            // range checks, so any value set here is used as given.
            return _playerDash.DarkIsDashing;
        }

        public void SetDarkIsDashing(bool newDarkIsDashing)
        {
            _playerDash.DarkIsDashing = newDarkIsDashing;
        }

        public float GetDarkDashCooldown()
        {
            return _playerDash.DarkDashCooldown;
        }

        public void SetDarkDashCooldown(float newDarkDashCooldown)
        {
            _playerDash.DarkDashCooldown = newDarkDashCooldown;
        }

        public float GetDarkDashDuration()
        {
            return _playerDash.DarkDashDuration;
        }

        public void SetDarkDashDuration(float newDarkDashDuration)
        {
            _playerDash.DarkDashDuration = newDarkDashDuration;
        }

        public float GetDarkDashSpeed()
        {
            return _playerDash.DarkDashSpeed;
        }

        public void SetDarkDashSpeed(float newDarkDashSpeed)
        {
            _playerDash.DarkDashSpeed = newDarkDashSpeed;
        }


        public float GetLightDashCooldown()
        {
            return _playerDash.LightDashCooldown;
        }

        public void SetLightDashCooldown(float newLightDashCooldown)
        {
            _playerDash.LightDashCooldown = newLightDashCooldown;
        }

        public float GetLightDashDistance()
        {
            return _playerDash.LightDashDistance;
        }

        public void SetLightDashDistance(float newLightDashDistance)
        {
            _playerDash.LightDashDistance = newLightDashDistance;
        }


        public bool GetIsLightState()
        {
            return _playerSwapState.isLightState;
        }

        public void SetIsLightState(bool newState)
        {
            _playerSwapState.isLightState = newState;
        }

        public void InvertIsLightState()
        {
            // Flips the state by reading and then writing through the two accessors above.
            SetIsLightState(!GetIsLightState());
        }

        public IWeapon GetActiveWeapon()
        {
            return _playerFire.activeWeapon;
        }

        public bool GetIsFiring()
        {
            return _playerCharacterMain.GetIsFiring();
        }

        public bool GetIsFiringMelee()
        {
            return _playerCharacterMain.GetIsFiringMelee();
        }

        public bool GetIsFiringRanged()
        {
            return _playerCharacterMain.GetIsFiringRanged();
        }

        //ball of DOOM
        public Vector2 BoDGetPositionGlobal()
        {
            // Global positions are in world space; local positions are relative to the ball's
            // parent, which must carry PlayerAccess for the ball scripts' Start to find it.
            return _ballOfDoomAI.GetPositionGlobal();
        }

        public void BoDSetPositionGlobal(Vector2 newPos)
        {
            _ballOfDoomAI.SetPositionGlobal(newPos);
        }

        public Vector2 BoDGetPositionLocal()
        {
            return _ballOfDoomAI.GetPositionLocal();
        }

        public void BoDSetPositionLocal(Vector2 newPos)
        {
            _ballOfDoomAI.SetPositionLocal(newPos);
        }

        public void BoDResetBallAfterTeleport()
        {
            // Puts the ball at the parent's origin after a teleport, so it does not start far from
            // the player; from a far position BallOfDoomMovement would otherwise do its own
            // catch-up reset.
            _ballOfDoomAI.PlayerGotTeleportedPositionSetup();
        }

        public Vector2 BoDCalculateShootingOrigin(Vector2 shootDir)
        {
            // Returns a world-space point, offset from the ball along shootDir by the ball's
            // fireOriginOffset.
            return _ballOfDoomAI.CalculateShootingOrigin(shootDir);
        }

        public void BoDActivateBall()
        {
            // In the ball's shown code, activation only turns the spinning on or off; its movement
            // runs either way.
            _ballOfDoomAI.ActivateBall();
        }

        public void BoDDeactivateBall()
        {
            _ballOfDoomAI.DeactivateBall();
        }
    }
}
