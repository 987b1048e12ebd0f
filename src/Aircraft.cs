/*
 * Flies a networked aircraft in a straight line to an end point and removes it when it arrives. On
 * Start the camera follows the aircraft and the main camera's orthographic size is set to 20. The
 * owning client then applies endPoint locally and sends it by RPC to the other clients, so every
 * copy flies to the same point.
 */
using UnityEngine;
using RangerNet;

public class Aircraft : RangerMonoBehaviour
{

    private BelvoTix.ControllerBase cb;
    private const float FLY_SPEED = 12.5f;     //飞行速度
    public Vector3 endPoint;
    private void Start()
    {
        cb = GameObject.Find("Controller").GetComponent<BelvoTix.ControllerBase>();
        Camera.main.GetComponent<Camera>().orthographicSize = 20f;
        cb.InitCameraFollow(transform);

        if (this.rangerView.isMine)
        {
            SetEndPoint(new object[] { SVector3.VToSV(endPoint) });
            this.rangerView.RPC("SetEndPoint", CustomTarget.Othter, new object[] { SVector3.VToSV(endPoint) });
        }
    }

    [RunRPC]
    private void SetEndPoint(object[] param)
    {
        SVector3 point = (SVector3)param[0];
        this.endPoint = SVector3.SVtoV(point);
    }

    private void Update()
    {
        // Vector3.zero means no end point yet, so remote copies stay still until the RPC arrives.
        if (this.endPoint != Vector3.zero)
        {
            this.transform.forward = this.transform.position - this.endPoint;
            // At 12.5 units per second, a point 100 units away is reached in about 8 seconds.
            this.transform.position = Vector3.MoveTowards(this.transform.position, this.endPoint, FLY_SPEED * Time.deltaTime);

            if (Vector3.Distance(this.transform.position, this.endPoint) < 1.0f)
            {
                RangerNetwork.DestoryLocal(gameObject);
            }
        }
    }

}
