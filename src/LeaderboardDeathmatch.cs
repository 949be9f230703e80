using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class LeaderboardDeathmatch : MonoBehaviour
{
	public Transform ListParent;

	/// <summary>
	/// Each row slot is filled from the global ranking at that index, preferring the live in-match
	/// stats of the same username when that player is in the match.
	/// </summary>
	public void Populate(PlayerNetwork[] list, List<PlayerStat> globalLeaderboard)
	{
		bool ourNameIsInTheList = false;

		for (int i = 0; i < ListParent.childCount; i++)
		{
			//if were within the actual list of players

			if (globalLeaderboard.Count > i)
			{
				//check if the list of players includes this person
				bool foundUserLocally = false;
				for (int j = 0; j < list.Length; j++)
				{
					if (list[j].username == globalLeaderboard[i].username)
					{
						Debug.Log("Found user " + list[j].username + " locally for leaderboard");
						foundUserLocally = true;
						ListParent.GetChild(i).gameObject.SetActive(true);

						if (list[j].username == UserDataManager.instance.DisplayName)
							ourNameIsInTheList = true;

						SetLeaderboardItem(i, list[j].username, list[j].kills, list[j].deaths, list[j].assists);
						break;
					}
				}

				if (!foundUserLocally)
				{
					ListParent.GetChild(i).gameObject.SetActive(true);

					var item = globalLeaderboard[i];

					if (item.username == UserDataManager.instance.DisplayName)
						ourNameIsInTheList = true;

					SetLeaderboardItem(i, item.username, item.kills, item.deaths, item.assists);
				}
			}
			else
				ListParent.GetChild(i).gameObject.SetActive(false);
		}

		// If the local player is in neither source, they overwrite the last slot and show it; before
		// the local player spawns there is no one to show.
		if (!ourNameIsInTheList && PlayerNetwork.localPlayer != null)
		{
			ListParent.GetChild(ListParent.childCount - 1).gameObject.SetActive(true);
			SetLeaderboardItem(ListParent.childCount - 1, PlayerNetwork.localPlayer.username, PlayerNetwork.localPlayer.kills, PlayerNetwork.localPlayer.deaths, PlayerNetwork.localPlayer.assists);
		}
	}

	/// <summary>
	/// Each row must have at least four children holding name, kills, deaths and assists text, in
	/// that order.
	/// </summary>
	void SetLeaderboardItem(int i, string username, int kills, int deaths, int assists)
	{
		ListParent.GetChild(i).GetChild(0).GetComponent<TMP_Text>().text = username;
		ListParent.GetChild(i).GetChild(1).GetComponent<TMP_Text>().text = kills.ToString();
		ListParent.GetChild(i).GetChild(2).GetComponent<TMP_Text>().text = deaths.ToString();
		ListParent.GetChild(i).GetChild(3).GetComponent<TMP_Text>().text = assists.ToString();
	}
}
