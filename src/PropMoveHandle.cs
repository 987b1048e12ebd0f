using System;
using UnityEngine;

// Token: 0x020003E8 RID: 1000
public class PropMoveHandle : MonoBehaviour
{
	// Token: 0x04001802 RID: 6146
	[NonSerialized]
	public GameObject target;
}
