using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using ExitGames.Client.Photon;
using Photon.Pun;

/// <summary>
/// Groups players by party name and fills one panel per team, up to the number of panels present.
/// </summary>
public class LeaderboardTDM : MonoBehaviour
{
    public Dictionary<string, List<PlayerNetwork>> Teams;
    public Transform[] TeamParents;

    /// <summary>
    /// Rebuilt on every Populate, and teams beyond the panel count never get an entry.
    /// </summary>
    public static Dictionary<string, int> unsortedTeamScores;

    public void Populate(PlayerNetwork[] list)
    {
        Teams = new Dictionary<string, List<PlayerNetwork>>();

        foreach (var player in list)
        {
            // If the team/party exists, add the player to that team.
            if (Teams.ContainsKey(player.partyname))
                Teams[player.partyname].Add(player);
            // If the team/party doesn't exist yet, make a new entry for the team and add the player to it.
            else
                Teams.Add(player.partyname, new List<PlayerNetwork> { player });
        }

        unsortedTeamScores = new Dictionary<string, int>();

        for (int i = 0; i < TeamParents.Length; i++)
        {
            // If the team exists, display the team, otherwise, hide it.
            bool teamFound = Teams.Keys.Count > i;
            // Teams are matched to panels by dictionary enumeration order, which is not sorted by
            // score.
            TeamParents[i].gameObject.SetActive(teamFound);

            if (!teamFound)
                continue;

            // TEAM INFO

            TeamParents[i].GetChild(0).GetComponent<TMP_Text>().text = Teams.Keys.ElementAt(i);

            int totalScore = 0;

            // Players beyond the number of row children under child 2 are not shown and do not
            // count toward the total.
            for (int j = 0; j < TeamParents[i].GetChild(2).childCount; j++)
            {
                // If the player exists in this team, display the player info, otherwise, hide it.
                bool playerFound = Teams.Values.ElementAt(i).Count > j;
                var child = TeamParents[i].GetChild(2).GetChild(j);
                child.gameObject.SetActive(playerFound);

                if (!playerFound)
                    continue;

                // PLAYER INFO

                var player = Teams.Values.ElementAt(i)[j];
                child.GetChild(0).GetComponent<TMP_Text>().text = player.username;
                child.GetChild(1).GetComponent<TMP_Text>().text = player.kills.ToString();
                child.GetChild(2).GetComponent<TMP_Text>().text = player.deaths.ToString();
                child.GetChild(3).GetComponent<TMP_Text>().text = player.assists.ToString();

                totalScore += player.kills;
            }

            unsortedTeamScores.Add(Teams.Keys.ElementAt(i), totalScore);
            // The shown team score is total kills times ten, so 7 kills reads as 70.
            TeamParents[i].GetChild(1).GetComponent<TMP_Text>().text = (totalScore * 10).ToString("n0");
        }
    }
}
