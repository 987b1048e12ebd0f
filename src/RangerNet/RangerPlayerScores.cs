/*
 * Stores a player's score under the "score" key of its custom properties. Writes go through
 * SetCustomProperties, so they merge locally and are sent when online; reads return 0 when no
 * score is set.
 */
using UnityEngine;
using System.Collections;

namespace RangerNet
{
    public class PunPlayerScores : MonoBehaviour
    {
        public const string PlayerScoreProp = "score";
    }

    public static class ScoreExtensions
    {
        public static void SetScore(this RangerPlayer player, int newScore)
        {    
            Hashtable score = new Hashtable();
            score[PunPlayerScores.PlayerScoreProp] = newScore;
            player.SetCustomProperties(score);
        }

        public static void AddScore(this RangerPlayer player, int scoreToAddToCurrent)
        {
            // Reads the current score and writes back the sum. For example, a current score of 3
            // plus 2 stores 5; with no stored score, the count starts from 0.
            int current = player.GetScore();
            current = current + scoreToAddToCurrent;

            Hashtable score = new Hashtable();
            score[PunPlayerScores.PlayerScoreProp] = current;
            player.SetCustomProperties(score);
        }

        /// <param name="player"></param>
        public static int GetScore(this RangerPlayer player)
        {
            if (player.CustomProperties[PunPlayerScores.PlayerScoreProp] != null)
            {
                // The cast expects the stored value to be a boxed int.
                return (int)player.CustomProperties[PunPlayerScores.PlayerScoreProp];
            }
            return 0;
        }
    }
}
