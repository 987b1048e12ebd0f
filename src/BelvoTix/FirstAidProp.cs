/*
 * A pickup flies toward its target. When a locally owned tank is within 1 unit, it adds one of
 * this item ID to the tank's royale props, shows pickup FX and destroys itself over the network.
 * It also plays the collect sound when that tank is the controller's character.
 */
using UnityEngine;

namespace BelvoTix
{
	public class FirstAidProp : RoyaleProp
	{
        private const int ONE_ADD = 1;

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
                    // Clients that do not own the tank skip this branch, so only the owner adds
                    // the item.
                    if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
                    {
                        tank.AddRoyaleProp(this.ID, ONE_ADD);
                        tank.GetComponent<TankFX>().ShowFX(FX.ItemPick);
                        RangerNet.RangerNetwork.Destory(base.gameObject);
                        if (tank != null && this.cb != null && tank.gameObject == this.cb.character)
                        {
                            tank.playPropCollectSound();
                        }
                    }
                }
            }
        }

        private ControllerBase cb;

        public PropMoveHandle handle;
    }
}
