/*
 * Base for networked combat units. It holds stat pairs, each with a current and a Base value, plus
 * life, kills, deaths, score, level and experience, and it runs the shared damage, kill-streak,
 * experience, buff and ability logic. Life and LifeBase write through to the TankHealth component
 * on the same object. Damage goes from TakeDamage into AddLifeRPC for clamping, and then, on
 * death, into CalculateKill, the virtual Dead and the attacker's rewards. Buffs are added locally
 * and mirrored to other clients by RPC, and buffUpdate expires, starts and ticks them whenever it
 * is called, as TurretNPC does each frame.
 */
using RangerNet;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 单位.
    /// </summary>
    public class Unit : RangerMonoBehaviour
    {
        public const int TANK_EXPERIENCE = 40; //击杀坦克增加的经验

        public const int TANK_DEAD_EXPERIENCE = 80;//坦克被击杀增加的经验

        /// <summary>
        /// Invoked by the KillCount setter with the new total on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public Action<Int32> onKill;

        public Action<Int32> onDead;

        /// <summary>
        /// Experience needed to leave level n is at index n - 1. Level 1 needs 50 and level 19
        /// needs 230, and with 19 entries AddExperience stops adding once Level passes 19.
        /// </summary>
        public int[] EXPERIENCE_STORE = new int[] { 50, 60, 70, 80, 90, 100, 110, 120, 130, 140, 150, 160, 170, 180, 190, 200, 210, 220, 230};

        private Int32 _Armor;
        private Single _DodgeChance;

        private int lifeBase;
        private int life;

        //是否可以行走.由GameEffect 改变 SlideInCtrlr.
        private bool isWalk = true;

        /// <summary>
        /// Compared with a Tank attacker's Camp in Team and Defense modes to ignore damage from the
        /// same side.
        /// </summary>
        [System.NonSerialized]
        public RangerNet.Camp Camp = Camp.PC;

        /// <summary>
        /// 连杀间隔时间.
        /// </summary>
        private const float KILL_INTERVAL = 13f;

        /// <summary>
        /// 状态,用于改变增益.
        /// </summary>
        public List<Buff> Buffs = new List<Buff>();

        /// <summary>
        /// 能力,这些能力受到各种技能影响.
        /// </summary>
        [System.NonSerialized]
        public List<Ability> Abilitys = new List<Ability>();

        public Int32 ID { get; set; }
        /// <summary>
        /// From here on, each stat comes in pairs: the live value and a Base copy, which setData in
        /// derived units fills with the same number.
        /// </summary>
        public Int32 MoveSpeed { get; set; }
        public Int32 MoveSpeedBase { get; set; }

        public Int32 Power { get; set; }
        public Int32 PowerBase { get; set; }

        public Int32 ShootSpeed { get; set; }
        public Int32 ShootSpeedBase { get; set; }

        public float ExplosionRange { get; set; }
        public float ExplosionRangeBase { get; set; }

        public float AttackRange { get; set; }
        public float AttackRangeBase { get; set; }

        public float MagneticRange { get; set; }
        public float MagneticRangeBase { get; set; }

        public Int32 LifeRecovery { get; set; }
        public Int32 LifeRecoveryBase { get; set; }

        public float ViewSize { get; set; }
        public float ViewSizeBase { get; set; }

        public float Vampire { get; set; }
        public float VampireBase { get; set; }

        /// <summary>
        /// The setter only writes when the value differs; reads and writes otherwise act like a
        /// plain field.
        /// </summary>
        public Int32 Armor
        {
            get
            {
                return _Armor;
            }
            set
            {
                if (_Armor != value)
                {
                    _Armor = value;
                }
            }
        }
        public Int32 ArmorBase { get; set; }

        public float ArmorPenetration { get; set; }
        public float ArmorPenetrationBase { get; set; }

        public float ExperienceSpeed { get; set; }
        public float ExperienceSpeedBase { get; set; }

        public Int32 CollisionDamage { get; set; }
        public Int32 CollisionDamageBase { get; set; }

        public float DodgeChance
        {
            get
            {
                return _DodgeChance;
            }
            set
            {
                if (_DodgeChance != value)
                {
                    _DodgeChance = value;
                }
            }
        }
        public float DodgeChanceBase { get; set; }

        public float CritChance { get; set; }
        public float CritChanceBase { get; set; }

        public float BulletSpeed { get; set; }
        public float BulletSpeedBase { get; set; }

        public Int32 SuppressionCount { get; set; }

        /// <summary>
        /// Setting this also writes TankHealth.m_StartingHealth. GetComponent returns null when the
        /// object has no TankHealth, and the assignment then throws.
        /// </summary>
        public int LifeBase
        {

            get {
                return lifeBase;
            }

            set
            {
                TankHealth health =  this.GetComponent<TankHealth>();
                health.m_StartingHealth = value;

                lifeBase = value;
            }
        }

        /// <summary>
        /// Every write, including the clamps in AddLifeRPC, also pushes the value into
        /// TankHealth.CurrentHealth, so the two stay equal.
        /// </summary>
        public Int32 Life
        {
            get
            {
                return life;
            }
            set
            {
                TankHealth health = this.GetComponent<TankHealth>();
                health.CurrentHealth = value;

                life = value;
            }
        }

        public String NickName { get; set; }
        public String ImageName { get; set; }


        public bool IsWalk
        {
            get
            {
                return isWalk;
            }
            set
            {
                isWalk = value;
            }
        }

        /// <summary>
        /// 最近一次杀敌时间点.
        /// </summary>
        [System.NonSerialized]
        public Single KillTime = 0f;

        /// <summary>
        /// 连续杀敌次数.
        /// </summary>
        [System.NonSerialized]
        public int ContinuousKillCount = 0;

        /// <summary>
        /// Setter forwards each new value to onKill, so listeners see every change, including
        /// direct increments from TakeDamage.
        /// </summary>
        public Int32 KillCount
        {
            get
            {
                return killCount;
            }

            set
            {
                killCount = value;
                if(onKill != null)
                {
                    onKill(value);
                }
            }
        }

        private int killCount;
        private int deadCount;

        /// <summary>
        /// Setter forwards each new value to onDead, as RPCTurretDead's increment does.
        /// </summary>
        public Int32 DeadCount
        {
            get
            {
                return deadCount;
            }

            set
            {
                deadCount = value;
                if(onDead != null)
                {
                    onDead(value);
                }
            }
        }

        public Int32 TotalScore { get; set; }

        public Int32 Level { get; set; }

        public Int32 Experience { get; set; }

        public bool IsProtection { get; set; }

        public void TakeDamage(int hurt, Unit attacker)
        {
            // Protected units and units already at zero life ignore damage entirely, so a second
            // hit on a dead unit cannot trigger Dead again.
            if (this.IsProtection == true)
            {
                return;
            }

            if (this.Life <= 0)
            {
                return;
            }

            if(attacker != null)
            {
                Tank at = attacker.GetComponent<Tank>();
                if (at != null)
                {
                    // Friendly fire is skipped only when the attacker has a Tank component and the
                    // mode is Team or Defense; non-tank attackers always deal damage.
                    if (GlobalManager.modeCategory == ModeCategory.Team ||
                        GlobalManager.modeCategory == ModeCategory.Defense)
                    {
                        if (Camp == attacker.Camp)
                        {
                            return;
                        }
                    }
                } 
            }

            // Damage is applied as a negative life change, so AddLifeRPC clamps the result at 0.
            object[] param = { -hurt };
            this.AddLifeRPC(param);

            if (this.Life <= 0)
            {
                KillCategory killCategory = CalculateKill(attacker);

                string attackName = string.Empty;
                string tartgetName = string.Empty;
                if (attacker != null)
                {
                    attackName = attacker.NickName;
                }
                tartgetName = this.NickName;
                // On death no AddLifeRPC is sent to others; the Dead override is what reaches
                // other clients, as TurretNPC.Dead does with its own RPC.
                this.Dead(attackName, tartgetName, killCategory);

                //击杀坦克加经验.
                if (attacker != null)
                {
                    // Attackers with a Tank component get one kill and 40 score. Experience goes
                    // through AddTankExperience for objects tagged Tank and AddExperience for
                    // objects tagged Enemy; any other tag gets score but no experience. In Team
                    // mode this also requires different camps.
                    Tank at = attacker.GetComponent<Tank>();
                    if (at != null)
                    {
                        if (GlobalManager.modeCategory == ModeCategory.Team)
                        {
                            if (Camp != attacker.Camp)
                            {
                                at.KillCount += 1;
                                at.TotalScore += Unit.TANK_EXPERIENCE;
                                if (at.gameObject.tag == "Tank")
                                {
                                    at.AddTankExperience(Unit.TANK_EXPERIENCE);
                                }
                                else if (at.gameObject.tag == "Enemy")
                                {
                                    at.AddExperience(Unit.TANK_EXPERIENCE);
                                }
                            }
                        }
                        else
                        {
                            at.KillCount += 1;
                            at.TotalScore += Unit.TANK_EXPERIENCE;
                            if (at.gameObject.tag == "Tank")
                            {
                                at.AddTankExperience(Unit.TANK_EXPERIENCE);
                            }
                            else if (at.gameObject.tag == "Enemy")
                            {
                                at.AddExperience(Unit.TANK_EXPERIENCE);
                            }
                        }

                    }
                }
            }
            else
            {
                // Only the surviving case syncs the life change to other clients.
                rangerView.RPC("AddLifeRPC", CustomTarget.Othter, param);
            }
        }

        /// <summary>
        /// Classifies a kill only in Melee, Team and Royale modes inside a room; otherwise the
        /// result is None. Example, with the room count above 0: an attacker last killing at time 0
        /// kills at 100, which is more than 13 seconds later, so the result is ShutDown and the
        /// streak becomes 1. A kill at 105 gives DoubleKill with streak 2, one at 110 gives
        /// TripleKill, and from streak 3 on the result is Unstoppable.
        /// </summary>
        private KillCategory CalculateKill(Unit attacker)
        {
            KillCategory killCategory = KillCategory.None;

            if (GlobalManager.modeCategory == ModeCategory.Melee ||
                GlobalManager.modeCategory == ModeCategory.Team ||
                GlobalManager.modeCategory == ModeCategory.Royale)
            {
                //第一滴血
                if (RangerNetwork.room != null)
                {
                    int killCount = 0;
                    Hashtable roomProperties = RangerNetwork.room.CustomProperties;
                    // ROOM_KILL_COUNT is shared through room custom properties, so the first kill
                    // in the room, from any attacker, is FirstBlood.
                    if (roomProperties["ROOM_KILL_COUNT"] != null)
                    {
                        killCount = (int)roomProperties["ROOM_KILL_COUNT"];
                    }

                    if (attacker != null)
                    {
                        if (killCount == 0)
                        {
                            //第一次击杀
                            killCategory = KillCategory.FirstBlood;
                            attacker.ContinuousKillCount += 1;
                        }
                        else
                        {
                            if (Time.time - attacker.KillTime > KILL_INTERVAL)
                            {
                                //连杀中断.
                                killCategory = KillCategory.ShutDown;
                                attacker.ContinuousKillCount = 1;
                            }
                            else
                            {
                                // Streak 0 inside the interval only occurs if the counter was
                                // never raised for this attacker.
                                if (attacker.ContinuousKillCount == 0)
                                {
                                    killCategory = KillCategory.ShutDown;
                                }
                                else if (attacker.ContinuousKillCount == 1)
                                {
                                    killCategory = KillCategory.DoubleKill;
                                }
                                else if (attacker.ContinuousKillCount == 2)
                                {
                                    killCategory = KillCategory.TripleKill;
                                }
                                else
                                {
                                    killCategory = KillCategory.Unstoppable;
                                }

                                attacker.ContinuousKillCount += 1;
                            }

                        }
                        attacker.KillTime = Time.time;
                    }

                    // The room count rises even for kills with no attacker, and the whole property
                    // table is written back.
                    killCount += 1;
                    roomProperties["ROOM_KILL_COUNT"] = killCount;
                    RangerNetwork.room.SetCustomProperties(roomProperties);

                }
            }

            return killCategory;
        }

        /// <summary>
        /// 死亡事件.
        /// </summary>
        public virtual void Dead(string attackName, string tartgetName, KillCategory killCategory)
        {

        }

        /// <summary>
        /// 等级上升.
        /// </summary>
        public virtual void LevelUp()
        {

        }

        /// <summary>
        /// 增加经验值.
        /// </summary>
        /// <param name="add">Add.</param>
        public virtual void AddExperience(Int32 add)
        {
            // Requires Level >= 1, because Level 0 would index -1. Only one threshold is checked
            // per call, with the surplus carried over. For example, at Level 2 with 50 experience,
            // adding 30 meets the need of 60, so LevelUp runs and Experience becomes 20. The
            // full-level check expects an override of LevelUp to have raised Level already.
            if (this.Level <= EXPERIENCE_STORE.Length)
            {
                //获取当前等级升级需要的经验5值.
                var need = this.EXPERIENCE_STORE[this.Level - 1];

                //增加经验后判断是否升级.
                if (this.Experience + add >= need)
                {
                    this.LevelUp();
                    //表示满级.
                    if (this.Level == this.EXPERIENCE_STORE.Length + 1)
                    {
                        this.Experience = 0;
                    }
                    //不满级则减去升级消耗经验.
                    else
                    {
                        this.Experience = this.Experience + add - need;
                    }
                }
                //如果不升级则直接增加.
                else
                {
                    this.Experience += add;
                }
            }
        }

        /// <summary>
        /// 状态,用于改变保护.
        /// </summary>
        public void buffUpdate()
        {
            //清理已经结束的状态.
            for (int i = 0; i < Buffs.Count; i++)
            {
                // Buffs whose EndTime has passed are undone and removed, and i-- keeps the next
                // buff, which shifts into slot i, from being skipped.
                Buff buff = Buffs[i];
                if (Time.time >= buff.EndTime)
                {
                    buff.removeFrom(this);
                    Buffs.Remove(buff);
                    i--;
                }
                else
                {
                    // A new buff runs execute once on its first frame; buffs of ExecuteCategory.周期
                    // then run executeInterval each time more than IntervalTime has passed since
                    // the last run.
                    if (!buff.isFirstExecute)
                    {
                        buff.execute(this);
                        buff.isFirstExecute = true;
                        buff.LastExecuteTime = Time.time;
                    }
                    if (buff.ExecuteCategory == ExecuteCategory.周期 && Time.time - buff.LastExecuteTime > buff.IntervalTime)
                    {
                        buff.executeInterval(this);
                        buff.LastExecuteTime = Time.time;
                    }
                }

            }
        }

        /// <summary>
        /// 同类技能免疫
        /// </summary>
        public void addNoRepeatBuff(Buff buff)
        {

            // Unlike addLocalBuff, which replaces a match, this rejects the new buff when one with
            // the same AbilityCategory ID, or the same positive PropID, is already present.
            if (buff.Ability != null)
            {
                if (buff.Ability.AbilityCategory != null)
                {
                    Buff c = null;
                    foreach (var var in Buffs)
                    {
                        if (var.Ability != null)
                        {
                            if (var.Ability.AbilityCategory != null)
                            {
                                if (var.Ability.AbilityCategory.ID == buff.Ability.AbilityCategory.ID)
                                {
                                    c = var;
                                    break;
                                }
                            }
                        }
                    }

                    //如果当前坦克身上有相同技能，则不执行.
                    if (c != null)
                    {
                        return;
                    }

                }
            }

            //是否为道具Buff,道具产生的Buff间互相覆盖
            if(buff.PropID > 0)
            {
                Buff c = null;
                foreach (var var in this.Buffs)
                {
                    if (var.PropID > 0 && var.PropID == buff.PropID)
                    {
                        c = var;
                        break;
                    }
                }

                if(c != null)
                {
                    return;
                }
            }

            // Only reached when no matching buff was found.
            addBuff(buff);
        }

        /// <summary>
        /// 增加状态,去除相同状态.
        /// </summary>
        /// <param name="buff">Buff.</param>
        public void addBuff(Buff buff)
        {
            //本地添加.
            addLocalBuff(buff);

            //让其他人同步添加.
            object[] param = { buff.ToStuct() };
            // The local copy is added first, then other clients rebuild the buff from its struct
            // form in addBuffRPC.
            rangerView.RPC("addBuffRPC",CustomTarget.Othter, param);
        }

        [RunRPC]
        public void addBuffRPC(object[] param)
        {
            // Unboxes the struct sent by addBuff and converts it back into a Buff before the same
            // local add.
            BuffStuct mStuct = (BuffStuct)param[0];
            Buff b = Buff.StuctToBuff(mStuct);

            //本地添加.
            addLocalBuff(b);
        }

        /// <summary>
        /// 本地添加.
        /// </summary>
        /// <param name="buff">Buff.</param>
        public void addLocalBuff(Buff buff)
        {
            // A buff with the same AbilityCategory ID is undone and replaced; the match is removed
            // after the loop breaks, so the list is not changed while it is being enumerated.
            if (buff.Ability != null)
            {
                if (buff.Ability.AbilityCategory != null)
                {
                    Buff c = null;
                    foreach (var var in Buffs)
                    {
                        if (var.Ability != null)
                        {
                            if (var.Ability.AbilityCategory != null)
                            {
                                if (var.Ability.AbilityCategory.ID == buff.Ability.AbilityCategory.ID)
                                {
                                    c = var;
                                    break;
                                }
                            }
                        }
                    }

                    if (c != null)
                    {
                        c.removeFrom(this);
                        Buffs.Remove(c);
                    }
                }
            }

            //是否为道具Buff,道具产生的Buff间互相覆盖
            if (buff.PropID > 0)
            {
                Buff c = null;
                foreach (var var in this.Buffs)
                {
                    if (var.PropID > 0 && var.PropID == buff.PropID)
                    {
                        c = var;
                        break;
                    }
                }

                if(c != null)
                {
                    c.removeFrom(this);
                    Buffs.Remove(c);
                }
            }

            // The new buff is only appended here; its first execute happens on the next
            // buffUpdate.
            Buffs.Add(buff);
        }

        /// <summary>
        /// 移除所有Buff.
        /// </summary>
        public void removeAllBuff()
        {
            // Each buff is undone before the list is cleared, after the loop, because removing
            // inside the foreach would throw.
            foreach (Buff buff in Buffs)
            {
                buff.removeFrom(this);
            }
            Buffs.Clear();
        }
    
        /// <summary>
        /// 触发技能.
        /// </summary>
        /// <param name="triggerScene">Trigger scene.</param>
        public void executeAbility(TriggerScene triggerScene)
        {
            // Runs every ability whose category's TriggerScene matches, in list order.
            foreach (Ability ability in Abilitys)
            {
                if (ability.AbilityCategory.TriggerScene == triggerScene)
                {
                    ability.execute();
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but passes targets through to each matching ability.
        /// </summary>
        public void executeAbility(TriggerScene triggerScene, params System.Object[] targets)
        {
            foreach (Ability ability in Abilitys)
            {
                if (ability.AbilityCategory.TriggerScene == triggerScene)
                {
                    ability.execute(targets);
                }
            }
        }

        /// <summary>
        /// 增加HP Recovery.
        /// </summary>
        public void AddLife(int value)
        {
            // Applies the change locally, then sends the same value to other clients.
            object[] param = { value };
            AddLifeRPC(param);
            rangerView.RPC("AddLifeRPC", CustomTarget.Othter, param);
        }

        [RunRPC]
        public void AddLifeRPC(object[] param)
        {
            // Positive values heal and negative values damage; the result is clamped to [0,
            // LifeBase]. For example, Life 90 with LifeBase 100 plus 20 gives 110, which is cut to
            // 100.
            Int32 LifeRecovery = (Int32)param[0];

            this.Life += LifeRecovery;
            if (this.Life > this.LifeBase)
            {
                this.Life = this.LifeBase;
            }

            if (this.Life < 0)
            {
                this.Life = 0;
            }
        }

        /// <summary>
        /// 获取当前已经拥有的指定ID技能.
        /// </summary>
        /// <returns>The ability by category.</returns>
        public Ability GetAbilityByCategory(int categoryID)
        {
            Ability ability = null;
            if(this.Abilitys != null && this.Abilitys.Count > 0)
            {
                // Returns the first ability whose category ID matches, or null when none matches
                // or the list is empty.
                ability = (from e in this.Abilitys where e.AbilityCategory.ID == categoryID select e).FirstOrDefault();
            }
            return ability;
        }

        /// <summary>
        /// 属性变化.
        /// </summary>
        public virtual void AttributestsChange()
        {

        }
    }
}
