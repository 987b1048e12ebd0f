// Stand-in for Unity's colliders and rigidbody: boxes (oriented) and spheres, moved and tested by Physics.Step.
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return go == null ? null : GetComponentInParent<Rigidbody>(); } }

        // world shape: a sphere (radius >= 0) or an oriented box (half extents along rot's axes)
        internal virtual void Shape(out Vector3 c, out Quaternion rot, out Vector3 half, out float radius)
        {
            c = transform.position; rot = transform.rotation; half = Vector3.zero; radius = 0;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        Vector3 m_Size = Vector3.one;
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void Shape(out Vector3 c, out Quaternion rot, out Vector3 half, out float radius)
        {
            Transform t = transform;
            c = t.TransformPoint(center); rot = t.rotation; radius = -1;
            Vector3 s = t.lossyScale;
            half = new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)) * 0.5f;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        float m_Radius = 0.5f;
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override void Shape(out Vector3 c, out Quaternion rot, out Vector3 half, out float radius)
        {
            Transform t = transform;
            c = t.TransformPoint(center); rot = t.rotation; half = Vector3.zero;
            Vector3 s = t.lossyScale;
            radius = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity = true;
        public bool isKinematic;
        internal Vector3 accel; // explosion pushes, applied over the next step

        // Pushes away from the centre (lowered by upwardsModifier), falling off linearly to zero at the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier)
        {
            if (isKinematic) return;
            Vector3 p = transform.position, d = p - (explosionPosition - new Vector3(0, upwardsModifier, 0));
            float dist = Vector3.Distance(p, explosionPosition);
            if (explosionRadius > 0 && dist >= explosionRadius) return;
            float k = explosionRadius > 0 ? 1f - dist / explosionRadius : 1f;
            accel += (d.sqrMagnitude > 1e-8f ? d.normalized : Vector3.up) * explosionForce * k; // mass 1
        }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { Rigidbody rb = collider.attachedRigidbody; return rb != null ? rb.gameObject : collider.gameObject; } }
        public Transform transform { get { Rigidbody rb = collider.attachedRigidbody; return rb != null ? rb.transform : collider.transform; } }
        /// <summary>
        /// This stub's Step fills this array with exactly one point. For box pairs that point is
        /// the midpoint of the two boxes' closest points to each other's centres. Unity instead
        /// reports contact points across the touching area.
        /// </summary>
        public ContactPoint[] contacts { get; internal set; }
    }

    public struct Ray
    {
        Vector3 m_Origin, m_Direction;
        public Vector3 origin { get { return m_Origin; } set { m_Origin = value; } }
        public Vector3 direction { get { return m_Direction; } set { m_Direction = value.normalized; } }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                Rigidbody rb = collider.attachedRigidbody;
                return rb != null ? rb.transform : collider.transform;
            }
        }
    }
}
