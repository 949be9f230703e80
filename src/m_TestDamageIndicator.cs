/*
 * After a random whole-second delay from 0 to 7, calls m_DamageIndicatorParent.m_CreateIndicator
 * for this transform unless m_CheckInSight returns true, then schedules the object's destruction.
 */
using UnityEngine;

public class m_TestDamageIndicator : MonoBehaviour
{
    [SerializeField] float m_DestoryTimer = 20;
    // Start is called before the first frame update
    void Start()
    {
        Invoke(nameof(RegisterIndicator), Random.Range(0, 8));
    }

    void RegisterIndicator()
    {
        if (!m_DamageIndicatorParent.m_CheckInSight(transform))
        {
            m_DamageIndicatorParent.m_CreateIndicator(transform);
        }
        Destroy(gameObject, m_DestoryTimer);
    }
}
