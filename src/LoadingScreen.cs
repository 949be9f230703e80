/*
 * Keeps a persistent loading overlay and loads scenes asynchronously behind a fade. LoadLevel
 * routes through the first instance; later duplicates destroy themselves. With no instance, it
 * falls back to a plain SceneManager.LoadScene. The coroutine mutes existing audio, fades the
 * canvas and music in and shows load progress. It then tops the bar up to 100%, fades out and
 * unblocks input.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;

public class LoadingScreen : MonoBehaviour
{

    public static LoadingScreen instance { get; private set; }

    void Awake()
    {
        // Only the first overlay survives, and Start carries it across scene loads.
        if(instance != null)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        
        canvasGroup = GetComponent<CanvasGroup>();

        canvasGroup.alpha = 0;
        loadingMusicSource.volume = 0;

        Application.targetFrameRate = 60;
    }

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public static void LoadLevel(string levelName)
    {
        if(instance == null)
        {
            Debug.LogError("No loading screen found, Raw load");
            SceneManager.LoadScene(levelName);
            return;
        }

        instance.loadLevel(levelName);
    }

    [SerializeField] private Image loadingProgress;
    [SerializeField] private TMP_Text loadingProgressTxt;
    [SerializeField] private AudioSource loadingMusicSource;
    private CanvasGroup canvasGroup;

    public static bool loading { get; private set; }

    public void loadLevel(string levelName)
    {
        // The flag blocks a second load until the fade-out of the current one finishes.
        if (loading) return;
        loading = true;

        StartCoroutine(_loadlLevel(levelName));
    }

    IEnumerator _loadlLevel(string levelName)
    {
        loading = true;

        canvasGroup.alpha = 0.0f;
        loadingMusicSource.volume = 0;
        // Mutes every existing AudioSource, inactive ones included, before the old scene unloads.
        var sources = GameObject.FindObjectsByType<AudioSource>(FindObjectsInactive.Include, FindObjectsSortMode.None); foreach (var source in sources) source.volume = 0;
        canvasGroup.blocksRaycasts = true;
        SetProgress(0.0f);

        // At 0.03 per step, the fade-in takes 34 fixed updates, about 0.68 s at a 0.02 s fixed
        // step.
        while (canvasGroup.alpha < 1)
        {
            canvasGroup.alpha += 0.03f;
            loadingMusicSource.volume = canvasGroup.alpha;
            yield return new WaitForFixedUpdate();
        }

        AsyncOperation async = SceneManager.LoadSceneAsync(levelName);
        while (!async.isDone)
        {
            SetProgress(async.progress);
            yield return null;
        }

        Debug.Log("Loaded scene " + levelName);

        // The bar ends wherever async.progress last stood. From 0.9, it takes ten 0.01 steps,
        // about one second, to reach full.
        while (loadingProgress.fillAmount < 1)
        {
            SetProgress(loadingProgress.fillAmount + 0.01f);
            yield return new WaitForSeconds(0.1f);
        }

        while (canvasGroup.alpha > 0)
        {
            canvasGroup.alpha -= 0.03f;
            // Realtime waits keep the fade-out running even when time scale is zero.
            yield return new WaitForSecondsRealtime(0.015f);
            loadingMusicSource.volume = canvasGroup.alpha;
        }

        loadingMusicSource.volume = 0;

        Debug.Log("Loading scene vanishing");

        canvasGroup.blocksRaycasts = false;
        loading = false;
    }

    private void SetProgress(float value)
    {
        loadingProgress.fillAmount = value;
        // Truncates, so 0.999 shows as 99%.
        loadingProgressTxt.text = ((int)(value * 100)).ToString() + "%";
    }
}
