using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    // Token: 0x02000094 RID: 148
    public class InvisibleMine : RangerMonoBehaviour
    {
        // Token: 0x17000039 RID: 57
        // (get) Token: 0x060002BA RID: 698 RVA: 0x000307E0 File Offset: 0x0002E9E0
        public bool isAlive { get; protected set; } = true;

        // Token: 0x060002BC RID: 700 RVA: 0x0000DE8A File Offset: 0x0000C08A
        private void Start()
        {
            // Only colliders on these layers are returned by the explosion overlap. Objects on
            // other layers take no damage and no force.
            this.m_PhysicsMask = LayerMask.GetMask(new string[]
            {
                "Players",
                "Projectiles",
                "Powerups",
                "DestructibleHazards",
                "Decorations"
            });
            // Starts hidden. Renderers are switched on only when the mine is armed, either locally
            // or through TriggerPRC.
            this.SwitchRenderStatus(false);
        }

        // Token: 0x060002BD RID: 701 RVA: 0x00030818 File Offset: 0x0002EA18
        private void SwitchRenderStatus(bool status)
        {
            // Without includeInactive, inactive children are not returned and keep their current
            // state.
            MeshRenderer[] componentsInChildren = transform.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in componentsInChildren)
            {
                meshRenderer.enabled = status;
            }
        }

        // Token: 0x060002BE RID: 702 RVA: 0x0001D397 File Offset: 0x0001B597
        private void DestoryMine()
        {
            if (this.m_Triggered)
            {
                return;
            }
            RangerNetwork.Destory(gameObject);
        }

        // Token: 0x060002BF RID: 703 RVA: 0x0000DECC File Offset: 0x0000C0CC
        private void OnTriggerEnter(Collider other)
        {
            // A mine arms only once. Later contacts must not push the explosion time back.
            if (this.m_Triggered)
            {
                return;
            }
            // Only the owning client detects contact. Any Players-layer object except the one that
            // laid the mine arms it.
            if (this.rangerView != null && this.rangerView.isMine && other.gameObject.layer == LayerMask.NameToLayer("Players") && other.gameObject != this.parentObj)
            {
                // The explosion is due m_TriggerCountdownDuration (0.5 s) after contact.
                this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
                this.m_Triggered = true;
                RpcSetTriggeredEffects();
                this.SwitchRenderStatus(true);
                // The other clients start their own countdown when the RPC arrives, measured on
                // their own clock.
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        // Token: 0x060002C1 RID: 705 RVA: 0x0000DF9E File Offset: 0x0000C19E
        [RunRPC]
        public void TriggerPRC()
        {
            // Runs on the non-owning clients and mirrors the owner's arming, including revealing
            // the mine.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
            this.SwitchRenderStatus(true);
        }

        // Token: 0x060002C3 RID: 707 RVA: 0x000308C4 File Offset: 0x0002EAC4
        private void RpcSetTriggeredEffects()
        {
            // The light always switches. The warning sound plays only when the local tank is
            // within 30 units.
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
            // Stops further trigger contacts during the frame the object still exists.
            this.m_TriggerCollider.enabled = false;
            // The explosion visual is spawned only for viewers within 30 units. Damage and force
            // do not depend on it.
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
            // Only the owner applies damage and force, so each hit is counted once rather than
            // once per client.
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
            // Falloff is linear to the collider's transform position. With range 10 and damage
            // 100, a collider 4 units away gets (10-4)/10 = 0.6, which is 60 damage. At 10 units
            // or more it gets 0.
            foreach (Collider hitCollider in Physics.OverlapSphere(explosionPosition, this.explosionRange, this.m_PhysicsMask))
            {
                // Skipped only when the collider's own GameObject is the layer, meaning parentObj.
                if (!(hitCollider.gameObject == ignoreObject))
                {
                    Vector3 positionToExplosion = hitCollider.transform.position - explosionPosition;
                    float explosionDistance = positionToExplosion.magnitude;
                    float falloff = Mathf.Clamp01((this.explosionRange - explosionDistance) / this.explosionRange);
                    float damageValue = falloff * this.damage;
                    Tank tank = hitCollider.GetComponentInParent<Tank>();
                    Unit attacker = null;
                    // The attacker is the Unit on parentObj. It is null when the mine has no
                    // parent.
                    if (this.parentObj != null)
                    {
                        attacker = this.parentObj.GetComponent<Unit>();
                    }
                    if (tank != null)
                    {
                        // The cast truncates, so 59.9 becomes 59.
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // Knockback needs an enabled PhysicsAffected that lies strictly inside the
                    // range.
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

        /// <summary>
        /// Set by whoever lays the mine. This object cannot arm it, is skipped by the blast, and is
        /// credited as the attacker.
        /// </summary>
        [NonSerialized] public GameObject parentObj;

        // Token: 0x04000340 RID: 832
        [NonSerialized] public float explosionRange = 10f;

        // Token: 0x04000341 RID: 833
        [NonSerialized] public float physicsForce = 650f;

        // Token: 0x04000342 RID: 834
        [NonSerialized] public int damage = 100;

        // Token: 0x04000343 RID: 835
        private float m_TriggerTime;

        // Token: 0x04000344 RID: 836
        private bool m_Triggered;

        // Token: 0x04000345 RID: 837
        [SerializeField] protected Renderer m_MineLight;

        // Token: 0x04000346 RID: 838
        [SerializeField] protected Material m_TriggeredLightMaterial;

        // Token: 0x04000347 RID: 839
        [SerializeField] protected Collider m_TriggerCollider;

        // Token: 0x04000348 RID: 840
        private int m_PhysicsMask;

        // Token: 0x04000349 RID: 841
        [NonSerialized] public bool isAutoTrigger = false;

        /// <summary>
        /// The delay between arming and exploding, in seconds.
        /// </summary>
        protected float m_TriggerCountdownDuration = 0.5f;
    }
}
