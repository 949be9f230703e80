// Stand-in for Cinemachine's CinemachineBrain (applies the live virtual camera's state to its camera).
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineBrain : MonoBehaviour
    {
        [System.NonSerialized] bool subscribed;

        // Runs after every LateUpdate of the frame, so targets and groups have already moved.
        void OnEnable() { if (!subscribed) { Host.AfterLateUpdate += ManualUpdate; subscribed = true; } }
        void OnDisable() { Host.AfterLateUpdate -= ManualUpdate; subscribed = false; }
        void OnDestroy() { OnDisable(); }

        // The live vcam: the highest Priority among enabled, active ones (the first found on a tie).
        CinemachineVirtualCameraBase FindLiveCamera()
        {
            CinemachineVirtualCameraBase best = null;
            foreach (CinemachineVirtualCameraBase vcam in FindObjectsOfType<CinemachineVirtualCameraBase>())
                if (vcam.IsLive && (best == null || vcam.Priority > best.Priority))
                    best = vcam;
            return best;
        }

        void ManualUpdate()
        {
            if (this == null || !enabled || !gameObject.activeInHierarchy)
                return;
            CinemachineVirtualCameraBase vcam = FindLiveCamera();
            if (vcam == null)
                return;
            CameraState state = vcam.CalculateState(Time.deltaTime);
            transform.position = state.RawPosition;
            transform.rotation = state.RawOrientation;
            Camera cam = GetComponent<Camera>();
            if (cam != null)
                cam.fieldOfView = state.Lens.FieldOfView;
        }
    }
}
