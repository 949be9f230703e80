// Stand-in for Cinemachine's CinemachineBrain (applies the live virtual camera's state to its camera).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        [System.NonSerialized] public CinemachineVirtualCameraBase ActiveVirtualCamera;
        [System.NonSerialized] public CameraState CurrentCameraState = CameraState.Default;
        [System.NonSerialized] bool subscribed;

        public Camera OutputCamera => GetComponent<Camera>();

        // Runs after every LateUpdate of the frame, so targets and groups have already moved.
        void OnEnable() { if (!subscribed) { Host.AfterLateUpdate += ManualUpdate; subscribed = true; } }
        void OnDisable() { Host.AfterLateUpdate -= ManualUpdate; subscribed = false; }
        void OnDestroy() { OnDisable(); }

        // The live vcam: the highest Priority among enabled, active ones (the first found on a tie).
        public CinemachineVirtualCameraBase FindLiveCamera()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (vcam.IsLive && (best == null || vcam.Priority > best.Priority))
                    best = vcam;
            return best;
        }

        public void ManualUpdate()
        {
            if (this == null || !enabled || !gameObject.activeInHierarchy)
                return;
            ActiveVirtualCamera = FindLiveCamera();
            if (ActiveVirtualCamera == null)
                return;
            CurrentCameraState = ActiveVirtualCamera.CalculateState(Time.deltaTime);
            transform.position = CurrentCameraState.RawPosition;
            transform.rotation = CurrentCameraState.RawOrientation;
            Camera cam = OutputCamera;
            if (cam != null)
                cam.fieldOfView = CurrentCameraState.Lens.FieldOfView;
        }
    }
}
