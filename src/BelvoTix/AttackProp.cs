/*
 * Flies a pickup toward the GameObject its PropMoveHandle names and, on reaching it, grants that
 * tank a timed attack buff. Start caches the scene's ControllerBase. Each Update closes in at 20
 * units per second. Within 1 unit of a locally owned tank, it builds the buff, removes the prop
 * across the network and plays feedback.
 */
using UnityEngine;

namespace BelvoTix
{
    public class AttackProp : Prop
    {
        private void Start()
        {
            this.cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Update()
        {
            if (this.handle != null && this.handle.target != null)
            {
                base.transform.position = Vector3.MoveTowards(base.transform.position, this.handle.target.transform.position, 20f * Time.deltaTime);
                float distance = Vector3.Distance(base.transform.position, this.handle.target.transform.position);
                if (distance < 1f)
                {
                    Tank tank = this.handle.target.GetComponent<Tank>();
                    // Only the client that owns the target tank gets past this check, so only that
                    // client builds the buff and destroys the prop.
                    if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
                    {
                        AddAttackBuff addAttackBuff = new AddAttackBuff();
                        // The buff lasts keepTime seconds from pickup; picked up at Time.time 42
                        // with keepTime 10, it expires at 52.
                        addAttackBuff.EndTime = Time.time + this.keepTime;
                        addAttackBuff.ExecuteCategory = ExecuteCategory.单次;
                        addAttackBuff.value = this.value;
                        addAttackBuff.PropID = this.ID;
                        tank.addBuff(addAttackBuff);

                        RangerNet.RangerNetwork.Destory(base.gameObject);
                        if (tank != null && this.cb != null && tank.gameObject == this.cb.character)
                        {
                            tank.playPropCollectSound();
                        }
                        // The tip appears only when the target carries the "Tank" tag, and it
                        // shows the description of the PropData entry with key 1.
                        if (this.handle.target.tag == "Tank")
                        {
                            PropData propData = GameData.getSingleData<PropData>(1);
                            TipsUtils.ShowTips(propData.Description);
                        }
                    }
                }
            }
        }

        public float keepTime = 10f;

        public float value = 0.5f; // 伤害加深

        private ControllerBase cb;

        public PropMoveHandle handle;
    }
}
