/*
 * Shows a tournament leaderboard that reloads from the server on a fixed interval. In Start, a
 * copy with a TVdisplay removes itself and hides its canvas when no tournament has started;
 * otherwise it disables the listed scripts and blanks the display. Update counts down and starts a
 * request coroutine, which parses the reply into rows and rebuilds the list from itemPrefab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine.UI;

public class SpecialLeaderboardPopulator : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform parent;
    public GameObject canvas;
    public TMP_Text tournamentNameTxt;
    /// <summary>
    /// Starts at zero, so the first refresh begins on the first frame.
    /// </summary>
    private float timer;
    public float refreshInterval = 60f;

    public MonoBehaviour[] scriptsToDisable;

    public MeshRenderer TVdisplay;
    public Material black;

    private List<Dictionary<string, string>> leaderboard_json;
    private void Start()
    {
        if(TVdisplay != null)
        {
            if (!UserDataManager.instance.tournamentStarted) {
                canvas.gameObject.SetActive(false);
                // Removes only this component; the GameObject and the scripts in scriptsToDisable
                // stay as they are.
                Destroy(this);
                return;
            }
            foreach (var script in scriptsToDisable)
            {
                script.enabled = false;
            }
            TVdisplay.material = black;
        }
        tournamentNameTxt.text = UserDataManager.instance.tournamentData["name"];

    }

    private void Update()
    {
        if(timer <= 0f)
        {
            timer = refreshInterval;
            StartCoroutine(StartRefresh());
        } else
        {
            timer -= Time.deltaTime;
        }
    }
    IEnumerator StartRefresh()
    {
        WWWForm form = new WWWForm();
        form.AddField("mode", UserDataManager.instance.tournamentData["name"]);
        using WWW req = new WWW(UserDataManager.GetApiUrl("get_leaderboard_custom"), form);
        yield return req;
        // On a failed or empty reply the previous list stays on screen until the next interval.
        if (!string.IsNullOrEmpty(req.error) || req.text.Length == 0)
            yield break;
        leaderboard_json = JsonConvert.DeserializeObject<List<Dictionary<string, string>>>(req.text);
        Populate();
    }


    /// <summary>
    /// Each row must hold username, kills, deaths, assists and xp keys, or the dictionary lookup
    /// throws; the prefab's first five children must carry TMP_Text in that order.
    /// </summary>
    public void Populate()
    {
        parent.PurgeChildren();
        foreach (Dictionary<string,string> kvp in leaderboard_json)
        {
            GameObject obj = Instantiate(itemPrefab, parent);
            obj.transform.GetChild(0).GetComponent<TMP_Text>().text = kvp["username"];
            obj.transform.GetChild(1).GetComponent<TMP_Text>().text = kvp["kills"];
            obj.transform.GetChild(2).GetComponent<TMP_Text>().text = kvp["deaths"];
            obj.transform.GetChild(3).GetComponent<TMP_Text>().text = kvp["assists"];
            obj.transform.GetChild(4).GetComponent<TMP_Text>().text = kvp["xp"];
        }
    }
}
