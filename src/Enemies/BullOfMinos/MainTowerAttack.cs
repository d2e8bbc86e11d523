/*
 * One attack blob from the main tower: during the telegraph it grows and fades in, then it damages
 * the player on contact, then it destroys itself. InitAttack must be called right after it is
 * created, since Update and OnTriggerStay2D read the cooldowns it builds. Both timings come from
 * Cooldowns run by CooldownManager, and _lingering marks the change from telegraph to damage.
 */
using PlayerCharacter;
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class MainTowerAttack : MonoBehaviour
    {
        private float Damage { get; set; }
        private bool IsLightAttack { get; set; }
        private PlayerAccess _playerAccess;
        private Cooldown _telegraph, _linger;
        private SpriteRenderer _spriteRenderer;
        private Color _color;
        private float _attackMinSize, _attackMaxSize;
        private float TelegraphTime { get; set; }
        public ParticleSystem telegraphParticle, attackParticle;
        /// <summary>
        /// Set once the telegraph ends, after which Update only checks whether the linger time has
        /// run out.
        /// </summary>
        bool _lingering;
        
        public void InitAttack(float damage, bool isLightAttack, float telegraphTime, float minSize, float maxSize, float lingerTime, PlayerAccess playerAccess)
        {    
            var mainTelegraph = telegraphParticle.main;
            mainTelegraph.duration = telegraphTime;
            var mainAttack = attackParticle.main;
            mainAttack.duration = lingerTime;
            telegraphParticle.Play();
            
            _attackMinSize = minSize;
            _attackMaxSize = maxSize;
            Damage = damage;
            IsLightAttack = isLightAttack;
            _playerAccess = playerAccess;
            
            _spriteRenderer = GetComponent<SpriteRenderer>();
            // Yellow marks a light attack and black the rest; only the alpha changes later.
            _color = IsLightAttack ? Color.yellow : Color.black;
            _spriteRenderer.color = _color;
            
            TelegraphTime = telegraphTime;

            _telegraph = new Cooldown(TelegraphTime, 0f);
            // Linger covers the telegraph plus the damage time, so the blob is destroyed at
            // telegraph + linger.
            _linger = new Cooldown(lingerTime + TelegraphTime, 10);

            CooldownManager.instance.startCooldown(_telegraph);
        }

        private void Update()
        {
            Debug.Log(_linger.currentCooldown);
            // The linger check comes first, so the blob is removed whether or not the telegraph
            // has finished.
            if (_linger.currentCooldown == 0f)
            {
                Destroy(gameObject);
            }
            else if (_lingering)
            {
                return;
            }
                

            // Size grows from min to max and alpha rises from 0 to 1 with telegraph progress; for
            // example min 0.5, max 2 with 25% left gives 0.75 done and a size of 1.625.
            if (_telegraph.currentCooldown != 0f)
            {
                var cooldownCompleted = 1 - _telegraph.currentCooldown / _telegraph.maxCooldown;
                var telegraphSize = (_attackMaxSize - _attackMinSize) * cooldownCompleted + _attackMinSize;
                _spriteRenderer.color = new Color(_color.r, _color.g, _color.b, cooldownCompleted);
                transform.localScale = new Vector3(telegraphSize, telegraphSize, 0);
            }
            else
            {
                // The linger already runs since InitAttack, so startCooldown leaves it as it is;
                // _lingering keeps this branch from running again on later frames.
                CooldownManager.instance.startCooldown(_linger);
                _lingering = true;
                telegraphParticle.Stop();
                attackParticle.Play();
            }
        }

        /// <summary>
        /// Deals damage on every physics step the player stays inside once the telegraph has ended;
        /// nothing here limits how often it hits.
        /// </summary>
        public void OnTriggerStay2D(Collider2D col)
        {
            if (col.CompareTag("Player") && _telegraph.currentCooldown == 0f)
            {
                _playerAccess.DealDamage(Damage, IsLightAttack);
            }
        }
        
    }
}
