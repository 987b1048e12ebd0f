/*
 * Turns a training target's death into a one-time explosion and removal. When no active target is
 * left, it has the scene's TrainingController spawn the enemy at its last point and start the
 * match, then tells the UI the mission is complete.
 */
using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// 训练靶子:爆炸范围内即被摧毁.最后一个靶子被摧毁后,训练任务完成,开始对战.
    /// </summary>
    public class TrainingTurret : MonoBehaviour
    {
        public GameObject explosionPrefabs;

        private bool isDead;

        public void Dead()
        {
            if (isDead)
            {
                return;
            }
            isDead = true;

            if (explosionPrefabs != null)
            {
                Instantiate(explosionPrefabs, transform.position, Quaternion.identity);
            }
            // Deactivating first matters: Destroy takes effect only at frame end, and
            // FindObjectOfType skips inactive objects, so this target is left out of the check
            // below.
            gameObject.SetActive(false);
            Destroy(gameObject);

            if (FindObjectOfType<TrainingTurret>() == null)
            {
                TrainingController tc = FindObjectOfType<TrainingController>();
                if (tc != null)
                {
                    //靶子打完,出现敌人开始对战.
                    tc.SpawSingleComputer(tc.points[tc.points.Count - 1].transform.position, TrainingController.ENEMY_RATE);
                    tc.IsPKStart = true;
                    GameObject ui = GameObject.Find("UI");
                    TrainingUIController tuc = ui != null ? ui.GetComponent<TrainingUIController>() : null;
                    if (tuc != null)
                    {
                        tuc.ClealMissionComplete();
                    }
                }
            }
        }
    }
}
