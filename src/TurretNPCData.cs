using System.Collections.Generic;

/// <summary>
/// Table row for a turret NPC, with the same stat fields as TankData but no clone or buy condition.
/// </summary>
public class TurretNPCData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// 名称
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 详细
    /// </summary>
    public string Description { get; set; }

    /// <summary>
    /// 生命值
    /// </summary>
    public int Life { get; set; }

    /// <summary>
    /// 攻击力
    /// </summary>
    public int Power { get; set; }


    /// <summary>
    /// 移动速度
    /// </summary>
    public int MoveSpeed { get; set; }

    /// <summary>
    /// 爆炸范围
    /// </summary>
    public double ExplosionRange { get; set; }

    /// <summary>
    /// 攻击范围
    /// </summary>
    public double AttackRange { get; set; }

    /// <summary>
    /// 射速
    /// </summary>
    public int ShootSpeed { get; set; }

    /// <summary>
    /// 磁力范围
    /// </summary>
    public double MagneticRange { get; set; }

    /// <summary>
    /// 生命恢复
    /// </summary>
    public int LifeRecovery { get; set; }

    /// <summary>
    /// 视野
    /// </summary>
    public double ViewSize { get; set; }

    /// <summary>
    /// 吸血百分比
    /// </summary>
    public double Vampire { get; set; }

    /// <summary>
    /// 护甲
    /// </summary>
    public int Armor { get; set; }

    /// <summary>
    /// 护甲穿透
    /// </summary>
    public double ArmorPenetration { get; set; }

    /// <summary>
    /// 经验倍率
    /// </summary>
    public double ExperienceSpeed { get; set; }

    /// <summary>
    /// 碰撞伤害
    /// </summary>
    public int CollisionDamage { get; set; }

    /// <summary>
    /// 闪避几率
    /// </summary>
    public float DodgeChance { get; set; }

    /// <summary>
    /// 暴击几率
    /// </summary>
    public float CritChance { get; set; }

    /// <summary>
    /// 子弹速度
    /// </summary>
    public float BulletSpeed { get; set; }

    /// <summary>
    /// 预制
    /// </summary>
    public string Prefabs { get; set; }

    /// <summary>
    /// 技能列表
    /// </summary>
    public List<int> Abilitys { get; set; }


}
