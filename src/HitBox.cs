/*
 * Links a body-part collider to the PlayerNetwork on its root, registering itself on Awake and
 * forwarding hits with its type and the shooter's distance.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
    public HitBoxType type;
    public PlayerNetwork player;

    void Awake()
    {
        player = transform.root.GetComponent<PlayerNetwork>();
        player.RegisterHitbox(this);
        GetComponent<Collider>().tag = "Player";
    }

    public void OnHit(int pid, Vector3 point, Transform shooter)
    {
        player.OnHit(pid, type, point, Vector3.Distance(point, shooter.position));
    }

    public void OnPunched(int pid, Vector3 point, Transform shooter)
    {
        // Punches pass a flat 10 damage instead of this hitbox's type.
        player.OnHit(pid, 10f, point, Vector3.Distance(point, shooter.position));
    }
}
