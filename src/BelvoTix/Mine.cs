/*
 * A networked mine explodes one second after being armed. It arms at once when isAutoTrigger is
 * set, or when a player other than parentObj enters its trigger on the owning client. Arming sets
 * m_TriggerTime, swaps the light material and plays sound, and TriggerPRC repeats that on other
 * clients. Each copy's Update then calls ExplodeMine. Only the owner applies damage and forces,
 * and each copy destroys itself locally. An unarmed mine owned by this client removes itself over
 * the network after destoryMineTime seconds.
 */
using System;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class Mine : RangerMonoBehaviour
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
            // isAutoTrigger and damage are NonSerialized, so they must be set in code after
            // instantiation. Start runs later, before the first Update, so values set right after
            // spawning are seen here.
            if (this.isAutoTrigger)
            {
                m_TriggerTime = Time.time + m_TriggerCountdownDuration;
                m_Triggered = true;
                RpcSetTriggeredEffects();
                this.rangerView.RPC("TriggerPRC", CustomTarget.Othter, new object[0]);
            }
            if (!this.isAutoTrigger && this.rangerView.isMine)
            {
                // This schedules self-removal on the owner only. DestoryMine checks m_Triggered
                // when it runs, so a mine armed 9.5 s after spawning explodes at 10.5 s instead of
                // vanishing at 10 s.
                this.Invoke("DestoryMine", this.destoryMineTime);
            }
        }

        private void DestoryMine()
        {
            if (this.m_Triggered)
            {
                return;
            }
            RangerNetwork.Destory(gameObject);
        }

        private void OnTriggerEnter(Collider other)
        {
            // The mine is already armed, and a second contact must not push the explosion time
            // back.
            if (this.m_Triggered)
            {
                return;
            }
            // Only the owner reacts, and only to Players-layer objects other than parentObj.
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
            // The countdown restarts from receipt on each remote client, so their explosions trail
            // the owner's by the network delay.
            this.m_TriggerTime = Time.time + this.m_TriggerCountdownDuration;
            this.m_Triggered = true;
            RpcSetTriggeredEffects();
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
            // Zero means unarmed. ExplodeMine resets it first, so the explosion cannot repeat on a
            // later frame.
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
            if (Tank.LocalPlayerInstance != null && Vector3.Distance(Tank.LocalPlayerInstance.transform.position, transform.position) < 30f)
            {
                UnityEngine.Object.Instantiate<GameObject>(this.explosionPrefabs, transform.position, Quaternion.identity);
            }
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
                    // Damage falls off linearly from the centre. With range 10 and damage 200, as
                    // MineGenerator assigns, a tank 3 units away takes (10 − 3) / 10 × 200 = 140,
                    // and at 10 units or beyond it takes 0.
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
                        tank.TakeDamage((int)damageValue, attacker);
                    }
                    PhysicsAffected physicsAffected = hitCollider.GetComponentInParent<PhysicsAffected>();
                    // Hits whose transform lies at or outside the range get no push, even though
                    // their bounds overlapped the sphere.
                    if (physicsAffected != null && physicsAffected.enabled && explosionDistance < this.explosionRange)
                    {
                        physicsAffected.ApplyForce(this.physicsForce, explosionPosition, this.explosionRange);
                    }
                }
            }
        }

        private void RpcExplodeMine()
        {
            RangerNetwork.DestoryLocal(gameObject);
            GetComponent<AudioSource>().Stop();
        }

        public GameObject explosionPrefabs;

        [NonSerialized] public GameObject parentObj;
        [NonSerialized]
        public int damage;

        [NonSerialized] public float explosionRange = 10f;

        [NonSerialized] public float physicsForce = 650f;

        protected float destoryMineTime = 10f;

        private float m_TriggerTime;

        private bool m_Triggered;

        [SerializeField] protected Renderer m_MineLight;

        [SerializeField] protected Material m_TriggeredLightMaterial;

        [SerializeField] protected Collider m_TriggerCollider;

        private int m_PhysicsMask;

        [NonSerialized]
        public bool isAutoTrigger;

        protected float m_TriggerCountdownDuration = 1f;
    }
}
