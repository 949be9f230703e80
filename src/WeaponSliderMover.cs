using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WeaponSliderMover : MonoBehaviour
{
    public Vector3 dif;
    public float speed = 1;
    public float delay = 0.5f;
    float a;

    PlayerController playerController;
    Vector3 defPos;

    void Awake()
    {
        this.defPos = transform.localPosition;
        this.playerController = transform.root.GetComponent<PlayerController>();
        // Starting at 360 keeps Update idle until PlayOneShot resets the angle.
        this.a = 360f;
    }

    void Update()
    {
        if (this.a > 180) { return; }

        this.a += Time.deltaTime * speed;

        // Over 0 to 180 degrees the offset reaches dif at 90 and returns to defPos at 180, where a
        // last step past 180 ends. At speed 1 that takes 180 s.
        transform.localPosition = defPos + dif * Mathf.Sin(Mathf.Min(a, 180) * Mathf.Deg2Rad);
        playerController.UpdateWeapon();
    }

    public void PlayOneShot()
    {
        StartCoroutine(Coroutine_playOneShot());
    }

    IEnumerator Coroutine_playOneShot()
    {
        
        // The cock sound and the motion both start after delay.
        yield return new WaitForSeconds(delay);
        playerController.playerFX.PlayCockSFX();

        a = 0;
    }
}
