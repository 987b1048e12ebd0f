/*
 * Adds one of this prop's items to a tank's stock when it is picked up. Follows the same homing
 * pickup as the shoot-speed prop: it moves toward the handle's target and acts within 1 unit of a
 * Tank owned by this client. It then shows a pickup effect, destroys itself over the network, and
 * plays the sound for the local player's character.
 */
using UnityEngine;
namespace BelvoTix
{
    public class WeldingProp : RoyaleProp
    {
        private const int ONE_ADD = 1;

        public PropMoveHandle handle;

        private ControllerBase cb;

        private void Start()
        {
            cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Update()
        {
            if (handle != null && handle.target != null)
            {
                transform.position = Vector3.MoveTowards(transform.position, handle.target.transform.position, 20f * Time.deltaTime);
                float dis = Vector3.Distance(transform.position, handle.target.transform.position);
                if (dis < 1f)
                {
                    Tank tank = handle.target.GetComponent<Tank>();
                    if (tank != null && tank.rangerView != null && tank.rangerView.isMine)
                    {
                        // Adds ONE_ADD, one unit, under this prop's ID rather than applying an
                        // effect right away.
                        tank.AddRoyaleProp(ID, ONE_ADD);
                        tank.GetComponent<TankFX>().ShowFX(FX.ItemPick);
                        // Destroyed through the network layer once the owner has collected it.
                        RangerNet.RangerNetwork.Destory(gameObject);
                        if (tank != null && cb != null && tank.gameObject == cb.character)
                        {
                            tank.playPropCollectSound();
                        }
                    }
                }
            }
        }
    }
}
