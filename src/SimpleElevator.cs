/*
 * Moves the object up and down between two heights at a fixed speed on each physics step while it
 * is switched on.
 */
using UnityEngine;

public class SimpleElevator : MonoBehaviour
{

    public float minY;
    public float maxY;
    public float speed;
    public bool on;

    private float m_Direction = 1;

    // Update is called once per frame
    void FixedUpdate()
    {
        if (!on)
            return;
        // Direction flips only after a bound is passed, so the object slightly overshoots minY and
        // maxY.
        if (transform.position.y < minY)
            m_Direction = 1;
        if (transform.position.y > maxY)
            m_Direction = -1;
        var pos = new Vector3(0, m_Direction * speed * Time.fixedDeltaTime, 0);
        transform.position += pos;
    }
}
