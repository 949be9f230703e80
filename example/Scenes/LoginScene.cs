// The host's build of a scene: the objects and wiring the editor scene would hold.
using UnityEngine;

namespace GameExample
{
    public static class LoginScene
    {
        public static void Build()
        {
        }
    }
}
