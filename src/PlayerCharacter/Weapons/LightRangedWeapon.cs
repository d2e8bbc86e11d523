using Managers.Weapons;
using UnityEngine;

namespace PlayerCharacter.Weapons
{
    /// <summary>
    /// A beam from the shooting origin to the first thing the ray hits, or MaxReach far when it
    /// hits nothing. It is made on the first shot and kept until StopShooting.
    /// </summary>
    public class LightRangedWeapon : Object, IWeapon
    {
        /// <summary>
        /// Length of the beam when the ray hits nothing.
        /// </summary>
        private const float MaxReach = 20f;

        private GameObject _beam;
        private GameObject _particleStart;
        private GameObject _particleEnd;

        public LightRangedWeapon(Transform pfPosition, float damage, float fireCooldown,
            GameObject particleStart, GameObject particleEnd, PlayerAccess playerAccess)
        {
            PfPosition = pfPosition;
            Damage = damage;
            FireCooldown = fireCooldown;
            ParticleStart = particleStart;
            ParticleEnd = particleEnd;
            PlayerAccess = playerAccess;

            ShootCooldown = new Cooldown(fireCooldown);
        }

        public void OnShoot(Vector3 origin, Vector3 shootingDirection, bool isHostile)
        {
            // The mask keeps every layer except 8 and 9, as in tools.GetGameObjectFromPointList.
            var layerMask = ~((1 << 8) | (1 << 9));
            var hit = Physics2D.Raycast(origin, shootingDirection, Mathf.Infinity, layerMask);
            var end = hit.collider != null ? (Vector3)hit.point : origin + shootingDirection.normalized * MaxReach;

            if (_beam == null)
            {
                _beam = Instantiate(PfPosition, origin, Quaternion.identity).gameObject;
                _particleStart = Instantiate(ParticleStart, origin, Quaternion.identity, PlayerAccess.GetTransform());
                _particleEnd = Instantiate(ParticleEnd, end, Quaternion.identity);
            }

            _particleStart.transform.position = origin;
            _particleEnd.transform.position = end;
            var lineRenderer = _beam.GetComponent<LineRenderer>();
            lineRenderer.positionCount = 2;
            lineRenderer.SetPositions(new[] { origin, end });

            if (hit.collider != null)
            {
                tools.ComputeProjectileHit(hit.collider, Damage, _beam, false, true);
            }
        }

        public void StopShooting()
        {
            if (_beam == null)
            {
                return;
            }

            Destroy(_beam);
            Destroy(_particleStart);
            Destroy(_particleEnd);
            _beam = null;
        }

        public Transform PfPosition { get; set; }
        public Cooldown ShootCooldown { get; set; }
        public float FireCooldown { get; set; }
        public float Damage { get; set; }
        private GameObject ParticleStart { get; }
        private GameObject ParticleEnd { get; }
        private PlayerAccess PlayerAccess { get; }
    }
}
