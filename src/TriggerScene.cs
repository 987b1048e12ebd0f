/// <summary>
/// The numbers AbilityCategoryData.TriggerScene holds in the data.
/// </summary>
public enum TriggerScene
{
    主动释放 = 1,      // cast by the player: execute()
    子弹击中触发 = 2,  // on a bullet hit: execute(target)
    被动触发 = 3,      // once, when the tank gets the skill: execute(tank)
}
