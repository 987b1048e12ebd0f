using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    // Token: 0x02000094 RID: 148
    public class Mine : RangerMonoBehaviour
    {
        // Token: 0x17000039 RID: 57
        // (get) Token: 0x060002BA RID: 698 RVA: 0x000307E0 File Offset: 0x0002E9E0
        public bool isAlive { get; protected set; } = true;

        // Token: 0x060002BC RID: 700 RVA: 0x00030808 File Offset: 0x0002EA08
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
            // Auto-trigger mines skip proximity and arm at once. They explode 1 s after Start, and
            // the other clients are told to arm too.
            if (this.isAutoTrigger)
            {
                m_TriggerTime = Time.time + m_TriggerCountdownDuration;
                m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
            // The owner removes a non-auto mine after destoryMineTime (10 s) unless it has been
            // armed by then.
            if (!this.isAutoTrigger && this.rangerView.isMine)
            {
                this.Invoke("DestoryMine", this.destoryMineTime);
            }
        }

        private void DestoryMine()
        {
            // An armed mine is left to explode, so the timed removal cannot cut its countdown
            // short.
            if (this.m_Triggered)
            {
                return;
            }
            RangerNetwork.Destory(gameObject);
        }

        // Token: 0x060002BF RID: 703 RVA: 0x0000DE54 File Offset: 0x0000C054
        private void OnTriggerEnter(Collider other)
        {
            // A mine arms only once. Later contacts must not push the explosion time back.
            if (this.m_Triggered)
            {
                return;
            }
            // Only the owning client detects contact. Any Players-layer object except parentObj
            // arms the mine.
            if (this.rangerView != null && this.rangerView.isMine && other.gameObject.layer == LayerMask.NameToLayer("Players") && other.gameObject != this.parentObj)
            {
                // The explosion is due m_TriggerCountdownDuration (1 s) after contact.
                this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
                this.m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        // Token: 0x060002C1 RID: 705 RVA: 0x0000DF9E File Offset: 0x0000C19E
        [RunRPC]
        public void TriggerPRC()
        {
            // Runs on the non-owning clients. Unlike InvisibleMine, this mine is always visible,
            // so nothing is revealed here.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
        }

        // Token: 0x060002C3 RID: 707 RVA: 0x000308C4 File Offset: 0x0002EAC4
        private void RpcSetTriggeredEffects()
        {
            // The warning sound plays only when the local tank is within 30 units.
            this.m_MineLight.material = this.m_TriggeredLightMaterial;
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                GetComponent<AudioSource>().Play();
            }
        }


        // Token: 0x060002C4 RID: 708 RVA: 0x0000DFDE File Offset: 0x0000C1DE
        private void Update()
        {
            // A trigger time of 0 means not armed. ExplodeMine resets it to 0, so the mine
            // explodes once.
            if (this.m_TriggerTime > 0f && this.m_TriggerTime <= Time.time)
            {
                this.ExplodeMine();
            }
        }

        // Token: 0x060002C5 RID: 709 RVA: 0x00030928 File Offset: 0x0002EB28
        private void ExplodeMine()
        {
            // Cleared first so Update cannot call ExplodeMine again.
            this.m_TriggerTime = 0f;
            this.isAlive = false;
            this.m_TriggerCollider.enabled = false;
            // The explosion visual is spawned only for viewers within 30 units.
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
            // Only the owner applies damage and force, so each hit is counted once.
            if (this.rangerView != null && this.rangerView.isMine)
            {
                this.DoLogicalExplosion(base.transform.position, this.parentObj);
            }
            // Every client removes its own local copy.
            RpcExplodeMine();
        }

        // Token: 0x060002C7 RID: 711 RVA: 0x000309BC File Offset: 0x0002EBBC
        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
        {
            // Falloff is linear. With range 10 and damage 200, a collider 5 units away gets 0.5,
            // which is 100 damage. At 10 units or more it gets 0.
            foreach (Collider hitCollider in Physics.OverlapSphere(explosionPosition, this.explosionRange, this.m_PhysicsMask))
            {
                if (!(hitCollider.gameObject == ignoreObject))
                {
                    Vector3 positionToExplosion = hitCollider.transform.position - explosionPosition;
                    float explosionDistance = positionToExplosion.magnitude;
                    float falloff = Mathf.Clamp01((this.explosionRange - explosionDistance) / this.explosionRange);
                    float damageValue = falloff * damage;
                    Tank tank = hitCollider.GetComponentInParent<Tank>();
                    Unit attacker = null;
                    if (this.parentObj != null)
                    {
                        attacker = this.parentObj.GetComponent<Unit>();
                    }
                    if (tank != null)
                    {
                        // The cast truncates toward zero.
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // Knockback needs an enabled PhysicsAffected strictly inside the range.
                    if (physicsAffected != null && physicsAffected.enabled && explosionDistance < this.explosionRange)
                    {
                        physicsAffected.ApplyForce(this.physicsForce, explosionPosition, this.explosionRange);
                    }
                }
            }
        }

        // Token: 0x060002C8 RID: 712 RVA: 0x0000E013 File Offset: 0x0000C213
        private void RpcExplodeMine()
        {
            RangerNetwork.DestoryLocal(gameObject);
            GetComponent<AudioSource>().Stop();
        }

        // Token: 0x0400033F RID: 831
        public GameObject explosionPrefabs;

        // Token: 0x04000342 RID: 834
        [NonSerialized] public GameObject parentObj;
        /// <summary>
        /// Has no initializer, so it is 0 unless the spawner assigns it. MineGenerator sets it
        /// after instantiating.
        /// </summary>
        [NonSerialized]
        public int damage;

        // Token: 0x04000340 RID: 832
        [NonSerialized] public float explosionRange = 10f;

        // Token: 0x04000341 RID: 833
        [NonSerialized] public float physicsForce = 650f;

        // Token: 0x04000343 RID: 834
        protected float destoryMineTime = 10f;

        // Token: 0x04000344 RID: 835
        private float m_TriggerTime;

        // Token: 0x04000345 RID: 836
        private bool m_Triggered;

        // Token: 0x04000346 RID: 837
        [SerializeField] protected Renderer m_MineLight;

        // Token: 0x04000347 RID: 838
        [SerializeField] protected Material m_TriggeredLightMaterial;

        // Token: 0x04000348 RID: 839
        [SerializeField] protected Collider m_TriggerCollider;

        // Token: 0x04000349 RID: 840
        private int m_PhysicsMask;

        // Token: 0x0400034A RID: 841
        [NonSerialized]
        public bool isAutoTrigger;

        /// <summary>
        /// The delay between arming and exploding, in seconds.
        /// </summary>
        protected float m_TriggerCountdownDuration = 1f;
    }
}
