/*
 * Moves a companion ball and passes calls through to it. Update asks the sibling
 * BallOfDoomMovement for a velocity and stores it in _movementDirection. FixedUpdate then applies
 * that value to the Rigidbody2D, so the field carries it from the frame loop to the physics loop.
 * The remaining methods read or set the ball's transform, or pass firing and activation calls on
 * to the sibling BallOfDoomFire.
 */
using UnityEngine;

namespace PlayerCharacter
{
    public class BallOfDoomAI : MonoBehaviour
    {
        private BallOfDoomMovement _ballOfDoomMovement;
        private BallOfDoomFire _ballOfDoomFire;
        private Rigidbody2D _body;
        private Vector2 _movementDirection;

        void Start()
        {
            _body = GetComponent<Rigidbody2D>();
            _ballOfDoomMovement = GetComponent<BallOfDoomMovement>();
            _ballOfDoomFire = GetComponent<BallOfDoomFire>();
        }

        void Update()
        {
            // Recomputed once per rendered frame, so FixedUpdate, which may run zero or several
            // times per frame, always applies the newest value.
            _movementDirection = _ballOfDoomMovement.CalculateMovementDirection();
        }

        void FixedUpdate()
        {
            // The vector becomes the velocity as it is, so its length is the speed already chosen
            // by the movement component.
            _body.velocity = _movementDirection;
        }


        public Vector2 GetPositionGlobal()
        {
            return transform.position;
        }

        public void SetPositionGlobal(Vector2 newPos)
        {
            transform.position = newPos;
        }

        public Vector2 GetPositionLocal()
        {
            return transform.localPosition;
        }

        public void SetPositionLocal(Vector2 newPos)
        {
            transform.localPosition = newPos;
        }

        public void PlayerGotTeleportedPositionSetup()
        {
            // Snaps the ball to its parent's origin, the same result as
            // BallOfDoomMovement.ResetPosition.
            transform.localPosition = Vector2.zero;
        }
        
        public Vector2 CalculateShootingOrigin(Vector2 shootDir)
        {
            return _ballOfDoomFire.CalculateShootingOrigin(shootDir);
        }

        public void ActivateBall()
        {
            _ballOfDoomFire.ActivateBall();
        }

        public void DeactivateBall()
        {
            _ballOfDoomFire.DeactivateBall();
        }
    }
}
