// Stand-in for Cinemachine's CinemachineFreeLook (orbits its Follow target on three rigs, looks at LookAt).
using System;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct AxisState
    {
        public float Value;
        public AxisState(float value) { Value = value; }
    }

    public class CinemachineFreeLook : CinemachineVirtualCameraBase
    {
        [Serializable]
        public struct Orbit
        {
            public float m_Height;
            public float m_Radius;
            public Orbit(float height, float radius) { m_Height = height; m_Radius = radius; }
        }

        // X: heading around the target in degrees. Y: 0 = bottom rig, 0.5 = middle, 1 = top.
        public AxisState m_XAxis = new AxisState(0f);
        public AxisState m_YAxis = new AxisState(0.5f);
        // Top, middle, bottom.
        public Orbit[] m_Orbits = { new Orbit(4.5f, 1.75f), new Orbit(2.5f, 3f), new Orbit(0.4f, 1.3f) };

        internal override void MutateCameraState(CinemachineCore.Stage stage, ref CameraState state, float deltaTime)
        {
            if (Follow == null)
            {
                base.MutateCameraState(stage, ref state, deltaTime);
                return;
            }
            Quaternion heading = Quaternion.Euler(0f, m_XAxis.Value, 0f);
            if (stage == CinemachineCore.Stage.Body)
            {
                float y = Mathf.Clamp01(m_YAxis.Value);
                Orbit a = y >= 0.5f ? m_Orbits[1] : m_Orbits[2], b = y >= 0.5f ? m_Orbits[0] : m_Orbits[1];
                float t = y >= 0.5f ? (y - 0.5f) * 2f : y * 2f;
                // Height and radius blend linearly between the two nearest rigs. Cinemachine's
                // CinemachineFreeLook instead places the camera on a spline through the three
                // orbits, shaped by m_SplineCurvature.
                float height = Mathf.Lerp(a.m_Height, b.m_Height, t), radius = Mathf.Lerp(a.m_Radius, b.m_Radius, t);
                state.RawPosition = Follow.position + heading * new Vector3(0f, height, -radius);
            }
            else if (stage == CinemachineCore.Stage.Aim)
            {
                state.RawOrientation = AimAt(state.RawPosition, LookAt != null ? LookAt : Follow, heading);
            }
        }
    }
}
