/*
 * Timed effects on units, and their network form. A Buff subclass applies itself in execute, acts
 * each period in executeInterval and undoes itself in removeFrom; stat buffs keep the amount they
 * changed in a private field, so the undo restores exactly that amount. ToStuct packs the concrete
 * type name, the remaining time and the caster into a BuffStuct, and each subclass puts its own
 * fields into the shared Value, Rate or Hurt slots through its paired Write and Read. StuctToBuff
 * rebuilds the subclass by reflection on the receiving client.
 */
using System;
using System.Linq;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 状态的网络结构.剩余时间代替结束时间,因为各客户端的Time.time不同.
    /// </summary>
    [Serializable]
    public struct BuffStuct
    {
        /// <summary>
        /// Full type name of the subclass, resolved by Type.GetType in StuctToBuff; a name it
        /// cannot resolve makes that call throw.
        /// </summary>
        public string Category;
        public float RemainTime;
        public ExecuteCategory ExecuteCategory;
        public float IntervalTime;
        public int PropID;
        public int AbilityID;
        /// <summary>
        /// The caster's network view; an empty user id means there is no caster.
        /// </summary>
        public string ParentUserID;
        public int ParentViewID;
        /// <summary>
        /// Value, Rate and Hurt are shared slots: SiegeBuff puts dropInterval in Value and hurt in
        /// Hurt, and FireSuppressionBuff puts its count in Hurt.
        /// </summary>
        public float Value;
        public float Rate;
        public int Hurt;
    }

    /// <summary>
    /// 状态.execute生效,executeInterval周期生效,removeFrom撤销.
    /// </summary>
    public class Buff
    {
        public Ability Ability;
        /// <summary>
        /// Measured in this client's Time.time, so it is never sent as it is.
        /// </summary>
        public float EndTime;
        public ExecuteCategory ExecuteCategory;
        public float IntervalTime;
        public float LastExecuteTime;
        public int PropID;
        public bool isFirstExecute;
        /// <summary>
        /// The caster, or null; it decides which client deals damage.
        /// </summary>
        public Unit ParentUnit;

        public virtual void execute(Unit unit)
        {
        }

        public virtual void executeInterval(Unit unit)
        {
        }

        public virtual void removeFrom(Unit unit)
        {
        }

        /// <summary>
        /// A subclass's Write and Read must use the same slots, or the value is lost on the other
        /// client.
        /// </summary>
        protected virtual void Write(ref BuffStuct s)
        {
        }

        protected virtual void Read(BuffStuct s)
        {
        }

        public BuffStuct ToStuct()
        {
            BuffStuct s = new BuffStuct();
            s.Category = GetType().FullName;
            s.RemainTime = EndTime - Time.time;
            s.ExecuteCategory = ExecuteCategory;
            s.IntervalTime = IntervalTime;
            s.PropID = PropID;
            // 0 means no ability, matching the greater-than-zero check on reading.
            s.AbilityID = Ability != null ? Ability.ID : 0;
            if (ParentUnit != null && ParentUnit.rangerView != null)
            {
                s.ParentUserID = ParentUnit.rangerView.UserID;
                s.ParentViewID = ParentUnit.rangerView.ID;
            }
            // Subclass fields go in last, after the shared ones.
            Write(ref s);
            return s;
        }

        public static Buff StuctToBuff(BuffStuct s)
        {
            // Needs a public parameterless constructor, which every subclass here has implicitly.
            Buff b = (Buff)Activator.CreateInstance(Type.GetType(s.Category));
            // Rebased on the local clock: EndTime 25 sent at Time.time 20 gives RemainTime 5, so a
            // client at Time.time 100 gets EndTime 105.
            b.EndTime = Time.time + s.RemainTime;
            b.ExecuteCategory = s.ExecuteCategory;
            b.IntervalTime = s.IntervalTime;
            b.PropID = s.PropID;
            if (s.AbilityID > 0)
            {
                b.Ability = Ability.getSingle(s.AbilityID);
            }
            if (!string.IsNullOrEmpty(s.ParentUserID))
            {
                // A view that cannot be found leaves ParentUnit null, so IsDamageOwner falls back
                // to the unit's own client.
                RangerView view = RangerHandle.GetView(s.ParentUserID, s.ParentViewID);
                if (view != null)
                {
                    b.ParentUnit = view.GetComponent<Unit>();
                }
            }
            b.Read(s);
            return b;
        }

        /// <summary>
        /// 伤害只在一个客户端结算:施放者的客户端,没有施放者时为单位自己的客户端.
        /// </summary>
        protected bool IsDamageOwner(Unit unit)
        {
            // With the caster on client A and the burned unit on client B, only A deals damage, so
            // the damage is not applied once per client; a unit with no view counts as owned.
            Unit owner = ParentUnit != null ? ParentUnit : unit;
            return owner.rangerView == null || owner.rangerView.isMine;
        }

        protected static void ShowFX(Unit unit, FX fx, bool show)
        {
            // Units without TankFX simply get no effect.
            TankFX tankFX = unit.GetComponent<TankFX>();
            if (tankFX != null)
            {
                if (show)
                {
                    tankFX.ShowFX(fx);
                }
                else
                {
                    tankFX.HideFX(fx);
                }
            }
        }
    }

    /// <summary>
    /// 伤害加深.
    /// </summary>
    public class AddAttackBuff : Buff
    {
        public float value;
        int add;

        public override void execute(Unit unit)
        {
            // The cast truncates: PowerBase 150 and value 0.25 give 37. add is kept so removeFrom
            // takes off exactly this amount, even if PowerBase changes in the meantime.
            add = (int)(unit.PowerBase * value);
            unit.Power += add;
        }

        public override void removeFrom(Unit unit)
        {
            unit.Power -= add;
            // Zeroed so a second removeFrom changes nothing.
            add = 0;
        }

        protected override void Write(ref BuffStuct s) { s.Value = value; }
        protected override void Read(BuffStuct s) { value = s.Value; }
    }

    public class AddMoveSpeedBuff : Buff
    {
        public float value;
        int add;

        public override void execute(Unit unit)
        {
            // Same keep-and-undo scheme as AddAttackBuff, applied to MoveSpeed.
            add = (int)(unit.MoveSpeedBase * value);
            unit.MoveSpeed += add;
        }

        public override void removeFrom(Unit unit)
        {
            unit.MoveSpeed -= add;
            add = 0;
        }

        protected override void Write(ref BuffStuct s) { s.Value = value; }
        protected override void Read(BuffStuct s) { value = s.Value; }
    }

    public class AddShootSpeedBuff : Buff
    {
        public float value;
        int add;

        public override void execute(Unit unit)
        {
            // Same scheme, applied to ShootSpeed.
            add = (int)(unit.ShootSpeedBase * value);
            unit.ShootSpeed += add;
        }

        public override void removeFrom(Unit unit)
        {
            unit.ShootSpeed -= add;
            add = 0;
        }

        protected override void Write(ref BuffStuct s) { s.Value = value; }
        protected override void Read(BuffStuct s) { value = s.Value; }
    }

    /// <summary>
    /// 燃烧,每个周期造成value伤害.
    /// </summary>
    public class BurnBuff : Buff
    {
        public int value;

        public override void executeInterval(Unit unit)
        {
            // Only the damage owner applies it, each interval, with value carried in the Hurt
            // slot.
            if (IsDamageOwner(unit))
            {
                unit.TakeDamage(value, ParentUnit);
            }
        }

        protected override void Write(ref BuffStuct s) { s.Hurt = value; }
        protected override void Read(BuffStuct s) { value = s.Hurt; }
    }

    /// <summary>
    /// 减速,value为基础速度的比例.
    /// </summary>
    public class DecelerateBuff : Buff
    {
        public float value;
        int reduce;

        public override void execute(Unit unit)
        {
            // Capped at the current speed so speed never goes below 0: base 10, value 0.5 and
            // current 3 give reduce 3 and speed 0, and removeFrom adds back 3.
            reduce = Mathf.Min((int)(unit.MoveSpeedBase * value), unit.MoveSpeed);
            unit.MoveSpeed -= reduce;
            ShowFX(unit, FX.HitIce, true);
        }

        public override void removeFrom(Unit unit)
        {
            unit.MoveSpeed += reduce;
            reduce = 0;
            ShowFX(unit, FX.HitIce, false);
        }

        protected override void Write(ref BuffStuct s) { s.Value = value; }
        protected override void Read(BuffStuct s) { value = s.Value; }
    }

    /// <summary>
    /// 火焰攻击:打开坦克上的火焰(FireAttackBullet).
    /// </summary>
    public class FireAttackBuff : Buff
    {
        public override void execute(Unit unit)
        {
            // true includes inactive children, since the fires stay inactive until this turns them
            // on.
            foreach (FireAttackBullet fire in unit.GetComponentsInChildren<FireAttackBullet>(true))
            {
                // Null for a unit that is not a Tank.
                fire.parentTank = unit as Tank;
                fire.gameObject.SetActive(true);
            }
        }

        public override void removeFrom(Unit unit)
        {
            foreach (FireAttackBullet fire in unit.GetComponentsInChildren<FireAttackBullet>(true))
            {
                fire.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// 压制射击:每次开炮后追加count发.
    /// </summary>
    public class FireSuppressionBuff : Buff
    {
        public int count;
        int old;

        public override void execute(Unit unit)
        {
            // The previous count is restored on removal rather than reset to 0.
            old = unit.SuppressionCount;
            unit.SuppressionCount = count;
            ShowFX(unit, FX.FireSuppression, true);
        }

        public override void removeFrom(Unit unit)
        {
            unit.SuppressionCount = old;
            ShowFX(unit, FX.FireSuppression, false);
        }

        protected override void Write(ref BuffStuct s) { s.Hurt = count; }
        protected override void Read(BuffStuct s) { count = s.Hurt; }
    }

    /// <summary>
    /// 大口径:攻击力按比例提升.
    /// </summary>
    public class PowerBuff : Buff
    {
        public float rate;
        int add;

        public override void execute(Unit unit)
        {
            add = (int)(unit.PowerBase * rate);
            unit.Power += add;
            ShowFX(unit, FX.PowerUp, true);
        }

        public override void removeFrom(Unit unit)
        {
            unit.Power -= add;
            add = 0;
            ShowFX(unit, FX.PowerUp, false);
        }

        protected override void Write(ref BuffStuct s) { s.Rate = rate; }
        protected override void Read(BuffStuct s) { rate = s.Rate; }
    }

    /// <summary>
    /// 破甲,护甲不低于0.
    /// </summary>
    public class ReduceArmorBuff : Buff
    {
        public int value;
        int reduce;

        public override void execute(Unit unit)
        {
            // Kept between 0 and the current armor: Armor 5 and value 8 give reduce 5 and Armor 0;
            // a negative value gives 0.
            reduce = Mathf.Max(0, Mathf.Min(value, unit.Armor));
            unit.Armor -= reduce;
        }

        public override void removeFrom(Unit unit)
        {
            unit.Armor += reduce;
            reduce = 0;
        }

        protected override void Write(ref BuffStuct s) { s.Hurt = value; }
        protected override void Read(BuffStuct s) { value = s.Hurt; }
    }

    /// <summary>
    /// 护盾:无敌.离开安全屋会清掉IsProtection,所以周期地重新打开.
    /// </summary>
    public class ShieldBuff : Buff
    {
        public override void execute(Unit unit)
        {
            // Switches itself to periodic every 0.1 s, so executeInterval can set protection again
            // soon after it is cleared.
            ExecuteCategory = ExecuteCategory.周期;
            IntervalTime = 0.1f;
            unit.IsProtection = true;
            ShowFX(unit, FX.Shield, true);
        }

        public override void executeInterval(Unit unit)
        {
            unit.IsProtection = true;
        }

        public override void removeFrom(Unit unit)
        {
            unit.IsProtection = false;
            ShowFX(unit, FX.Shield, false);
        }
    }

    /// <summary>
    /// 攻城:每dropInterval秒在脚下投下一颗hurt伤害的炸弹.
    /// </summary>
    public class SiegeBuff : Buff
    {
        public float dropInterval;
        public int hurt;

        public override void execute(Unit unit)
        {
            // Switches itself to periodic with dropInterval as the period, so one bomb falls per
            // interval.
            ExecuteCategory = ExecuteCategory.周期;
            IntervalTime = dropInterval;
        }

        public override void executeInterval(Unit unit)
        {
            Tank tank = unit as Tank;
            // Only the client that owns the tank fires, so the bomb is not dropped once per
            // client.
            if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
            {
                tank.FireTacticalBomb(hurt, 10f);
            }
        }

        protected override void Write(ref BuffStuct s) { s.Value = dropInterval; s.Hurt = hurt; }
        protected override void Read(BuffStuct s) { dropInterval = s.Value; hurt = s.Hurt; }
    }

    /// <summary>
    /// 眩晕:不能移动,不能开炮.
    /// </summary>
    public class SwoonBuff : Buff
    {
        public override void execute(Unit unit)
        {
            unit.IsWalk = false;
        }

        public override void removeFrom(Unit unit)
        {
            // Other SwoonBuffs in Buffs, this one excluded, keep the unit stopped until the last
            // stun ends.
            unit.IsWalk = !unit.Buffs.Any(b => b != this && b is SwoonBuff);
        }
    }

    /// <summary>
    /// 狂暴:射速按比例提升,每秒损失hurt生命(不致死).
    /// </summary>
    public class ViolentBuff : Buff
    {
        public float rate;
        public int hurt;
        int add;

        public override void execute(Unit unit)
        {
            // Switches itself to periodic with a 1 s period for the health loss.
            ExecuteCategory = ExecuteCategory.周期;
            IntervalTime = 1f;
            add = (int)(unit.ShootSpeedBase * rate);
            unit.ShootSpeed += add;
            ShowFX(unit, FX.Violent, true);
        }

        public override void executeInterval(Unit unit)
        {
            // Runs only on the owning client, and the loss is capped to keep Life at least 1: Life
            // 5 and hurt 10 give AddLife(-4), and at Life 1 nothing is taken.
            if (unit.rangerView != null && unit.rangerView.isMine && unit.Life > 1)
            {
                unit.AddLife(-Mathf.Min(hurt, unit.Life - 1));
            }
        }

        public override void removeFrom(Unit unit)
        {
            // Takes off exactly the speed added in execute.
            unit.ShootSpeed -= add;
            add = 0;
            ShowFX(unit, FX.Violent, false);
        }

        protected override void Write(ref BuffStuct s) { s.Rate = rate; s.Hurt = hurt; }
        protected override void Read(BuffStuct s) { rate = s.Rate; hurt = s.Hurt; }
    }
}
