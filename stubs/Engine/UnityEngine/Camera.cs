// Stand-in for Unity's UnityEngine.Camera, Screen and Cursor (perspective projection over the host-set screen size).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        public static Camera main => cameras.FirstOrDefault(c => !c.destroyed && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
        public float aspect => (float)Screen.width / Screen.height;

        void Awake() { if (!cameras.Contains(this)) cameras.Add(this); }
        void OnDestroy() => cameras.Remove(this);

        float TanHalf => Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);

        // x, y in pixels from the bottom left; z is the distance in front of the camera.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(l.z) < 1e-6f ? 1e-6f : l.z;
            float nx = l.x / (z * TanHalf * aspect), ny = l.y / (z * TanHalf);
            return new Vector3((nx + 1f) * 0.5f * Screen.width, (ny + 1f) * 0.5f * Screen.height, l.z);
        }

        Vector3 LocalDir(Vector3 screen) => new Vector3((screen.x / Screen.width * 2f - 1f) * TanHalf * aspect, (screen.y / Screen.height * 2f - 1f) * TanHalf, 1f);

        public Ray ScreenPointToRay(Vector3 pos)
        {
            Vector3 d = LocalDir(pos);
            return new Ray(transform.position + transform.rotation * (d * nearClipPlane), transform.rotation * d);
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState = CursorLockMode.None;
        public static bool visible = true;
    }

    // The host sets width/height/dpi the way a display would.
    public static class Screen
    {
        public static int width = 1920;
        public static int height = 1080;
        public static float dpi = 96f;
    }
}
