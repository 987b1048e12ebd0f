/*
 * A mine stays hidden until a player other than parentObj touches it, then shows itself, counts
 * down half a second and explodes. Start hides every child MeshRenderer. The owner detects the
 * contact, arms the countdown, reveals the mesh and sends TriggerPRC so other clients do the same.
 * Each copy's Update fires ExplodeMine when the timer elapses. Only the owner runs the damage and
 * force pass, and every copy then removes itself locally.
 */
using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class InvisibleMine : RangerMonoBehaviour
    {
        public bool isAlive { get; protected set; } = true;

        private void Start()
        {
            this.m_PhysicsMask = LayerMask.GetMask(new string[]
            {
                "Players",
                "Projectiles",
                "Powerups",
                "DestructibleHazards",
                "Decorations"
            });
            // The mine is hidden from the first frame on every client; only a trigger reveals it.
            this.SwitchRenderStatus(false);
        }

        private void SwitchRenderStatus(bool status)
        {
            // This covers this object and its active children; renderers on inactive children keep
            // their state.
            MeshRenderer[] componentsInChildren = transform.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer meshRenderer in componentsInChildren)
            {
                meshRenderer.enabled = status;
            }
        }

        private void DestoryMine()
        {
            // A mine that is already counting down is left to explode rather than removed.
            if (this.m_Triggered)
            {
                return;
            }
            RangerNetwork.Destory(gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            // Contacts are ignored once armed, so repeated contacts do not reset the timer.
            if (this.m_Triggered)
            {
                return;
            }
            // This is owner-only: the colliding object must be on the Players layer and must not
            // be parentObj.
            if (this.rangerView != null && this.rangerView.isMine && other.gameObject.layer == LayerMask.NameToLayer("Players") && other.gameObject != this.parentObj)
            {
                this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
                this.m_Triggered = true;
                RpcSetTriggeredEffects();
                this.SwitchRenderStatus(true);
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        [RunRPC]
        public void TriggerPRC()
        {
            // Remote copies count from the RPC's arrival, so they explode slightly after the
            // owner.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
            this.SwitchRenderStatus(true);
        }

        private void RpcSetTriggeredEffects()
        {
            this.m_MineLight.material = this.m_TriggeredLightMaterial;
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                GetComponent<AudioSource>().Play();
            }
        }


        private void Update()
        {
            // An m_TriggerTime of 0 means unarmed. ExplodeMine zeroes it, so the blast runs only
            // once.
            if (this.m_TriggerTime > 0f && this.m_TriggerTime <= Time.time)
            {
                this.ExplodeMine();
            }
        }

        private void ExplodeMine()
        {
            this.m_TriggerTime = 0f;
            this.isAlive = false;
            this.m_TriggerCollider.enabled = false;
            // The explosion visual is spawned only near the local player, within 30 units.
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
            // Damage and push are computed only on the owning client; other copies only show
            // effects and remove themselves.
            if (this.rangerView != null && this.rangerView.isMine)
            {
                this.DoLogicalExplosion(base.transform.position, this.parentObj);
            }
            RpcExplodeMine();
        }

        private void DoLogicalExplosion(Vector3 explosionPosition, GameObject ignoreObject)
        {
            foreach (Collider hitCollider in Physics.OverlapSphere(explosionPosition, this.explosionRange, this.m_PhysicsMask))
            {
                if (!(hitCollider.gameObject == ignoreObject))
                {
                    Vector3 positionToExplosion = hitCollider.transform.position - explosionPosition;
                    float explosionDistance = positionToExplosion.magnitude;
                    // Damage falls off linearly. With the default range 10 and damage 100, a tank
                    // 2.5 units away takes (10 − 2.5) / 10 × 100 = 75, and at 10 units or more it
                    // takes 0.
                    float falloff = Mathf.Clamp01((this.explosionRange - explosionDistance) / this.explosionRange);
                    float damageValue = falloff * this.damage;
                    Tank tank = hitCollider.GetComponentInParent<Tank>();
                    Unit attacker = null;
                    if (this.parentObj != null)
                    {
                        attacker = this.parentObj.GetComponent<Unit>();
                    }
                    if (tank != null)
                    {
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // The push is skipped for hits whose transform lies at or beyond the range,
                    // since the overlap uses collider bounds.
                    if (physicsAffected != null && physicsAffected.enabled && explosionDistance < this.explosionRange)
                    {
                        physicsAffected.ApplyForce(this.physicsForce, explosionPosition, this.explosionRange);
                    }
                }
            }
        }

        private void RpcExplodeMine()
        {
            // This removes only this client's copy; each client calls it from its own ExplodeMine.
            RangerNetwork.DestoryLocal(gameObject);
            GetComponent<AudioSource>().Stop();
        }

        public GameObject explosionPrefabs;

        [NonSerialized] public GameObject parentObj;

        [NonSerialized] public float explosionRange = 10f;

        [NonSerialized] public float physicsForce = 650f;

        [NonSerialized] public int damage = 100;

        private float m_TriggerTime;

        private bool m_Triggered;

        [SerializeField] protected Renderer m_MineLight;

        [SerializeField] protected Material m_TriggeredLightMaterial;

        [SerializeField] protected Collider m_TriggerCollider;

        private int m_PhysicsMask;

        [NonSerialized] public bool isAutoTrigger = false;

        protected float m_TriggerCountdownDuration = 0.5f;
    }
}
