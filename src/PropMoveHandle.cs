/*
 * Holds the runtime target that pickups move toward and collect on.
 */
using System;
using UnityEngine;

public class PropMoveHandle : MonoBehaviour
{
	[NonSerialized]
	public GameObject target;
}
