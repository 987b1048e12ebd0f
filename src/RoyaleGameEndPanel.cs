using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Royale result summary: the place.
/// </summary>
public class RoyaleGameEndPanel : MonoBehaviour
{
    public Text txtRank;
}
