using UnityEngine;

namespace Enemies.Boshy
{
    /// <summary>
    /// Boshy's decisions. The first swipe starts on the first Update, after Swipe's Start has
    /// built its cooldowns; from then on Swipe asks for the next action at the end of each pass.
    /// </summary>
    public class BoshyAI : EnemieBase
    {
        public Swipe swipe;
        private bool _accessInit;

        public BossDecision State { get; set; }

        void Update()
        {
            if (!_accessInit)
            {
                _accessInit = true;
                ChangeState(BossDecision.Swipe);
            }
        }

        /// <summary>
        /// Picks one of the two decisions that have an attack, Swipe or SwipeTwo, at random.
        /// </summary>
        public BossDecision ChooseAction()
        {
            return Random.value < 0.5f ? BossDecision.Swipe : BossDecision.SwipeTwo;
        }

        /// <summary>
        /// Swipe starts a new swipe; every other decision is only recorded (Swipe runs SwipeTwo's
        /// back swipe itself).
        /// </summary>
        public void ChangeState(BossDecision newState)
        {
            State = newState;
            if (newState == BossDecision.Swipe)
            {
                swipe.PerformAttack();
            }
        }
    }
}
