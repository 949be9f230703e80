// Stand-in for Animation Rigging's UnityEngine.Animations.Rigging.Rig (a rig layer's blend weight).
namespace UnityEngine.Animations.Rigging
{
    public class Rig : MonoBehaviour
    {
        [SerializeField] float m_Weight = 1f;

        // How much the rig's constraints override the animation, 0 to 1.
        public float weight { get { return m_Weight; } set { m_Weight = Mathf.Clamp01(value); } }
    }
}
