/*
 * A networked bomb arms itself, counts down and then explodes with distance-scaled damage and a
 * physics push. The owning client starts the countdown, either at once in Start when isAutoTrigger
 * is set or in OnTriggerEnter. It then sends TriggerPRC so other clients start their own countdown
 * and effects. Every copy polls m_TriggerTime in Update and runs ExplodeMine when it elapses.
 * Damage inside DoLogicalExplosion is applied only by the owner, while visuals, forces and local
 * destruction happen on each client.
 */
using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class BombProp : Prop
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
            if (this.isAutoTrigger && this.rangerView != null && this.rangerView.isMine)
            {
                m_TriggerTime = Time.time + m_TriggerCountdownDuration;
                m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            // Once armed, further contacts are ignored so the countdown is not restarted.
            if (this.m_Triggered)
            {
                return;
            }
            // Only the owner reacts, and only to colliders on the Players layer whose object is
            // not parentObj.
            if (this.rangerView != null && this.rangerView.isMine && other.gameObject.layer == LayerMask.NameToLayer("Players") && other.gameObject != this.parentObj)
            {
                this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
                this.m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
        }

        [RunRPC]
        public void TriggerPRC()
        {
            // Remote copies start their countdown when the RPC arrives, so their explosion time
            // trails the owner's by the message delay.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
        }

        private void RpcSetTriggeredEffects()
        {
            this.m_MineLight.material = this.m_TriggeredLightMaterial;
            // The sound plays only when the local player's tank is within 30 units.
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                GetComponent<AudioSource>().Play();
            }
        }


        private void Update()
        {
            // A trigger time of zero means not armed. ExplodeMine resets it to 0, so the explosion
            // runs once even while the object lingers until destruction completes.
            if (this.m_TriggerTime > 0f && this.m_TriggerTime <= Time.time)
            {
                this.ExplodeMine();
            }
        }

        private void ExplodeMine()
        {
            this.m_TriggerTime = 0f;
            this.isAlive = false;
            // Disabling the trigger collider stops further OnTriggerEnter calls during teardown.
            this.m_TriggerCollider.enabled = false;
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
            DoLogicalExplosion(base.transform.position, this.parentObj);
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
                    // Damage falls off linearly from full at the centre to none at the edge. With
                    // explosionRange 10 and damage 200, a collider whose transform is 4 units away
                    // gets (10 − 4) / 10 = 0.6, and 0.6 × 200 = 120 after truncation. A transform
                    // beyond the range clamps to 0.
                    float falloff = Mathf.Clamp01((this.explosionRange - explosionDistance) / this.explosionRange);
                    float damageValue = falloff * this.damage;
                    Tank tank = hitCollider.GetComponentInParent<Tank>();
                    Unit attacker = null;
                    if (this.parentObj != null)
                    {
                        attacker = this.parentObj.GetComponent<Unit>();
                    }
                    // Damage is dealt only where this client owns the bomb; the forces below are
                    // applied on every client.
                    if (tank != null && rangerView != null && rangerView.isMine)
                    {
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // Overlap tests use collider bounds, so a hit whose transform lies outside the
                    // range gets no push.
                    if (physicsAffected != null && physicsAffected.enabled && explosionDistance < this.explosionRange)
                    {
                        physicsAffected.ApplyForce(this.physicsForce, explosionPosition, this.explosionRange);
                    }
                }
            }
        }

        private void RpcExplodeMine()
        {
            GameObject.DestroyObject(this.gameObject);
            RangerNetwork.DestoryLocal(gameObject);
            GetComponent<AudioSource>().Stop();
        }

        public GameObject explosionPrefabs;

        public int damage;

        [NonSerialized] public GameObject parentObj;

        [NonSerialized] public float explosionRange = 10f;

        [NonSerialized] public float physicsForce = 650f;

        private float m_TriggerTime;

        private bool m_Triggered;

        [SerializeField] protected Renderer m_MineLight;

        [SerializeField] protected Material m_TriggeredLightMaterial;

        [SerializeField] protected Collider m_TriggerCollider;

        private int m_PhysicsMask;

        [NonSerialized] public bool isAutoTrigger = true;

        protected float m_TriggerCountdownDuration = 1f;
    }
}
