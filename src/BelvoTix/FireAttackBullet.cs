/*
 * Applies the owner's ability of category abilityCategoryID to each tank or enemy unit inside this
 * trigger. It does so once per physics step while the unit stays inside, and only on the client
 * whose parentTank view isMine.
 */
using UnityEngine;

namespace BelvoTix
{
    public class FireAttackBullet : MonoBehaviour
    {
        public int abilityCategoryID = 13;

        /// <summary>
        /// Set at runtime; while it is null, nothing is applied.
        /// </summary>
        [System.NonSerialized]
        public Tank parentTank;
        private void OnTriggerStay(Collider collider)
        {
            print("fire trigger!!");
            if (collider.tag == "Tank" || collider.tag == "Enemy")
            {
                if (parentTank != null && parentTank.rangerView != null && parentTank.rangerView.isMine)
                {
                    Unit unit = collider.GetComponent<Unit>();
                    if (unit != null)
                    {
                        Ability ab = parentTank.GetAbilityByCategory(abilityCategoryID);
                        if(ab != null){
                            ab.execute(unit);
                        }
                    }
                }
            }
        }
    }
}
