/*
 * Each frame, probes for a climbable ledge in front of the object. A forward linecast finds a
 * wall. A downward linecast from maxHeight above the hit finds the top surface. The ledge counts
 * as climbable when that surface lies more than playerHeight below the ray's top. It then records
 * landPos on the top and initPos below and behind it, and estimates the wall's angle from side
 * linecasts. isClimbable, landPos, initPos and angle are the results other code reads.
 */
using UnityEngine;

public class LedgeDetector : MonoBehaviour
{
    public float detectionOffset;
    public float maxHeight = 2;
    public float playerHeight = 2;
    public float playerWidth = 0.5f;
    public bool isClimbable;
    public Vector3 landPos;

    public Vector3 initPos;

    public float angle;

    void Update()
    {
        bool isPrimed = false;
        RaycastHit hit = new RaycastHit();

        // The side probes reach five times as far as the forward probe.
        float side = detectionOffset * 5;

        //forward
        Vector3 p_forward = transform.position + (transform.forward * detectionOffset);
        Vector3 p_right = transform.position + (transform.right * side);
        Vector3 p_left = transform.position + (-transform.right * side);

        if (Physics.Linecast(transform.position, p_forward, out hit))
        {
            Debug.DrawLine(transform.position, hit.point, Color.red);

            //height check area
            RaycastHit heightHit = new RaycastHit();
            // Stepping 0.05 past the wall hit makes the downward ray land on the ledge top rather
            // than graze the face.
            Vector3 targetPos = hit.point + (transform.forward * 0.05f);
            Vector3 rayTop = targetPos + (transform.up * maxHeight);

            Debug.DrawLine(rayTop, targetPos, Color.green);

            if (Physics.Linecast(rayTop, targetPos, out heightHit))
            {
                if (Vector3.Distance(rayTop, heightHit.point) > playerHeight)
                {
                    isPrimed = true;
                    landPos = heightHit.point;
                    // initPos sits playerHeight below the landing point and playerWidth back
                    // toward this object.
                    initPos = landPos - (transform.up * playerHeight) - (transform.forward * playerWidth);

                    Debug.DrawLine(transform.position, heightHit.point, Color.red);

                    //angled assist
                    var sA = 0f;
                    var sB = Vector3.Distance(transform.position, hit.point);
                    RaycastHit angleHit = new RaycastHit();

                    bool sideChosen = false;

                    // Right is tried first; left is tested only when right misses, and the angle
                    // is positive for right, negative for left.
                    if (Physics.Linecast(transform.position, p_right, out angleHit))
                    {
                        sA = Vector3.Distance(transform.position, angleHit.point);
                        sideChosen = true;

                        Debug.DrawLine(transform.position, angleHit.point, Color.green);
                    }

                    else if (Physics.Linecast(transform.position, p_left, out angleHit))
                    {
                        sA = Vector3.Distance(transform.position, angleHit.point);

                        Debug.DrawLine(transform.position, angleHit.point, Color.green);
                    }
                    else
                    {
                        angle = 0;
                    }

                    // When neither side ray hits, angleHit.collider is null and this is skipped,
                    // leaving the zero set above.
                    if (angleHit.collider == hit.collider)
                    {
                        // The two distances act as legs of a right triangle. Example: sA 3 and sB
                        // 4 give c 5, sinA 0.8 and an angle of about 53.13 degrees.
                        var c = Mathf.Sqrt((sA * sA) + (sB * sB));

                        float sinA = sB / c;

                        angle = (Mathf.Asin(sinA) * Mathf.Rad2Deg) * (sideChosen ? 1 : -1);
                    }
                }
            }
        }
        else
        {
            Debug.DrawLine(transform.position, p_forward, Color.green);
        }

        // Written every frame, so a frame that fails any check clears the flag.
        isClimbable = isPrimed;
    }
}
