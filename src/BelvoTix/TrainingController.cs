/*
 * Runs the offline training scene. Start switches RangerNetwork to offline, spawns the battle tank
 * locally at the first training point facing 180°, and starts a check every three seconds. Once
 * IsPKStart is true, TankCheck ends the session when the player's tank is gone (failure) or no
 * object tagged Enemy remains (success, saved as completed training), then returns to Main after
 * three seconds.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RangerNet;
using UnityEngine.Networking;

namespace BelvoTix
{
    public class TrainingController : ControllerBase
    {
        public const float ENEMY_RATE = 0.3f;

        public bool IsPKStart = false;
        public List<GameObject> points = new List<GameObject>();

        public TrainingUIController tuc;

        void Start()
        {
            // Offline mode is set before spawning so this scene never uses networked
            // instantiation.
            RangerNetwork.OffLine = true;
            SpawPlayer();
            //获取起始点
            character.transform.position = points[0].transform.position;
            character.transform.rotation = Quaternion.Euler(0f,180f,0f);
            InvokeRepeating("TankCheck", 0f, 3f);
            tuc = GameObject.Find("UI").GetComponent<TrainingUIController>();
        }

        public override Tank SpawPlayer(float rate = 1)
        {
            UserData userData = GlobalManager.getUserData();

            UserHeroData userHero = userData.Heros.FirstOrDefault(a => a.IsBattle == true);

            TankData data = GameData.getSingleData<TankData>(userHero.ID);
            data = GlobalManager.ApplyRuneBuff(data);

            Vector3 pos = new Vector3();

            // Loads the prefab from Resources and instantiates it locally at the origin, with no
            // camp assigned.
            var item = Resources.Load<GameObject>(data.Prefabs);
            var obj = GameObject.Instantiate(item, pos, Quaternion.identity);
            character = obj;

            Tank tank = obj.GetComponent<Tank>();
            tank.setData(data, rate, userHero.Level);

            Camera.main.GetComponent<Camera>().orthographicSize = (float)data.ViewSize;

            InitCameraFollow(obj.transform);

            return tank;
        }

        void TankCheck()
        {
            if (IsPKStart)
            {
                if (character == null)
                {
                    tuc.txtTitle.text = string.Empty;
                    this.tuc.ShowTips(GameData.getText("11"));
                    // Clearing IsPKStart makes each outcome fire only once.
                    IsPKStart = false;
                    Invoke("GoToMenu", 3f); 
                    return;
                }
                var enemy = GameObject.FindGameObjectWithTag("Enemy");
                if (enemy == null)
                {
                    this.tuc.txtTitle.text = string.Empty;
                    this.tuc.ShowTips(GameData.getText("42"));
                    IsPKStart = false;
                    Invoke("GoToMenu", 3f);

                    //标记训练已经完成
                    var userData = GlobalManager.getUserData();
                    // Only a win marks training complete and saves the user data.
                    userData.IsTraining = 1;
                    GlobalManager.saveUserData(userData);
                }

            }
        }

        void GoToMenu()
        {
            tuc.sceneFader.FadeTo("Main");
        }
    }
}
