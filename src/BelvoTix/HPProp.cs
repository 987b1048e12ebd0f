/*
 * A rotating health pickup flies at 20 units per second toward its PropMoveHandle target. Within 1
 * unit of a locally owned tank, it adds value to that tank's life and destroys itself over the
 * network. It plays the collect sound when that tank is the controller's character.
 */
using UnityEngine;

namespace BelvoTix
{
	public class HPProp : Prop
	{
        public int value = 200; // 默认加200HP

		private void Start()
		{
			this.cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
		}

        private void Update()
        {
            // It spins 130 degrees per second about its own Y axis, whether or not a target is
            // set.
            base.transform.Rotate(0f, Time.deltaTime * 130f, 0f, Space.Self);
            if (this.handle != null && this.handle.target != null)
            {
                base.transform.position = Vector3.MoveTowards(base.transform.position, this.handle.target.transform.position, 20f * Time.deltaTime);
                float distance = Vector3.Distance(base.transform.position, this.handle.target.transform.position);
                if (distance < 1f)
                {
                    Tank tank = this.handle.target.GetComponent<Tank>();
                    if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
                    {
                        tank.AddLife(this.value);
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
