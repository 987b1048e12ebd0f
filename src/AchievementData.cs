/// <summary>
/// getSingleData finds rows through this property, so it must stay an int named ID.
/// </summary>
public class AchievementData  {
    public AchievementData () { }

    /// <summary>
    /// id
    /// </summary>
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
    /// 分类
    /// </summary>
    public int Category { get; set; }
    /// <summary>
    /// 奖励的游戏币
    /// </summary>
    public int RewardGoldCoins { get; set; }
    /// <summary>
    /// 完成条件
    /// </summary>
    public int Condition { get; set; }
}
