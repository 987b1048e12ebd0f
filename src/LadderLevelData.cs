/// <summary>
/// One ladder row; GlobalManager expects the rows sorted by Rank in ascending order.
/// </summary>
public class LadderLevelData
{
    /// <summary>
    /// ID
    /// </summary>
    public int ID { get; set; }
    /// <summary>
    /// Title
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// Rank
    /// </summary>
    public int Rank { get; set; }

}
