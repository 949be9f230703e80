// Stand-in for Cinemachine's CinemachineVirtualCameraBase and CinemachineExtension (camera pipeline parts).
using UnityEngine;

namespace Cinemachine
{
    public abstract class CinemachineVirtualCameraBase : MonoBehaviour
    {
        public int m_Priority = 10;
        public Transform m_Follow;
        public Transform m_LookAt;
        public LensSettings m_Lens = LensSettings.Default;

        public int Priority { get { return m_Priority; } set { m_Priority = value; } }
        public Transform Follow { get { return m_Follow; } set { m_Follow = value; } }
        public Transform LookAt { get { return m_LookAt; } set { m_LookAt = value; } }
        /// <summary>
        /// In this stub, any enabled, active vcam counts as live; in Cinemachine, IsLive is true
        /// only while a brain shows the vcam or blends it.
        /// </summary>
        public bool IsLive => enabled && gameObject.activeInHierarchy;

        // The vcam's own part of a stage: Body places the camera, Aim turns it. By default it
        // stands where its transform is and looks at LookAt when it has one.
        internal virtual void MutateCameraState(CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (stage == CinemachineCore.Stage.Body)
                state.RawPosition = transform.position;
            else if (stage == CinemachineCore.Stage.Aim)
                state.RawOrientation = AimAt(state.RawPosition, LookAt, transform.rotation);
        }

        internal static Quaternion AimAt(Vector3 from, Transform target, Quaternion fallback)
        {
            if (target == null)
                return fallback;
            Vector3 dir = target.position - from;
            return dir.sqrMagnitude > 1e-8f ? Quaternion.LookRotation(dir, Vector3.up) : fallback;
        }

        // Runs the whole pipeline: each stage's own part, then every enabled extension on this vcam.
        public CameraState CalculateState(float deltaTime)
        {
            CameraState state = CameraState.Default;
            state.Lens = m_Lens;
            state.RawPosition = transform.position;
            state.RawOrientation = transform.rotation;
            CinemachineExtension[] extensions = GetComponents<CinemachineExtension>();
            // Only Body, Aim and Finalize run here, whereas Cinemachine's pipeline also has a
            // Noise stage between Aim and Finalize.
            for (var stage = CinemachineCore.Stage.Body; stage <= CinemachineCore.Stage.Finalize; stage++)
            {
                MutateCameraState(stage, ref state, deltaTime);
                foreach (CinemachineExtension ext in extensions)
                    if (ext != null && ext.enabled)
                        ext.InvokePostPipelineStageCallback(this, stage, ref state, deltaTime);
            }
            return state;
        }
    }

    public abstract class CinemachineExtension : MonoBehaviour
    {
        internal void InvokePostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            PostPipelineStageCallback(vcam, stage, ref state, deltaTime);
        }

        protected abstract void PostPipelineStageCallback(CinemachineVirtualCameraBase vcam, CinemachineCore.Stage stage, ref CameraState state, float deltaTime);
    }
}
