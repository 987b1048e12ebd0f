/*
 * Asset-menu data holding a debris rigidbody prefab plus spawn-count, force and upward-angle
 * limits.
 */
using UnityEngine;

namespace BelvoTix
{
    [CreateAssetMenu(fileName="Debris", menuName="Debris Definition", order=1)]
	public class DebrisSettings : ScriptableObject {
		public Rigidbody prefab;
		public int minSpawns;
		public int maxSpawns;
		public float minForce;
		public float maxForce;
		public float maxUpAngle;
	}
}
