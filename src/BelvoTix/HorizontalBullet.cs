/*
 * Drives a spinning projectile that is removed once it is bulletRange away from startPosition. Its
 * first collision shows an effect near the local player. Only on the shooter's own client, it then
 * runs DoLogicalExplosion over the masked layers, where DamageHandle applies distance falloff,
 * crit, armor penetration and life steal, and runs the shooter's abilityCategoryID ability on each
 * damaged tank. Turrets and crates in range are killed, and PhysicsAffected bodies are pushed.
 */
using UnityEngine;

namespace BelvoTix
{       
    /// <summary>
    /// 横着子弹
    /// </summary>
    public partial class HorizontalBullet : MonoBehaviour
    {
        /// <summary>
        /// Category looked up on the shooter at each tank hit; if no ability matches, none runs.
        /// </summary>
        public int abilityCategoryID;

        /// <summary>
        /// Straight-line distance from startPosition after which the bullet disappears without
        /// exploding.
        /// </summary>
        [System.NonSerialized]
        public float bulletRange;
        
        [System.NonSerialized]
        public GameObject parentObj;
        [System.NonSerialized]
        public int power;
        public GameObject explosionPrefabs;
        [SerializeField] protected ExplosionSettings m_ExplosionSettings = default;
        [SerializeField] protected float m_Spin = 720.0f;
        [SerializeField] protected float m_MinY = -1.0f;
        /// <summary>
        /// Not serialized, so it stays 10 unless set in code. It is both the search radius and the
        /// distance at which damage reaches zero.
        /// </summary>
        [System.NonSerialized]
        public float explosionRange = 10f;
        float m_CurrentSpinRot;
        bool m_Exploded = false;
        Rigidbody m_Rigidbody;        
        int m_PhysicsMask;

        /// 开始
        private void Start()
        {
            m_Rigidbody = gameObject.GetComponent<Rigidbody>();
            m_Exploded = false;
            // Unlike the mask in Bullet, this one also includes the Plane layer.
            m_PhysicsMask = LayerMask.GetMask("Players", "Projectiles", "Powerups", 
                                        "DestructibleHazards", "Decorations", "Plane");
        }

        /// 帧更新
        private void Update()
        {
            // Forward is rebuilt from velocity each frame, which drops roll, so Rotate applies the
            // full accumulated spin angle.
            transform.forward = m_Rigidbody.velocity;
            m_CurrentSpinRot += m_Spin * Time.deltaTime * m_Rigidbody.velocity.magnitude;
            transform.Rotate(Vector3.forward, m_CurrentSpinRot, Space.Self);
            
            // Measures displacement, not path length, so a bullet curving back toward its start
            // lives longer.
            float distance = Vector3.Distance(startPosition, transform.position);
            if(distance >= bulletRange){
                Destroy(gameObject);
                return;
            }
            // Clearing the flag here limits m_Exploded to blocking repeat collision calls within
            // one frame.
            m_Exploded = false;
        }
		
        void OnCollisionEnter (Collision c)
        {
            if (m_Exploded)
                return;
		    
            Vector3 explosionPosition = c.contacts.Length > 0 ? c.contacts[0].point : transform.position;
            // Visual only, and spawned only within 30 units of the local player.
            if(Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f){
                Instantiate(explosionPrefabs, explosionPosition, Quaternion.identity);
            }
            m_Exploded = true;

            if(parentObj != null){
                Unit parent = parentObj.GetComponent<Unit>();
                // Damage logic runs on one client only, where the shooter's view isMine; other
                // clients just destroy the bullet.
                if(parent != null && parent.rangerView != null && parent.rangerView.isMine){
                    DoLogicalExplosion(explosionPosition, parentObj);
                }
            }
            Destroy(gameObject);
        }
    
        ///自定义爆炸
        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
        {
            // Colliders are processed one by one, so an object with several colliders in range is
            // handled once per collider.
            Collider[] colliders = Physics.OverlapSphere(explosionPosition, explosionRange, m_PhysicsMask);

            for (int i = 0; i < colliders.Length; i++)
            {                
                if(colliders[i].gameObject == ignoreObject)
                    continue;

                Vector3 positionToExplosion = colliders[i].transform.position - explosionPosition;
                float explosionDistance = positionToExplosion.magnitude;                

                Tank damaged = colliders[i].GetComponentInParent<Tank>();
                if (damaged != null)
                {
                    if(damaged.DodgeChance > 0){
                        float value = UnityEngine.Random.Range(0, 1f);
                        // A successful dodge roll skips all remaining steps for this collider,
                        // including the turret, crate and push steps.
                        if(damaged.DodgeChance > value){
                            continue;
                        }else{
                            DamageHandle(damaged, explosionDistance);
                        }
                    }else{
                        DamageHandle(damaged, explosionDistance);
                    }       
                }

                TrainingTurret trainingTurret = colliders[i].GetComponentInParent<TrainingTurret>();
                if(trainingTurret != null)
                {
                    trainingTurret.Dead();
                }
                if (colliders[i].tag == "Crate")
                {
                    Crate crate = colliders[i].GetComponent<Crate>();
                    crate.Dead();
                }

                PhysicsAffected pa = colliders[i].GetComponentInParent<PhysicsAffected>();
                // The push requires an enabled PhysicsAffected within physicsRadius.
                if ((pa != null) && pa.enabled && (explosionDistance < m_ExplosionSettings.physicsRadius))
                {                    
                    pa.ApplyForce(m_ExplosionSettings.physicsForce, explosionPosition, m_ExplosionSettings.physicsRadius);
                }
            }
        }
        ///处理伤害
        private void DamageHandle(Tank tank, float explosionDistance){
            Unit parent = null;
            if(parentObj != null){
                parent = parentObj.GetComponent<Unit>();
            }
            int defense = tank.Armor;
            int damagePower = power;
            
            if(parent != null) {
                if(parent.ArmorPenetration > 0){
                    // Armor 50 with penetration 0.4 becomes (int)30.
                    defense = (int)(defense * (1 - parent.ArmorPenetration));
                }
                if(parent.CritChance > 0){
                    float value = UnityEngine.Random.Range(0, 1f);
                    if(parent.CritChance > value){
                        damagePower *= 2;
                    }
                }
                // The ability runs on the target before damage, and it still runs if the final
                // damage truncates to 0.
                Ability ab = parent.GetAbilityByCategory(abilityCategoryID);
                if(ab != null){
                    ab.execute(tank);
                }
            }            
            // With range 10 and distance 4, the factor is (10-4)/10 = 0.6; any distance past the
            // range clamps to 0.
            float explosionDamage = Mathf.Clamp01((explosionRange - explosionDistance) / explosionRange);
            float totalDamage = explosionDamage * damagePower;
            // Armor 30 removes 1.8/2.8, about 0.643, leaving 0.357 of the damage; power 100 at
            // factor 0.6 then gives 21.4.
            totalDamage *= 1.0f - defense * 0.06f / (1f + defense * 0.06f);
            if(totalDamage > 0){
                // The int cast truncates, so 0.9 damage passes the check yet deals 0.
                tank.TakeDamage((int)totalDamage, parent);
                if(tank.damageOutlineFlash != null){
                    tank.damageOutlineFlash.StartDamageFlash();
                }

                if(parent != null){
                    // Life steal is based on the float damage: Vampire 0.2 on 21.4 gives 4.
                    parent.AddLife((int)(totalDamage * parent.Vampire));
                }
            }
        }
    }
}
