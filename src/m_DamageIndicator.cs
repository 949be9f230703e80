/*
 * Runs one on-screen damage arrow, aimed using the player and a target transform.
 * RegisterIndicator stores both, plus an unregister callback, and starts two coroutines. One
 * coroutine re-aims the arrow every frame. The other fades the arrow in, holds it, then fades it
 * out before calling the callback and destroying the object. RestartIndicator resets the hold, so
 * a repeated hit keeps the arrow showing.
 */
using System;
using System.Collections;
using UnityEngine;

public class m_DamageIndicator : MonoBehaviour
{
    private const float m_MaxTimer = 8f;

    private float m_Timer = m_MaxTimer;

    public CanvasGroup m_CanvasGroup;

    public RectTransform m_RectTransform;

    private Quaternion m_TargetRotation = Quaternion.identity;

    private Vector3 m_TargetPosition = Vector3.zero;

    private Transform m_Player;

    public Transform m_Target { get; protected set; }

    private IEnumerator Indicator_Countdown;

    private Action m_UnregisterAction;

    public void RegisterIndicator(Transform _target, Transform _player, Action _unRegisterAction)
    {
        m_Target = _target;
        m_Player = _player;
        m_UnregisterAction = _unRegisterAction;
        StartCoroutine(RotateTowardsTarget());
        StartIndicatorTimer();
    }

    private IEnumerator RotateTowardsTarget()
    {
        while (enabled)
        {
            // If the target is gone, the last known position is kept, so the arrow keeps aiming at
            // where the target was.
            if (m_Target != null)
            {
                m_TargetPosition = m_Target.position;
                m_TargetRotation = m_Target.rotation;
            }

            Vector3 direction = m_Player.position - m_TargetPosition;
            m_TargetRotation = Quaternion.LookRotation(direction);
            // The look rotation's y component is negated into z, which gives a roll in the UI
            // plane; the player's own yaw is then applied on top.
            m_TargetRotation.z = -m_TargetRotation.y;
            m_TargetRotation.x = 0f;
            m_TargetRotation.y = 0f;
            Vector3 euler = new Vector3(0f, 0f, m_Player.eulerAngles.y);
            m_RectTransform.localRotation = m_TargetRotation * Quaternion.Euler(euler);
            yield return null;
        }
    }

    private void StartIndicatorTimer()
    {
        if (Indicator_Countdown != null)
        {
            StopCoroutine(Indicator_Countdown);
        }

        Indicator_Countdown = IndicatorCountdownBegin();
        StartCoroutine(Indicator_Countdown);
    }

    private IEnumerator IndicatorCountdownBegin()
    {
        while (m_CanvasGroup.alpha < 1f)
        {
            m_CanvasGroup.alpha += 4f * Time.deltaTime;
            yield return null;
        }

        // After a fade-in at 4 alpha per second (about 0.25 s), eight one-second waits hold the
        // arrow for about 8 s, then it fades out at 2 per second.
        while (m_Timer > 0f)
        {
            m_Timer -= 1f;
            yield return new WaitForSeconds(1f);
        }

        while (m_CanvasGroup.alpha > 0f)
        {
            m_CanvasGroup.alpha -= 2f * Time.deltaTime;
            yield return null;
        }

        m_UnregisterAction();
        Destroy(gameObject);
    }

    public void RestartIndicator()
    {
        // When alpha is already 1 the fade-in is skipped, so the arrow holds for another 8
        // seconds.
        m_Timer = m_MaxTimer;
        StartIndicatorTimer();
    }
}
