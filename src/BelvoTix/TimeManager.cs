/*
 * Once per second, the master client increments its own time counter, copies it into the
 * Controller's timeCache, and tells every other client by RPC to do the same.
 */
using RangerNet;
using UnityEngine;

namespace BelvoTix
{
	public class TimeManager : RangerMonoBehaviour
	{
		private ControllerBase cb;

		private int timeUp;

		private void Awake()
		{
			cb = GameObject.Find("Controller").GetComponent<ControllerBase>();
		}

		private void Start()
		{
			InvokeRepeating("TimeUp", 0f, 1f);
		}

		private void TimeUp()
		{
			if (RangerNetwork.IsMasterClient)
			{
				TimeUpRPC();
				rangerView.RPC("TimeUpRPC", CustomTarget.Othter);
			}
		}

		[RunRPC]
		public void TimeUpRPC()
		{
			timeUp++;
			cb.timeCache = timeUp;
		}
	}
}
