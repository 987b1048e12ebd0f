/*
 * Shows a 0.5-second beam from this object to endPosition, and deals its hit once in Start. A
 * sphere cast of radius 1 along the beam finds each tank or enemy except the shooter; on the
 * shooter's own client, each Unit found takes hurt and receives the shooter's abilityCategoryID
 * ability. OnTriggerEnter applies the same damage and ability to units entering its trigger, and
 * Update keeps the beam's start on shooter. The two collider helpers size a BoxCollider to the
 * beam's length.
 */
using UnityEngine;

namespace BelvoTix
{
    public partial class LaserBullet : MonoBehaviour
    {
        public int abilityCategoryID;
        private LineRenderer lineRenderer;
        private RaycastHit hit;
        private Ray ray;
        [System.NonSerialized]
        public int hurt;
        [System.NonSerialized]
        public Tank parentTank;
        /// <summary>
        /// When set, the beam's start follows this transform every frame.
        /// </summary>
        public Transform shooter;
        private BoxCollider boxCollider;
        private void Awake()
        {
            lineRenderer = gameObject.GetComponent<LineRenderer>();
        }
        private void Start()
        {
            lineRenderer.positionCount = 2;
            lineRenderer.startWidth = 2f;
            lineRenderer.endWidth = 2f;
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, endPosition);
            // The beam object is removed after 0.5 s, and the cast below runs only once.
            Destroy(gameObject, 0.5f);

            Ray ray = new Ray();
            ray.origin = transform.position;
            ray.direction = endPosition - transform.position;
            // The cast length equals the beam length, so targets beyond endPosition are not hit.
            RaycastHit[] hits = Physics.SphereCastAll(ray, 1f, Vector3.Distance(endPosition, transform.position));
            
            for (int i = 0; i < hits.Length; i++)
            {
                // RaycastHit.transform is the hit Rigidbody's transform when there is one, else
                // the collider's, so the tag check uses that object.
                Transform hit = hits[i].transform;
                if (hit.tag == "Tank" || hit.tag == "Enemy")
                {
                    // Skips the shooter itself, and runs only where the shooter's view isMine.
                    if (parentTank != null && hit != parentTank.transform && parentTank.rangerView != null && parentTank.rangerView.isMine)
                    {
                        Unit unit = hit.GetComponent<Unit>();
                        if (unit != null)
                        {
                            unit.TakeDamage(hurt, parentTank);
                            Ability ab = parentTank.GetAbilityByCategory(abilityCategoryID);
                            if(ab != null){
                                ab.execute(unit);
                            }
                        }                        
                    }
                }
            }
        }
        private void Update()
        {
            if (shooter != null)
                lineRenderer.SetPosition(0, shooter.position);
        }
        private void OnTriggerEnter(Collider collider)
        {
            print("laser trigger!!");
            if (collider.tag == "Tank" || collider.tag == "Enemy")
            {
                if (parentTank != null && parentTank.rangerView != null && parentTank.rangerView.isMine)
                {
                    Unit unit = collider.GetComponent<Unit>();
                    if (unit != null)
                    {
                        unit.TakeDamage(hurt, parentTank);
                        Ability ab = parentTank.GetAbilityByCategory(abilityCategoryID);
                        if(ab != null){
                            ab.execute(unit);
                        }
                    }
                }
            }
        }
        private void addColliderToLine()
        {
            // Create the Collider GameObject and parent it to the line
            Vector3 location1 = transform.position;
            Vector3 location2 = endPosition;
            BoxCollider col = new GameObject("Collider").AddComponent<BoxCollider>();
            col.transform.parent = lineRenderer.transform;           
            float lineLength = Vector3.Distance(location1, location2);            
            col.size = new Vector3(lineLength, 0.1f,1);            
            Vector3 midPoint = (location1 + location2) / 2;            
            col.transform.position = midPoint;            
            // Slope of the beam in the XZ plane; equal x values give infinity, and Atan then
            // yields 90 degrees.
            float slope = Mathf.Abs(location1.z - location2.z) / Mathf.Abs(location1.x - location2.x);
            if (location1.z < location2.z && location1.x > location2.x
               || location2.z < location1.z && location2.x > location1.x)
            { }
            else
            {
                // Example: from start (0,0,0) to end (10,0,10), neither branch holds, so slope 1
                // becomes -1. Atan then gives -45 degrees, and Rotate(0,-45,0) turns the box's x
                // axis toward (1,0,1), along the beam.
                slope *= -1;
            }
           
            slope = 180 / Mathf.PI * Mathf.Atan(slope);
            
            col.transform.Rotate(0, slope, 0);
        }

        private void AdjustLineCollider(BoxCollider col, Vector3 startPos, Vector3 endPos)
        {
            float lineLength = Vector3.Distance(startPos, endPos);
            col.size = new Vector3(lineLength, 0.1f, 1);
            col.center = Vector3.zero;
            // LookAt points the collider's z axis at startPos, while the length is set on the x
            // size.
            col.transform.LookAt(startPos);           
        }
    }
}
