/*
 * Keeps at most one damage indicator per target under this HUD object: a new hit on a tracked
 * target restarts its indicator instead of adding another. The static calls use the most recently
 * awakened instance, so one must exist before they run. Each indicator removes its own dictionary
 * entry through the callback passed at registration.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The HUD object that holds the damage indicators: one m_DamageIndicator per target, pointing at
/// it from the local player.
/// </summary>
public class m_DamageIndicatorParent : MonoBehaviour
{
    private static m_DamageIndicatorParent instance;

    public m_DamageIndicator m_IndicatorPrefab;

    private Dictionary<Transform, m_DamageIndicator> m_Indicators = new Dictionary<Transform, m_DamageIndicator>();

    private void Awake()
    {
        instance = this;
    }

    public static bool m_CheckInSight(Transform target)
    {
        Vector3 point = Camera.main.WorldToScreenPoint(target.position);
        // z > 0 rejects points behind the camera, which project to mirrored screen positions that
        // would otherwise pass the bounds check.
        return point.z > 0f && point.x >= 0f && point.x <= Screen.width && point.y >= 0f && point.y <= Screen.height;
    }

    public static void m_CreateIndicator(Transform target)
    {
        m_DamageIndicator indicator;
        if (instance.m_Indicators.TryGetValue(target, out indicator))
        {
            indicator.RestartIndicator();
            return;
        }

        Transform player = PlayerController.localPlayer.transform;

        indicator = Instantiate(instance.m_IndicatorPrefab, instance.transform);
        instance.m_Indicators.Add(target, indicator);
        indicator.RegisterIndicator(target, player, () => instance.m_Indicators.Remove(target));
    }
}
