/*
 * Runs one bomb explosion when the object starts. Every client spawns the explosion effect if the
 * local player's tank is within 30 units, but only the owning client runs the logic. That logic
 * walks the colliders in range on selected layers and damages tanks by distance and armor after a
 * dodge roll. It also kills training turrets and crates, and pushes physics objects inside the
 * physics radius.
 */
using UnityEngine;
using RangerNet;
using BelvoTix;

public class BombPoint : RangerMonoBehaviour
{
    /// <summary>
    /// Damage falls from full power at the centre to 0 at this distance.
    /// </summary>
    private float explosionRange = 20f;
    private int m_PhysicsMask;
    private int power = 200;
    public GameObject explosionPrefabs;
    [SerializeField]
    protected ExplosionSettings m_ExplosionSettings;

    void Start()
    {
        // Only colliders on these layers are found, so objects on other layers are unaffected.
        m_PhysicsMask = LayerMask.GetMask("Players", "Projectiles", "Powerups", "DestructibleHazards", "Decorations");

        // This runs on every client, and the visual effect appears only near the local player's
        // tank.
        if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, this.transform.position) < 30)
        {
            Instantiate(explosionPrefabs, this.transform.position, Quaternion.identity);
        }
        // Only the owning client applies damage and forces; when rangerView is null, no damage is
        // done.
        if (rangerView != null && rangerView.isMine)
            DoLogicalExplosion(this.transform.position, null);
    }
    private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
    {
        // Find all colliders within range of the explosion
        Collider[] colliders = Physics.OverlapSphere(explosionPosition, explosionRange, m_PhysicsMask);


        // Each collider is handled separately, so a tank with several colliders in range takes
        // damage once per collider.
        foreach (Collider entity in colliders)
        {
            // Start passes null, so no collider is skipped.
            if (entity.gameObject == ignoreObject) continue;

            // Calculate distance between explosion and entity
            Vector3 distanceVector = entity.transform.position - explosionPosition;
            // The distance is measured to the collider's transform, not its nearest point. A
            // collider whose bounds reach into the sphere can still be 20 or more away and take no
            // damage.
            float explosionDistance = distanceVector.magnitude;

            // Filter out entities that are not a vehicle
            Tank tank = entity.GetComponentInParent<Tank>();

            if (tank != null)
            {                
                // The roll covers 0 to 1 inclusive, and the tank is hit when the roll is at least
                // DodgeChance. With 0.25 that is about 75% of the time, and a chance above 1
                // always dodges.
                if (tank.DodgeChance > 0)
                {
                    float dodgeValue = Random.Range(0, 1f);
                    if (tank.DodgeChance <= dodgeValue)
                    {
                        DamageHandle(tank, explosionDistance);
                    }
                }
                else
                {
                    DamageHandle(tank, explosionDistance);
                }                
            }

            TrainingTurret turret = entity.GetComponentInParent<TrainingTurret>();

            if (turret != null)
            {
                turret.Dead();
            }

            // Crate is fetched from the collider's own GameObject, so each collider tagged Crate
            // must carry the Crate component itself.
            if (entity.tag == "Crate")
            {
                Crate crate = entity.GetComponent<Crate>();
                crate.Dead();
            }

            PhysicsAffected physicsAffected = entity.GetComponentInParent<PhysicsAffected>();
            // Force is applied only within physicsRadius, which may differ from the 20-unit damage
            // range.
            if (physicsAffected != null && physicsAffected.enabled == true && explosionDistance < m_ExplosionSettings.physicsRadius)
            {
                physicsAffected.ApplyForce(m_ExplosionSettings.physicsForce, explosionPosition, m_ExplosionSettings.physicsRadius);
            }


        }
    }

    private void DamageHandle(Tank tank, float explosionDistance)
    {
        float gotDamage = Mathf.Clamp01((explosionRange - explosionDistance) / explosionRange);//受到爆炸伤害百分比随着距离变远而降低，当超出范围的时候为0
        float damage = gotDamage * power;//根据突击力计算炸弹所带来的损害，为负数代表不是伤害
        int armor = tank.Armor;//防御力（主坦克等级）

        // The armor reduction is 0.06a / (1 + 0.06a). For example, distance 5 gives 0.75 × 200 =
        // 150, and armor 10 cuts 0.6 / 1.6 = 37.5%. That leaves 93.75, which TakeDamage receives
        // as 93.
        damage = damage * (1.0f - (0.06f * armor) / (1.0f + (0.06f * armor)));//根据伤害减免率计算实际受到的伤害

        // Zero damage, as at the edge of the range, skips both TakeDamage and the flash.
        if (damage > 0)
        {
            tank.TakeDamage((int)damage, null);

            if (tank.damageOutlineFlash != null)
            {
                tank.damageOutlineFlash.StartDamageFlash();
            }
        }
    }
    void Update()
    {

    }
}
