/*
 * For the local owner only, gathers LightSwitch components within checkRadius of position plus
 * offset about every 0.6 s. Each frame it shows a prompt while any are found, and F toggles the
 * first one. Non-owner copies remove the component in Awake.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class PlayerInteractionManager : MonoBehaviourPunCallbacks
{

	public Vector3 offset;
	public float checkRadius = 5f;
	private float timer = 0f;
	private List<LightSwitch> lightSwitches = new List<LightSwitch>();

	private void Awake()
	{
		if (!photonView.IsMine)
			Destroy(this);
	}

	// Update is called once per frame
	void Update()
	{
		if (lightSwitches.Count > 0)
		{
			if (Input.GetKeyDown(KeyCode.F))
				lightSwitches[0].Toggle();
			UIManager.instance.InteractionText.text = "Press F to flip the switch";
		}
		else
			UIManager.instance.InteractionText.text = "";



		// The scan runs once the timer reaches 0.6 s of accumulated frame time; frames in between
		// reuse the last list.
		if(timer < 0.6f)
		{
			timer += Time.deltaTime;
			return;
		}

		timer = 0f;
		lightSwitches = new List<LightSwitch>();
		foreach (Collider collider in Physics.OverlapSphere(transform.position + offset, checkRadius))
		{
			if(collider.GetComponent<LightSwitch>() != null)
				lightSwitches.Add(collider.GetComponent<LightSwitch>());
		}
	}
}
