using System.Collections.Generic;

/// <summary>
/// Each language folder has its own copy, so stat changes must be made in every language's file.
/// The int, double and float fields need JSON numbers that fit, so a fractional Life will not map.
/// Abilitys keeps this spelling, which the JSON key must match, and a missing key leaves it null.
/// </summary>
public class EnemyData  {
    public EnemyData () { }

    public int ID { get; set; }
    /// <summary>
    /// 名称
    /// </summary>
    public string Title { get; set; }
    /// <summary>
    /// 描述
    /// </summary>
    public string Description { get; set; }
    /// <summary>
    /// 生命值
    /// </summary>
    public int Life { get; set; }
    /// <summary>
    /// 伤害值
    /// </summary>
    public int Power { get; set; }
    /// <summary>
    /// 行走速度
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
    /// 射击速度
    /// </summary>
    public int ShootSpeed { get; set; }
    /// <summary>
    /// 磁力范围
    /// </summary>
    public double MagneticRange { get; set; }
    /// <summary>
    /// 生命恢复速度
    /// </summary>
    public int LifeRecovery { get; set; }
    /// <summary>
    /// 地洞视野范围
    /// </summary>
    public double ViewSize { get; set; }
    /// <summary>
    /// 吸血（Vampirism）吸血程序（吸血伤害*0.2）
    /// </summary>
    public double Vampire { get; set; }
    /// <summary>
    /// 装甲
    /// </summary>
    public int Armor { get; set; }
    /// <summary>
    /// 穿甲
    /// </summary>
    public double ArmorPenetration { get; set; }
    /// <summary>
    /// 增加经验百分比
    /// </summary>
    public double ExperienceSpeed { get; set; }
    /// <summary>
    /// 碰撞伤害         （与主角碰撞时）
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
    /// 关联的Prefabs名称
    /// </summary>
    public string Prefabs { get; set; }
    /// <summary>
    /// 能力列表
    /// </summary>
    public List<int> Abilitys { get; set; }
}
