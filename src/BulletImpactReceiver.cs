/*
 * Pushes a networked rigidbody when it is shot, with force scaled by the shooter's distance and a
 * settings slider. Only the owning client applies the force; other clients forward it by RPC. Slow
 * bodies turn kinematic, and collisions with a player report damage credited to the last shooter.
 */
using UnityEngine;
using Photon.Pun;
using System.Linq;

public class BulletImpactReceiver : MonoBehaviourPunCallbacks
{
	public bool isActive = true;
    public float impactMultiplier = 1f;
    private float dev_impactMultiplier = 1f;
    public float maxDist = 20f;
    public float freezeVelocity = 0.1f;

    Rigidbody rb;
    public bool constraintY;
    public float curVelocity;

    int playerId;

    void Awake()
    {
	    transform.tag = "BulletImpactReceiver";
        rb = GetComponent<Rigidbody>();
    }
    
    void Start()
    {
	    SettingsManager.instance.OnSettingsChanged.AddListener(OnSettingsChanged);
	    OnSettingsChanged();
    }

    private void OnSettingsChanged()
    {
	    dev_impactMultiplier = SettingsManager.instance.ballBounceSlider.value;
    }

    public void OnHit(Vector3? point, Vector3? normal, Vector3 shooterPos, int shooterId)
    {
        if (!isActive)
            return;

        // The body is woken before the null check, so a hit without a point or normal still makes
        // it non-kinematic.
        rb.isKinematic = false;

        if (!point.HasValue || !normal.HasValue)
            return;

        float dist = Vector3.Distance(shooterPos, point.Value);
        // Force grows as distance shrinks: with maxDist 20, a hit from 10 units doubles it and a
        // hit from 40 units halves it.
        Vector3 force = normal.Value * (dev_impactMultiplier * impactMultiplier * (maxDist / dist));
        if (constraintY)
            force = new Vector3(force.x, 0, force.z);
        if (photonView.IsMine)
            OnImpact(point.Value, force, shooterId);
        else
            photonView.RPC("RpcOnImpact", RpcTarget.All, point, force, shooterId);
    }

    private void Update()
    {
        curVelocity = rb.linearVelocity.sqrMagnitude;
        // freezeVelocity is compared with the squared speed, so 0.1 means roughly 0.32 units per
        // second.
        if (rb.linearVelocity.sqrMagnitude < freezeVelocity && !rb.isKinematic)
            rb.isKinematic = true;
    }

    [PunRPC]
    void RpcOnImpact(Vector3 point, Vector3 force, int id)
    {
        if (photonView.IsMine)
            OnImpact(point, force, id);
    }

    void OnImpact(Vector3 point, Vector3 force, int id)
    {
        rb.isKinematic = false;
        rb.AddForceAtPosition(force, point);
        playerId = id;
    }

    void OnCollisionEnter(Collision collision)
    {
        Debug.Log("Pool ball collided with " + collision.collider.name);
        if (collision.collider.tag == "Player")
        {
            rb.AddForce(-collision.impulse, ForceMode.Impulse);
            // Damage is the ball's speed clamped to 20..50.
            collision.transform.root.GetComponent<PlayerNetwork>().OnHit(playerId, Mathf.Clamp(rb.linearVelocity.magnitude, 20, 50), collision.transform.position, 0f);
        }
    }
}
