using PlayerCharacter;
using UnityEngine;

namespace Enemies.Boshy
{
    /// <summary>
    /// Runs a telegraphed swipe that turns this object through maxAngle over Swipetime, then either
    /// swipes back or hands control back to boshyAI.
    /// </summary>
    public class Swipe : MonoBehaviour
    {
        public PlayerAccess playerAccess;

        public BoshyAI boshyAI; // Reference to the BoshyAI class


        public Transform bossBody;  // The body of the boss

        private Cooldown SwipeCooldown; // How long before Swipe Time

        private Cooldown SwipeTelegraph; //How long the telegraph is

        public float Swipetime; // How long swipe attack takes

        public float SwipeTelegraphTime; // How long the swipe telegraph takes

        public float SwipeDamage; // How much damage the Swipe deals

        public Animator animator;

        private BossDecision nextState;

        public float maxAngle = 180f; // The angle the swipe turns through

        /// <summary>
        /// Starts at Idle, the default enum value, so Update does nothing until PerformAttack is
        /// called.
        /// </summary>
        public SwipeState State
        {
            get;
            set;
        }


        // Called when we need to attack
        public void PerformAttack()
        {

            State = SwipeState.Telegraph; // Change State to Telegraph

            CooldownManager.instance.startCooldown(SwipeTelegraph); // Start SwipeTelegraph cooldown

            // Run the telegraph animator on the SwipeChild
            gameObject.GetComponentInChildren<SwipeChild>().TelegraphAnimatorStart();
        }


        // Start is called before the first frame update
        void Start()
        {
            // Built in Start from the Inspector values, so changing Swipetime or
            // SwipeTelegraphTime at runtime does not affect these cooldowns.
            SwipeCooldown = new Cooldown(Swipetime, 0f, "Swipe Cooldown"); // Define Swipe Cooldown

            SwipeTelegraph = new Cooldown(SwipeTelegraphTime, 0f, "Swipe Telegraph Cooldown"); // Define Swipe Telegraph Cooldown

        }

        // Update is called once per frame
        void Update()
        {
            switch (State)
            {
                case SwipeState.Idle:
                    break;
                case SwipeState.Telegraph:
                    // The sound is only started when none with this name is already playing on
                    // this object, because Update runs every frame while in this state.
                    var telegraphSound = AudioSimpleAccess.SoundAlreadyExists(this.gameObject, "boshy_swipe_telegraph"); // restrict attack audio from looping
                    if (telegraphSound == null)
                        AudioManager.instance.PlayFromGameObject("boshy_swipe_telegraph", this.gameObject, 1f);

                    Telegraph();
                    break;
                case SwipeState.Attack:
                    var attackSound = AudioSimpleAccess.SoundAlreadyExists(this.gameObject, "boshy_swipe"); // restrict attack audio from looping
                    if (attackSound == null)
                        AudioManager.instance.PlayFromGameObject("boshy_swipe", this.gameObject, 1f);

                    MoveFliegenklatsche(false);
                    break;
                case SwipeState.AttackBack:
                    MoveFliegenklatsche(true);
                    break;
                case SwipeState.Return:
                    ReturnFliegenklatsche();
                    // Return lasts exactly one frame: the swipe snaps back and the decision made
                    // at the end of the swipe is passed on.
                    boshyAI.ChangeState(nextState);
                    break;
            }
        }

        private void Telegraph()
        {
            // Waits until the telegraph cooldown has counted down to exactly zero before the swipe
            // begins.
            if (SwipeTelegraph.currentCooldown != 0)
                return;

            State = SwipeState.Attack;

            CooldownManager.instance.startCooldown(SwipeCooldown);
        }

        private void ReturnFliegenklatsche()
        {
            // The resting rotation is maxAngle, the same angle a forward swipe starts from when
            // its cooldown is full.
            TurnFliegenklatsche(maxAngle);

            State = SwipeState.Idle;
        }

        // Moves the Fliegenklatsche while it is attacking
        private void MoveFliegenklatsche(bool invert)
        {
            // At the end of a pass the AI is asked once for the next action; SwipeTwo restarts the
            // cooldown and swipes back the other way.
            if (SwipeCooldown.currentCooldown == 0)
            {
                nextState = boshyAI.ChooseAction();
                if (nextState == BossDecision.SwipeTwo)
                {
                    CooldownManager.instance.startCooldown(SwipeCooldown);
                    State = SwipeState.AttackBack; // swipes again
                    boshyAI.ChangeState(nextState);
                }
                else
                    State = SwipeState.Return;
            }

            // Cooldown fraction remaining, or its inverse. With maxCooldown 2 and currentCooldown
            // 0.5 the forward swipe sits at 0.25 of maxAngle (45 degrees for 180), and the back
            // swipe at 0.75 (135 degrees).
            float progress = invert ? (1f - (SwipeCooldown.currentCooldown / SwipeCooldown.maxCooldown)) : (SwipeCooldown.currentCooldown / SwipeCooldown.maxCooldown);

            float angleStep = maxAngle * progress;

            TurnFliegenklatsche(angleStep);
        }

        private void TurnFliegenklatsche(float angle)
        {
            // Sets an absolute rotation about Z, replacing any earlier rotation of this object.
            transform.rotation = Quaternion.Euler(new Vector3(0, 0, angle));
        }

        /// <summary>
        /// Damages the player if the player's collider is hit by the swipe colliders
        /// </summary>
        /// <param name="collider"></param>
        public void OnCollision(Collider2D collider)
        {
            // Damage is dealt on every trigger entry with the Player tag, so each new contact hits
            // again.
            if (collider.gameObject.tag == "Player")
            {
                playerAccess.DealDamage(SwipeDamage, true);
            }
        }

        /// <summary>
        /// Summon audio in animation frames
        /// </summary>
        /// <param name="soundName"></param>
        public void PlayAudio(string soundName)
        {
            AudioManager.instance.PlayFromGameObject(soundName, this.gameObject, 1f);
        }
    }

}
