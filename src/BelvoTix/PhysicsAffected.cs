using UnityEngine;

namespace BelvoTix
{
    /// <summary>
    /// RequireComponent makes sure a Rigidbody exists, so the lookup in Awake finds one.
    /// </summary>
    [RequireComponent(typeof (Rigidbody))]
    public class PhysicsAffected : MonoBehaviour
    {
        [SerializeField] private float m_UpwardsModifier = 0; // Adjust the origin of the explosion force down to make it strike more turns over. 
        private Rigidbody m_Rigidbody;
        private void Awake() 
        {
            m_Rigidbody = GetComponent<Rigidbody>();
        }
        public void ApplyForce(float force, Vector3 position, float radius)
        {
            // The force falls off linearly with distance and is zero outside the radius.
            m_Rigidbody.AddExplosionForce (force, position, radius, m_UpwardsModifier);
        }
    }
}
