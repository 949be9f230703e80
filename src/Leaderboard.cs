/*
 * Drives the in-match scoreboard. It fades the panel in while Tab is held, re-sorts every
 * PlayerNetwork by kills on a short timer and hands the list to both the deathmatch and team
 * views. On a longer timer it fetches a global leaderboard from the web API. The fetched list
 * lands in GlobalLeaderboard, which the deathmatch view merges with live players on the next
 * Refresh.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Photon.Pun;
using UnityEngine;

public class Leaderboard : MonoBehaviour
{
	public CanvasGroup canvasGroup;
	public LeaderboardDeathmatch DMLeaderboard;
	public LeaderboardTDM TDMLeaderboard;
	public float updateInterval = 0.8f;
	public float globalLeaderboardUpdateInterval = 30f;
	/// <summary>
	/// Update reads Count on this every frame, so it must not be null.
	/// </summary>
	public List<PlayerStat> GlobalLeaderboard;

	private float updateTimer;
	private float globalUpdateTimer;

	public static PlayerNetwork[] list;

	private void OnValidate()
	{
		if (canvasGroup == null)
			canvasGroup = GetComponent<CanvasGroup>();
	}

	private void Awake()
	{
		// Only the view matching the chosen game mode stays active, though Refresh still feeds
		// both.
		DMLeaderboard.gameObject.SetActive(GameManager.desiredGameMode == nameof(GameModes.Deathmatch));
		TDMLeaderboard.gameObject.SetActive(GameManager.desiredGameMode == nameof(GameModes.TeamDeathmatch));
	}

	private void Start()
	{
		canvasGroup.alpha = 0f;
		Refresh();
	}

	private void Update()
	{
		if (Input.GetKey(KeyCode.Tab))
		{
			// Alpha moves 5 per second, so a full fade in or out takes about 0.2 s.
			if (canvasGroup.alpha < 1f)
				canvasGroup.alpha += Time.deltaTime * 5f;
		}
		else
		{
			if (canvasGroup.alpha > 0f)
				canvasGroup.alpha -= Time.deltaTime * 5f;
		}

		if (updateTimer < updateInterval)
			updateTimer += Time.deltaTime;
		else
		{
			updateTimer = 0f;
			Refresh();
		}

		// While no global data has arrived yet, the fetch retries every second; once entries exist
		// it waits globalLeaderboardUpdateInterval.
		if (globalUpdateTimer < (GlobalLeaderboard.Count > 0 ? globalLeaderboardUpdateInterval : 1))
			globalUpdateTimer += Time.deltaTime;
		else
		{
			globalUpdateTimer = 0f;

			RefreshGlobalLeaderboard();
		}
	}

	public void Refresh()
	{
		// This local array shadows the static field of the same name until it is published below.
		PlayerNetwork[] list = FindObjectsOfType<PlayerNetwork>();

		//sort descending
		for (int i = list.Length; i > 0; i--)
		{
			for (int j = 0; j < i - 1; j++)
			{
				if (list[j].kills < list[j + 1].kills)
				{
					var temp = list[j];
					list[j] = list[j + 1];
					list[j + 1] = temp;
				}
			}
		}

		Leaderboard.list = list;

		DMLeaderboard.Populate(list, GlobalLeaderboard);
		TDMLeaderboard.Populate(list);
	}

	public void RefreshGlobalLeaderboard()
	{
		StartCoroutine(Coroutine_FetchGlobalLeaderboard());
	}

	IEnumerator Coroutine_FetchGlobalLeaderboard()
	{
		WWW req = null;

		if (GameManager.tournamentMode)
		{
			WWWForm form = new WWWForm();
			form.AddField("mode", UserDataManager.instance.tournamentData["name"]);

			req = new WWW(UserDataManager.GetApiUrl("get_leaderboard_custom"), form);
			yield return req;
			// On a network error or an empty body the previous GlobalLeaderboard is kept
			// unchanged.
			if (!string.IsNullOrEmpty(req.error) || req.text.Length == 0)
				yield break;

			// The tournament endpoint is read as untyped entries and copied field by field into
			// PlayerStat.
			var response = JsonConvert.DeserializeObject<List<dynamic>>(req.text);
			var leaderboard = new List<PlayerStat>();
			for (int i = 0; i < response.Count; i++)
			{
				var entry = response[i];
				leaderboard.Add(new PlayerStat
				{
					username = entry.username,
					xp = entry.xp,
					kills = entry.kills,
					deaths = entry.deaths,
					assists = entry.assists,
				});
			}

			GlobalLeaderboard = leaderboard;
		}
		else
		{
			req = new WWW(UserDataManager.GetApiUrl("get_leaderboard_ingame"));
			yield return req;
			if (!string.IsNullOrEmpty(req.error) || req.text.Length == 0)
				yield break;

			GlobalLeaderboard = JsonConvert.DeserializeObject<List<PlayerStat>>(req.text);
		}
	}
}

[System.Serializable]
public class PlayerStat
{
	public string username;
	public int xp;
	public int kills;
	public int deaths;
	public int assists;
}
