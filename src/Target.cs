/*
 * A turret enemy that each frame aims its barrel at the player's predicted position. When that
 * position is within AutoturretAggressionDistance, it fires an Autoturret weapon built in Start
 * from the inspector values. Firing is gated by the weapon's cooldown, which this class starts
 * itself.
 */
using Managers.Weapons;
using UnityEngine;

public class Target : EnemieBase
{
    public PlayerCharacter.PlayerAccess playerAccess;

    [Header("Autoturret go brrrrrrr")]
    private IWeapon Autoturret;
    public Transform PfAutoturret;
    public float AutoturretDamage;
    public float AutoturretFireRate;
    public float AutoturretBulletSpeed;
    public float AutoturretAggressionDistance;

    public override void Start()
    {
        base.Start();
        Autoturret = new Autoturret(PfAutoturret, AutoturretDamage, AutoturretFireRate, AutoturretBulletSpeed);
    }

    public override void DamageTarget(float damage, bool isLightDamage)
    {
        base.DamageTarget(damage, isLightDamage);
    }

    private void Update()
    {
        Vector3 playerTargetPosition = playerAccess.GetPredictedPosition(5f);

        var myPosition = this.gameObject.transform.position;

        var directionToPlayer = (playerTargetPosition - myPosition).normalized;

        // Index 1 is the first child in hierarchy order, because GetComponentsInChildren lists the
        // object's own Transform first.
        var directionBarrel = gameObject.GetComponentsInChildren<Transform>()[1];
        // Subtracting 90 degrees turns the barrel's local up axis, rather than its right axis,
        // toward the player.
        directionBarrel.transform.eulerAngles = new Vector3(0, 0, (tools.getAngleFromVectorFloat(directionToPlayer) - 90));

        // Enemie shoots at the player if he is close enough    
        if (isPlayerInRange(playerTargetPosition, myPosition))
        {
            // Check for cooldown
            if (Autoturret.ShootCooldown.currentCooldown != 0f) { return; }
            CooldownManager.instance.startCooldown(Autoturret.ShootCooldown);

            // Shots spawn from the turret's own position, not the barrel's, and are marked
            // hostile.
            Autoturret.OnShoot(myPosition, directionToPlayer, true);
        }
    }

    private bool isPlayerInRange(Vector3 playerPosition, Vector3 turretPosition)
    {
        var distanceToPlayer = Vector3.Distance(turretPosition, playerPosition);
        return distanceToPlayer <= AutoturretAggressionDistance;
    }
}
