/*
 * Bobs the object along direction around its starting position. The angle a grows by speed degrees
 * per second, and its sine scales direction.
 */
using UnityEngine;

public class Floaty : MonoBehaviour
{
    public float speed = 1;
    public Vector3 direction;

    Vector3 defaultPosition;

    void Awake()
    {
        defaultPosition = transform.position;
    }

    private float a;

    // Update is called once per frame
    void Update()
    {
        a += Time.deltaTime * speed;
        float sin = Mathf.Sin(Mathf.Deg2Rad * a);
        if (a >= 360)
        {
            a = 0;
        }
        transform.position = defaultPosition + direction * sin;
    }
}
