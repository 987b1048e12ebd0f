/*
 * Makes a pickup fly to a target and give it a timed shoot-speed buff. Once a PropMoveHandle has a
 * target, each frame moves the prop toward it. When the prop is within 1 unit of a Tank owned by
 * this client, it hands that tank a buff, destroys itself over the network, and plays the pickup
 * sound or shows tips for the local player.
 */
using UnityEngine;
namespace BelvoTix
{
    public class ShootSpeedProp : Prop
    {
        public PropMoveHandle handle;
        /// <summary>
        /// Buff length in seconds, added to Time.time to give an absolute end time.
        /// </summary>
        public float keepTime = 10f;
        public float value = .5f;

        private ControllerBase cb;

        private void Start()
        {
            // Looked up once; its character is compared on pickup to decide whether this client's
            // own tank plays the collect sound.
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Update()
        {
            if (handle != null && handle.target != null)
            {
                // MoveTowards stops at the target rather than passing it; at 60 fps the step is 20
                // / 60 ≈ 0.33 units per frame.
                transform.position = Vector3.MoveTowards(transform.position, handle.target.transform.position, 20f * Time.deltaTime);
                float dis = Vector3.Distance(transform.position, handle.target.transform.position);
                if (dis < 1f)
                {
                    Tank tank = handle.target.GetComponent<Tank>();
                    // Only the owning client applies the buff and destroys the prop, so the pickup
                    // is handled once.
                    if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
                    {
                        AddShootSpeedBuff addShootSpeedBuff = new AddShootSpeedBuff();
                        addShootSpeedBuff.value = value;
                        // For example, picked up at Time.time 50 with keepTime 10, the buff ends
                        // at 60.
                        addShootSpeedBuff.EndTime = Time.time + keepTime;
                        addShootSpeedBuff.ExecuteCategory = ExecuteCategory.单次;
                        addShootSpeedBuff.PropID = ID;
                        tank.addBuff(addShootSpeedBuff);
                        RangerNet.RangerNetwork.Destory(gameObject);
                        if (tank != null && cb != null && tank.gameObject == cb.character)
                        {
                            tank.playPropCollectSound();
                        }
                        // Tips appear only for a "Tank"-tagged target, not for other tags.
                        if (handle.target.tag == "Tank")
                        {
                            PropData data = GameData.getSingleData<PropData>(ID);
                            TipsUtils.ShowTips(data.Description);
                        }
                    }
                }
            }
        }
    }
}
