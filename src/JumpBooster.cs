/*
 * A trigger pad that gives a jump boost to a player who enters it, with a cooldown counted in
 * frames.
 */
using UnityEngine;

public class JumpBooster : MonoBehaviour
{
    public float boost = 100;
    int counter = 0;

    void Update()
    {
        if (counter > 0)
        {
            counter--;
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (counter > 0)
        {
            return;
        }

        Debug.Log(other.tag);

        if (other.tag == "Player")
        {
            if (other.GetComponent<PlayerController>() != null)
            {
                other.GetComponent<PlayerController>().OnJumpBoost(boost);
                // Blocks further boosts for 100 Update calls, so the cooldown's real length
                // depends on frame rate.
                counter = 100;
                Debug.Log("Boost the player");
            }
            else if (other.transform.root.GetComponent<PlayerController>() != null)
            {
                other.transform.root.GetComponent<PlayerController>().OnJumpBoost(boost);
                counter = 100;
                Debug.Log("Boost the player");
            }
        }
    }
}
