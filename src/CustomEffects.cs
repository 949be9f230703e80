/*
 * Drives post-processing on ppVolume. Awake caches the Bloom, Vignette, LiftGammaGain and
 * ColorAdjustments overrides, along with the starting bloom and vignette intensities. Each frame,
 * Update copies the settings sliders into gamma, gain, exposure, contrast and saturation. It also
 * eases bloom back to its default and moves the vignette toward the aim level or the default
 * level. ShootEffects and DamageEffects push the FOV and bloom away from rest, and CamShake
 * jitters the camera for a set time.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

public class CustomEffects : MonoBehaviour
{
    public static CustomEffects instance;
    public Volume ppVolume;
    public float bloomSmoothness = .5f;
    public float aimedVignetteIntesity = .4f;

    Bloom bloom;
    Vignette vignette;
    LiftGammaGain lgg;
    ColorAdjustments colorAdj;

    float defBloom;
    float defVignette;

    public float damageShakeIntensity = 1;

    public Camera cam;
    bool isAiming;

    float shakeTimer;
    float shakeIntensity;

    private void Awake()
    {
        instance = this;
        // The profile needs all four overrides, because Awake and Update use each one without
        // checking.
        ppVolume.profile.TryGet<Bloom>(out bloom);
        ppVolume.profile.TryGet<Vignette>(out vignette);
        ppVolume.profile.TryGet<LiftGammaGain>(out lgg);
        ppVolume.profile.TryGet<ColorAdjustments>(out colorAdj);
        defBloom = bloom.intensity.value;
        defVignette = vignette.intensity.value;
    }

    private void Update()
    {
        // Only w, the overall gamma or gain, comes from the slider. The x, y and z colour channels
        // keep their values.
        lgg.gamma.value = new Vector4(lgg.gamma.value.x, lgg.gamma.value.y, lgg.gamma.value.z, SettingsManager.instance.GammaSlider.value);
        lgg.gain.value = new Vector4(lgg.gain.value.x, lgg.gain.value.y, lgg.gain.value.z, SettingsManager.instance.GainSlider.value);
        colorAdj.postExposure.value = SettingsManager.instance.ExposureSlider.value;
        colorAdj.contrast.value = SettingsManager.instance.ContrastSlider.value;
        colorAdj.saturation.value = SettingsManager.instance.SaturationSlider.value;

        // Closes the gap by bloomSmoothness each frame. With 0.5, an intensity 3 above the default
        // is 1.5 above the next frame.
        if (bloom.intensity.value != defBloom)
        {
            bloom.intensity.value = Mathf.Lerp(bloom.intensity.value, defBloom, bloomSmoothness);
        }
        if (isAiming)
        {
            vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, SettingsManager.instance.vignetteSlider.value, bloomSmoothness);
        }
        else
        {
            vignette.intensity.value = Mathf.Lerp(vignette.intensity.value, defVignette, bloomSmoothness);
        }

        if (shakeTimer > 0)
        {
            shakeTimer -= Time.deltaTime;

            // Adds a random x and y offset of up to shakeIntensity to the camera's current
            // position. The z position is not shaken.
            cam.transform.position += new Vector3(Random.Range(-shakeIntensity, shakeIntensity), Random.Range(-shakeIntensity, shakeIntensity));
        }
    }

    public void SetAimEffects(bool isAimed)
    {
        isAiming = isAimed;
    }

    public void ShootEffects()
    {
        // The slider value multiplies the current field of view once, and nothing in this class
        // restores it.
        cam.fieldOfView = cam.fieldOfView * SettingsManager.instance.cameraFovShakeSlider.value;
        bloom.intensity.value = defBloom * SettingsManager.instance.bloomShakeSlider.value;
    }

    public void DamageEffects(float amount)
    {
        cam.fieldOfView = cam.fieldOfView * SettingsManager.instance.cameraFovShakeSlider.value;
        // The damage shake goes through CameraFollow.Shake, which clamps the product to the range
        // 0 to 0.5.
        CameraFollow.Shake(amount * damageShakeIntensity);
        Debug.Log("Showing Damage FX");
    }

    public void CamShake(float duration, float intensity)
    {
        shakeTimer = duration;
        shakeIntensity = intensity;
    }
}
