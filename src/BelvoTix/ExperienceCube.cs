/*
 * A spinning experience pickup flies to the target in its PropMoveHandle and, on arrival, credits
 * experience to that tank. Each Update rotates it 130 degrees per second and moves it 20 units per
 * second toward the target. Within 1 unit, it awards experience, shows pickup FX, leaves the
 * controller's experienceCubes list and is destroyed over the network.
 */
using UnityEngine;

namespace BelvoTix
{
    public class ExperienceCube : MonoBehaviour
    {
        private void Start()
        {
            this.cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
        }

        private void Update()
        {
            base.transform.Rotate(0f, Time.deltaTime * 130f, 0f, Space.Self);
            if (this.handle != null && this.handle.target != null)
            {
                base.transform.position = Vector3.MoveTowards(base.transform.position, this.handle.target.transform.position, 20f * Time.deltaTime);
                float distance = Vector3.Distance(base.transform.position, this.handle.target.transform.position);
                if (distance < 1f)
                {
                    Tank tank = this.handle.target.gameObject.GetComponent<Tank>();
                    // Experience scales with the tank's ExperienceSpeed and is truncated: 10 × 1.5
                    // gives 15, and 10 × 1.25 gives 12.
                    int experience = (int)(this.ExperienceValue * tank.ExperienceSpeed);
                    // Only objects tagged "Tank" gain experience and score; the FX and removal
                    // happen either way.
                    if (tank.tag == "Tank")
                    {
                        tank.AddTankExperience(experience);
                        tank.TotalScore += experience;
                    }
                    tank.GetComponent<TankFX>().ShowFX(FX.ItemPick);
                    // The cube is dropped from the controller's list before it is destroyed, so
                    // the list does not keep it.
                    this.cb.experienceCubes.Remove(base.gameObject);

                    RangerNet.RangerNetwork.Destory(base.gameObject);
                    if (tank != null && this.cb != null && tank.gameObject == this.cb.character)
                    {
                        tank.playPropCollectSound();
                    }
                }
            }
        }
        
        public void showSpawnFX()
        {
            if (this.spawnFX != null)
            {
                this.spawnFX.GetComponent<ParticleSystem>().Play();
            }
        }

        public int ExperienceValue = 10;   

        public const int BASE_EXPERIENCE_VALUE = 10;

        public GameObject spawnFX;

        private ControllerBase cb;

        public PropMoveHandle handle;
    }
}
