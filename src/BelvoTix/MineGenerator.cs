/*
 * While parented to a tank owned by this client, it spawns a mine at its own position every
 * second. Each mine gets MineDamage, and the parent tank becomes its parentObj, which is excluded
 * from the mine's trigger and blast checks.
 */
using UnityEngine;
using RangerNet;

namespace BelvoTix
{
    /// <summary>
    /// 地雷生产器
    /// </summary> 
    public class MineGenerator : MonoBehaviour
    {

        public float GeneratorInterval { get; set; }
        public int MineDamage { get; set; }
        public GameObject minePerfab;

        // Use this for initialization
        void Start()
        {
            GeneratorInterval = 1;
            MineDamage = 200;
            if (this.transform.parent != null)
            {
                Tank mTank = this.transform.parent.GetComponent<Tank>();
                if (mTank != null && mTank.rangerView != null && mTank.rangerView.isMine)
                {
                    // InvokeRepeating reads GeneratorInterval once here, so changing it later does
                    // not alter the spawn rate.
                    InvokeRepeating("GeneratorMine", 0, GeneratorInterval);
                }
            }
        }

        void GeneratorMine()
        {
            var obj = RangerNetwork.InstantiateSceneObject(minePerfab.name, this.transform.position);
            var mine = obj.GetComponent<Mine>();
            mine.damage = MineDamage;
            mine.parentObj = this.transform.parent.gameObject;
        }
    }

}                    
