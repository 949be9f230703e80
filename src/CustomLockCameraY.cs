/*
 * A Cinemachine extension that overrides the camera's final Y position with a fixed height, while
 * X and Z still come from the rest of the pipeline.
 */
using UnityEngine;
using Cinemachine;

[ExecuteAlways]
[SaveDuringPlay]
[AddComponentMenu("")]
public class CustomLockCameraY : CinemachineExtension
{
	[Tooltip("Lock the camera's Y position to this value")]
    public float m_YPosition = 10;

    protected override void PostPipelineStageCallback(
        CinemachineVirtualCameraBase vcam,
        CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
    {
        // Lock the position at the end of the camera pipeline.
        if (stage == CinemachineCore.Stage.Finalize)
        {
            Vector3 pos = state.RawPosition;
            // For example, a computed position of (3, 7, 5) becomes (3, 10, 5) with the default
            // height.
            pos.y = m_YPosition;
            state.RawPosition = pos;
        }
    }
}
