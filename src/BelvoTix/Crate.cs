/*
 * Turns a crate into a random prop. It shows an explosion effect, spawns a networked scene object
 * from a randomly chosen PropData entry, and removes itself over the network.
 */
using System.Collections.Generic;
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
    public class Crate : MonoBehaviour
    {        
        public GameObject explosionPrefabs;

        // 死亡消失
        public void Dead(){
            // Crates raised above 0.5 ignore the call and stay.
            if(transform.position.y > 0.5f){
                return;
            }
            List<PropData> datas = GameData.getAllData<PropData>();
            int index = Random.Range(0, datas.Count);
            PropData prop = datas[index];

            Instantiate(explosionPrefabs, transform.position, Quaternion.identity);
            RangerNetwork.InstantiateSceneObject(prop.Prefabs, transform.position);
            RangerNetwork.Destory(gameObject);
        }
    }
}
