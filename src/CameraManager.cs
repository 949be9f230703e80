/*
 * Publishes this scene's Cinemachine brain and free-look camera through a static instance set in
 * Awake.
 */
using Cinemachine;
using UnityEngine;

public class CameraManager : MonoBehaviour
{
	public static CameraManager instance;
	private void Awake()
	{
		instance = this;
	}

	public CinemachineBrain brain;
	public CinemachineFreeLook vcam;
}
