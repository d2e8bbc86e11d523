/*
 * Passes trigger hits from a swipe collider up to the Swipe component, which damages the player,
 * and starts the telegraph animation when Swipe asks for it. Start looks on the parent for a
 * Swipe, or else another SwipeChild, so hits can climb a chain of nested colliders until one
 * reaches Swipe.
 */
using UnityEngine;

namespace Enemies.Boshy
{
    public class SwipeChild : MonoBehaviour
    {
        private Swipe parent;

        private SwipeChild child;

        public Animator animator;

        // Start is called before the first frame update
        void Start()
        {
            parent = transform.parent.GetComponent<Swipe>();

            // Only used when the parent has no Swipe, so nested colliders hand hits upward.
            child = transform.parent.GetComponent<SwipeChild>();
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (parent != null)
            {
                parent.OnCollision(other);
                return;
            }

            if (child != null)
            {
                child.OnCollision(other);
            }
        }

        public void OnCollision(Collider2D other)
        {
            if (parent != null)
            {
                parent.OnCollision(other);
                return;
            }

            if (child != null)
            {
                child.OnCollision(other);
            }
        }

        public void TelegraphAnimatorStart()
        {
            // With no animator assigned no animation plays, but Swipe has already started its
            // telegraph cooldown, so the attack timing still runs.
            if (animator == null)
            {
                return;
            }

            animator.SetTrigger("SwipeIsActive");
        }

        public void PlayAudio(string soundName)
        {
            AudioManager.instance.PlayFromGameObject(soundName, this.gameObject, 1f);
        }

    }

}
