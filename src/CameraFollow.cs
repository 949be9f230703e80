/*
 * An orbit camera for the player. In LateUpdate, mouse input turns the yaw x and the pitch y.
 * UpdateFrame runs in whichever of Update, LateUpdate or FixedUpdate UpdateType picks, and places
 * the camera at distance behind target along that rotation. It then adds eased offsets for the
 * settings sliders, gliding, crouching, speed-based zoom and FOV, aiming and steep pitch. It pulls
 * the camera in where a linecast from the target hits obstacleLayerMask, and adds a fading shake.
 * Pause, Resume and Shake act on the static instance that Awake sets. UpdateFrame does nothing
 * while target is null.
 */
using Cinemachine;
using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    /// <summary>
    /// Awake assigns both camera and instance, so only the CameraFollow that woke last can be
    /// reached through them.
    /// </summary>
    public static Camera camera;
    public UpdateFrameType UpdateType;
    public Transform target;
    public PlayerController playerController;
    public Vector2 offset;
    public Vector2 gliding_offset;
    public float crouchOffset = 2f;

    public float yMinLimit;
    public float yMaxLimit;
    public float xSpeed;
    public float ySpeed;
    public float lookSensitivity;
    public float x;
    public float y;

    public float distance = 3;
    public float aimingFovIncrease = -20;
    public float aimingDistanceIncrease = -2;
    public float movingFovIncrease = 10;
    public float movingZoomDist = 1;

    public bool isAiming = false;

    [Header("Moving effects")]
    public float movingShakeIntensity;

    public float movingEffectsSpeed = 0.4f;

    private float defaultFov;
    public static CameraFollow instance;
    public LayerMask obstacleLayerMask;
    [Range(0, 1)]
    public float obstacleAvoidanceInterpolation = 1;

    public float movingEffectsThershold = 30f;
    public float currentTargetSpeed = 0;
    private bool isPaused;
    private Vector3 targetLastPos;
    private float movingEffectOffsetY;
    private float obstacleOffsetY;

    public float pitchZoomThreshold = -25;
    public float pitchZoomDist = 1.5f;
    private float pitchZoom;

    public Transform LookAtTargetOnBegin;

    private float m_obstacleZoomDist;
    private float def_dist;
    private int frameSkipFix;
    private float m_crouchOffset;

    public int shakeIndex;
    private float shakeIntensity;
    /// <summary>
    /// A shake lasts this many UpdateFrame calls and fades linearly over them.
    /// </summary>
    private const int SHAKE_FRAMES = 25;

    private Vector3 m_offset;

    private void Awake()
    {
        instance = this;
        isPaused = false;
        // The default FOV and distance are captured once here. The FOV and distance effects always
        // ease back toward these values.
        defaultFov = Camera.main.fieldOfView;
        def_dist = distance;
        camera = GetComponent<Camera>();
    }

    // Start is called before the first frame update
    private void Start()
    {
        // Settings are read once at start and again after every change.
        SettingsManager.instance.OnSettingsChanged.AddListener(OnSettingsChanged);
        OnSettingsChanged();
    }

    private void OnSettingsChanged()
    {
        lookSensitivity = PlayerPrefs.GetFloat(SettingsManager.LOOKSENS_PREF_KEY);
        movingFovIncrease = SettingsManager.instance.cameraFovSlider.value;
    }

    private float prevDistance;

    private void Update()
    {
        if (UpdateType == UpdateFrameType.Update)
        {
            UpdateFrame();
        }
    }

    private void LateUpdate()
    {
        if (!isPaused && !UIManager.isPaused)
        {
            var prev = x;

            // Horizontal mouse movement adds to yaw and vertical movement subtracts from pitch, so
            // moving the mouse up tilts the view up.
            x += Input.GetAxis("Mouse X") * xSpeed * 0.02f * this.lookSensitivity;
            y -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f * this.lookSensitivity;

            // The yaw change for this frame is reported to the UI.
            UIManager.instance.SetLookSpeed(x - prev);
        }

        // Moves 10% of the way to the goal each frame. With def_dist 3 and aimingDistanceIncrease
        // -2, distance approaches 1 while aiming and 3 otherwise.
        distance = Mathf.Lerp(distance, isAiming ? (def_dist + aimingDistanceIncrease) : def_dist, 0.1f);

        if (UpdateType == UpdateFrameType.Late)
        {
            UpdateFrame();
        }
    }

    private void FixedUpdate()
    {
        if (UpdateType == UpdateFrameType.Fixed)
        {
            UpdateFrame();
        }
    }

    public static void Pause()
    {
        instance.isPaused = true;
    }

    public static void Resume()
    {
        instance.isPaused = false;
    }

    public void SetTarget(Transform newTarget)
    {
        target = newTarget;

        // Picks the starting yaw from which side of LookAtTargetOnBegin the target is on along z.
        // It uses -180 when the target lies farther along z, and 0 otherwise.
        if (newTarget.position.z > LookAtTargetOnBegin.position.z)
        {
            x = -180;
        }
        else
        {
            x = 0;
        }

        // The PlayerController comes from the target's root object. UpdateFrame reads it for
        // gliding and crouching, so it must exist there.
        playerController = target.root.GetComponent<PlayerController>();
    }

    void UpdateFrame()
    {
        // While the chat is being typed in, the camera keeps its last pose and the cursor is left
        // alone.
        if (ChatManager.isTyping == true)
        {
            return;
        }

        if (target == null)
        {
            return;
        }

        Vector3 mousePosition = Input.mousePosition;
        // dpiScale stays 1 up to 200 dpi and is dpi/200 above that. For example, 400 dpi gives 2.
        float dpiScale = 1;
        if (Screen.dpi < 1)
        {
            dpiScale = 1;
        }
        if (Screen.dpi < 200)
        {
            dpiScale = 1;
        }
        else
        {
            dpiScale = Screen.dpi / 200f;
        }

        // When the pointer is inside a top-left region the whole frame is skipped. That region is
        // 380 by 250 pixels at scale 1, and 760 by 500 at scale 2.
        if (mousePosition.x < 380 * dpiScale && Screen.height - mousePosition.y < 250 * dpiScale)
        {
            return;
        }

        Cursor.visible = UIManager.isPaused;
        Cursor.lockState = UIManager.isPaused ? CursorLockMode.None : CursorLockMode.Locked;

        var currentFov = 0f;

        // Above movingEffectsThershold, the FOV widens by movingFovIncrease and the camera moves
        // forward by movingZoomDist, both eased by movingEffectsSpeed.
        if (currentTargetSpeed > movingEffectsThershold)
        {
            currentFov = movingFovIncrease;
            movingEffectOffsetY = Mathf.Lerp(movingEffectOffsetY, movingZoomDist, movingEffectsSpeed);
        }
        else
        {
            currentFov = 0;
            movingEffectOffsetY = Mathf.Lerp(movingEffectOffsetY, 0, movingEffectsSpeed);
        }

        obstacleOffsetY = Mathf.Lerp(obstacleOffsetY, m_obstacleZoomDist, movingEffectsSpeed * 5);

        // Aiming replaces the speed-based FOV change, and the FOV eases 1.7 times faster while
        // aiming.
        if (isAiming)
        {
            currentFov = aimingFovIncrease;
        }

        Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, defaultFov + currentFov, movingEffectsSpeed * (isAiming ? 1.7f : 1f));

        this.y = ClampAngle(this.y, this.yMinLimit, this.yMaxLimit);
        Quaternion rotation = Quaternion.Euler(this.y, this.x, 0);
        // This is the orbit point, distance behind the target along the rotation. With zero
        // rotation and distance 3, it lies 3 units along world -z from the target.
        Vector3 position = rotation * new Vector3(0.0f, 0.0f, -this.distance) + target.transform.position;

        // When pitch drops below pitchZoomThreshold, the camera eases pitchZoomDist forward.
        pitchZoom = Mathf.Lerp(pitchZoom, y < pitchZoomThreshold ? pitchZoomDist : 0f, movingEffectsSpeed);

        Vector3 settingsOffset = Vector3.zero;
        if (SettingsManager.instance != null)
        {
            settingsOffset = new Vector3(SettingsManager.instance.cameraOffsetXSlider.value, SettingsManager.instance.cameraOffsetYSlider.value);
        }

        // The offset eases 5% per frame toward the gliding or normal offset plus the settings
        // sliders. Its x shifts the camera sideways, and its y moves it forward.
        m_offset = Vector3.Lerp(m_offset, (Vector3)(playerController.m_isGliding ? gliding_offset : offset) + settingsOffset, 0.05f);
        position += transform.right * m_offset.x;
        position += transform.forward * (m_offset.y + movingEffectOffsetY + obstacleOffsetY + pitchZoom);
        position += transform.up * -m_crouchOffset;

        // The crouch offset is eased after it has been applied, so a change shows from the next
        // frame.
        m_crouchOffset = Mathf.Lerp(m_crouchOffset, playerController.crouched ? crouchOffset : 0f, 0.1f);

        // The rotation is set after the offsets above, so those offsets use the axes from the
        // previous frame.
        transform.rotation = rotation;

        RaycastHit hit = new RaycastHit();
        // If geometry lies between the target and the desired spot, the camera moves to the hit
        // point. When obstacleAvoidanceInterpolation is below 1, it stops that fraction of the way
        // from the target instead.
        if (Physics.Linecast(target.position, position, out hit, obstacleLayerMask))
        {
            transform.position = Vector3.Lerp(target.position, hit.point, obstacleAvoidanceInterpolation);
            frameSkipFix = 0;
        }
        else
        {
            if (frameSkipFix < 30)
            {
                transform.position = Vector3.Lerp(transform.position, position, 0.1f);
                frameSkipFix++;
            }
            transform.position = position;
        }

        if (shakeIndex > 0)
        {
            shakeIndex--;
            // Shake sets shakeIndex to 25. The first shaken frame therefore scales by 24/25 =
            // 0.96, and the last by 0/25 = 0.
            float intensityMultiplier = (float)shakeIndex / SHAKE_FRAMES;
            transform.position += new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), Random.Range(-1, 1f)) * shakeIntensity * intensityMultiplier;
        }
    }

    public static void Shake(float intensity)
    {
        instance.shakeIndex = SHAKE_FRAMES;
        // Any intensity is limited to the range 0 to 0.5.
        instance.shakeIntensity = Mathf.Clamp(intensity, 0f, 0.5f);
    }

    /// <summary>
    /// Wraps the angle by 360 once when it lies beyond ±360, then clamps it to min and max.
    /// </summary>
    private static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }
        return Mathf.Clamp(angle, min, max);
    }
}
