using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    // Token: 0x02000210 RID: 528
    public class BombProp : Prop
    {
        // Token: 0x17000039 RID: 57
        // (get) Token: 0x06000C52 RID: 3154 RVA: 0x00070E20 File Offset: 0x0006F020
        public bool isAlive { get; protected set; } = true;

        // Token: 0x06000C54 RID: 3156 RVA: 0x0006189C File Offset: 0x0005FA9C
        private void Start()
        {
            // Only colliders on these layers are reached by the explosion overlap.
            this.m_PhysicsMask = LayerMask.GetMask(new string[]
            {
                "Players",
                "Projectiles",
                "Powerups",
                "DestructibleHazards",
                "Decorations"
            });
            // isAutoTrigger defaults to true, so the owner arms the bomb in Start and it explodes
            // 1 s later.
            if (this.isAutoTrigger && this.rangerView != null && this.rangerView.isMine)
            {
                m_TriggerTime = Time.time + m_TriggerCountdownDuration;
                m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        /// <summary>
        /// Arming by proximity matters only when isAutoTrigger is false. Once armed, the bomb
        /// ignores further contacts.
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            if (this.m_Triggered)
            {
                return;
            }
            // Only the owning client detects contact. Any Players-layer object except parentObj
            // arms the bomb.
            if (this.rangerView != null && this.rangerView.isMine && other.gameObject.layer == LayerMask.NameToLayer("Players") && other.gameObject != this.parentObj)
            {
                this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
                this.m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        // Token: 0x06000C55 RID: 3157 RVA: 0x0000A8AE File Offset: 0x00008AAE
        [RunRPC]
        public void TriggerPRC()
        {
            // Runs on the non-owning clients and starts their own 1 s countdown.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
        }

        // Token: 0x06000C57 RID: 3159 RVA: 0x000619DC File Offset: 0x0005FBDC
        private void RpcSetTriggeredEffects()
        {
            this.m_MineLight.material = this.m_TriggeredLightMaterial;
            // The warning sound plays only when the local tank is within 30 units.
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                GetComponent<AudioSource>().Play();
            }
        }


        // Token: 0x06000C58 RID: 3160 RVA: 0x0000A8EF File Offset: 0x00008AEF
        private void Update()
        {
            // A trigger time of 0 means not armed. ExplodeMine resets it to 0, so the bomb
            // explodes once.
            if (this.m_TriggerTime > 0f && this.m_TriggerTime <= Time.time)
            {
                this.ExplodeMine();
            }
        }

        // Token: 0x06000C59 RID: 3161 RVA: 0x00061A3C File Offset: 0x0005FC3C
        private void ExplodeMine()
        {
            // Cleared first so Update cannot call ExplodeMine again.
            this.m_TriggerTime = 0f;
            this.isAlive = false;
            this.m_TriggerCollider.enabled = false;
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
            // Unlike Mine, this runs on every client. Knockback is applied everywhere, and damage
            // is gated on ownership inside.
            DoLogicalExplosion(base.transform.position, this.parentObj);
            RpcExplodeMine();
        }

        // Token: 0x06000C5B RID: 3163 RVA: 0x00061AC0 File Offset: 0x0005FCC0
        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
        {
            foreach (Collider hitCollider in Physics.OverlapSphere(explosionPosition, this.explosionRange, this.m_PhysicsMask))
            {
                if (!(hitCollider.gameObject == ignoreObject))
                {
                    Vector3 positionToExplosion = hitCollider.transform.position - explosionPosition;
                    float explosionDistance = positionToExplosion.magnitude;
                    // Falloff is linear. With range 10, a collider 2 units away gets 0.8 of
                    // damage.
                    float falloff = Mathf.Clamp01((this.explosionRange - explosionDistance) / this.explosionRange);
                    float damageValue = falloff * this.damage;
                    Tank tank = hitCollider.GetComponentInParent<Tank>();
                    Unit attacker = null;
                    if (this.parentObj != null)
                    {
                        attacker = this.parentObj.GetComponent<Unit>();
                    }
                    // Only the owner deals damage, so each tank is hit once per collider rather
                    // than once per client.
                    if (tank != null && rangerView != null && rangerView.isMine)
                    {
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // Applied on every client that holds the bomb, only to an enabled
                    // PhysicsAffected strictly inside the range.
                    if (physicsAffected != null && physicsAffected.enabled && explosionDistance < this.explosionRange)
                    {
                        physicsAffected.ApplyForce(this.physicsForce, explosionPosition, this.explosionRange);
                    }
                }
            }
        }

        // Token: 0x06000C5C RID: 3164 RVA: 0x00061BC8 File Offset: 0x0005FDC8
        private void RpcExplodeMine()
        {
            // Unity defers Destroy to the end of the frame, so the AudioSource below can still be
            // reached.
            GameObject.DestroyObject(this.gameObject);
            RangerNetwork.DestoryLocal(gameObject);
            GetComponent<AudioSource>().Stop();
        }

        // Token: 0x04000E0E RID: 3598
        public GameObject explosionPrefabs;

        // Token: 0x04000E0F RID: 3599
        public int damage;

        // Token: 0x04000E10 RID: 3600
        [NonSerialized] public GameObject parentObj;

        // Token: 0x04000E11 RID: 3601
        [NonSerialized] public float explosionRange = 10f;

        // Token: 0x04000E12 RID: 3602
        [NonSerialized] public float physicsForce = 650f;

        // Token: 0x04000E13 RID: 3603
        private float m_TriggerTime;

        // Token: 0x04000E14 RID: 3604
        private bool m_Triggered;

        // Token: 0x04000E15 RID: 3605
        [SerializeField] protected Renderer m_MineLight;

        // Token: 0x04000E16 RID: 3606
        [SerializeField] protected Material m_TriggeredLightMaterial;

        // Token: 0x04000E17 RID: 3607
        [SerializeField] protected Collider m_TriggerCollider;

        // Token: 0x04000E18 RID: 3608
        private int m_PhysicsMask;

        // Token: 0x04000E19 RID: 3609
        [NonSerialized] public bool isAutoTrigger = true;

        /// <summary>
        /// The delay between arming and exploding, in seconds.
        /// </summary>
        protected float m_TriggerCountdownDuration = 1f;
    }
}
