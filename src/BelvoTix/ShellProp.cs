using UnityEngine;

namespace BelvoTix
{
	// Token: 0x02000210 RID: 528
	public class ShellProp : RoyaleProp
	{
        /// <summary>
        /// Five shells per pickup, not one.
        /// </summary>
        private const int ONE_ADD = 5; 

		// Token: 0x0600109E RID: 4254 RVA: 0x00070E20 File Offset: 0x0006F020
		private void Start()
		{
			// Start fails if no GameObject named "Controller" exists.
			this.cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
		}

		// Token: 0x0600109F RID: 4255 RVA: 0x00050824 File Offset: 0x0004EA24
		private void Update()
		{
			// Homes in at 20 units per second and is collected within 1 unit of the target.
			if (this.handle != null && this.handle.target != null)
			{
				base.transform.position = Vector3.MoveTowards(base.transform.position, this.handle.target.transform.position, 20f * Time.deltaTime);
				float distance = Vector3.Distance(base.transform.position, this.handle.target.transform.position);
				if (distance < 1f)
				{
					Tank tank = this.handle.target.GetComponent<Tank>();
					// Only the client that owns the collecting tank adds the shells and destroys
					// the prop.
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

		// Token: 0x04000E11 RID: 3601
		private ControllerBase cb;

		// Token: 0x04000E12 RID: 3602
		public PropMoveHandle handle;
	}
}
