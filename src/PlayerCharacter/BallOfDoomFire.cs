/*
 * Spins the ball while it is active and works out where its shots start: a point offset from the
 * ball's centre along the shooting direction.
 */
using UnityEngine;

namespace PlayerCharacter
{
    public class BallOfDoomFire : MonoBehaviour
    {
        private PlayerAccess _playerAccess;
        private bool _isActive;

        public float fireOriginOffset;

        void Start()
        {
            _playerAccess = transform.parent.GetComponent<PlayerAccess>();

            // -1 means "use the default": the offset becomes the ball's x scale, so a scale of 0.5
            // starts shots 0.5 units out.
            if (fireOriginOffset == -1f)
                fireOriginOffset = transform.localScale.x;
        }

        void Update()
        {
            if (!_isActive)
                return;
            // The step is fixed per frame and is not scaled by Time.deltaTime.
            transform.Rotate(0f, 0f, -0.25f, Space.Self);
        }

        public Vector2 CalculateShootingOrigin(Vector2 shootingDirection)
        {
            // Only the direction of shootingDirection matters after normalizing; a zero vector
            // adds nothing and returns the ball's own position.
            return (Vector2) transform.position + shootingDirection.normalized * fireOriginOffset;
        }

        public void ActivateBall()
        {
            _isActive = true;
        }

        public void DeactivateBall()
        {
            _isActive = false;
        }
    }
}
