using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player profile; fields marked LitJson.Ignore are left out of JSON handling and must be filled in
/// some other way.
/// </summary>
public class UserData
{
    /// <summary>
    /// ID
    /// </summary>
    [LitJson.Ignore]
    public int ID { get; set; }
    /// <summary>
    /// 微信昵称
    /// </summary>
    [LitJson.Ignore]
    public string WxNickName { get; set; }
    /// <summary>
    /// Token
    /// </summary>
    [LitJson.Ignore]
    public string Token { get; set; }
    /// <summary>
    /// IsGuest
    /// </summary>
    [LitJson.Ignore]
    public bool IsGuest { get; set; }
    /// <summary>
    /// IsInited
    /// </summary>
    [LitJson.Ignore]
    public bool IsInited { get; set; }

    /// <summary>
    /// 微信Code
    /// </summary>
    [LitJson.Ignore]
    public string OpenId { get; set; }
    /// <summary>
    /// 微信头像
    /// </summary>
    [LitJson.Ignore]
    public string HeadImgUrl { get; set; }
    /// <summary>
    /// 设备ID
    /// </summary>
    public string DeviceID { get; set; }
    /// <summary>
    /// 名字
    /// </summary>
    [LitJson.Ignore]
    public string Name { get; set; }
    /// <summary>
    /// 头像
    /// </summary>
    [LitJson.Ignore]
    public string ImageName { get; set; }
    /// <summary>
    /// 语言
    /// </summary>
    public int Language { get; set; }
    /// <summary>
    /// 是否初次进入
    /// </summary> 
    public int IsStart { get; set; }
    /// <summary>
    /// 是否背景音乐
    /// </summary>
    public int IsMusic { get; set; }
    /// <summary>
    /// 是否有音效
    /// </summary>
    public int IsSound { get; set; }
    /// <summary>
    /// 主界面新手引导
    /// </summary>
    public int MainGuided { get; set; }

    /// <summary>
    /// 战斗新手引导
    /// </summary>
    public int BattleGuided { get; set; }
    /// <summary>
    /// 金币
    /// </summary>
    public int Gold { get; set; }
    /// <summary>
    /// 个人等级经验
    /// </summary>
    public int Experience { get; set; }
    /// <summary>
    /// 宝石
    /// </summary>
    public int CurrencyGem { get; set; }
    /// <summary>
    /// 英雄配置
    /// </summary>
    public List<UserHeroData> Heros { get; set; }
    /// <summary>
    /// 颜色收集
    /// </summary>
    public List<int> Colors { get; set; }
    /// <summary>
    /// 装饰集合
    /// </summary>
    public List<int> Decorations { get; set; }
    /// <summary>
    /// 步数
    /// </summary>
    public int Rank { get; set; }
    /// <summary>
    /// 爬到第几层最高
    /// </summary>
    public int Wave { get; set; }

    /// <summary>
    /// 签到时间
    /// </summary>
    public string CheckinTime { get; set; }
    /// <summary>
    /// 是否可以显示广告
    /// </summary>
    public bool IsAdsShow { get; set; }
    /// <summary>
    /// 是否显示试玩
    /// </summary>
    public int IsTraining { get; set; }
    /// <summary>
    /// 是否已显示
    /// </summary>
    public int IsShowFlag { get; set; }
    /// <summary>
    /// 邀请码
    /// </summary>
    public int InvitationID { get; set; }
    /// <summary>
    /// 是否已验证
    /// </summary>
    public int IsInvitationVerification { get; set; }

    /// <summary>
    /// 看广告时间
    /// </summary>
    public string AdsTime { get; set; }
    /// <summary>
    /// 游戏次数
    /// </summary>
    public int TotalPlayCount { get; set; }
    /// <summary>
    /// 成功次数
    /// </summary>
    public int TotalSuccessCount { get; set; }
    /// <summary>
    /// 失败次数
    /// </summary>
    public int TotalFailureCount { get; set; }
    /// <summary>
    /// MVP次数
    /// </summary>
    public int TotalMVPCount { get; set; }
    /// <summary>
    /// 累计击杀数
    /// </summary>
    public int TotalKillCount { get; set; }
    /// <summary>
    /// Lists of achievement IDs that were completed and that were rewarded.
    /// </summary>
    public List<int> CompletedAchievements { get; set; }
    public List<int> RewardedAchievements { get; set; }

    /// <summary>
    /// 符文页
    /// </summary>
    public int SelectRunePage { get; set; }

    /// <summary>
    /// 符文
    /// </summary>
    public List<List<UserRune>> Runes { get; set; }
    /// <summary>
    /// 符文
    /// </summary>
    public List<int> BeforeRunes { get; set; }

    /// <summary>
    /// 玩家等级
    /// </summary>
    public int Level { get; set; }

    /// <summary>
    /// 现金符文
    /// </summary>
    public List<UserRuneCount> RunesAvaiable { get; set; }
    /// <summary>
    /// 砸鸡次数
    /// </summary>
    public int ChickenCount { get; set; }
    /// <summary>
    /// 防守模式挑战次数
    /// </summary>
    public int DefensePlayCount { get; set; }
    /// <summary>
    /// 碎片
    /// </summary>
    public int ShardCount { get; set; }

    /// <summary>
    /// 用于领取连续一周登陆奖励
    /// </summary>
    public int ContinuousSigninCount { get; set; }

    /// <summary>
    /// 分段奖励的日期
    /// </summary>
    public string SegmentRewardDate
    {
        get;
        set;
    }

    /// <summary>
    /// 最后一次玩联机的时间
    /// </summary>
    public string LastPlayTime
    {
        get;
        set;
    }

    /// <summary>
    /// 已购不可重复的充值点
    /// </summary>
    public List<int> BoughtNotRepeatChargePoint
    {
        get;
        set;
    }

    /// <summary>
    /// 是否為VIP
    /// </summary>
    public int IsVip
    {
        get;
        set;
    }

    /// <summary>
    /// 是否有通告
    /// </summary>
    public int InformationHints
    {
        get;
        set;
    }

    /// <summary>
    /// 版本升级提示
    /// </summary>
    public int UpdateHints
    {
        get;
        set;
    }

    public int isGetGiftBag
    {
        get;
        set;
    }
}
public class UserHeroData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// Marks the hero taken into battle.
    /// </summary>
    public bool IsBattle { get; set; }
    /// <summary>
    /// 当前颜色
    /// </summary>
    public int CurrentColorID { get; set; }
    /// <summary>
    /// 装饰
    /// </summary>
    public List<int> CurrentDecorations { get; set; }
    /// <summary>
    /// 是否解锁
    /// </summary>
    public bool IsUnLocked { get; set; }
    /// <summary>
    /// 等级
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// 可分配技能点
    /// </summary>
    public int SkillPoint { get; set; }
    /// <summary>
    /// 技能
    /// </summary>
    public List<TankSkillLevel> SkillLevels { get; set; }
}
/// <summary>
/// A rune placed on a page; ApplyRuneBuff reads only RuneID.
/// </summary>
public class UserRune
{
    /// <summary>
    /// 序号
    /// </summary>
    public int Index { get; set; }   //点击 碎片按钮 回传值 index
    /// <summary>
    /// 符文Id
    /// </summary>
    public int RuneID { get; set; }

}
/// <summary>
/// How many of one rune the player owns; AddRune changes only entries already in this list.
/// </summary>
public class UserRuneCount
{
    /// <summary>
    /// 符文Id
    /// </summary>
    public int RuneID { get; set; }
    /// <summary>
    /// 数量
    /// </summary>
    public int Count { get; set; }
}
/// <summary>
/// Skill level per ability category of a hero.
/// </summary>
public class TankSkillLevel
{
    /// <summary>
    /// AbilityCategoryID
    /// </summary>
    public int AbilityCategoryID { get; set; }
    /// <summary>
    /// 等级
    /// </summary>
    public int Level { get; set; }
}
