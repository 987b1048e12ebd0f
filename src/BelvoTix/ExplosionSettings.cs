/*
 * Asset data for one explosion: id, class, damage and its radius, physics force and radius, and a
 * 0–1 shake magnitude.
 */
using UnityEngine;

namespace BelvoTix
{
    [CreateAssetMenu(fileName="Explosion", menuName="Explosion Definition", order=1)]
	public class ExplosionSettings : ScriptableObject {
		public string id;
		public ExplosionClass explosionClass;
		public float explosionRadius;
		public float damage;
		public float physicsRadius;
		public float physicsForce;
		[Range(0f, 1f)]
		public float shakeMagnitude;
	}
}
