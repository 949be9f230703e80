using UnityEngine;
using Photon.Pun;

public class Move_ramp : MonoBehaviourPunCallbacks, IPunObservable
{
    public float speed = 1f;

    public Vector3 pointA;
    public Vector3 pointB;
    private bool movingTowardsPointB = true;

    public Vector3 currentPoint;

    public float a;

    void OnDrawGizmos()
    {
       // Mirrors the current local position into the inspector while gizmos draw.
       currentPoint = transform.localPosition;
    }

    public override void OnJoinedRoom()
    {
        base.OnJoinedRoom();
    }

    void FixedUpdate()
    {
        // a is an angle in degrees advanced by speed per second. A sine of -1 maps to pointA and
        // +1 to pointB, so at speed 1 a full cycle takes 360 s. Wrapping at 360 leaves the sine
        // unchanged.
        a += Time.deltaTime * speed;
        float sin = Mathf.Sin(a * Mathf.Deg2Rad);
        transform.localPosition = Vector3.Lerp(pointA, pointB, (sin + 1)/2);

        if (a >= 360)
        {
            a = 0;
        }
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.IsWriting)
        {
            stream.SendNext(a);
        }
        else
        {
            // Receivers move their angle halfway toward the sender's each update instead of
            // snapping, the short way round across the wrap at 360.
            float receivedAngle = (float)stream.ReceiveNext();

            if (!Mathf.Approximately(a, receivedAngle))
            {
                a = Mathf.LerpAngle(a, receivedAngle, 0.5f);
            }
        }
    }
}
