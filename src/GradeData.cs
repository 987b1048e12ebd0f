/// <summary>
/// One row of the level table: Experience is what Level needs to reach the next level.
/// </summary>
public class GradeData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// Level
    /// </summary>
    public int Level { get; set; }
    /// <summary>
    /// Experience
    /// </summary>
    public int Experience { get; set; }


}
