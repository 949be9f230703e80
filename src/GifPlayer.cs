using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Cycles the renderer's material through frames at frameRate per second, as both main and emission
/// texture.
/// </summary>
public class GifPlayer : MonoBehaviour
{
    public float frameRate = 10f;
    public Texture2D[] frames;

    private Material m_mat;
    public Material mat
    {
        // This is the shared material, so every renderer using it animates together.
        get { if (m_mat == null) { m_mat = GetComponent<Renderer>().sharedMaterial; } return m_mat; }
    }


    [ButtonInvoke("Half")]
    public bool halfFrameRate = false;

    private void OnValidate()
    {
        if (frames.Length == 0)
        {
            return;
        }

        SetTexture(frames[0]);
    }

    // Update is called once per frame
    void Update()
    {
        if (frames.Length == 0)
        {
            return;
        }

        // Frame from elapsed time. At 2.35 s and 10 fps, that is frame 23 modulo frames.Length.
        int total = (int)(Time.time * frameRate);
        total = total  % frames.Length;

        SetTexture(frames[total]);
    }

    void SetTexture(Texture2D texture)
    {
        if (mat == null)
        {
            return;
        }
        mat.mainTexture = texture;

        mat.SetTexture("_EmissionMap", texture);
    }

    /// <summary>
    /// Keeps every other frame from the first, so 7 frames become 4.
    /// </summary>
    void Half()
    {
        List<Texture2D> newFrames = new List<Texture2D>();

        for (int i = 0; i < frames.Length; i += 2)
        {
            newFrames.Add(frames[i]);
        }

        frames = newFrames.ToArray();
    }
}
