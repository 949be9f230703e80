// Stand-in for Cinemachine's CinemachineTargetGroup (its transform sits at the weighted average of its targets).
using System;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        [Serializable]
        public struct Target
        {
            public Transform target;
            public float weight;
        }

        public Target[] m_Targets = new Target[0];

        /// <summary>
        /// The radius argument is ignored in this stub, while Cinemachine stores it in the target's
        /// radius.
        /// </summary>
        public void AddMember(Transform t, float weight, float radius)
        {
            Array.Resize(ref m_Targets, m_Targets.Length + 1);
            m_Targets[m_Targets.Length - 1] = new Target { target = t, weight = weight };
        }

        void LateUpdate()
        {
            Vector3 sum = Vector3.zero;
            float total = 0f;
            foreach (Target t in m_Targets)
            {
                if (t.target == null || t.weight <= 0) continue;
                sum += t.target.position * t.weight;
                total += t.weight;
            }
            if (total > 0)
                transform.position = sum / total;
        }
    }
}
