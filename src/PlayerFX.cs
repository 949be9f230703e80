/*
 * Per-player sound, visual and network effects. Awake gives each player its own copy of the
 * material with a random skin, and the owner sends that skin index to the other clients in Start.
 * FixedUpdate raycasts down to record the ground's tag, collider and motion per step. Update uses
 * that tag to parent the owner to moving platforms and relays parent changes by name, and footstep
 * clips are picked by the same tag. FireFX sends RpcFireFX to every client, and each one plays the
 * animation, sound, tracers, decals and near-miss whooshes locally; only the owner applies hits.
 */
using Andtech.ProTracer;
using DamageNumbersPro;
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerFX : MonoBehaviourPunCallbacks
{
	[Header("Reload")]
	public GameObject RifleMag;
	public GameObject HandMag;
	public AudioClip magEjectClip;
	public AudioClip magNewClip;
	public AudioClip hammerClip;

	[Header("Shooting")]
	public float bulletSpeed = 50f;
	public TallaNix.UWI.CompassWorldMarker compassMarker;
	public Animator anim;
	public GameObject MuzzleFlash;
	public AudioClip[] emptyFireSFXs;
	public AudioClip[] reloadSFXs;
	public AudioSource shortRangeSource;
	public AudioSource longRangeSource;
	public AudioSource lowHealthSource;
	public GameObject bulletHole;
	public GameObject bloodSplash;
	public ParticleSystem healthBoostVFX;
	public ParticleSystem shieldBoostVFX;
	public ParticleSystem xpGainFX;
	public ParticleSystem levelupFX;
	public ParticleSystem punchDamageFX;
	/// <summary>
	/// Walk footsteps play at or below this animator movingSpeed and run footsteps at or above it,
	/// so at exactly this value both pass their guards.
	/// </summary>
	public float movingSpeedRunThreshold = 0.13f;
	public LineRenderer bulletTrail;

	[Range(0f, 1.5f)]
	public float reloadVolumeMultiplier = 0.3f;
	/// <summary>
	/// Multiplied by the square root of the camera distance to size damage numbers.
	/// </summary>
	public float dmgFXScale = 0.25f;
	public DamageNumber damageNumber;
	public Bullet bulletPrefab;
	public SmokeTrail smokeTrailPrefab;

	[Header("Footsteps")]
	public FootstepClipsEntry[] footstepClipsEntries;
	public AudioClip whooshClip;
	public AudioClip closeCallWhoosh;
	public AudioClip furtherBulletWhoosh;

	// Player SFX Clips
	public AudioClipEntry rollLandSFX;
	public AudioClipEntry deathSFX;
	public AudioClipEntry slideSFX;
	public AudioClipEntry launchSFX;
	public AudioClipEntry glideSFX;
	public AudioClipEntry diveSFX;
	public AudioClipEntry cockSFX;
	public AudioClipEntry shieldBoostSFX;
	public AudioClipEntry healthBoostSFX;
	public AudioClipEntry levelUpSFX;
	public AudioClipEntry xpgainSFX;
	public AudioClipEntry headshotVoice;
	public AudioClipEntry doubleKillVoice;
	public AudioClipEntry tripleKillVoice;
	public AudioClipEntry untouchableVoice;
	public AudioClipEntry respawnSFX;
	public ParticleSystem punchSlashVFX;
	public AudioClipEntry[] gotHitSfx;

	private PlayerNetwork playerNetwork;
	public SkinnedMeshRenderer m_renderer;
	private Material myDieMaterial;
	public Texture2D[] skins;
	public int mySkinId;

	private PlayerController playerController;

	private Transform prevParent;

	public Collider groundCollider;
	/// <summary>
	/// Tag of the collider last hit by the ground ray, or "Default" when the ray hits nothing; it
	/// drives both isOnMovingPlatform and the footstep lookup.
	/// </summary>
	private string groundTag;

	private Vector3 groundPrevPos;
	/// <summary>
	/// Displacement of the ground per FixedUpdate step, not per second; it keeps its last value
	/// when the ray misses.
	/// </summary>
	public Vector3 groundVelocity;

	private void Awake()
	{
		playerNetwork = GetComponent<PlayerNetwork>();
		playerController = GetComponent<PlayerController>();
		// A copy, so setting the skin texture or the dissolve amount affects only this player. The
		// int overload of Random.Range excludes its upper bound, so the id is a valid index
		// whenever skins is non-empty.
		myDieMaterial = new Material(m_renderer.material);
		myDieMaterial.name = "TESTING";
		mySkinId = UnityEngine.Random.Range(0, skins.Length);
		myDieMaterial.SetTexture("_BaseMap", skins[mySkinId]);
	}

	private void Start()
	{
		if (photonView.IsMine)
		{
			Debug.Log("setting skin id " + mySkinId);
			photonView.RPC("RpcSyncSkin", RpcTarget.Others, mySkinId);
			// The owner has no use for its own compass marker; remote copies keep theirs hidden
			// until that player fires.
			Destroy(compassMarker.gameObject);
		}
		else
			compassMarker.gameObject.SetActive(false);
	}

	[PunRPC]
	void RpcSyncSkin(int id)
	{
		Debug.Log("Setting skin id " + id);
		// The id indexes the receiving client's skins array, so every client needs the same skins
		// in the same order. Dissolve is reset to 0 so the body shows fully.
		myDieMaterial.SetTexture("_BaseMap", skins[id]);
		m_renderer.material = myDieMaterial;
		m_renderer.material.SetFloat("_DissolveAmount", 0f);
	}

	private int reloadSfxIndex;

	private void Update()
	{
		// The low-health sound switches fully on below 25 health and fully off otherwise, with no
		// fade.
		lowHealthSource.volume = playerNetwork.health < 25f ? 1f : 0f;

		if (photonView.IsMine)
		{
			// Only the owner decides parenting; remote copies get the result through RpcSetParent.
			if (isOnMovingPlatform)
				transform.parent = groundCollider.transform;
			else
				transform.parent = null;
		}

		// Fires once per change on the owner, so remote clients only get an RPC when the parent
		// actually switches; their copies follow it without relaying it.
		if (photonView.IsMine && prevParent != transform.parent)
		{
			Debug.Log("Parent changed!");
			prevParent = transform.parent;
			// Sends the parent by name, or an empty string for none. Receivers look the name up in
			// their own scene, so it must match exactly one object there.
			photonView.RPC("RpcSetParent", RpcTarget.Others, transform.parent == null ? "" : transform.parent.name);
		}
	}

	[PunRPC]
	void RpcSetParent(string newParent)
	{
		Debug.Log(newParent.Length > 0 ? "Setting parent" : "Unsetting Parent");
		if (photonView.IsMine)
			return;

		// GameObject.Find returns null when no object has that name, and .transform on it would
		// then fail, so a non-empty name must resolve on every receiver.
		Transform parent = newParent.Length > 0 ? GameObject.Find(newParent).transform : null;
		transform.parent = parent;
		Debug.Log("New parent : ", parent != null ? parent.gameObject : null);
	}

	private void FixedUpdate()
	{
		GetGround();
	}

	public bool isOnMovingPlatform => groundTag == "MovingPlatform";
	private void GetGround()
	{
		RaycastHit hit = new RaycastHit();

		// Casts up to 5 units along the player's local down, against the same layers used for
		// shooting.
		if (Physics.Raycast(new Ray(transform.position, -transform.up), out hit, 5f, PlayerController.ShootingLayerMask))
		{
			groundTag = hit.collider.tag;
			// On new ground the previous position starts at the ground's own, so the first step
			// measures no motion.
			if (groundCollider != hit.collider)
				groundPrevPos = hit.transform.position;

			groundCollider = hit.collider;
			// Example: if the platform moved from z = 0 to z = 0.1 since the last step,
			// groundVelocity is (0, 0, 0.1).
			groundVelocity = hit.transform.position - groundPrevPos;
			groundPrevPos = hit.transform.position;
		}
		else
		{
			groundTag = "Default";
			groundCollider = null;
		}
	}

	public void BeginReloadSFX()
	{
		// Restarts the sequence. Each later PlayNextReloadSFX call plays one more clip, and past
		// the end it only logs until this is called again.
		reloadSfxIndex = 0;
		PlayNextReloadSFX();
	}

	public void PlayNextReloadSFX()
	{
		if (reloadSfxIndex >= reloadSFXs.Length)
		{
			Debug.Log("Ran out of reload SFXs");
			return;
		}

		shortRangeSource.PlayOneShot(reloadSFXs[reloadSfxIndex], reloadVolumeMultiplier);
		reloadSfxIndex++;
	}

	public void PlayPickup(AudioClip sfx)
	{
		shortRangeSource.PlayOneShot(sfx);
	}


	public void Whoosh(bool closeCall)
	{
		shortRangeSource.PlayOneShot(closeCall ? closeCallWhoosh : furtherBulletWhoosh);
	}

	public void NewMag()
	{
		// Shows the magazine on the rifle and hides the copy in the hand.
		RifleMag.SetActive(true);
		HandMag.SetActive(false);
		shortRangeSource.PlayOneShot(magNewClip);
	}

	public void PlayCockSFX()
	{
		shortRangeSource.PlayOneShot(cockSFX.clip, cockSFX.volumeMultiplier);
	}

	public void PlayRollLand()
	{
		shortRangeSource.PlayOneShot(rollLandSFX.clip, rollLandSFX.volumeMultiplier);
	}

	public void PlayGotHitSfx()
	{
		// Picks a random entry; the int Random.Range excludes the upper bound, so every index
		// 0..Length-1 can come up.
		AudioClipEntry entry = gotHitSfx[UnityEngine.Random.Range(0, gotHitSfx.Length)];
		shortRangeSource.PlayOneShot(entry.clip, entry.volumeMultiplier);
		Debug.Log("On hit sfx");
	}

	public void PlayDeathSFX()
	{
		shortRangeSource.PlayOneShot(deathSFX.clip, deathSFX.volumeMultiplier);
	}

	public void PlaySlideSFX()
	{
		shortRangeSource.PlayOneShot(slideSFX.clip, slideSFX.volumeMultiplier);
	}

	public void PlayLaunchSFX()
	{
		shortRangeSource.PlayOneShot(launchSFX.clip, launchSFX.volumeMultiplier);
	}

	public void PlayGlideSFX()
	{
		shortRangeSource.PlayOneShot(glideSFX.clip, glideSFX.volumeMultiplier);
	}

	public void PlayDiveSFX()
	{
		shortRangeSource.PlayOneShot(diveSFX.clip, diveSFX.volumeMultiplier);
	}


	public void PlayHeadshotVoice()
	{
		shortRangeSource.PlayOneShot(headshotVoice.clip, headshotVoice.volumeMultiplier);
	}

	public void PlayDoubleKillVoice()
	{
		shortRangeSource.PlayOneShot(doubleKillVoice.clip, doubleKillVoice.volumeMultiplier);
	}

	public void PlayTripleKillVoice()
	{
		shortRangeSource.PlayOneShot(tripleKillVoice.clip, tripleKillVoice.volumeMultiplier);
	}

	public void PlayRespawnSFX()
	{
		shortRangeSource.PlayOneShot(respawnSFX.clip, respawnSFX.volumeMultiplier);
	}

	public void PlayWalkFootstep()
	{
		if (anim.GetBool("sliding"))
			return;

		if (anim.GetFloat("movingSpeed") > movingSpeedRunThreshold)
			return;

		FootstepClipsEntry footstepClips = GetFootstepClips();
		// Volume scales with the animator's movingSpeed; for example, multiplier 1 at speed 0.1
		// plays at 0.1.
		shortRangeSource.PlayOneShot(footstepClips.walkClips[UnityEngine.Random.Range(0, footstepClips.walkClips.Length)], footstepClips.walkVolumeMultiplier * anim.GetFloat("movingSpeed"));
	}

	public void PlayRunFootstep()
	{
		if (anim.GetBool("sliding"))
			return;

		if (anim.GetFloat("movingSpeed") < movingSpeedRunThreshold)
			return;

		FootstepClipsEntry footstepClips = GetFootstepClips();
		shortRangeSource.PlayOneShot(footstepClips.runClips[UnityEngine.Random.Range(0, footstepClips.runClips.Length)], footstepClips.runVolumeMultiplier * anim.GetFloat("movingSpeed")); 
	}

	public void PlaySquatFootstep()
	{
		if (anim.GetBool("sliding"))
			return;

		FootstepClipsEntry footstepClips = GetFootstepClips();

		// Squat steps have no speed threshold, only the sliding check.
		shortRangeSource.PlayOneShot(footstepClips.squatClips[UnityEngine.Random.Range(0, footstepClips.squatClips.Length)], footstepClips.squatVolumeMultiplier * anim.GetFloat("movingSpeed"));
	}

	/// <summary>
	/// Returns the first entry whose name equals groundTag, or entry 0 when none matches, so entry
	/// 0 acts as the default and the array must not be empty.
	/// </summary>
	private FootstepClipsEntry GetFootstepClips()
	{
		FootstepClipsEntry found = null;
		foreach (FootstepClipsEntry entry in footstepClipsEntries)
		{
			if (entry.name == groundTag)
			{
				found = entry;
				break;
			}
		}

		if (found == null)
			found = footstepClipsEntries[0];

		return found;
	}

	public void Hammer()
	{
		shortRangeSource.PlayOneShot(hammerClip);
	}

	public void PunchInit()
	{
		shortRangeSource.PlayOneShot(whooshClip);
	}

	public void ShowHealthBoostFX()
	{
		healthBoostVFX.Play();
		shortRangeSource.PlayOneShot(healthBoostSFX.clip, healthBoostSFX.volumeMultiplier);
	}

	public void ShowShieldBoostFX()
	{
		shieldBoostVFX.Play();
		shortRangeSource.PlayOneShot(shieldBoostSFX.clip, shieldBoostSFX.volumeMultiplier);
	}

	public void PlayLevelupVFX()
	{
		levelupFX.Play();
		shortRangeSource.PlayOneShot(levelUpSFX.clip, levelUpSFX.volumeMultiplier);
	}

	public void PlayXPupVFX()
	{
		xpGainFX.Play();
		shortRangeSource.PlayOneShot(xpgainSFX.clip, xpgainSFX.volumeMultiplier);
	}

	public void PlayPunchSlashVFX()
	{
		punchSlashVFX.Play();
	}

	public void PlayPunchFX(Vector3 point)
	{
		// The struck side faces the puncher.
		ShowImpactFX(point, -transform.forward);
	}

	private Coroutine compassMarkerRoutine;

	/// <summary>
	/// Shows the marker for 3 seconds; the caller stops any running copy first, so each new shot
	/// restarts the 3 seconds.
	/// </summary>
	private IEnumerator Coroutine_SetCompassMarker()
	{
		compassMarker.gameObject.SetActive(true);
		yield return new WaitForSeconds(3f);
		compassMarker.gameObject.SetActive(false);
	}

	/// <summary>
	/// With no impact, the shot targets a point 200 units along the main camera's forward, with a
	/// zero normal and an empty tag; receivers treat that empty tag as a miss and place no decal.
	/// </summary>
	public void FireFX(RaycastHit? impact = null)
	{
		if (impact == null)
			photonView.RPC("RpcFireFX", RpcTarget.All, Camera.main.transform.position + Camera.main.transform.forward * 200f, Vector3.zero, "");
		else
			photonView.RPC("RpcFireFX", RpcTarget.All, impact?.point, impact?.normal, impact?.collider.tag);

		// RpcFireFX runs on all clients, but only the owner reports hits, so each hit is applied
		// once.
		if (impact?.collider.tag == "Player" && photonView.IsMine)
		{
			Debug.Log("Shot player");
			HitBox hb = impact?.collider.GetComponent<HitBox>();
			if (hb != null)
				hb.OnHit(photonView.ViewID, impact?.point ?? transform.position, transform);
		}


		if (impact?.collider.tag == "BulletImpactReceiver" && photonView.IsMine)
		{
			BulletImpactReceiver bir = impact?.transform.GetComponent<BulletImpactReceiver>();
			bir.OnHit(impact?.point, impact?.normal, transform.position, photonView.ViewID);
		}
	}

	/// <summary>
	/// True when the first clip playing on animator layer 1 has "Aim" in its name.
	/// </summary>
	public bool aiming => anim.GetCurrentAnimatorClipInfo(1)[0].clip.name.Contains("Aim");

	[PunRPC]
	void RpcFireFX(Vector3 point, Vector3 normal, string tag)
	{
		StartCoroutine(shotFx(point, normal, tag));
	}

	IEnumerator shotFx(Vector3 point, Vector3 normal, string tag)
	{
		// Snaps into the Aiming state and waits 0.05 s so the effects start from the aim pose.
		if (!aiming)
		{
			anim.CrossFadeInFixedTime("Aiming", 0f);
			yield return new WaitForSeconds(0.05f);
		}

		AudioClip fireSfx = FireSFXs[UnityEngine.Random.Range(0, FireSFXs.Length)];

		// Shots within 0.05 s of the previous one skip the shot and shell sounds, but the time
		// still updates. Example: shots at 1.00, 1.03 and 1.06 play sound only at 1.00, because
		// each later gap is 0.03.
		if(Time.time - lastFireShotTime >= 0.05f)
		{
			longRangeSource.PlayOneShot(fireSfx);

			// Drop some shells if possible
			if (ShellDropSFXs.Length > 0)
				StartCoroutine(Coroutine_PlayDelayed(0.2f, ShellDropSFXs[UnityEngine.Random.Range(0, ShellDropSFXs.Length)]));
		}

		lastFireShotTime = Time.time;


		foreach (ParticleSystem system in MuzzleFlash.GetComponentsInChildren<ParticleSystem>())
			system.Play();

		Bullet bullet = Instantiate(bulletPrefab);
		SmokeTrail smokeTrail = Instantiate(smokeTrailPrefab);
		// OnCompleted destroys each tracer once it finishes drawing.
		bullet.Completed += OnCompleted;
		smokeTrail.Completed += OnCompleted;

		bullet.DrawLine(MuzzleFlash.transform.position, point, SettingsManager.instance.tracerSpeedSlider.value);
		smokeTrail.DrawLine(MuzzleFlash.transform.position, point, SettingsManager.instance.tracerSpeedSlider.value);

		// An empty tag is a miss and only checks for whooshes. A player hit shows blood and no
		// whoosh. Any other surface gets impact effects and then the whoosh check.
		if (tag == "")
			CheckForWhoosh(point);
		else
		{
			ImpactFX(tag, point, normal);
			if(tag != "Player")
				CheckForWhoosh(point);
		}

		// Remote shooters flash their compass marker on this client.
		if (!photonView.IsMine)
		{
			if (compassMarkerRoutine != null)
				StopCoroutine(compassMarkerRoutine);
			compassMarkerRoutine = StartCoroutine(Coroutine_SetCompassMarker());
			Debug.Log("Enemy fire");
		}

	}


	float lastFireShotTime;

	public AudioClip[] FireSFXs;
	public AudioClip[] ShellDropSFXs;

	/// <summary>
	/// For each other player, one within 5 units of the end point gets a close-call whoosh and the
	/// search ends. Otherwise the shot line is sampled every 2 units, and the first player within 1
	/// unit of a sample gets a far whoosh. Example: distance 10 checks indices 0..4, which are
	/// points 0, 2, 4, 6 and 8 units from the shooter. Players are checked in FindObjectsOfType
	/// order, so an earlier player found on the path ends the search before a later player near the
	/// end point is checked.
	/// </summary>
	private void CheckForWhoosh(Vector3 endPoint)
	{
		float distance = Vector3.Distance(transform.position, endPoint);
		PlayerNetwork[] allPlayers = FindObjectsOfType<PlayerNetwork>();
		bool hasFound = false;

		foreach (PlayerNetwork net in allPlayers)
		{
			if (net.transform == transform)
				continue; // Skip local player

			if (Vector3.Distance(net.transform.position, endPoint) < 5f)
			{
				net.Whoosh(true);
				return;
			}

			for (int index = 0; index < distance / 2; index++)
			{
				Vector3 pos = Vector3.Lerp(transform.position, endPoint, (float)index / distance * 2f);

				if (Vector3.Distance(net.transform.position, pos) < 1f)
				{
					net.Whoosh(false);
					hasFound = true;
					break;
				}
			}

			if (hasFound)
				break;
		}

		return;
	}

	IEnumerator Coroutine_PlayDelayed(float delay, AudioClip sfx)
	{
		yield return new WaitForSeconds(delay);
		// Shell-drop sounds play at half volume.
		shortRangeSource.PlayOneShot(sfx, 0.5f);
	}

	private void OnCompleted(object sender, EventArgs e)
	{
		// Handles both the bullet and the smoke trail.
		if (sender is TracerObject tracer)
			Destroy(tracer.gameObject);
	}

	/// <summary>
	/// The dissolve runs 100 steps of 0.03 s, taking the amount from 0 to 0.99. The fail-safe sets
	/// it back to 0 after 8 s whatever state it is in.
	/// </summary>
	public void Dissolve()
	{
		StartCoroutine(Coroutine_MaterializeFailSafe());
		StartCoroutine(Coroutine_Dissolve());
	}

	public void ResetDissolve()
	{
		StartCoroutine(Coroutine_Materialize());
	}

	IEnumerator Coroutine_Dissolve()
	{
		int steps = 100;
		m_renderer.material.SetFloat("_DissolveAmount", 0f);
		Debug.Log("Start dissolve");

		for (int i = 0; i < steps; i++)
		{
			float t = (float)i / (float)steps;
			m_renderer.material.SetFloat("_DissolveAmount", t);
			yield return new WaitForSeconds(0.03f);
		}
	}

	IEnumerator Coroutine_Materialize()
	{
		int steps = 100;

		// The owner's weapon is unset (-1) while materializing and set to slot 0 once done.
		if (photonView.IsMine)
			playerController.SetActiveWeapon(-1);

		m_renderer.material.SetFloat("_DissolveAmount", 1f);
		Debug.Log("Start dissolve");

		for (int i = 0; i < steps; i++)
		{
			float t = 1 - (float)i / (float)steps;
			m_renderer.material.SetFloat("_DissolveAmount", t);
			yield return new WaitForSeconds(0.03f);
		}

		// The loop ends at 0.01, so the amount is set to exactly 0 at the end.
		m_renderer.material.SetFloat("_DissolveAmount", 0f);
		if (photonView.IsMine)
			playerController.SetActiveWeapon(0);
	}

	IEnumerator Coroutine_MaterializeFailSafe()
	{
		yield return new WaitForSeconds(8f);
		m_renderer.material.SetFloat("_DissolveAmount", 0f);
	}

	void ImpactFX(string tag, Vector3 point, Vector3 normal)
	{
		if (tag == "Player")
		{
			ShowImpactFX(point, normal);
			return;
		}

		// Hits on a BulletImpactReceiver get no decal here; the owner calls its OnHit in FireFX.
		if (tag == "BulletImpactReceiver")
			return;

		// The decal's up axis is turned to the surface normal, and it is moved 0.01 along it to
		// sit just off the surface.
		Transform hole = ObjectsPool.instance.Spawn(bulletHole, point, Quaternion.FromToRotation(Vector3.up, normal), 10f, false).transform;
		hole.position += hole.up * 0.01f;
	}

	public void ShowImpactFX(Vector3 position, Vector3 normal)
	{
		Transform splash = ObjectsPool.instance.Spawn(bloodSplash, position, Quaternion.FromToRotation(Vector3.up, normal), 3f, false).transform;
		splash.position += splash.up * 0.01f;
	}

	public void ShowDamageNumber(Vector3 position, float damage)
	{
		StartCoroutine(CoroutineShowDamageNumber(position, damage));
	}

	IEnumerator CoroutineShowDamageNumber(Vector3 position, float damage)
	{
		yield return new WaitForSeconds(0.2f);
		DamageNumber num = damageNumber.Spawn(position, damage);
		// Numbers spawned at exactly the same position share a spam group.
		num.spamGroup = position.ToString();
		float dist = Vector3.Distance(Camera.main.transform.position, position);

		// Example: 25 units from the camera gives sqrt(25) × 0.25 = 1.25.
		num.SetScale(Mathf.Sqrt(dist) * dmgFXScale);
	}

	public void EmptyFire()
	{
		if (emptyFireSFXs.Length == 0)
			return;

		shortRangeSource.PlayOneShot(emptyFireSFXs[UnityEngine.Random.Range(0, emptyFireSFXs.Length)]);
	}
}

/// <summary>
/// The name is matched against the ground collider's tag; the volume multipliers are also scaled by
/// the animator's movingSpeed.
/// </summary>
[Serializable]
public class FootstepClipsEntry
{
	public string name;
	public AudioClip[] walkClips;
	public AudioClip[] runClips;
	public AudioClip[] squatClips;

	public float walkVolumeMultiplier = 1f;
	public float runVolumeMultiplier = 1f;
	public float squatVolumeMultiplier = 1f;
}

[Serializable]
public class AudioClipEntry
{
	public AudioClip clip;

	/// <summary>
	/// Passed to PlayOneShot as its volume scale.
	/// </summary>
	[Range(0f, 2f)]
	public float volumeMultiplier = 1f;
}
