/*
 * Moves a spinning projectile that faces along its own velocity and removes itself if it falls
 * below m_MinY. On its first collision it shows an explosion effect near the local player. Only on
 * the client whose shooter view isMine, it then runs DoLogicalExplosion: each collider in
 * explosionRange on the masked layers may take damage through DamageHandle, kill a TrainingTurret
 * or Crate, or be pushed through PhysicsAffected. Damage falls off linearly with distance, can be
 * doubled by the shooter's crit, and is cut by the target's armor after penetration.
 */
using UnityEngine;

namespace BelvoTix
{
    public class Bullet : MonoBehaviour
    {
        /// <summary>
        /// Shooter object. Its Unit decides which client runs the damage logic and supplies
        /// penetration, crit and life steal, and the explosion skips this object.
        /// </summary>
        public GameObject parentObj;
        public int power;
        public GameObject explosionPrefabs;
        [SerializeField] protected ExplosionSettings m_ExplosionSettings = default;
        /// <summary>
        /// Spin rate scaled by speed: at speed 20 and 60 fps, the roll angle grows by 720*20/60 =
        /// 240 degrees each frame.
        /// </summary>
        [SerializeField] protected float m_Spin = 720.0f;
        [SerializeField] protected float m_MinY = -1.0f;
        public float explosionRange = 10f;
        float m_CurrentSpinRot;
        /// <summary>
        /// Set on collision and cleared every Update, so it only blocks further OnCollisionEnter
        /// calls that arrive before the next frame.
        /// </summary>
        bool m_Exploded = false;
        Rigidbody m_Rigidbody;        
        int m_PhysicsMask;

        /// 开始
        private void Start()
        {
            m_Rigidbody = gameObject.GetComponent<Rigidbody>();
            m_Exploded = false;
            m_PhysicsMask = LayerMask.GetMask("Players", "Projectiles", "Powerups", "DestructibleHazards", "Decorations");
        }

        /// 帧更新
        private void Update()
        {
            // Assigning forward rebuilds the rotation from velocity and drops any roll, so Rotate
            // below applies the whole accumulated angle rather than an increment.
            transform.forward = m_Rigidbody.velocity;
            m_CurrentSpinRot += m_Spin * Time.deltaTime * m_Rigidbody.velocity.magnitude;
            transform.Rotate(Vector3.forward, m_CurrentSpinRot, Space.Self);

            // Falling below m_MinY removes the bullet with no explosion and no damage.
            if (transform.position.y <= m_MinY)
            {
                Destroy(gameObject);
                return;
            }
            m_Exploded = false;
        }
		
        void OnCollisionEnter (Collision c)
        {
            if (m_Exploded)
                return;
		    
            Vector3 explosionPosition = c.contacts.Length > 0 ? c.contacts[0].point : transform.position;
            // The effect is visual only and is spawned just within 30 units of the local player;
            // with no local player, none is shown.
            if(Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f){
                Instantiate(explosionPrefabs, explosionPosition, Quaternion.identity);
            }
            m_Exploded = true;

            if(parentObj != null){
                Unit parent = parentObj.GetComponent<Unit>();
                // Other clients only show the effect and destroy the bullet; damage is computed
                // only where the shooter's view isMine.
                if(parent != null && parent.rangerView != null && parent.rangerView.isMine){
                    DoLogicalExplosion(explosionPosition, parentObj);
                }
            }
            Destroy(gameObject);
        }
    
        ///自定义爆炸
        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
        {
            // Each collider is handled separately, so an object with several colliders in range is
            // processed once per collider.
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
                    // With DodgeChance 0.25, a roll of 0.1 dodges, and continue then also skips
                    // the turret, crate and force steps for this collider.
                    if(damaged.DodgeChance > 0){
                        float value = UnityEngine.Random.Range(0, 1f);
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
                // The push reaches only objects nearer than physicsRadius, which is set apart from
                // explosionRange.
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
                    // Penetration scales armor down: armor 50 with penetration 0.4 gives
                    // (int)(50*0.6) = 30.
                    defense = (int)(defense * (1 - parent.ArmorPenetration));
                }
                if(parent.CritChance > 0){
                    float value = UnityEngine.Random.Range(0, 1f);
                    if(parent.CritChance > value){
                        damagePower *= 2;
                    }
                }
                parent.executeAbility(TriggerScene.子弹击中触发, tank);                
            }            
            // Linear falloff: range 10 and distance 4 give 0.6, and at or beyond the range it
            // clamps to 0.
            float explosionDamage = Mathf.Clamp01((explosionRange - explosionDistance) / explosionRange);
            float totalDamage = explosionDamage * damagePower;
            // The armor multiplier is 1 - 0.06a/(1+0.06a). Armor 30 gives about 0.357, so power
            // 100 at factor 0.6 deals 60*0.357 = 21.4, which is passed on as 21.
            totalDamage *= 1.0f - defense * 0.06f / (1f + defense * 0.06f);
            if(totalDamage > 0){
                tank.TakeDamage((int)totalDamage, parent);
                if(tank.damageOutlineFlash != null){
                    tank.damageOutlineFlash.StartDamageFlash();
                }

                if(parent != null){
                    // Life steal is based on the float damage: Vampire 0.2 on 21.4 heals (int)4.28
                    // = 4.
                    parent.AddLife((int)(totalDamage * parent.Vampire));
                }
            }
        }
    }
}
