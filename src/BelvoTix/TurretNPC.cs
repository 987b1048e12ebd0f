/*
 * Drives a stationary networked enemy turret that aims and fires at a target, runs suppression
 * fire, and drops experience cubes when it is killed. Awake caches the scene controller and the
 * two cube prefabs. Start loads stat row 1 from GameData and applies it through setData at rate 1.
 * Update does the targeting only on the client that owns the network view while a room exists.
 * Death goes through Dead, which runs RPCTurretDead locally and then on every other client, so
 * each copy plays its effects and destroys itself, while only the owner spawns the drops.
 */
using RangerNet;
using System;
using Tanks.CameraControl;
using Tanks.Utilities;
using UnityEngine;

namespace BelvoTix
{
    public class TurretNPC : Enemy
    {
        /// <summary>
        /// Seconds that must pass after searchBackupTime before Update calls searchEnemy again.
        /// </summary>
        private const float SEARCHINTERVAL = 2f;

        /// <summary>
        /// Loaded from Resources in Awake; the spawn methods pass only the prefab's name to
        /// InstantiateSceneObject.
        /// </summary>
        GameObject experienceCubePrefabs;
        GameObject experienceSuperCubePrefabs;

        private void Awake()
        {
            damageOutlineFlash = gameObject.GetComponent<Tanks.Effects.DamageOutlineFlash>();

            // GameObject.Find returns null when no object is named Controller, and the
            // GetComponent call on it then throws, so the scene needs such an object before this
            // Awake runs.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
            experienceCubePrefabs = Resources.Load<GameObject>("ExperienceCube");
            experienceSuperCubePrefabs = Resources.Load<GameObject>("SuperExperienceCube");
        }

        // Use this for initialization
        void Start()
        {
            m_PhysicsMask = LayerMask.GetMask("Players", "Projectiles", "Powerups", "DestructibleHazards", "Decorations");

            // Every turret uses table row 1 at rate 1, so it starts with the unscaled table
            // values.
            TurretNPCData data = GameData.getSingleData<TurretNPCData>(1);
            setData(data, 1);
            SuppressionCount = 5;

            NickName = "炮塔";

            // With accuracy 0, insideUnitCircle * 0 is a zero offset, so Update aims at the exact
            // target position and the dis <= shootAccuracy branch only matters when the two
            // positions coincide.
            shootAccuracy = 0;
            suppressionFireInterval = 0.4f;
        }

        // Update is called once per frame
        void Update()
        {
            buffUpdate();

            if (RangerNetwork.room != null && rangerView.isMine)
            {
                if (target != null)
                {
                    var dis = Vector3.Distance(target.transform.position, transform.position);
                    // Fires only when the real target, not the jittered point, is inside
                    // AttackRange and CanFire allows it.
                    if (dis < AttackRange && CanFire())
                    {
                        // A random point within shootAccuracy of the target on the XZ plane; the
                        // circle sample's y becomes the world z offset and height is unchanged.
                        Vector2 vv2 = UnityEngine.Random.insideUnitCircle * shootAccuracy;
                        var v = target.transform.position + new Vector3(vv2.x, 0, vv2.y);
                        var tankDis = Vector3.Distance(v, transform.position);

                        // The shot distance is clamped to [5, AttackRange]. For example, with
                        // AttackRange 30 an aim point 42 away gives 30, and one 3 away gives 5.
                        if (tankDis > AttackRange)
                        {
                            tankDis = AttackRange;
                        }

                        if (tankDis < 5)
                        {
                            tankDis = 5;
                        }

                        // When the target is inside the jitter radius the turret faces the exact
                        // target; otherwise it faces the jittered point v.
                        if (dis <= shootAccuracy)
                        {
                            var tv = target.transform.position - transform.position;
                            turrent.transform.forward = tv;
                        }
                        else
                        {
                            var tv = v - transform.position;
                            turrent.transform.forward = tv;
                        }
                        //x，z向量 抖动值
                        float charge = UnityEngine.Random.Range(0, 1.5f);
                        // Random.Range(0, 1.5f) is clamped to 1, so about a third of shots get a
                        // charge of exactly 1 and the rest fall evenly in [0, 1).
                        if (charge > 1)//抖动最大是1
                        {
                            charge = 1;
                        }

                        Fire(tankDis, charge);
                    }
                }

                // The search runs on any owner frame where more than 2 seconds have passed since
                // searchBackupTime, even while a target is held.
                if (Time.time > searchBackupTime + SEARCHINTERVAL)
                {
                    searchEnemy();
                }
                // Called on every owner frame, whether or not there is a target.
                FireSuppressionFire();
            }
            // Runs on every client, not only the owner, and sets the canvas to one fixed world
            // rotation each frame whatever the turret's own rotation.
            uiCanvas.transform.rotation = Quaternion.Euler(new Vector3(-40,-120,0));
        }

        public override void Dead(string attackName, string tartgetName, KillCategory killCategory)
        {
            // When the game has ended, the death is neither shown locally nor sent to other
            // clients.
            if (cb.gameState == GameState.End)
            {
                //游戏结束不播放死亡
                return;
            }

            // The same array feeds the local call and the RPC, so every client gets identical
            // names and category; the local call is needed because the RPC targets only the
            // others.
            object[] param = { attackName, tartgetName, killCategory };
            RPCTurretDead(param);
            rangerView.RPC("RPCTurretDead", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void RPCTurretDead(object[] param)
        {
            print("enemy dead!!");
            
            // Goes through the DeadCount setter, which also invokes onDead with the new count.
            DeadCount += 1;

            string attackName = param[0] as string;
            string tartgetName = param[1] as string;
            // Unboxes the category sent as the third element; the array order must match the one
            // built in Dead.
            KillCategory killCategory = (KillCategory)param[2];
            ShowKillTips(attackName, tartgetName, killCategory);


            if (cb != null && cb.character != null)
            {
                //如果死亡的是自己的坦克.
                if ((cb.character == this.gameObject || Vector3.Distance(cb.character.transform.position, this.transform.position) < 30.0f))
                {
                    // Explosion and screen shake play only on clients whose own character is this
                    // object or stands within 30 units of it.
                    Instantiate(tankExplosinPrefabs, transform.position, Quaternion.identity);

                    //屏幕抖动
                    Singleton<ScreenShakeController>.s_Instance.DoShake(base.gameObject.transform.position, m_ExplosionSettings.shakeMagnitude, 0.5f);
                }
            }

            // Only the owner spawns drops, so each death yields one set of cubes rather than one
            // per client.
            if(rangerView != null && rangerView.isMine)
            {
                TurretBurstOutProp();
            }

            // Every client removes its own copy after effects and drops have been handled.
            RangerNetwork.DestoryLocal(this.gameObject);
        }

        /// <summary>
        /// 炮台爆出道具.
        /// </summary>
        public void TurretBurstOutProp()
        {
            // Two super cubes and then three regular cubes land at random points within 10 units
            // of the turret on the XZ plane.
            for (int i = 0; i < 2; i++)
            {
                Vector2 c2 = UnityEngine.Random.insideUnitCircle * 10;
                Vector3 c = this.transform.position + new Vector3(c2.x, 0, c2.y);
                SpawSuperExperienceCube(c);
            }

            for (int i = 0; i < 3; i++)
            {
                Vector2 c2 = UnityEngine.Random.insideUnitCircle * 10;
                Vector3 c = this.transform.position + new Vector3(c2.x, 0, c2.y);
                SpawExperienceCube(c);
            }
        }

        /// <summary>
        /// 生成超级经验方块.
        /// </summary>
        public void SpawSuperExperienceCube(Vector3 pos)
        {
            // Nothing spawns outside a room; the networked object is created by prefab name, and
            // the spawn effect is then shown on the returned instance.
            if (RangerNetwork.room != null)
            {
                var cube = RangerNetwork.InstantiateSceneObject(experienceSuperCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
            }
        }

        /// <summary>
        /// 生成经验方块.
        /// </summary>
        public void SpawExperienceCube(Vector3 pos)
        {
            if (RangerNetwork.room != null)
            {
                var cube = RangerNetwork.InstantiateSceneObject(experienceCubePrefabs.name, pos);
                cube.GetComponent<ExperienceCube>().showSpawnFX();
            }
        }

        /// <summary>
        /// Copies each stat from the table row, scaled by rate, into both its current and Base
        /// value, truncating int stats toward zero. Move speed and shoot speed cap the factor at
        /// 1.2: with rate 1.5, MoveSpeed 10 becomes (int)(10 * 1.2) = 12, while Life 100 becomes
        /// 150.
        /// </summary>
        public void setData(TurretNPCData data, float rate)
        {
            this.ID = data.ID;

            // These assignments go through Unit's setters, which write TankHealth's current and
            // starting health, so the TankHealth component must already be on this object.
            this.Life = (int)(data.Life * rate);
            this.LifeBase = (int)(data.Life * rate);

            if (rate > 1.2f)
            {
                this.MoveSpeed = (int)(data.MoveSpeed * 1.2f);
                this.MoveSpeedBase = (int)(data.MoveSpeed * 1.2f);
            }
            else
            {
                this.MoveSpeed = (int)(data.MoveSpeed * rate);
                this.MoveSpeedBase = (int)(data.MoveSpeed * rate);
            }

            if (rate > 1.2f)
            {
                this.ShootSpeed = (int)(data.ShootSpeed * 1.2f);
                this.ShootSpeedBase = (int)(data.ShootSpeed * 1.2f);
            }
            else
            {
                this.ShootSpeed = (int)(data.ShootSpeed * rate);
                this.ShootSpeedBase = (int)(data.ShootSpeed * rate);
            }

            this.Power = (int)(data.Power * rate);
            this.PowerBase = (int)(data.Power * rate);

            this.ExplosionRange = (float)(data.ExplosionRange * rate);
            this.ExplosionRangeBase = (float)(data.ExplosionRange * rate);

            this.AttackRange = (float)(data.AttackRange * rate);
            this.AttackRangeBase = (float)(data.AttackRange * rate);

            this.MagneticRange = (float)(data.MagneticRange * rate);
            this.MagneticRangeBase = (float)(data.MagneticRange * rate);

            this.LifeRecovery = (int)(data.LifeRecovery * rate);
            this.LifeRecoveryBase = (int)(data.LifeRecovery * rate);

            this.ViewSize = (int)(data.ViewSize * rate);
            this.ViewSizeBase = (int)(data.ViewSize * rate);

            this.Vampire = (float)(data.Vampire * rate);
            this.VampireBase = (float)(data.Vampire * rate);

            this.Armor = (int)(data.Armor * rate);
            this.ArmorBase = (int)(data.Armor * rate);

            this.ArmorPenetration = (float)(data.ArmorPenetration * rate);
            this.ArmorPenetrationBase = (float)(data.ArmorPenetration * rate);

            this.ExperienceSpeed = (float)(data.ExperienceSpeed * rate);
            this.ExperienceSpeedBase = (float)(data.ExperienceSpeed * rate);

            this.CollisionDamage = (int)(data.CollisionDamage * rate);
            this.CollisionDamageBase = (int)(data.CollisionDamage * rate);

            // DodgeChance and CritChance are scaled with no cap, so a rate above 1 lifts them past
            // the table values.
            this.DodgeChance = data.DodgeChance * rate;
            this.DodgeChanceBase = data.DodgeChance * rate;

            this.CritChance = data.CritChance * rate;
            this.CritChanceBase = data.CritChance * rate;

            this.BulletSpeed = data.BulletSpeed * rate;
            this.BulletSpeedBase = data.BulletSpeed * rate;

            this.abilityRate = rate;
        }

    }
}
