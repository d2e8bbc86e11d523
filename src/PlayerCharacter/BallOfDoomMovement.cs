/*
 * Computes the velocity that keeps the ball hovering next to its parent. The hover spot is the
 * starting local offset, mirrored to the side opposite the parent's horizontal movement. On each
 * call the ball teleports to the parent's centre if it lags too far behind, or stops if it is
 * close enough. Otherwise 2D raycasts that ignore layers 7 to 10 check the path. A blocked side
 * spot is swapped for the parent's centre, and a blocked path starts a sweep of directions for a
 * clear one. BallOfDoomAI calls this every frame and uses the result as velocity.
 */
using UnityEngine;

namespace PlayerCharacter
{
    public class BallOfDoomMovement : MonoBehaviour
    {
        private Vector2 _originalLocalPosition;
        private Vector2 _localSafeSpot = new Vector2(0, 0);
        /// <summary>
        /// These bits are layers 7 to 10; Start inverts the mask, so every raycast here hits all
        /// layers except these.
        /// </summary>
        private LayerMask layerMask = 1 << 7 | 1 << 8 | 1 << 9 | 1 << 10;
        private bool _hoverLeftSide = false;

        private PlayerAccess _playerAccess;

        public float SpotMissedIsOkayAmount;
        public float MovementSpeed;
        public float CatchupDistanceTeleport;

        public int SafeSpotCheckAmount;
        public float SafeSpotMaxCheckAngle;

        void Start()
        {
            _playerAccess = transform.parent.GetComponent<PlayerAccess>();
            _originalLocalPosition = transform.localPosition;
            layerMask = ~layerMask;

            // At least one check is needed because this value is also the divisor of the sweep
            // step in GetSafeSpotPosition.
            if (SafeSpotCheckAmount < 1)
                SafeSpotCheckAmount = 1;

            //%360 because nobody wants angles bigger than 360
            SafeSpotMaxCheckAngle %= 360f;
        }

        public Vector2 CalculateMovementDirection()
        {
            var sidePosition = new Vector2(_originalLocalPosition.x * (_hoverLeftSide ? -1 : 1), _originalLocalPosition.y);
            // Distance to the hover spot on the side used so far, measured before player input can
            // switch sides below.
            var distance = (sidePosition - (Vector2) transform.localPosition).magnitude;

            // After a reset, distance keeps its old value for the check that follows.
            if (distance > CatchupDistanceTeleport)
                ResetPosition();

            // Close enough counts as arrived; returning here also skips the side update below.
            if (distance < SpotMissedIsOkayAmount)
                return Vector2.zero;

            Vector2 playerDirection = _playerAccess.GetMovementDirection();
            // A zero x keeps the previous side; moving right (positive x) puts the ball on the
            // negated-x side, and moving left puts it back.
            if (playerDirection.x != 0)
            {
                if (playerDirection.x > 0)
                    _hoverLeftSide = true;
                else
                    _hoverLeftSide = false;
            }

            int lrInverter = _hoverLeftSide ? -1 : 1;
            //invert if on other side
            var defaultPos = new Vector2(_originalLocalPosition.x * lrInverter, _originalLocalPosition.y);
            Vector2 directionToDefaultPos = defaultPos - (Vector2) transform.localPosition;
            // The ray runs from the ball toward the side spot, as long as the ball's distance from
            // the parent plus 0.05; a positive hit distance switches the target to the parent's
            // centre.
            RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, directionToDefaultPos,
                transform.localPosition.magnitude + 0.05f, layerMask);

            if (hitInfo.distance > 0)
                defaultPos = Vector2.zero; //base position is blocked, so move to the center

            var currentPos = (Vector2) this.transform.localPosition;
            var direction = defaultPos - currentPos;
            // Ray length is the distance to the target plus the ball's x scale, so obstacles
            // slightly past the target also count as blocking.
            var check = (defaultPos - (Vector2) transform.localPosition).magnitude + transform.localScale.x;

            hitInfo = Physics2D.Raycast(transform.position, direction, check, layerMask);
            if (hitInfo.distance > 0)
            {
                // The returned vector is as long as the ball's current distance from the parent,
                // and this replaces the direction to the target.
                direction = GetSafeSpotPosition(direction, distance);
            }

            // Speed grows with the offset: 2 units away at MovementSpeed 3 gives a velocity of
            // length 6, slowing as the gap closes.
            Vector2 movementDirection = direction * MovementSpeed;
            if (movementDirection.magnitude < SpotMissedIsOkayAmount)
                movementDirection = Vector2.zero;
            return movementDirection; //direction of movement
        }

        private Vector2 GetSafeSpotPosition(Vector2 directionToDefaultPos, float distanceToDefaultPos)
        {
            //we iterate from start direction outwards, start dir = current pos -> center, turned by half the check angle
            float iterAngle = SafeSpotMaxCheckAngle / 2f;
            // Example: with a max angle of 90 and 4 checks, the start is the centre direction
            // turned by -45, and the loop tries 5 directions 22.5 apart across the 90 span.
            Vector2 iterDirection = tools.rotateVector2D(-transform.localPosition, -iterAngle);
            for (int i = 0; i < SafeSpotCheckAmount + 1; i++)
            {
                // iterDirection never changes inside the loop, so the sign is the same for every
                // step and the sweep always turns one way.
                float dirSign = iterDirection.x > 0 ? -1 : 1;
                float rotateAngle = dirSign * i * (SafeSpotMaxCheckAngle / SafeSpotCheckAmount);

                Vector2 potentialSafeDirection = tools.rotateVector2D(iterDirection, rotateAngle);

                // Each candidate is probed only 0.5 units out, and the first one with no hit is
                // taken.
                RaycastHit2D hitInfo = Physics2D.Raycast(transform.position, potentialSafeDirection,
                    0.5f, layerMask);

                if (hitInfo.distance <= 0)
                {
                    //dir is safe spot
                    return potentialSafeDirection;
                }
            }

            // If every direction is blocked, the ball gets no movement for this call.
            return new Vector2(0, 0);
        }

        public void ResetPosition()
        {
            transform.localPosition = Vector2.zero;
        }
    }
}
