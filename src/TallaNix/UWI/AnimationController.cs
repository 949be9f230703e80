using UnityEngine;

namespace TallaNix.UWI
{
    /// <summary>
    /// Used to play pre-defined animations on an animator.
    /// </summary>
    public class AnimationController : MonoBehaviour
    {
        /// <summary>
        /// Null when the object has no Animator; every method then does nothing.
        /// </summary>
        Animator animCont;

        void Awake()
        {
            //Get necessary cached components
            animCont = GetComponent<Animator>();
            // The animator stays off from Awake, so no default state plays before Play or
            // SetTrigger turns it on.
            if (animCont != null) animCont.enabled = false;     //Disable animator until someone else calls Play()
        }

        /// <summary>
        /// Play specific animation immediately.
        /// </summary>
        /// <param name="name">Name of animation to play(must be valid).</param>
        public void Play(string name)
        {
            //Early exit if reference is null
            if (animCont == null) return;

            //Activate animator component; this may seem redundant, but is necessary if Play() is called after disabling or by a SendMsg source
            animCont.enabled = true;

            //Play desired animation
            animCont.Play(name, 0);
        }

        /// <summary>
        /// Like Play, but sets a trigger parameter, so whether a transition happens depends on the
        /// controller's conditions.
        /// </summary>
        public void SetTrigger(string name)
        {
            //Early exit if reference is null
            if (animCont == null) return;

            Debug.Log("sasa");
            //Activate animator component; this may seem redundant, but is necessary if Play() is called after disabling or by a SendMsg source
            animCont.enabled = true;

            //Play desired animation
            animCont.SetTrigger(name);
        }

        public void StopAnimator()
        {
        }
    }
}
