/*
 * The pickup flies at 20 units per second toward its PropMoveHandle target. Within 1 unit of a
 * locally owned tank, it adds a move-speed buff lasting keepTime seconds, destroys itself over the
 * network and plays feedback.
 */
using UnityEngine;

namespace BelvoTix
{
	public class MoveSpeedProp : Prop
	{
		public float keepTime = 10f;

		public float value = 0.5f;

		private ControllerBase cb;

		public PropMoveHandle handle;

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
					if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
					{
						AddMoveSpeedBuff addMoveSpeedBuff = new AddMoveSpeedBuff();
						// Expiry is absolute game time: picked up at Time.time 30 with keepTime
						// 10, the buff ends at 40.
						addMoveSpeedBuff.EndTime = Time.time + this.keepTime;
						addMoveSpeedBuff.ExecuteCategory = ExecuteCategory.单次;
						addMoveSpeedBuff.value = this.value;
						addMoveSpeedBuff.PropID = this.ID;
						tank.addBuff(addMoveSpeedBuff);
						RangerNet.RangerNetwork.Destory(base.gameObject);
						if (tank != null && this.cb != null && tank.gameObject == this.cb.character)
						{
							tank.playPropCollectSound();
						}
						// The tip appears only for targets tagged "Tank", using the PropData entry
						// with key 3.
						if (this.handle.target.tag == "Tank")
						{
							PropData propData = GameData.getSingleData<PropData>(3);
							TipsUtils.ShowTips(propData.Description);
						}
					}
				}
			}
		}
	}
}
