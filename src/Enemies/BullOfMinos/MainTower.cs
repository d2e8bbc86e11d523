/*
 * Runs the final tower through the TowerState machine in Update. In Waiting it stays dim while
 * small towers are active; once none are, it starts a kill countdown, or starts absorbing at once
 * if the bull is already dead. If a small tower comes back during the countdown, it drops back to
 * Waiting; if the countdown ends, it kills the bull, absorbs, and then in Idle sets up phase two.
 * In Attacking it runs one attack coroutine at a time, and each coroutine calls ChooseNewAttack to
 * arm the next one. Damage only counts while Attacking and is divided among the active small
 * towers.
 */
using System.Collections;
using System.Collections.Generic;
using Enemies;
using PlayerCharacter;
using UnityEngine;
using UnityEngine.Experimental.Rendering.Universal;
using UnityEngine.PlayerLoop;
using UnityEngine.Serialization;

namespace Enemies.BullOfMinos
{
    public class MainTower : EnemieBase
    {
        private TowerState State { get; set; }
        [Header("Miscellaneous")]
        public List<SmallTowers> activeTowers;
        public BullOfMinosEnemy bullOfMinos;
        /// <summary>
        /// _accessInit lets the first Update set alive; StartNewAttack is the flag that lets only
        /// one attack coroutine start at a time.
        /// </summary>
        private bool _accessInit, StartNewAttack;
        public Healthbar healthbar;
        /// <summary>
        /// Die checks this so its one-time effects (healthbar removal, rune, music flag) happen
        /// once.
        /// </summary>
        public bool alive;
        private SpriteRenderer _towerSprite;
        private Light2D _light;
        public SmallTowerManager smallTowerManager;
        public PlayerAccess playerAccess;
        public Animator towerAnimator;
        public Animator pitAnimator;
        public Transform rune;

        [Header("Cooldowns")]
        public float killPhaseOneCooldown;
        private Cooldown _killPhaseOne;
        public float absorbPhaseOneCooldown;
        private Cooldown _absorbPhaseOne;
        public float attackRatePhaseTwo;
        private Cooldown _attackRatePhaseTwo;
        
        [Header("Attack instructions")] 
        public Transform pfMainTowerAttack;
        public float damage;
        public float attackMinSize, attackMaxSize, attackTimeAlive, attackTelegraphTime;
        public int attackPattern;
        /// <summary>
        /// The size of the range ChooseNewAttack cycles through; 5 covers pattern cases 0 to 4.
        /// </summary>
        public int amountOfAttacks = 5;
        public float timeBetweenAttacks;
        public bool nextAttackChosenRandomly;

        [Header("Expanding attack")]
        public float expandAttackSpeed;
        public int expandOutwardsAttackLayers, expandInwardsAttackLayers;
        
        [Header("Random attack")]
        public float randomAttackSpeed;
        public int randomAttackAmount;
        public float randomAttackRange;
        
        [Header("Global attack")]
        public float arenaSizeX;
        public float arenaSizeY;

        void Update()
        {
            if (!_accessInit)
            {
                alive = true;
                _accessInit = true;
            }

            // Checked every frame, so zero health forces Dead even on frames where Die was not
            // called.
            if (currentHealth <= 0f)
            {
                State = TowerState.Dead;
            }
            
            switch (State)
            {
                case TowerState.Waiting:
                    // Grey level is 1/(active+1): three active towers give 0.25, and none gives
                    // full white.
                    var alphaDecimal = 1f/(activeTowers.Count+1f);
                    _towerSprite.color = new Color(alphaDecimal,alphaDecimal,alphaDecimal, 1);
                    if (activeTowers.Count == 0 && _killPhaseOne.currentCooldown == 0f)
                    {
                        // If the bull is already dead, the kill countdown is skipped and the tower
                        // goes straight to absorbing.
                        if (bullOfMinos.currentHealth <= 0f)
                        {
                            CooldownManager.instance.startCooldown(_absorbPhaseOne);
                            State = TowerState.Idle;
                            towerAnimator.SetTrigger("TowerEmerge");
                        }
                        else
                        {
                            CooldownManager.instance.startCooldown(_killPhaseOne);
                            State = TowerState.KillPhaseOne;
                        }
                        pitAnimator.SetBool("IsActive", true);
                    }
                    break;
                
                case TowerState.KillPhaseOne:
                    // Brightness climbs from 0 to 1 as the countdown runs; for example, 2.5 s left
                    // of 10 s gives 0.75.
                    _light.intensity = (1-_killPhaseOne.currentCooldown/_killPhaseOne.maxCooldown)*1f;
                    _light.enabled = true;
                    
                    // Any small tower restored before the countdown ends cancels it; zeroing the
                    // timer lets Waiting start it again once the towers are cleared.
                    if (_killPhaseOne.currentCooldown != 0f && activeTowers.Count != 0)
                    {
                        _killPhaseOne.currentCooldown = 0f;
                        _light.enabled = false;
                        State = TowerState.Waiting;
                        pitAnimator.SetBool("IsActive", false);
                    }
                    else if(_killPhaseOne.currentCooldown == 0f)
                    {
                        bullOfMinos.DamageTarget(100000);
                        State = TowerState.Idle;
                        CooldownManager.instance.startCooldown(_absorbPhaseOne);
                        towerAnimator.SetTrigger("TowerEmerge");
                        AudioManager.instance.PlayFromGameObject("mino_maintoweremerge", this.gameObject);
                    }
                    break;
                
                case TowerState.Idle:
                    if (_absorbPhaseOne.currentCooldown == 0)
                    {
                        _light.enabled = false;
                        bullOfMinos.enabled = false;
                        // State must be Attacking before RestoreSmallTowersPhaseTwo, because
                        // SmallTowers.RestoreTower refuses while this tower is Idle; the zero
                        // DamageTarget call also depends on it, since DamageTarget ignores hits
                        // outside Attacking, and it pushes the current health to the new
                        // healthbar.
                        State = TowerState.Attacking;
                        smallTowerManager.RestoreSmallTowersPhaseTwo();
                        CooldownManager.instance.startCooldown(_attackRatePhaseTwo);
                        healthbar.SetMaxheath(maxHealth);
                        DamageTarget(0f);
                        // The collider is enabled only now, so shots cannot reach the main tower
                        // before phase two.
                        GetComponent<BoxCollider2D>().enabled = true;
                    }
                    else
                    {
                        // The light fades from 1 to 0 as absorbing runs.
                        _light.intensity = (_absorbPhaseOne.currentCooldown/_absorbPhaseOne.maxCooldown)*1;
                    }
                    break;
                
                case TowerState.Attacking:
                    if (StartNewAttack)
                    {
                        switch (attackPattern)
                        {
                            case 0:
                                StartCoroutine(LocalAttack());
                                break;
                            case 1:
                                StartCoroutine(ExpandingAttack(true, expandInwardsAttackLayers));
                                break;
                            case 2:
                                StartCoroutine(ExpandingAttack(false, expandOutwardsAttackLayers));
                                break;
                            case 3:
                                StartCoroutine(RandomAttack());
                                break;
                            case 4:
                                StartCoroutine(GlobalBigAttack());
                                break;
                        }

                        // Cleared after the start so no further attack begins until the running
                        // coroutine calls ChooseNewAttack.
                        StartNewAttack = false;
                    }
                    break;
                default:
                    break;
            }
        }

        
        /// <summary>
        /// Covers a 5 by 5 grid centered on the player, spaced attackMaxSize apart; with a spacing
        /// of 2 it spans 4 units each way.
        /// </summary>
        IEnumerator LocalAttack()
        {
            var playerPos = playerAccess.GetPosition();
            
            for (int j = -2; j < 3; j++)
            {
                for (int k = -2; k < 3; k++)
                {
                    SpawnAttackBlob(new Vector2(playerPos.x + (j * attackMaxSize), playerPos.y + (k * attackMaxSize)), false);
                }
            }

            yield return new WaitForSeconds(timeBetweenAttacks);
            ChooseNewAttack();
        }

        /// <summary>
        /// Spawns square rings one layer per expandAttackSpeed step. Outwards runs layers 0 up to
        /// count-1, where layer 0 is one blob on the center. Inwards runs count-1 down to 1 and
        /// skips the center on its last step, but still waits; for example, a count of 3 gives
        /// rings 2 and 1, then an empty wait.
        /// </summary>
        IEnumerator ExpandingAttack(bool inwards, int expandAttackLayers)
        {
            var playerPos = playerAccess.GetPosition();
            if (inwards)
            {
                // The int overload of Random.Range excludes its max, so each axis shifts by -1 or
                // 0.
                playerPos += new Vector2(UnityEngine.Random.Range(-1, 1), UnityEngine.Random.Range(-1, 1));
            }
            
            for (int i = 0; i < expandAttackLayers; i++)
            {
                if (inwards)
                {
                    if (i != expandAttackLayers-1)
                    {
                        SpawnRingAroundPlayer(playerPos, false, expandAttackLayers-1 - i);
                    }
                }
                else
                {
                    SpawnRingAroundPlayer(playerPos, false, i);
                }
                
                yield return new WaitForSeconds(expandAttackSpeed);
            }
     
            yield return new WaitForSeconds(timeBetweenAttacks);
            ChooseNewAttack();
        }

        /// <summary>
        /// Reads the player position again for each blob so the spread follows the player, with a
        /// uniform offset within plus or minus randomAttackRange on each axis.
        /// </summary>
        IEnumerator RandomAttack()
        {
            for (int i = 0; i < randomAttackAmount; i++)
            {
                var playerPos = playerAccess.GetPosition();
                SpawnAttackBlob(new Vector2(playerPos.x + UnityEngine.Random.Range(-randomAttackRange, randomAttackRange),
                    playerPos.y + UnityEngine.Random.Range(-randomAttackRange, randomAttackRange)), false);
                yield return new WaitForSeconds(randomAttackSpeed);
            }
            
            yield return new WaitForSeconds(timeBetweenAttacks);
            ChooseNewAttack();
        }

        /// <summary>
        /// Fills the arena around the world origin with a grid spaced attackMaxSize apart. A cell
        /// is skipped only when both counters are even, and yCounter runs across the whole grid
        /// instead of restarting per column. For example, a 3 by 3 grid skips the running cells 4
        /// and 6 in the middle column, so 7 of 9 blobs spawn.
        /// </summary>
        IEnumerator GlobalBigAttack()
        {
            var xCounter = 0;
            var yCounter = 0;
            for (float i = -arenaSizeX; i <= arenaSizeX; i += attackMaxSize)
            {
                xCounter++;
                for (float j = -arenaSizeY; j <= arenaSizeY; j += attackMaxSize)
                {
                    yCounter++;
                    if (xCounter%2 != 0 || yCounter%2 != 0)
                    {
                        SpawnAttackBlob(new Vector2(i,j), false);
                    }
                }
            }
            
            yield return new WaitForSeconds(timeBetweenAttacks);
            ChooseNewAttack();
        }

        /// <summary>
        /// The attack sound starts only when SoundAlreadyExists returns null for it, so a grid
        /// spawned in one frame does not start it once per blob.
        /// </summary>
        void SpawnAttackBlob(Vector2 spawnPoint, bool isLightAttack)
        {
            var attack = Instantiate(pfMainTowerAttack, spawnPoint, Quaternion.identity).GetComponent<MainTowerAttack>();
            attack.InitAttack(damage, isLightAttack, attackTelegraphTime, attackMinSize, attackMaxSize, attackTimeAlive, playerAccess);  
            if (AudioSimpleAccess.SoundAlreadyExists(gameObject, "mino_maintower_attack") == null)
            {
                AudioManager.instance.PlayFromGameObject("mino_maintower_attack", this.gameObject);
            }
        }

        /// <summary>
        /// Spawns only the border of a square of side 2·layer+1: layer 0 gives one blob, layer 1
        /// gives 8, and layer n gives 8n.
        /// </summary>
        private void SpawnRingAroundPlayer(Vector2 playerPos, bool asLight, int layer)
        {
            for (int i = -layer; i <= layer; i++)
            {
                for (int j = -layer; j <= layer; j++)
                {
                    if (i == layer || i == -layer || j == layer || j == -layer)
                    {
                        SpawnAttackBlob(new Vector2(playerPos.x + (i * attackMaxSize), playerPos.y + (j * attackMaxSize)), asLight);
                    }
                }
            }
        }

        /// <summary>
        /// Chooses at random from 0 up to amountOfAttacks-1, or steps to the next pattern and wraps
        /// around; with 5 patterns, 4 goes to 0.
        /// </summary>
        void ChooseNewAttack()
        {
            if (nextAttackChosenRandomly)
            {
                attackPattern = UnityEngine.Random.Range(0, amountOfAttacks);
            }
            else
            {
                attackPattern++;
                attackPattern = attackPattern % amountOfAttacks;
            }
            StartNewAttack = true;
        }

        /// <summary>
        /// The collider stays off until phase two, and StartNewAttack starts true so the first
        /// Attacking frame runs the current attackPattern.
        /// </summary>
        public override void Start()
        {
            base.Start();
            State = TowerState.Waiting;
            _towerSprite = GetComponent<SpriteRenderer>();
            _light = GetComponent<Light2D>();
            _light.enabled = false;
            _killPhaseOne = new Cooldown(killPhaseOneCooldown, 0);
            _absorbPhaseOne = new Cooldown(absorbPhaseOneCooldown, 0);
            _attackRatePhaseTwo = new Cooldown(attackRatePhaseTwo, 0);
            StartNewAttack = true;
            GetComponent<BoxCollider2D>().enabled = false;
        }

        /// <summary>
        /// Hits outside Attacking are ignored; otherwise damage is divided by active towers plus
        /// one, so 60 damage with two towers up removes 20, and a negative value heals.
        /// </summary>
        public override void DamageTarget(float dmg, bool isLightProjectile = false)
        {
            if(State != TowerState.Attacking) return;
            currentHealth -= dmg/(activeTowers.Count+1f);
            healthbar.SetHealth(currentHealth);
            if (currentHealth <= 0f)
            {
                Die();
            }
        }

        /// <summary>
        /// Stopping coroutines ends any running attack pattern and its pending ChooseNewAttack; the
        /// rune is moved 3.5 units below the tower and then shown.
        /// </summary>
        public override void Die()
        {
            if (alive)
            {
                alive = false;
                State = TowerState.Dead;
                StopAllCoroutines();
                Destroy(healthbar.gameObject);
                towerAnimator.SetTrigger("TowerDead");
                pitAnimator.SetBool("IsActive", false);
                AudioManager.instance.PlayFromGameObject("mino_tower_death", this.gameObject);
                FindObjectOfType<MusicPlayer>().bossDefeated = true;
                var addition = new Vector3(0f, -3.5f, 0f);
                rune.transform.position = this.transform.position + addition;
                rune.gameObject.SetActive(true);
            }
        }

        public TowerState GetTowerState()
        {
            return State;
        }

        public void PlayAudio(string soundName)
        {
            AudioManager.instance.PlayFromGameObject(soundName, this.gameObject);
        }
    }
}
