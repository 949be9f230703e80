using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TallaNix.UWI
{
    /// <summary>
    /// Screen-space arrow for one CenterTrackWorldMarker. It turns toward the target, fades by
    /// distance and, when a disable type is set, removes itself and hides or destroys its marker
    /// after destroyTime.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class CenterTrackMarkerUI : MonoBehaviour
    {
        /// <summary>
        /// Reference to the component responsible for rendering the icon on screen
        /// </summary>
        public Image IconImage;

        CenterTrackWorldMarker worldMarker;
        CanvasGroup canvasGroup;

        bool farAway = false;

        Camera mainCam;

        Vector3 targetPos;
        float distance;

        bool disabling;
        float destroyTime;

        GameObject g;
        void OnDisable()
        {
        }
        private void Start()
        {
            // Subscribed in Start and removed in OnDestroy, so mainCam follows camera switches
            // while this UI lives. OnDestroy also removes the helper object g.
            UltimateWaypointIndicator.Instance.OnCameraChange += CameraChange;
        }

        private void OnDestroy()
        {
            UltimateWaypointIndicator.Instance.OnCameraChange -= CameraChange;
            Destroy(g);
        }

        void CameraChange(Camera cam)
        {
            mainCam = cam;
        }
        public void SetMarker(CenterTrackWorldMarker marker)
        {
            worldMarker = marker;
            
            // SetMarker must run before the first Update, because Update, FarUpdateUI and UpdateUI
            // all read worldMarker and canvasGroup.
            canvasGroup = GetComponent<CanvasGroup>();

            // g is a helper object under the same parent that UpdateUI moves to the target's
            // screen point each frame.
            g = new GameObject("Test");
            g.transform.parent = this.transform.parent;

            // destroyTime is counted down on this local copy, so the shared property keeps its
            // value.
            destroyTime = worldMarker.centerTrackProperties.destroyTime;
        }


        /// <summary>
        /// Checks every 0.1 s while the target is far. Update skips all drawing until the distance
        /// is back within MaxDistance plus maxDisFadingTime.
        /// </summary>
        IEnumerator FarWaypointDelay()
        {

            while (farAway)
            {
                yield return new WaitForSeconds(0.1f);

                farAway = distance > worldMarker.centerTrackProperties.MaxDistance + worldMarker.centerTrackProperties.maxDisFadingTime;
            }
        }

        void FarUpdateUI()
        {
            if (worldMarker.centerTrackProperties.UnlimitedDistance == false)
            {
                float maxOutDist = worldMarker.centerTrackProperties.maxDisFadingTime;
                // The fade band width is kept within 0.1 to 100, so a zero maxDisFadingTime still
                // fades over 0.1 units.
                maxOutDist = Mathf.Clamp(maxOutDist, 0.1f, 100);

                if (distance > worldMarker.centerTrackProperties.MaxDistance)
                {
                    if (distance <= worldMarker.centerTrackProperties.MaxDistance + maxOutDist)
                    {
                        //Close Out of distance case
                        float minDis = worldMarker.centerTrackProperties.MaxDistance;
                        // With MaxDistance 20 and a band of 10, distances from 20 to 30 map to
                        // alpha 1 down to 0.
                        float maxDis = minDis + maxOutDist;

                        if (canvasGroup.alpha > 0.2f)     //adjust for visibility between 0.0 - 0.2
                        {
                            //This remaps the value of distance from 0.0 - 1.0 and inverse because this is for calculating fading out,
                            //so if distance is closer to the min, value will be closer to 1.0 and vice versa.
                            //ex. distance is: 10 maxOutDist is: 10 min is: 20, max is: 30 - 10 is closer to 20 so, value will be closer to 1.0
                            canvasGroup.alpha = UltimateWaypointIndicator.RemapValue(distance, minDis, maxDis, 1, 0);
                        }
                    }
                    else
                    {
                        //Very far out, disable.
                        farAway = true;
                        // Hides the arrow at once and stops drawing; the coroutine clears farAway
                        // once the target comes back in range.
                        canvasGroup.alpha = 0;
                        StartCoroutine(FarWaypointDelay());
                        return;
                    }
                }
                else
                {
                    //IN distance case
                    canvasGroup.alpha = 1;
                }
            }
        }
        // Update is called once per frame
        void Update()
        {
            //Destroy this image if the world marker is deleted
            if (worldMarker == null)
            {
                Destroy(this.gameObject);
                return;
            }

            // With a disable type set, the countdown runs once. After Disable starts, Update
            // returns early so the fade-out is not overwritten.
            if(worldMarker.centerTrackProperties._disableType != CenterTrackMarkerProperties.DisableType.none)
            {
                if (!disabling)
                {
                    destroyTime -= Time.deltaTime;
                    if (destroyTime <= 0)
                    {
                        // Disable sets disabling before its first yield, so this starts it only
                        // once.
                        StartCoroutine(Disable());
                    }
                }
                else
                {
                    return;
                }
            }

            // Until mainCam is known, distance and targetPos keep their last values, which are
            // zero at first.
            if (mainCam != null)
            {
                distance = Vector3.Distance(worldMarker.transform.position, mainCam.transform.position);
                targetPos = worldMarker.transform.position;
            }

            if (farAway)
            {
                return;
            }

            // The distance fade runs before UpdateUI, and UpdateUI may override alpha with the
            // screen-space fade.
            FarUpdateUI();

            //Set the actual position, rotation, size, etc. of the UI
            UpdateUI();

        }

        void UpdateUI()
        {
            //UI Icon's type
            if (mainCam == null)
                mainCam = UltimateWaypointIndicator.Instance.mainCam;

            // A null Icon leaves the current sprite in place.
            if (IconImage.sprite != worldMarker.centerTrackProperties.Icon && worldMarker.centerTrackProperties.Icon != null)
                IconImage.sprite = worldMarker.centerTrackProperties.Icon;

            //UI Icon Color
            IconImage.color = worldMarker.centerTrackProperties.IconColor;

            //Set UI Icon's Scale
            IconImage.transform.localScale = Vector3.one * (worldMarker.centerTrackProperties.IconSize);

            //Set UI Icon's rotation along the Z axis (2D rotation)
            IconImage.transform.localEulerAngles = new Vector3(0, 0, worldMarker.centerTrackProperties.IconRotation);

            //Set UI Icon's distance from the indicator origin(from the middle)
            IconImage.transform.localPosition = new Vector3(0, worldMarker.centerTrackProperties.IconDistance * 100, 0);


            //Calculate direction of waypoint UI relative to the center of the screen

            //Controls the distance of the waypoint UI relative to the center of the screen

            Vector2 disPos = mainCam.WorldToScreenPoint(targetPos);
            g.transform.position = disPos;
            // dir runs from the target's screen point to this arrow.
            Vector2 dir = (Vector2)transform.position - disPos;

            // Flattened to the horizontal plane so camera pitch does not affect the front, behind
            // and side tests.
            Vector3 toTarget = (worldMarker.transform.position - mainCam.transform.position);
            toTarget.y = 0;
            toTarget.Normalize();

            Vector3 camForward = mainCam.transform.forward;
            camForward.y = 0;
            camForward.Normalize();

            float dot = Vector3.Dot(camForward, toTarget);

            float dotLeft = Vector3.Dot(-mainCam.transform.right, toTarget);
            float dotRight = Vector3.Dot(mainCam.transform.right, toTarget);

            // Screen points of targets behind the camera come out mirrored. When the target is
            // behind or nearly beside the camera (dot below 0.1), the sign of dir.x is set from
            // the side the target lies on.
            if (dot < 0.1)
            {
                if(dotLeft < dotRight)
                {
                    dir.x = -Mathf.Abs(dir.x);
                }
                else
                {
                    dir.x = Mathf.Abs(dir.x);
                }
            }

            //Direction(x, y) to angle(rads) ==> Mathf.Atan2(y, x)==> to deg multiply by Mathf.Rad2Deg

            //Compute direction as angle-axis, relative to UP vector(This is for letting Waypoint UI up arrow direction the waypoint target)
            Quaternion newRot = Quaternion.LookRotation(dir, Vector3.forward);

            //Discard X and Y axis(we're looking for a direction 2D)
            newRot = new Quaternion(0, 0, newRot.z, newRot.w);

            //Lerp between current rotation and computed rotation, over time
            transform.rotation = Quaternion.Lerp(transform.rotation, newRot, Time.deltaTime * 50);

            //Calculates the distance between the Waypoint UI and the main indicator and fades it.
            float displayDis = Vector3.Distance(disPos, this.transform.position);

            float startFade = worldMarker.centerTrackProperties.fadeDistance_UI;
            float fadeSmoothing = worldMarker.centerTrackProperties.fadeSmoothing_UI;
            // The clamp keeps the remap range from collapsing to zero width.
            fadeSmoothing = Mathf.Clamp(fadeSmoothing, 0.1f, 1000);
            // The screen fade applies only when fadeDistance_UI is positive, the target is within
            // MaxDistance and in front (dot > 0); otherwise alpha keeps the value FarUpdateUI set.
            if (startFade > 0 && distance < worldMarker.centerTrackProperties.MaxDistance)
            {
                if(dot > 0)
                {
                    float minIn = startFade;
                    float maxIn = minIn + fadeSmoothing;
                    // With startFade 50 and smoothing 100, a screen distance of 50 to 150 maps to
                    // alpha 0 to 1.
                    canvasGroup.alpha = UltimateWaypointIndicator.RemapValue(displayDis, minIn, maxIn, 0, 1);
                }
                    
            }
        }

        
        IEnumerator Disable()
        {
            disabling = true;
            // Alpha drops by 10 per second, so from 1 it reaches 0.1 in about 0.09 s.
            while (canvasGroup.alpha > 0.1)
            {
                canvasGroup.alpha -= Time.deltaTime * 10f;
                yield return new WaitForEndOfFrame();
            }

            // Disable hides the world marker and Destroy removes it; this UI is destroyed either
            // way.
            if(worldMarker.centerTrackProperties._disableType == CenterTrackMarkerProperties.DisableType.Disable)
            {
                worldMarker.gameObject.SetActive(false);
            }
            else
            {
                Destroy(worldMarker.gameObject);
            }
            Destroy(this.gameObject);
        }
    }
}
