using UnityEngine;
using Cinemachine;

/*
 * This scripts is attached on the CameraTarget Component
 * By maintaining an CinemachineTargetGroup and the list of CameraMagnetProperty.
 * This scripts then manages the TargetGroup Weight dynamically based on proximity.
 */
public class CameraMagnetTargetController : MonoBehaviour 
{
    public CinemachineTargetGroup targetGroup;

    int playerIndex;
    CameraMagnetProperty[] cameraMagnets;

	void Start () 
    {
        cameraMagnets = GetComponentsInChildren <CameraMagnetProperty>();
        playerIndex = 0;
	}
	
	void Update () 
    {
        // Group index 0 is the player; target i pairs with cameraMagnets[i - 1], so group order
        // must match child order.
        for (int i = 1; i < targetGroup.m_Targets.Length; i++)
        {
            var dist = (targetGroup.m_Targets[playerIndex].target.position - targetGroup.m_Targets[i].target.position).magnitude;

            if (dist < cameraMagnets[i - 1].Proximity)
                targetGroup.m_Targets[i].weight = cameraMagnets[i - 1].MagnetStrength * (1 - dist / cameraMagnets[i - 1].Proximity);
            else
                targetGroup.m_Targets[i].weight = 0;
        }
    }
}
