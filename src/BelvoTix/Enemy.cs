/*
 * Drives a computer tank, but only on the client that owns its network view. Each frame it
 * refreshes its name label. It then searches for a target every two seconds, or sooner once the
 * current target becomes invalid, and picks one movement goal in priority order: the royale safe
 * place when outside it, the target, a resource point in team mode, or a random wander point. It
 * attacks whenever the target is valid. setData builds stats from EnemyData scaled by a rate. On
 * death DeadHandle either removes the tank or hides it and has the controller run Respawn, which
 * restores it and tells other clients through ResetPlayerRPC.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RangerNet;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTix
{
    /// <summary>
    /// 电脑坦克(tag "Enemy").只有主人的客户端驱动:找目标(团队模式没有目标时去占领资源点),移动,
    /// 带shootAccuracy散布瞄准,开炮,放技能.
    /// </summary>
    public class Enemy : Tank
    {
        /// <summary>
        /// Seconds between periodic target searches; compared with searchBackupTime, so with a
        /// search at t=10 the next periodic one happens once Time.time passes 12.
        /// </summary>
        private const float SEARCH_INTERVAL = 2f;
        /// <summary>
        /// Seconds a hidden enemy waits in Respawn before it is placed back on the map.
        /// </summary>
        private const float RESPAWN_TIME = 5f;

        /// <summary>
        /// 瞄准散布半径.
        /// </summary>
        [NonSerialized]
        public float shootAccuracy;

        /// <summary>
        /// Kept equal to NickName by Update on every client, including non-owners, so names
        /// delivered by SetNameRPC or SetDataRPC show up.
        /// </summary>
        public Text nicName;

        /// <summary>
        /// Update sets its world rotation to a fixed Euler angle every frame, so it does not turn
        /// with the tank.
        /// </summary>
        public GameObject uiCanvas;

        /// <summary>
        /// Chosen by SeekResourcePoint; while it is non-null no new resource point search is made,
        /// and Respawn clears it.
        /// </summary>
        [NonSerialized]
        public GameObject resourcePointTarget;

        /// <summary>
        /// Nearest enemy tank found by searchEnemy, or null; IsTargetValid must pass before it is
        /// approached or attacked.
        /// </summary>
        [NonSerialized]
        public GameObject target;

        /// <summary>
        /// Time.time of the last searchEnemy call, which drives the periodic search in Update.
        /// </summary>
        [NonSerialized]
        public float searchBackupTime;

        /// <summary>
        /// Copy of the rate passed to setData.
        /// </summary>
        [NonSerialized]
        public float abilityRate;

        [NonSerialized]
        public int m_PhysicsMask;

        /// <summary>
        /// Current wander destination; it is only meaningful while hasWanderPoint is true, and
        /// Respawn clears that flag so a fresh point is picked after respawning.
        /// </summary>
        private Vector3 wanderPoint;
        private bool hasWanderPoint;

        /// <summary>
        /// Same scaling as Tank.setData, except that movement and shooting speed use the rate
        /// capped at 1.2 and every listed ability is added at level 1. For example, with rate 1.5,
        /// data.Life 101 and data.MoveSpeed 10, Life becomes 151 (151.5 truncated by the int cast)
        /// and MoveSpeed becomes 12. ViewSize is never scaled.
        /// </summary>
        public void setData(EnemyData data, float rate)
        {
            this.ID = data.ID;
            this.Level = 1;
            this.Experience = 0;
            this.IsDead = false;
            // Caps speed scaling so strong enemies get more life and damage without moving or
            // firing faster than 1.2 times their data values.
            float speedRate = Mathf.Min(rate, 1.2f);

            this.LifeBase = (int)(data.Life * rate);
            this.Life = this.LifeBase;
            this.MoveSpeed = this.MoveSpeedBase = (int)(data.MoveSpeed * speedRate);
            this.ShootSpeed = this.ShootSpeedBase = (int)(data.ShootSpeed * speedRate);
            this.Power = this.PowerBase = (int)(data.Power * rate);
            this.ExplosionRange = this.ExplosionRangeBase = (float)(data.ExplosionRange * rate);
            this.AttackRange = this.AttackRangeBase = (float)(data.AttackRange * rate);
            this.MagneticRange = this.MagneticRangeBase = (float)(data.MagneticRange * rate);
            this.LifeRecovery = this.LifeRecoveryBase = (int)(data.LifeRecovery * rate);
            this.ViewSize = this.ViewSizeBase = (float)data.ViewSize;
            this.Vampire = this.VampireBase = (float)(data.Vampire * rate);
            this.Armor = this.ArmorBase = (int)(data.Armor * rate);
            this.ArmorPenetration = this.ArmorPenetrationBase = (float)(data.ArmorPenetration * rate);
            this.ExperienceSpeed = this.ExperienceSpeedBase = (float)(data.ExperienceSpeed * rate);
            this.CollisionDamage = this.CollisionDamageBase = (int)(data.CollisionDamage * rate);
            this.DodgeChance = this.DodgeChanceBase = data.DodgeChance * rate;
            this.CritChance = this.CritChanceBase = data.CritChance * rate;
            this.BulletSpeed = this.BulletSpeedBase = data.BulletSpeed * rate;
            this.abilityRate = rate;

            this.NickName = data.Title;
            // Picks a random flag from the controller for ImageName; with no controller or an
            // empty list the previous ImageName stays.
            if (cb != null && cb.flags != null && cb.flags.Length > 0)
            {
                this.ImageName = cb.flags[UnityEngine.Random.Range(0, cb.flags.Length)].name;
            }
            if (nicName != null)
            {
                nicName.text = NickName;
            }

            // Replaced rather than appended to, so calling setData again does not stack abilities.
            this.Abilitys = new List<Ability>();
            if (data.Abilitys != null)
            {
                foreach (int categoryID in data.Abilitys)
                {
                    // Level 1 means AddAbility takes the row for this category whose level is 1 or
                    // lower.
                    AddAbility(categoryID, 1);
                }
            }
        }

        /// <summary>
        /// Expects the nickname in param[0] and the image name in param[1]; a value that is not a
        /// string becomes null through the as cast.
        /// </summary>
        [RunRPC]
        public void SetNameRPC(object[] param)
        {
            NickName = param[0] as string;
            ImageName = param[1] as string;
            if (nicName != null)
            {
                nicName.text = NickName;
            }
        }

        [RunRPC]
        public void SetCamp(object[] param)
        {
            // param[0] must unbox to Camp, otherwise the cast throws.
            Camp = (Camp)param[0];
        }

        protected override void Update()
        {
            // Buff updates, suppression follow-up shots, magnet pickup and royale poison run in
            // Tank.Update before the AI below.
            base.Update();

            if (nicName != null && nicName.text != NickName)
            {
                nicName.text = NickName;
            }
            if (uiCanvas != null)
            {
                uiCanvas.transform.rotation = Quaternion.Euler(new Vector3(-40, -120, 0));
            }

            // Every check from here on stops non-owners, dead or stopped tanks and tanks that
            // cannot walk, so only the owner steers and shoots.
            if (rangerView == null || !rangerView.isMine || IsDead || IsStop || !IsWalk)
            {
                return;
            }
            if (cb != null && cb.gameState == GameState.End)
            {
                return;
            }

            // A target that has died or been deactivated triggers an immediate search; a null
            // target waits for the interval.
            if (Time.time > searchBackupTime + SEARCH_INTERVAL || (target != null && !IsTargetValid()))
            {
                searchEnemy();
            }

            // Once the safe place has disappeared IsOutOfSafePlace is always true, but this branch
            // is skipped and the tank falls through to fighting.
            RoyaleController rc = cb as RoyaleController;
            if (rc != null && IsOutOfSafePlace(rc) && !rc.isSafePlaceDisappear)
            {
                //先回安全区.
                GameObject sp = GameObject.FindGameObjectWithTag("SafePlace");
                if (sp != null)
                {
                    MoveTo(sp.transform.position);
                }
            }
            else if (IsTargetValid())
            {
                // Approaches only until within 70% of AttackRange, so with AttackRange 20 it stops
                // at 14 units, comfortably inside the dis < AttackRange check in Attack.
                float dis = Vector3.Distance(target.transform.position, transform.position);
                if (dis > AttackRange * 0.7f)
                {
                    MoveTo(target.transform.position);
                }
            }
            else if (cb is TeamController)
            {
                SeekResourcePoint();
            }
            else
            {
                Wander();
            }

            // Runs after movement regardless of which branch moved the tank, so it keeps shooting
            // while heading to the safe place.
            if (IsTargetValid())
            {
                Attack();
            }
        }

        /// <summary>
        /// 找最近的敌方单位,同阵营(乱斗阵营除外)和受保护的不算.
        /// </summary>
        public void searchEnemy()
        {
            // The timestamp and the clearing of target happen first, so a search that finds
            // nothing leaves target null until the next interval.
            searchBackupTime = Time.time;
            target = null;
            // Search radius is twice AttackRange but never below 30; with AttackRange 20 only
            // tanks closer than 40 units can be chosen.
            float best = Mathf.Max(AttackRange * 2f, 30f);
            foreach (Tank tank in FindObjectsOfType<Tank>())
            {
                if (tank == this || tank.IsDead || tank.Life <= 0 || tank.IsProtection)
                {
                    continue;
                }
                // Same-camp tanks are skipped unless this tank's camp is ArmyCamp.RED, in which
                // case every other tank is a candidate.
                if (Camp != ArmyCamp.RED && tank.Camp == Camp)
                {
                    continue;
                }
                float dis = Vector3.Distance(tank.transform.position, transform.position);
                if (dis < best)
                {
                    best = dis;
                    target = tank.gameObject;
                }
            }
        }

        private bool IsTargetValid()
        {
            // A target hidden after death (SetActive false in melee and team modes) counts as
            // invalid even though the object still exists.
            if (target == null || !target.activeInHierarchy)
            {
                return false;
            }
            Tank tank = target.GetComponent<Tank>();
            return tank != null && !tank.IsDead && tank.Life > 0;
        }

        /// <summary>
        /// 瞄准(带散布)并开炮,冷却好的主动技能顺便放掉.
        /// </summary>
        private void Attack()
        {
            // Abilities and the cannon are both skipped when the target is at or beyond
            // AttackRange.
            Vector3 targetPos = target.transform.position;
            float dis = Vector3.Distance(targetPos, transform.position);
            if (dis >= AttackRange)
            {
                return;
            }

            // Fires every active ability whose cooldown has elapsed, except the three kinds that
            // the player fire panels aim.
            foreach (Ability ability in Abilitys)
            {
                //换发射面板的技能是玩家界面用的.
                if (ability.AbilityCategory != null && ability.AbilityCategory.TriggerScene == TriggerScene.主动释放
                    && !(ability is ArmorPiercing || ability is ElectromagneticAttack || ability is TacticalBomb)
                    && Time.time - ability.ReleaseTime >= ability.CoolingTime)
                {
                    // ReleaseTime is stamped before execute, so the cooldown starts even if
                    // execute does nothing.
                    ability.ReleaseTime = Time.time;
                    ability.execute();
                }
            }

            if (!CanFire())
            {
                return;
            }
            // Random offset in a ground-plane disc of radius shootAccuracy around the target.
            Vector2 scatter = UnityEngine.Random.insideUnitCircle * shootAccuracy;
            Vector3 aim = targetPos + new Vector3(scatter.x, 0, scatter.y);
            // When the target is closer than the scatter radius the turret aims straight at it;
            // for example with shootAccuracy 3 and the target 2 units away, any scatter could
            // point the turret sideways or behind.
            Vector3 tv = (dis <= Mathf.Abs(shootAccuracy) ? targetPos : aim) - transform.position;
            tv.y = 0;
            // Skips turning when the aim point is on top of the tank, since a zero forward vector
            // has no direction.
            if (tv.sqrMagnitude > 0.0001f)
            {
                turrent.transform.forward = tv;
            }
            // The shell lands at least 5 units away and no farther than AttackRange; an aim point
            // 3 units away becomes 5.
            float fireDis = Mathf.Clamp(Vector3.Distance(aim, transform.position), 5f, AttackRange);
            // Random.Range(0, 1.5) is capped at 1, so about one shot in three gets the full
            // landing jitter of 1.
            Fire(fireDis, Mathf.Min(UnityEngine.Random.Range(0, 1.5f), 1f));
        }

        /// <summary>
        /// 团队模式:去最近的非本阵营资源点,进入后ResourcePoint会清掉目标.
        /// </summary>
        private void SeekResourcePoint()
        {
            // Nearest resource point whose camp differs from ours; when every point already
            // belongs to our camp, none is found and the tank wanders.
            if (resourcePointTarget == null)
            {
                float best = float.MaxValue;
                foreach (ResourcePoint rp in FindObjectsOfType<ResourcePoint>())
                {
                    float dis = Vector3.Distance(rp.transform.position, transform.position);
                    if (rp.camp != Camp && dis < best)
                    {
                        best = dis;
                        resourcePointTarget = rp.gameObject;
                    }
                }
            }
            if (resourcePointTarget != null)
            {
                MoveTo(resourcePointTarget.transform.position);
            }
            else
            {
                Wander();
            }
        }

        private void Wander()
        {
            // A new point is chosen when there is none yet or the tank is within 2 units of it on
            // the ground plane.
            if (!hasWanderPoint || Vector3.Distance(Flat(wanderPoint), Flat(transform.position)) < 2f)
            {
                // Without a controller the point is a random spot up to 20 units away on each
                // ground axis.
                wanderPoint = cb != null ? cb.GetMapRandomPosition() : transform.position + new Vector3(UnityEngine.Random.Range(-20f, 20f), 0, UnityEngine.Random.Range(-20f, 20f));
                hasWanderPoint = true;
            }
            MoveTo(wanderPoint);
        }

        private void MoveTo(Vector3 point)
        {
            // Only the horizontal direction matters; height differences are ignored.
            Vector3 d = Flat(point) - Flat(transform.position);
            // Within 0.1 units (squared 0.01) the tank does not move, which also avoids
            // normalizing a near-zero vector.
            if (d.sqrMagnitude > 0.01f)
            {
                d.Normalize();
                // World x and z go into joystick x and y, because SenstiveMove maps joystick y
                // back to world z.
                SenstiveMove(new Vector3(d.x, d.z, 0));
            }
        }

        private static Vector3 Flat(Vector3 v)
        {
            return new Vector3(v.x, 0, v.z);
        }

        /// <summary>
        /// 训练和大逃杀里死了就移除;乱斗和团队里主人过一会儿让它复活.
        /// </summary>
        protected override void DeadHandle()
        {
            // Training, royale and controller-less games remove the enemy for good, both from the
            // controller's enemys list and from the scene.
            if (cb == null || cb is TrainingController || cb is RoyaleController)
            {
                if (cb != null)
                {
                    cb.enemys.Remove(this);
                }
                if (rangerView != null)
                {
                    RangerNetwork.DestoryLocal(gameObject);
                }
                else
                {
                    Destroy(gameObject);
                }
                return;
            }
            // Melee and team modes only hide the enemy so the same object can be reused by
            // Respawn.
            gameObject.SetActive(false);
            if (rangerView != null && rangerView.isMine)
            {
                // The coroutine runs on the controller because this object was just deactivated,
                // and Unity cannot run coroutines on an inactive GameObject.
                cb.StartCoroutine(Respawn());
            }
        }

        private IEnumerator Respawn()
        {
            yield return new WaitForSeconds(RESPAWN_TIME);
            // this == null uses Unity's destroyed-object check; no respawn after the object is
            // gone or the match has ended.
            if (this == null || cb == null || cb.gameState == GameState.End)
            {
                yield break;
            }
            TeamController tc = cb as TeamController;
            // Team mode respawns at a birth position for the tank's camp; other modes use a random
            // map position.
            Vector3 pos = tc != null ? tc.GetBirthRandomPos(Camp) : cb.GetMapRandomPosition();
            // Life, buffs, flags and all AI memory are reset, so the tank starts fresh and
            // searches for a target on its next Update.
            Life = LifeBase;
            removeAllBuff();
            IsDead = false;
            IsStop = false;
            target = null;
            resourcePointTarget = null;
            hasWanderPoint = false;
            transform.position = pos;
            gameObject.SetActive(true);
            // Other clients mirror the reset through ResetPlayerRPC; a null decoration list is
            // sent as an empty list, which the receiver treats as no change.
            rangerView.RPC("ResetPlayerRPC", CustomTarget.Othter, SVector3.VToSV(pos), currentDecorations ?? new List<int>());
        }
    }
}
