// Stand-in for Andtech.ProTracer's TracerObject, Bullet and SmokeTrail (tracers that travel a line, then raise Completed).
using System;
using UnityEngine;

namespace Andtech.ProTracer
{
    public class TracerObject : MonoBehaviour
    {
        [field: NonSerialized] public event EventHandler Completed;

        [NonSerialized] Vector3 from, to;
        [NonSerialized] float speed;
        [NonSerialized] float travelled;
        [NonSerialized] bool isDrawing;

        // Starts travelling from `from` to `to` at `speed` units per second: distance/speed seconds.
        public void DrawLine(Vector3 from, Vector3 to, float speed)
        {
            this.from = from;
            this.to = to;
            this.speed = speed;
            travelled = 0f;
            isDrawing = true;
            transform.position = from;
            if (to != from)
                transform.rotation = Quaternion.LookRotation(to - from);
        }

        protected virtual void Update()
        {
            if (!isDrawing)
                return;
            float distance = Vector3.Distance(from, to);
            travelled = speed > 0f ? Mathf.Min(travelled + speed * Time.deltaTime, distance) : distance;
            transform.position = distance > 0f ? Vector3.Lerp(from, to, travelled / distance) : to;
            if (travelled >= distance)
            {
                isDrawing = false;
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class Bullet : TracerObject { }

    public class SmokeTrail : TracerObject { }
}
